// Stand-in for Unity's engine (UnityEngine): legacy Animation with its states and clips, the Animator and the NavMeshAgent, as values that move with the frames; nothing is posed or drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		// Blank clips (no curves here) last 0 s unless the host gives them a length.
		public float length { get; set; }
		public AnimationClip() { name = string.Empty; }
	}

	[System.Serializable]
	public class AnimationState
	{
		internal float targetWeight, fadeSpeed; // fadeSpeed > 0 while a CrossFade/Blend runs
		bool on;
		public string name;
		public AnimationClip clip;
		public float speed = 1f, time, weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		public bool enabled { get { return on; } set { on = value; if (!value) fadeSpeed = 0f; } }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }

		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>(); // not readonly: Instantiate copies the states
		readonly HashSet<int> syncedLayers = new HashSet<int>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;   // the states' wrap mode, as the inspector sets it

		AnimationClip[] animations = new AnimationClip[0];   // the inspector's clip list
		// The default clip and each listed clip always have a state.
		List<AnimationState> States()
		{
			foreach (AnimationClip c in animations.Prepend(clip))
				if (c != null && !states.Any(s => s.clip == c)) states.Add(NewState(c, c.name));
			return states;
		}
		AnimationState NewState(AnimationClip c, string name) { return new AnimationState { clip = c, name = name, wrapMode = wrapMode }; }

		public AnimationState this[string name] { get { return States().FirstOrDefault(s => s.name == name); } }
		public int GetClipCount() { return States().Count; }
		public void AddClip(AnimationClip clip, string newName)
		{
			States().RemoveAll(s => s.name == newName);
			states.Add(NewState(clip, newName));
		}

		public bool isPlaying { get { return States().Any(s => s.enabled); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = Find(animation);
			if (s == null) return false;
			foreach (AnimationState o in states)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) Rewind(o);
			s.enabled = true; s.weight = 1f;
			return true;
		}
		public void Stop() { foreach (AnimationState s in States()) Rewind(s); }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) Rewind(s); }

		// The named state fades in over fadeLength while the others (same layer, or all) fade out and stop.
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState s = Find(animation);
			if (s == null) return;
			foreach (AnimationState o in states)
				if (o != s && o.enabled && (mode == PlayMode.StopAll || o.layer == s.layer)) FadeTo(o, 0f, fadeLength);
			if (!s.enabled) { s.enabled = true; s.weight = 0f; }
			FadeTo(s, 1f, fadeLength);
		}
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
		{
			AnimationState s = Find(animation);
			if (s == null) return;
			if (!s.enabled) { s.enabled = true; s.weight = 0f; }
			FadeTo(s, targetWeight, fadeLength);
		}
		public void SyncLayer(int layer) { syncedLayers.Add(layer); }

		AnimationState Find(string name)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}
		static void Rewind(AnimationState s) { s.enabled = false; s.time = 0f; s.weight = 0f; }
		static void FadeTo(AnimationState s, float target, float fadeLength)
		{
			s.targetWeight = target;
			if (fadeLength <= 0f) { s.weight = target; s.fadeSpeed = 0f; if (target <= 0f) Rewind(s); }
			else s.fadeSpeed = Mathf.Max(Mathf.Abs(target - s.weight), 0.0001f) / fadeLength;
		}

		void OnEnable() { if (playAutomatically && clip != null) Play(); }

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in States().Where(x => x.enabled).ToList())
			{
				if (s.fadeSpeed > 0f)
				{
					s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, s.fadeSpeed * dt);
					if (s.weight == s.targetWeight) { s.fadeSpeed = 0f; if (s.weight <= 0f) { Rewind(s); continue; } }
				}
				s.time += s.speed * dt;
				// A state left at Default stops at its end here, just like Once; in Unity, Default
				// falls back to the wrap mode set higher up, such as the clip's.
				if (s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once)
				{
					if ((s.speed > 0f && s.time >= s.length) || (s.speed < 0f && s.time <= 0f)) Rewind(s);
				}
				else if (s.wrapMode == WrapMode.ClampForever) s.time = Mathf.Clamp(s.time, 0f, s.length);
			}
			foreach (int layer in syncedLayers)
			{
				AnimationState lead = states.Where(s => s.enabled && s.layer == layer).OrderByDescending(s => s.weight).FirstOrDefault();
				if (lead != null) foreach (AnimationState s in states.Where(s => s.enabled && s.layer == layer)) s.normalizedTime = lead.normalizedTime;
			}
		}
	}

	/// <summary>
	/// This Animator has no members at all, unlike Unity's, which has parameters, states and
	/// playback control.
	/// </summary>
	public class Animator : Behaviour { }

	// Walks straight to the destination (no navigation mesh here), at speed, turning to face the way it goes.
	public class NavMeshAgent : Behaviour
	{
		Vector3 at;
		bool moving;
		public float speed = 3.5f;
		public bool updatePosition = true, updateRotation = true, autoTraverseOffMeshLink = true;
		public Vector3 velocity { get; private set; }
		public Vector3 destination { get; private set; }

		/// <summary>
		/// The result is always true here; Unity's agent returns false when the destination can't
		/// be requested.
		/// </summary>
		public bool SetDestination(Vector3 target) { if (!moving || updatePosition) at = transform.position; destination = target; moving = true; return true; }
		public void Stop() { moving = false; velocity = Vector3.zero; }
		public void Resume() { moving = at != destination; }

		void Update()
		{
			if (!moving) return;
			Vector3 to = destination - at;
			Vector3 next = Vector3.MoveTowards(at, destination, speed * Time.deltaTime);
			velocity = Time.deltaTime > 0f ? (next - at) / Time.deltaTime : Vector3.zero;
			at = next;
			if (updatePosition) transform.position = at;
			if (updateRotation && new Vector3(to.x, 0f, to.z).sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
			if (at == destination) { moving = false; velocity = Vector3.zero; }
		}
	}
}
