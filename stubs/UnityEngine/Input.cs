// Stand-in for Unity's engine (UnityEngine.Input): keys, axes, mouse, touches and tilt as the host sets them; "Down"/"Up" hold for one frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, A = 97, D = 100, O = 111, S = 115, W = 119, Delete = 127,
		Keypad1 = 257, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279, PageDown = 281,
		RightShift = 303, LeftShift = 304, LeftControl = 306,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		// A change made by the host between frames belongs to the next frame, whose number Time.frameCount already gives.
		class Switch { public bool on; public int frame = -1; }
		class Finger { public int id, began, moved = -1, ended = -1; public bool canceled; public Vector2 pos, delta; }

		static readonly Dictionary<object, Switch> switches = new Dictionary<object, Switch>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Finger> fingers = new List<Finger>();
		static Vector3 mouse;
		internal static readonly List<KeyValuePair<int, Vector2>> clicks = new List<KeyValuePair<int, Vector2>>();
		internal static readonly List<KeyValuePair<int, string>> guiClicks = new List<KeyValuePair<int, string>>();
		internal static readonly Dictionary<string, string> guiTexts = new Dictionary<string, string>();
		internal static int typedFrame = -1;
		internal static char typed;

		static Switch Get(object id) { if (!switches.TryGetValue(id, out Switch s)) switches[id] = s = new Switch(); return s; }
		static void Set(object id, bool on) { Switch s = Get(id); if (s.on != on) { s.on = on; s.frame = Time.frameCount; } }
		static bool Held(object id) { return Get(id).on; }
		static bool Went(object id, bool on) { Switch s = Get(id); return s.on == on && s.frame == Time.frameCount; }

		public static bool GetKey(KeyCode key) { return Held(key); }
		public static bool GetKeyDown(KeyCode key) { return Went(key, true); }
		public static bool GetKeyUp(KeyCode key) { return Went(key, false); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetMouseButton(int button) { return Held("mouse" + button); }
		public static bool GetMouseButtonDown(int button) { return Went("mouse" + button, true); }
		public static Vector3 mousePosition { get { return mouse; } }
		public static Vector3 acceleration { get; private set; }
		public static string compositionString { get { return ""; } }
		public static Vector2 compositionCursorPos { get; set; }

		// A finger is Began on its first frame, Moved on frames it moved (with the distance), else Stationary; Ended for one frame.
		public static Touch[] touches
		{
			get
			{
				fingers.RemoveAll(f => f.ended >= 0 && f.ended < Time.frameCount);
				return fingers.Select(f => new Touch
				{
					fingerId = f.id,
					position = f.pos,
					deltaPosition = f.moved == Time.frameCount ? f.delta : Vector2.zero,
					phase = f.ended >= 0 ? (f.canceled ? TouchPhase.Canceled : TouchPhase.Ended)
						: f.began == Time.frameCount ? TouchPhase.Began : f.moved == Time.frameCount ? TouchPhase.Moved : TouchPhase.Stationary,
				}).ToArray();
			}
		}
		public static int touchCount { get { return touches.Length; } }

		// ---- host API (stand-in only) ----
		public static void SetKey(KeyCode key, bool down) { Set(key, down); }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetAcceleration(Vector3 value) { acceleration = value; }
		// Screen pixels, origin at the bottom left as in Unity.
		public static void SetMouse(Vector2 position) { mouse = position; }
		public static void SetMouseButton(int button, bool down) { Set("mouse" + button, down); }

		// Puts a finger down (screen pixels) or moves it.
		public static void SetTouch(int fingerId, Vector2 position)
		{
			Finger f = fingers.FirstOrDefault(x => x.id == fingerId && x.ended < 0);
			if (f == null) { fingers.Add(new Finger { id = fingerId, began = Time.frameCount, pos = position }); return; }
			f.delta = (f.moved == Time.frameCount ? f.delta : Vector2.zero) + (position - f.pos);
			f.pos = position;
			f.moved = Time.frameCount;
		}
		public static void EndTouch(int fingerId, bool canceled = false)
		{
			Finger f = fingers.FirstOrDefault(x => x.id == fingerId && x.ended < 0);
			if (f != null) { f.ended = Time.frameCount; f.canceled = canceled; }
		}

		// IMGUI: a click at a point in GUI coordinates (pixels, origin at the top left), or on the control showing a text
		// (or an image of that name), makes the control under it answer during the next frame's OnGUI.
		public static void Click(Vector2 guiPosition) { clicks.Add(new KeyValuePair<int, Vector2>(Time.frameCount, guiPosition)); }
		public static void ClickGUI(string text) { guiClicks.Add(new KeyValuePair<int, string>(Time.frameCount, text)); }
		// The next TextField named so (GUI.SetNextControlName) returns this text once.
		public static void SetGUIText(string controlName, string text) { guiTexts[controlName] = text; }
		// A character typed: the next frame's Event.current is a KeyDown carrying it.
		public static void TypeCharacter(char c) { typed = c; typedFrame = Time.frameCount; }

		public static void Reset()
		{
			switches.Clear(); axes.Clear(); fingers.Clear(); clicks.Clear(); guiClicks.Clear(); guiTexts.Clear();
			mouse = Vector3.zero; acceleration = Vector3.zero; typedFrame = -1;
		}

		internal static KeyCode KeyWentDown()
		{
			foreach (var kv in switches) if (kv.Key is KeyCode k && kv.Value.on && kv.Value.frame == Time.frameCount) return k;
			return KeyCode.None;
		}
	}
}
