using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Race commentary: CommentaryManager (object "CommentaryManager") loads its AudioEventsData lists and takes the race's
// events as RacingSystem, CheckPoint, CheckpointMode and SetGameMode send them (AddRandomEventOfType); it plays one
// clip at a time, by priority, with blending clips between and general clips as filler, and records each in its
// history file. RaceResults stops it (SendMessage "Stop").
public class CommentaryTests : HostTest
{
	readonly string history = Application.dataPath + "/CommentaryHistory.txt";
	readonly long start;
	readonly List<(float time, string clip)> played = new List<(float, string)>();

	public CommentaryTests()
	{
		start = File.Exists(history) ? new FileInfo(history).Length : 0;
		// The clips are blank art: the host gives them their lengths in seconds.
		foreach (string key in new[] { "general_1", "general_2", "blend_1", "blend_2", "before_1", "start_1", "start_2", "go_1", "lap_1", "lap_2", "checkpoint_1", "timer_1", "finish_1" })
			((AudioClip)Resources.Load("Commentary/" + key, typeof(AudioClip))).length = 2f;
	}

	/// <summary>Runs the race's seconds, noting each clip the commentary's audio source starts.</summary>
	void Run(CommentaryManager cm, float seconds)
	{
		AudioSource source = cm.GetComponent<AudioSource>();
		for (float end = Time.time + seconds; Time.time < end;)
		{
			AudioClip before = source.clip;
			Player.Step();
			if (source.clip != null && source.clip != before) played.Add((Time.time, source.clip.name));
		}
	}

	/// <summary>The clips the history file recorded for this race ("Type - key").</summary>
	List<string> History()
	{
		using var f = new FileStream(history, FileMode.Open, FileAccess.Read);
		f.Seek(start, SeekOrigin.Begin);
		return new StreamReader(f).ReadToEnd().Split('\n').Where(l => l.Contains(": ") && l.Contains(".ogg"))
			.Select(l => l.Substring(l.LastIndexOf(": ") + 2).Replace(".ogg", "").Trim()).ToList();
	}

	[Fact]
	public void RaceEventsArePlayedOneClipAtATimeByPriorityWithBlendsBetween()
	{
		CommentaryManager cm = StoryScenes.Commentary();
		Player.Step();
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.BeforeRace);        // SetGameMode.Start
		Run(cm, 1f);
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.StartingRace);      // SetGameMode.Count(3)
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.AfterStartingRace); // SetGameMode.Count(0)
		Run(cm, 15f);
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.Lap);               // RacingSystem, a lap done
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);             // CheckpointMode; waits past its 2 s: dropped
		Run(cm, 12f);

		// A blend goes before a clip whenever another waits; the timer call was dropped unplayed;
		// general clips fill the silence, in turn.
		Assert.Equal(new[] { "Blend - blend_2", "BeforeRace - before_1", "Blend - blend_1", "StartingRace - start_2", "AfterStartingRace - go_1",
			"Blend - blend_2", "Lap - lap_2", "General - general_1", "General - general_2" }, History());
		Assert.Equal(History().Select(h => h.Substring(h.IndexOf("- ") + 2)), played.Select(p => p.clip));
		for (int i = 1; i < played.Count; i++) Assert.True(played[i].time - played[i - 1].time >= 2f);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void StopEndsTheCommentaryAndEventsWithoutClipsAreIgnored()
	{
		CommentaryManager cm = StoryScenes.Commentary();
		Player.Step();
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.Distance25); // no distance clips shipped
		Run(cm, 3f);
		Assert.Equal(new[] { "General - general_2" }, History());

		GameObject.Find("CommentaryManager").SendMessage("Stop"); // RaceResults.Start
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.AfterCrossing);
		Run(cm, 10f);
		Assert.Equal(new[] { "General - general_2" }, History());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AHistoryFolderThatCantBeWrittenLeavesTheCommentaryPlaying()
	{
		CommentaryManager cm = null;
		Player.Build(() => { cm = StoryScenes.Commentary(); cm.dumpFile = "missing folder/CommentaryHistory.txt"; });
		Player.Step();
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.BeforeRace);
		Run(cm, 5f);
		Assert.Equal(new[] { "blend_2", "before_1" }, played.Select(p => p.clip).Take(2));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheSameClipTwiceInARowIsSwappedAndAOneClipListDoesNotBreakIt()
	{
		CommentaryManager cm = StoryScenes.Commentary();
		cm.generalMessages = null;
		Player.Step();
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);             // CheckpointMode, last 10 s
		Run(cm, 4f);
		cm.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);
		Run(cm, 4f);
		Assert.Equal(new[] { "Timer - timer_1" }, History());
		Assert.Empty(Player.Exceptions);
	}
}
