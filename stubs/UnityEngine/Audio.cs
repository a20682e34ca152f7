// Stand-in for Unity's engine (UnityEngine): audio sources, clips and the listener as plain values; no sound, a playing source's time runs with the frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioClip : Object
	{
		// Blank clips (no audio data here) last 0 s unless the host gives them a length.
		public float length { get; set; }
		public AudioClip() { name = string.Empty; }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float maxDistance = 500f;
		public float time;
		bool playing, paused;
		readonly List<float> oneShots = new List<float>(); // time left of each PlayOneShot

		public bool isPlaying { get { return playing || oneShots.Count > 0; } }

		public void Play()
		{
			if (clip == null) { Debug.LogWarning("AudioSource: no audio clip assigned."); return; }
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (!paused) time = 0f;
			playing = true; paused = false;
		}
		public void Stop() { playing = paused = false; time = 0f; oneShots.Clear(); }
		public void Pause() { if (playing) { playing = false; paused = true; } }
		public void PlayOneShot(AudioClip clip) { if (clip != null) oneShots.Add(clip.length); }

		void OnEnable() { if (playOnAwake && clip != null && !playing) Play(); }
		void OnDisable() { Stop(); }

		void Update()
		{
			if (AudioListener.pause) return;
			float dt = Time.unscaledDeltaTime * pitch; // audio runs on when time is scaled or stopped
			for (int i = oneShots.Count - 1; i >= 0; i--)
				if ((oneShots[i] -= dt) <= 0f) oneShots.RemoveAt(i);
			if (!playing) return;
			if (clip == null) { playing = false; return; }
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else { playing = false; time = 0f; }
		}
	}
}
