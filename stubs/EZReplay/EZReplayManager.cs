// Stand-in for the EZReplay plug-in (EZReplayManager): records the marked objects' positions and rotations every frame,
// plays them back by setting them, and saves or loads a recording as a text file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

// File: a line "EZReplay <frames>", then per object a line "object <start frame> <count> <hierarchy path>"
// followed by <count> lines "px py pz rx ry rz rw" (world position and rotation, invariant culture).
public class EZReplayManager : MonoBehaviour
{
	class Track
	{
		public string path;
		public GameObject target;
		public int start;
		public List<Vector3> positions = new List<Vector3>();
		public List<Quaternion> rotations = new List<Quaternion>();
		public Vector3 livePosition;
		public Quaternion liveRotation;
	}

	static EZReplayManager instance;
	readonly List<Track> tracks = new List<Track>();
	int frames, frame, step = 1;
	bool recording, playing, backwards, exitOnFinished, replayMode;

	static EZReplayManager Get()
	{
		if (instance == null) instance = FindObjectOfType(typeof(EZReplayManager)) as EZReplayManager;
		if (instance == null) instance = new GameObject("EZReplayManager").AddComponent<EZReplayManager>();
		return instance;
	}

	public static void mark4Recording(GameObject go)
	{
		EZReplayManager m = Get();
		if (go == null || m.tracks.Exists(t => t.target == go)) return;
		m.tracks.Add(new Track { target = go, path = PathOf(go.transform), start = m.frames });
	}

	// Starts a new recording of the marked objects (back in live mode first).
	public static void record()
	{
		EZReplayManager m = Get();
		m.SwitchMode(0);
		m.tracks.RemoveAll(t => t.target == null);
		foreach (Track t in m.tracks) { t.start = 0; t.positions.Clear(); t.rotations.Clear(); }
		m.frames = 0;
		m.recording = true;
	}

	// Stops recording or playing; a stopped replay stays on its current frame.
	public static void stop()
	{
		EZReplayManager m = Get();
		m.recording = false;
		m.playing = false;
	}

	// 0: live (the objects go back where they were before the replay), 1: replay.
	public static void switchModeTo(int mode) { Get().SwitchMode(mode); }

	// speed: recorded frames shown per frame (0 and 1: normal speed). Without playImmediately the replay
	// waits on its first frame. exitOnFinished goes back to live mode at the end, else the last frame stays.
	public static void play(int speed, bool playImmediately, bool backwards, bool exitOnFinished)
	{
		EZReplayManager m = Get();
		m.recording = false;
		m.SwitchMode(1);
		m.step = Math.Max(1, Math.Abs(speed));
		m.backwards = backwards;
		m.exitOnFinished = exitOnFinished;
		m.frame = backwards ? m.frames - 1 : 0;
		m.Show();
		m.playing = playImmediately && m.frames > 0;
	}

	public static void saveToFile(string filename)
	{
		EZReplayManager m = Get();
		using (var w = new StreamWriter(filename))
		{
			w.WriteLine("EZReplay " + m.frames);
			foreach (Track t in m.tracks)
			{
				w.WriteLine("object " + t.start + " " + t.positions.Count + " " + t.path);
				for (int i = 0; i < t.positions.Count; i++)
				{
					Vector3 p = t.positions[i]; Quaternion r = t.rotations[i];
					w.WriteLine(string.Join(" ", Array.ConvertAll(new[] { p.x, p.y, p.z, r.x, r.y, r.z, r.w }, f => f.ToString("R", CultureInfo.InvariantCulture))));
				}
			}
		}
	}

	// Replaces the recording; each object goes to the marked object with the same hierarchy path, else to the
	// object found at that path (none: that object is not played).
	public static void loadFromFile(string filename)
	{
		EZReplayManager m = Get();
		m.SwitchMode(0);
		m.recording = m.playing = false;
		string[] lines = File.ReadAllLines(filename);
		var loaded = new List<Track>();
		m.frames = int.Parse(lines[0].Split(' ')[1], CultureInfo.InvariantCulture);
		for (int i = 1; i < lines.Length; )
		{
			string[] head = lines[i++].Split(' ', 4);
			var t = new Track { start = int.Parse(head[1], CultureInfo.InvariantCulture), path = head[3] };
			int count = int.Parse(head[2], CultureInfo.InvariantCulture);
			for (int k = 0; k < count; k++)
			{
				float[] v = Array.ConvertAll(lines[i++].Split(' '), s => float.Parse(s, CultureInfo.InvariantCulture));
				t.positions.Add(new Vector3(v[0], v[1], v[2]));
				t.rotations.Add(new Quaternion(v[3], v[4], v[5], v[6]));
			}
			Track marked = m.tracks.Find(x => x.target != null && x.path == t.path);
			t.target = marked != null ? marked.target : GameObject.Find(t.path);
			loaded.Add(t);
		}
		m.tracks.Clear();
		m.tracks.AddRange(loaded);
	}

	void SwitchMode(int mode)
	{
		bool replay = mode == 1;
		if (replay == replayMode) return;
		replayMode = replay;
		foreach (Track t in tracks)
		{
			if (t.target == null) continue;
			Transform tr = t.target.transform;
			if (replay) { t.livePosition = tr.position; t.liveRotation = tr.rotation; recording = false; }
			else { tr.position = t.livePosition; tr.rotation = t.liveRotation; }
		}
		if (!replay) playing = false;
	}

	// Runs after the game's Update, so a replayed frame overrides the objects' own moves.
	void LateUpdate()
	{
		if (recording)
		{
			foreach (Track t in tracks)
			{
				if (t.target == null) continue;
				if (t.positions.Count == 0) t.start = frames;
				t.positions.Add(t.target.transform.position);
				t.rotations.Add(t.target.transform.rotation);
			}
			frames++;
		}
		else if (playing)
		{
			Show();
			frame += backwards ? -step : step;
			if (frame >= 0 && frame < frames) return;
			frame = Math.Clamp(frame, 0, frames - 1);
			playing = false;
			if (exitOnFinished) SwitchMode(0);
			else Show();
		}
	}

	void Show()
	{
		foreach (Track t in tracks)
		{
			int i = frame - t.start;
			if (t.target == null || i < 0 || i >= t.positions.Count) continue;
			t.target.transform.position = t.positions[i];
			t.target.transform.rotation = t.rotations[i];
		}
	}

	static string PathOf(Transform t) { return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name; }
}
