/*
 * Each test builds a small scene in the host, drives it with frames, seconds, sent messages or
 * input, and then asserts on plain values: positions, clip names, playing, paused and mute flags,
 * volume and activeSelf. The replay test records positions, saves them to a file and plays them
 * back in a later session after Player.Reset. The video tests use small generated movie files
 * under dataPath, whose frame counts set their lengths. The music, radio and engine tests identify
 * sounds by AudioClip name. Every test ends by requiring that no component threw.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;
using static MediaScenes;

// Replay (RecorderControl over EZReplay, MarkForRecording), videos (PlayIntroVideo, TeamChannel watched through
// TeamChannelDragCamera, with MovieTextureProxy and MobileMovieTexture, TestMobileTexture) and music and sound
// (MusicManager, RadioChanger, CarSound_p, CarSound2, soundFirworksControl, reactionManager). Audio and video are
// values: the clip set, playing, muted, the volume.
public class MediaTests : HostTest
{
	// What a button under the intro's FSM hears (the FSM's own press moves the flow on).
	class PressProbe : MonoBehaviour { public int presses; void OnPress(bool down) { presses++; } }

	[Fact]
	public void ReplaySavedAndReloadedPlaysTheRecordedPositionsBack()
	{
		// scene is a closure so the second session builds identical objects. car and recorder are
		// reassigned on each call, so later lines act on the new ones.
		GameObject car = null, recorder = null;
		System.Action scene = () => Player.Build(() =>
		{
			car = Make("car", null, typeof(PlayMakerFSM), typeof(recordPlayerPosition));
			recorder = Make("replay", null, typeof(RecorderControl));
		});
		scene();
		// The PlayMaker action, given the car's FSM and a default owner, marks that owner for
		// recording and finishes within OnEnter.
		var mark = new MarkForRecording { Fsm = car.GetComponent<PlayMakerFSM>().Fsm, gameObject = new FsmOwnerDefault() };
		mark.OnEnter();
		Assert.True(mark.Finished);

		recorder.SendMessage("startRecording");
		// Ten frames with one position each: (x, 0, 2x) for x from 0 to 9, so the recording holds
		// ten samples.
		for (int x = 0; x < 10; x++) { car.transform.position = new Vector3(x, 0, 2 * x); Player.Step(); }
		recorder.SendMessage("stopRecording");
		// The car is moved after recording stops, so this position must not appear in the saved
		// file.
		car.transform.position = new Vector3(0, 0, -5);
		Player.Step();
		string file = Path.Combine(dataPath, "race.replay");
		recorder.SendMessage("saveRecording", file);

		// A later session: the same scene, the recording loaded from the file and played.
		Player.Reset();
		scene();
		// A live position that playback must override and that stopping playback must restore.
		car.transform.position = new Vector3(50, 0, 0);
		recorder.SendMessage("loadRecording", file);
		recorder.SendMessage("playRecording", true);
		var seen = new List<Vector3>();
		for (int i = 0; i < 12; i++) { Player.Step(); seen.Add(car.transform.position); }
		// The first ten steps replay the samples in order. The last two hold the final sample (9,
		// 0, 18), so playback ends on its last frame.
		Assert.Equal(Enumerable.Range(0, 10).Select(x => new Vector3(x, 0, 2 * x)).Concat(new[] { new Vector3(9, 0, 18), new Vector3(9, 0, 18) }), seen);

		// Stopping the replay goes back to the live scene.
		recorder.SendMessage("stopRecording");
		Assert.Equal(new Vector3(50, 0, 0), car.transform.position);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void IntroVideoPlaysThroughItsFsmOnDesktopAndFullScreenOnPhones()
	{
		// The quality computed here makes the intro choose the plain intro.mp4 rather than
		// fileName_high.
		QualityManager.CalculateQuality();
		PlayMakerFSM fsm = null;
		PlayIntroVideo intro = null;
		System.Action scene = () => Player.Build(() =>
		{
			fsm = Make("movie", null, typeof(PlayMakerFSM), typeof(PressProbe)).GetComponent<PlayMakerFSM>();
			intro = Make("intro").AddComponent<PlayIntroVideo>();
			intro.playMovieFsm = fsm;
			intro.fileName_high = "intro_high.mp4";
		});
		scene();
		// The intro waits about a second: no event at 0.9 s, and the PlayTheMovie event by 1.1 s.
		Player.RunSeconds(0.9f);
		Assert.Empty(fsm.Fsm.EventLog);
		Player.RunSeconds(0.2f);
		Assert.Equal(new[] { "PlayTheMovie" }, fsm.Fsm.EventLog);
		Assert.Equal("intro.mp4", fsm.FsmVariables.GetFsmString("videoFile").Value);

		Player.Reset();
		// On Android the movie goes to Handheld full screen instead of the FSM, and the FSM's
		// button gets one press on the next frame. PressProbe counts that press.
		Application.platform = RuntimePlatform.Android;
		scene();
		Player.Step();
		Assert.Equal("intro.mp4", Handheld.LastMovie);
		Assert.Equal(1, fsm.GetComponent<PressProbe>().presses);

		// Harmless mistake: no high quality file named on a phone plays nothing and moves nothing on.
		Player.Reset();
		Application.platform = RuntimePlatform.Android;
		Handheld.LastMovie = null;
		scene();
		// Cleared after the scene is built but before any frame runs, so the component starts with
		// an empty high-quality name.
		intro.fileName_high = "";
		Player.RunSeconds(2f);
		Assert.Null(Handheld.LastMovie);
		Assert.Equal(0, fsm.GetComponent<PressProbe>().presses);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TeamChannelPlaysItsMovieWhileWatchedAndHidesWhenItsClipEnds()
	{
		// A generated movie in dataPath. At 30 frames it lasts 3 s, shorter than Channel2's 4 s
		// clip, so the movie loops once before the clip ends.
		string movie = Movie(dataPath, "team.ogv", 30);   // 3 s
		TeamChannelManager manager = null;
		GameObject channel = null, other = null, screen = null, view = null;
		// A channel: its sound, and a 400 x 300 frame that drags the view camera; the table sets them side by side.
		System.Func<string, GameObject> make = name =>
		{
			// Channels sit under the table, so UITable places them side by side. playOnAwake is
			// off so that the sound is started and muted only by the channel code.
			GameObject c = Make(name, manager.table.transform, typeof(AudioSource));
			c.audio.playOnAwake = false;
			GameObject frame = Make("frame", c.transform, typeof(UITexture), typeof(UIDragCamera));
			frame.transform.localScale = new Vector3(400, 300, 1);
			// Dragging a frame is forwarded to the view camera. This is how the test changes which
			// channel is watched.
			frame.GetComponent<UIDragCamera>().draggableCamera = view.GetComponent<TeamChannelDragCamera>();
			return c;
		};
		Player.Build(() =>
		{
			manager = Make("channels").AddComponent<TeamChannelManager>();
			manager.table = Make("table", manager.transform, typeof(UITable));
			view = Make("View Camera", manager.transform, typeof(Camera), typeof(TeamChannelDragCamera));
			view.GetComponent<TeamChannelDragCamera>().rootForBounds = manager.table.transform;
			channel = make("Channel2");
			channel.audio.clip = Clip("talk", 4f);
			screen = Drawn("screen", channel.transform);
			screen.AddComponent<MobileMovieTexture>().Path = movie;
			screen.AddComponent<MovieTextureProxy>();
			// Only Channel2 has a movie. Channel3 is sound only and loops, so it never ends and is
			// never hidden.
			channel.AddComponent<TeamChannel>().movieObject = screen;
			other = make("Channel3");
			other.audio.clip = Clip("music", 4f);
			other.audio.loop = true;
			other.AddComponent<TeamChannel>();
		});
		var texture = screen.GetComponent<MobileMovieTexture>();
		Player.RunFrames(2);
		// After two frames the camera rests on Channel2: its movie plays and its sound is heard,
		// while Channel3 plays muted.
		Assert.True(texture.isPlaying && !texture.pause && !channel.audio.mute);   // the camera is on Channel2
		Assert.True(other.audio.isPlaying && other.audio.mute);

		// A drag of 450 across a 400-wide frame moves the view past Channel2 onto Channel3, so the
		// movie pauses and the two sounds swap their mute state.
		channel.transform.Find("frame").SendMessage("OnDrag", new Vector2(-450, 0));   // the camera moves against the finger
		Player.RunFrames(2);
		Assert.True(texture.pause && channel.audio.mute);
		Assert.False(other.audio.mute);
		other.transform.Find("frame").SendMessage("OnDrag", new Vector2(450, 0));
		Player.RunFrames(2);
		Assert.True(texture.isPlaying && !texture.pause && !channel.audio.mute && other.audio.mute);

		// By 3.2 s the 3 s movie has ended and restarted, because it is still watched. By 4 s the
		// 4 s one-shot clip has ended.
		Player.RunSeconds(3.2f);
		Assert.True(texture.isPlaying && channel.activeSelf);   // a watched movie starts again at its end
		Player.RunSeconds(0.8f);
		Assert.False(channel.activeSelf);                   // the one-shot clip ended: the manager hid it
		Assert.False(other.audio.mute);                     // the camera is on the one left

		// ShowChannel brings the hidden channel and its movie object back, flags it for attention
		// and asks the table to reposition, so the channel gets its place again.
		manager.ShowChannel("Channel2", false);
		Assert.True(channel.activeSelf && screen.activeSelf && channel.GetComponent<TeamChannel>().Attention);
		Assert.True(manager.table.GetComponent<UITable>().repositionNow);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void MobileMovieTestButtonPlaysPausesAndResumes()
	{
		// 10 frames at the same rate as the 30-frame, 3 s movie is 1 s, so the resumed play
		// finishes within the 1.1 s run.
		string movie = Movie(dataPath, "test.ogv", 10);
		MobileMovieTexture texture = null;
		Player.Build(() =>
		{
			texture = Drawn("movie").AddComponent<MobileMovieTexture>();
			texture.Path = movie;
			texture.playAutomatically = false;
			texture.gameObject.AddComponent<TestMobileTexture>();
		});
		// TestMobileTexture draws its buttons in OnGUI. One step records the Play label, and
		// ClickGUI presses a drawn label on the next step.
		Player.Step();
		Assert.Contains("Play", GUI.Texts);
		Input.ClickGUI("Play"); Player.Step();
		Assert.True(texture.isPlaying);
		Input.ClickGUI("Pause"); Player.Step();
		Assert.True(texture.pause);
		Input.ClickGUI("Play"); Player.RunSeconds(1.1f);
		Assert.False(texture.isPlaying || texture.pause);   // resumed, then finished
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void MusicPlaysTheMenuListAndSwitchesToRaceMusicAndBack()
	{
		MenuScenes.Register();
		// Every music clip is given 30 s so the test can run past the end of one.
		foreach (string name in new[] { "menu", "race1", "race2", "story" })
			((AudioClip)Resources.Load("Music/" + name, typeof(AudioClip))).length = 30f;
		Load(MenuScenes.Main);
		AudioSource music = Manager.Instance.audio;
		Assert.Null(music.clip);
		// The music starts on the synchronous start-up, at volume 0.5 with the menu clip.
		MenuScenes.StartUpSync();
		Assert.Equal(0.5f, music.volume);
		Assert.Equal("menu", music.clip.name);
		Assert.True(music.isPlaying);

		// Between menus the clip keeps its place, so its time only grows.
		float time = music.time;
		MenuScenes.Press("menu/careerButton");           // another menu: the same music goes on
		Assert.True(music.time > time);
		MenuScenes.Press("career/race");
		// Race music is one of two clips; either may be chosen.
		Assert.Contains(music.clip.name, new[] { "race1", "race2" });
		Assert.True(music.isPlaying);
		MenuScenes.Press("race/back");
		Assert.Equal("menu", music.clip.name);

		// The playlist goes on after the clip ends (checked every 5 s).
		Player.RunSeconds(31f);
		// After 31 s the 30 s clip has ended, and the check, run every 5 s, has started the list
		// again, so its time is below 5.
		Assert.Equal("menu", music.clip.name);
		Assert.True(music.isPlaying && music.time < 5f);
		// Asking for story music switches the clip at once.
		Manager.Instance.GetComponent<MusicManager>().Play(MusicManager.MusicType.StoryMusic);
		Assert.Equal("story", music.clip.name);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void RadioPlaysTheSavedStationAndEachClickTheNext()
	{
		// Builds a fresh radio on each call. RadioChanger reads SelectedRadio at start to pick the
		// station.
		System.Func<AudioSource> radio = () =>
		{
			GameObject go = null;
			Player.Build(() => { go = Make("radio", null, typeof(AudioSource)); go.AddComponent<RadioChanger>().audios = new[] { "Radio/pop", "Radio/rock", "Radio/news" }; });
			return go.audio;
		};
		PlayerPrefsWrapper.SetInt("SelectedRadio", 1);
		AudioSource a = radio();
		// Index 1 of the three stations. Each click advances by one and wraps from the last
		// station to 0, storing the new index: 1 rock, then 2 news, then 0 pop.
		Assert.Equal("rock", a.clip.name);
		a.SendMessage("OnClick");
		Assert.Equal("news", a.clip.name);
		a.SendMessage("OnClick");
		Assert.Equal("pop", a.clip.name);
		Assert.True(a.isPlaying);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("SelectedRadio"));

		// Harmless mistake: a stored station past the list plays nothing; the next click starts the first.
		Player.Reset();
		PlayerPrefsWrapper.SetInt("SelectedRadio", 7);
		a = radio();
		Assert.Null(a.clip);
		a.SendMessage("OnClick");
		Assert.Equal("pop", a.clip.name);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ExhaustFlameShowsOnThrottleJustAfterAGearChange()
	{
		GameObject car = null, flame = null, sparks = null;
		Light light = null;
		Player.Build(() =>
		{
			car = Car("car", typeof(CarSound_p));
			flame = Make("flame", car.transform, typeof(AudioSource));
			sparks = Make("sparks", flame.transform, typeof(ParticleSystem));
			light = Make("flameLight", car.transform, typeof(Light), typeof(Animation)).GetComponent<Light>();
			light.animation.AddClip(new AnimationClip { name = "light", length = 1f }, "light");
			light.animation["light"].wrapMode = WrapMode.Loop;
			var sound = car.GetComponent<CarSound_p>();
			sound.fireFlame = flame;
			sound.flameLight = light;
		});
		var control = car.GetComponent<CarControl>();
		// Sets a speed given in km/h (divided by 3.6 for m/s) and a throttle, runs two frames,
		// then checks that the flame sound, the light, its looping animation and the sparks are
		// all on or all off together.
		System.Func<float, float, bool> drive = (kmh, throttle) =>
		{
			car.rigidbody.velocity = car.transform.forward * (kmh / 3.6f);
			control.motorInput = throttle;
			Player.RunFrames(2);
			bool on = flame.audio.enabled;
			Assert.Equal(on, light.enabled);
			Assert.Equal(on, light.animation.IsPlaying("light"));
			Assert.Equal(on, sparks.particleSystem.enableEmission);
			return on;
		};
		// Gear floors here are 0, 20 and 40 km/h, and the flame shows only within 10 km/h above a
		// floor with throttle. So 23 is 3 above 20 (on), 35 is 15 above 20 (off), 45 is 5 above 40
		// (on) and 5 is 5 above 0 (on).
		Assert.True(drive(23, 1));     // gear 2 from 20 km/h: flame until 30
		Assert.False(drive(23, 0));    // no throttle
		Assert.False(drive(35, 1));
		Assert.True(drive(45, 1));     // gear 3 from 40
		Assert.False(drive(20, 1));    // exactly on a gear's speed: gear 1, 20 km/h above its floor
		Assert.True(drive(5, 1));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void EngineSoundSwitchesClipByThrottleAndSpeed()
	{
		GameObject car = null;
		CarSound2 sound = null;
		Player.Build(() =>
		{
			car = Car("car");
			sound = car.AddComponent<CarSound2>();
			sound.engineAudio = Make("engine", car.transform, typeof(AudioSource)).audio;
			sound.IdleAudio = Clip("idle", 1f); sound.AccelerateAudio = Clip("accelerate", 2f);
			sound.MaxAudio = Clip("max", 1f); sound.SlowingAudio = Clip("slowing", 1f);
		});
		AudioSource engine = sound.engineAudio;
		var control = car.GetComponent<CarControl>();
		// At rest with no throttle the engine settles on the looping idle clip.
		Player.RunSeconds(1.3f);
		Assert.Equal("idle", engine.clip.name);
		Assert.True(engine.loop && engine.isPlaying);

		// 15 m/s with full throttle selects accelerate, played once. When its 2 s end, max follows
		// with a raised pitch.
		car.rigidbody.velocity = new Vector3(0, 0, 15);
		control.motorInput = 1;
		Player.Step();
		Assert.Equal("accelerate", engine.clip.name);
		Assert.False(engine.loop);
		Player.RunSeconds(2.1f);
		Assert.Equal("max", engine.clip.name);        // when the accelerate clip ends
		Assert.True(engine.pitch > 1f);

		// Releasing the throttle plays slowing. When its 1 s ends, idle returns.
		control.motorInput = 0;
		Player.Step();
		Assert.Equal("slowing", engine.clip.name);
		Player.RunSeconds(1.1f);
		Assert.Equal("idle", engine.clip.name);

		// 25 m/s counts as already fast, so throttle skips accelerate and goes straight to max; 15
		// m/s did not.
		car.rigidbody.velocity = new Vector3(0, 0, 25);
		control.motorInput = 1;
		Player.Step();
		Assert.Equal("max", engine.clip.name);        // already fast: straight to max
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void CelebrationAndCrowdReactionFollowTheirControlValue()
	{
		soundFirworksControl fireworks = null;
		reactionManager crowd = null;
		GameObject firework = null, cheer = null, low = null, high = null, calm = null, wild = null;
		Player.Build(() =>
		{
			fireworks = Make("fireworks").AddComponent<soundFirworksControl>();
			firework = Drawn("firework", fireworks.transform);
			fireworks.fireworks = new[] { firework.AddComponent<AnimTextureUV>() };
			cheer = Make("cheer", fireworks.transform, typeof(AudioSource));
			fireworks.sounds = new[] { cheer };
			fireworks.lowScoreObject = new[] { low = Make("sad", fireworks.transform) };
			fireworks.hiScoreObject = new[] { high = Make("trophy", fireworks.transform) };

			crowd = Make("crowd").AddComponent<reactionManager>();
			calm = Make("clapping", crowd.transform);
			wild = Drawn("jumping", crowd.transform);
			wild.AddComponent<AnimTextureUV>();
			crowd.rectionObjects = new[] { new reactionManager.goLevel { level = 30, objects = new[] { calm } }, new reactionManager.goLevel { level = 70, objects = new[] { wild } } };
		});
		// At the starting control value the sad object shows and the firework, cheer and trophy
		// are off. The crowd shows neither level.
		Player.Step();
		Assert.False(firework.activeSelf || cheer.audio.enabled || high.activeSelf);
		Assert.True(low.activeSelf);
		Assert.True(calm.activeSelf == false && wild.activeSelf == false);

		firework.GetComponent<AnimTextureUV>().index = 5;
		// Setting controlValue to 2 switches at once, with no frame: firework, sound and trophy
		// on, sad object off, and the animation index reset to -1 so it plays from its start.
		fireworks.controlValue = 2;
		Assert.True(firework.activeSelf && cheer.audio.enabled && high.activeSelf);
		Assert.False(low.activeSelf);
		Assert.Equal(-1, firework.GetComponent<AnimTextureUV>().index);   // restarts

		// Each level's objects turn on once controlValue reaches that level: 50 passes the 30
		// level but not the 70 one.
		crowd.controlValue = 50;
		Player.Step();
		Assert.True(calm.activeSelf);
		Assert.False(wild.activeSelf);
		// After clamping, 100 passes both levels, so both groups show.
		crowd.controlValue = 500;                      // clamped to 100
		Player.Step();
		Assert.Equal(100, crowd.controlValue);
		Assert.True(calm.activeSelf && wild.activeSelf);
		Assert.Empty(Player.Exceptions);
	}
}
