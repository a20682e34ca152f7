// Stand-in for Unity's engine (UnityEngine immediate-mode GUI): nothing is drawn; controls answer the host's clicks and text (see Input).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FocusType { Native, Keyboard, Passive }
	public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, KeyDown = 4, Repaint = 7, Used = 12 }

	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public Rect Remove(Rect r) { return new Rect(r.x + left, r.y + top, r.width - left - right, r.height - top - bottom); }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIContent
	{
		public string text = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		static GUIContent Temp(string text) { return new GUIContent(text); }
	}

	// Text is measured with a fixed-width metric: a character is half the font size wide, a line 1.25 times its height.
	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState();
		public TextAnchor alignment;
		public Font font;
		public int fontSize;
		public RectOffset border = new RectOffset(), padding = new RectOffset();
		public float fixedWidth, fixedHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; alignment = other.alignment; font = other.font; fontSize = other.fontSize;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
			normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
			active = new GUIStyleState { textColor = other.active.textColor, background = other.active.background };
			border = new RectOffset(other.border.left, other.border.right, other.border.top, other.border.bottom);
			padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
		}

		internal float charWidth { get { return (fontSize > 0 ? fontSize : 13) * 0.5f; } }
		/// <summary>
		/// A fontSize of 0 is measured as 13 here, whereas Unity falls back to the font's own size.
		/// </summary>
		public float lineHeight { get { return (fontSize > 0 ? fontSize : 13) * 1.25f; } }
		static string[] Lines(GUIContent c) { return (c.text ?? "").Split('\n'); }

		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = Lines(content);
			float w = lines.Max(l => l.Length) * charWidth + padding.left + padding.right;
			float h = lines.Length * lineHeight + padding.top + padding.bottom;
			return new Vector2(fixedWidth > 0 ? fixedWidth : w, fixedHeight > 0 ? fixedHeight : h);
		}
		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0) return fixedHeight;
			float inner = Math.Max(charWidth, width - padding.left - padding.right);
			int rows = Lines(content).Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * charWidth / inner)));
			return rows * lineHeight + padding.top + padding.bottom;
		}

		public Vector2 GetCursorPixelPosition(Rect position, GUIContent content, int cursorStringIndex)
		{
			string before = (content.text ?? "").Substring(0, Math.Clamp(cursorStringIndex, 0, (content.text ?? "").Length));
			int row = before.Count(ch => ch == '\n'), col = before.Length - before.LastIndexOf('\n') - 1;
			return new Vector2(position.x + padding.left + col * charWidth + contentOffset.x, position.y + padding.top + row * lineHeight + contentOffset.y);
		}
		internal int CursorIndex(Rect position, GUIContent content, Vector2 point)
		{
			string[] lines = Lines(content);
			int row = Math.Clamp((int)((point.y - position.y - padding.top - contentOffset.y) / lineHeight), 0, lines.Length - 1);
			int col = Math.Clamp((int)Math.Round((point.x - position.x - padding.left - contentOffset.x) / charWidth), 0, lines[row].Length);
			return lines.Take(row).Sum(l => l.Length + 1) + col;
		}

		public void Draw(Rect position, GUIContent content, int controlID, bool on) { GUI.Shown(content.text); }
		public void DrawWithTextSelection(Rect position, GUIContent content, int controlID, int firstSelectedCharacter, int lastSelectedCharacter) { GUI.Shown(content.text); }
		/// <summary>
		/// No caret is drawn in this stub, whereas Unity renders the cursor.
		/// </summary>
		public void DrawCursor(Rect position, GUIContent content, int controlID, int character) { }
	}

	public class GUISettings
	{
		public bool doubleClickSelectsWord = true, tripleClickSelectsLine = true;
	}

	public class GUISkin : ScriptableObject
	{
		public Font font;
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
		public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
		public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISettings settings { get; } = new GUISettings();

		public GUIStyle FindStyle(string styleName)
		{
			return new[] { box, label, button, toggle, textField, textArea, horizontalSlider, horizontalSliderThumb }.Concat(customStyles)
				.FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		static GUISkin skinValue;
		static readonly List<string> texts = new List<string>();
		static int textsFrame = -1;
		internal static string nextControlName;

		public static GUISkin skin { get { return skinValue ?? (skinValue = ScriptableObject.CreateInstance<GUISkin>()); } set { skinValue = value; } }
		public static Color color = Color.white;
		public static bool changed;

		// Host API (stand-in only): the texts the controls showed in the last frame's OnGUI (or the current one, during it).
		public static IList<string> Texts { get { return textsFrame >= Time.frameCount - 1 ? texts.AsReadOnly() : new List<string>().AsReadOnly(); } }
		internal static void Reset() { texts.Clear(); textsFrame = -1; nextControlName = null; changed = false; Event.Reset(); }
		internal static void Shown(string text)
		{
			if (textsFrame != Time.frameCount) { texts.Clear(); textsFrame = Time.frameCount; }
			if (!string.IsNullOrEmpty(text)) texts.Add(text);
		}

		// True once for a host click this frame inside the rect (when given) or on the control's text or image name.
		internal static bool Clicked(Rect? rect, string text, Texture image)
		{
			int f = Time.frameCount;
			Input.clicks.RemoveAll(c => c.Key < f);
			Input.guiClicks.RemoveAll(c => c.Key < f);
			int i = rect.HasValue ? Input.clicks.FindIndex(c => rect.Value.Contains(c.Value)) : -1;
			if (i >= 0) { Input.clicks.RemoveAt(i); return true; }
			i = Input.guiClicks.FindIndex(c => (text != null && c.Value == text) || (image != null && c.Value == image.name));
			if (i >= 0) { Input.guiClicks.RemoveAt(i); return true; }
			return false;
		}

		public static void Label(Rect position, string text) { Shown(text); }
		public static void Label(Rect position, string text, GUIStyle style) { Shown(text); }
		public static void Box(Rect position, string text) { Shown(text); }
		/// <summary>
		/// Unity returns true when the mouse is released over the button. Here it is true once for
		/// a host click recorded this frame that lies inside the rect or names the button's text.
		/// </summary>
		public static bool Button(Rect position, string text) { Shown(text); return Clicked(position, text, null); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords) { }
		/// <summary>
		/// The scroll position comes back unchanged, so the view never scrolls here as it would
		/// with Unity's drag and wheel input.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void UnfocusWindow() { GUIUtility.keyboardControl = 0; }
	}

	public sealed class GUILayoutOption
	{
		internal readonly float width;
		internal GUILayoutOption(float width) { this.width = width; }
	}

	// No layout is computed: controls are found by the host through their text (Input.ClickGUI).
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Shown(text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Shown(text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Shown(text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Shown(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { GUI.Shown(text); return GUI.Clicked(null, text, null); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(text, options); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Clicked(null, null, image); }
		/// <summary>
		/// True only on the frame of a host click, whereas Unity's RepeatButton stays true every
		/// frame while the button is held.
		/// </summary>
		public static bool RepeatButton(string text, params GUILayoutOption[] options) { return Button(text, options); }
		public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(text, options); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			GUI.Shown(text);
			if (!GUI.Clicked(null, text, null)) return value;
			GUI.changed = true;
			return !value;
		}
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, text, options); }
		/// <summary>
		/// The value is only clamped into the range. There is no thumb to drag as in Unity, so the
		/// value changes only when the caller changes it.
		/// </summary>
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Mathf.Clamp(value, Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue)); }
		/// <summary>
		/// Typed text arrives only from the host, under the name set by SetNextControlName, and
		/// each call clears that name. Unity instead edits the field from keyboard input while it
		/// has focus.
		/// </summary>
		public static string TextField(string text, params GUILayoutOption[] options)
		{
			string name = GUI.nextControlName;
			GUI.nextControlName = null;
			if (name != null && Input.guiTexts.Remove(name, out string typed)) { GUI.changed = true; text = typed; }
			GUI.Shown(text);
			return text;
		}
		public static void Space(float pixels) { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			GUI.Shown(text);
			func(id);
			// The rect is returned as it was passed, whereas Unity's GUILayout.Window resizes it
			// to fit the window's contents.
			return screenRect;
		}
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return Window(id, screenRect, func, text, options); }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			Vector2 size = style.CalcSize(content);
			GUILayoutOption w = options.LastOrDefault();
			// The rect sits at the origin and only the last option's width is used, whereas Unity
			// places it in the current layout group.
			return new Rect(0, 0, w != null ? w.width : size.x, size.y);
		}
	}

	public static class GUIUtility
	{
		static readonly Dictionary<KeyValuePair<Type, int>, object> states = new Dictionary<KeyValuePair<Type, int>, object>();
		static int idFrame = -1, lastId;
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		static bool textFieldInput { get; set; }

		// Ids follow the order of the calls in a frame, as in Unity.
		public static int GetControlID(FocusType focus)
		{
			if (idFrame != Time.frameCount) { idFrame = Time.frameCount; lastId = 0; }
			return ++lastId;
		}
		public static object GetStateObject(Type t, int controlID)
		{
			var key = new KeyValuePair<Type, int>(t, controlID);
			if (!states.TryGetValue(key, out object o)) states[key] = o = Activator.CreateInstance(t);
			return o;
		}
	}

	// The GUI event of the frame (OnGUI runs once per frame here): a typed character or key pressed this frame gives
	// KeyDown, a host click MouseDown, else Repaint.
	public class Event
	{
		static Event frameEvent;
		static int frame = -1;
		internal static void Reset() { frameEvent = null; frame = -1; }
		public EventType type = EventType.Repaint;
		public char character;
		public KeyCode keyCode;
		public Vector2 mousePosition;
		public int clickCount;
		public bool shift { get { return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift); } }
		/// <summary>
		/// Always false here, whereas Unity reports whether an Alt key is held.
		/// </summary>
		public bool alt { get { return false; } }
		public void Use() { type = EventType.Used; }

		public static Event current
		{
			get
			{
				if (frame == Time.frameCount) return frameEvent;
				frame = Time.frameCount;
				var e = new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) };
				KeyCode key = Input.KeyWentDown();
				int click = Input.clicks.FindIndex(c => c.Key == frame);
				if (Input.typedFrame == frame) { e.type = EventType.KeyDown; e.character = Input.typed; e.keyCode = Input.typed == '\n' ? KeyCode.Return : KeyCode.None; }
				else if (key != KeyCode.None) { e.type = EventType.KeyDown; e.keyCode = key; }
				else if (click >= 0) { e.type = EventType.MouseDown; e.mousePosition = Input.clicks[click].Value; e.clickCount = 1; }
				return frameEvent = e;
			}
		}
	}

	public class TextEditor
	{
		public enum DblClickSnapping : byte { WORDS, PARAGRAPHS }
		public GUIContent content = new GUIContent();
		public int pos, selectPos, controlID;
		public Rect position;
		public GUIStyle style = new GUIStyle();
		public Vector2 scrollOffset, graphicalCursorPos;
		public bool multiline;
		string backup = "";
		DblClickSnapping snapping;
		bool wholeWords;

		string text { get { return content.text ?? ""; } }
		public void SaveBackup() { backup = text; }
		public void ClampPos() { pos = Math.Clamp(pos, 0, text.Length); selectPos = Math.Clamp(selectPos, 0, text.Length); }
		int IndexAt(Vector2 p) { return style.CursorIndex(position, content, p + scrollOffset); }
		public void MoveCursorToPosition(Vector2 p) { pos = selectPos = IndexAt(p); }
		public void SelectToPosition(Vector2 p) { pos = IndexAt(p); if (wholeWords) Expand(snapping == DblClickSnapping.WORDS ? ' ' : '\n'); }
		public void SelectCurrentWord() { selectPos = pos; Expand(' '); }
		public void SelectCurrentParagraph() { selectPos = pos; Expand('\n'); }
		public void DblClickSnap(DblClickSnapping clickSnapping) { snapping = clickSnapping; }
		public void MouseDragSelectsWholeWords(bool on) { wholeWords = on; }

		// Widens the selection to the run of text between separators (spaces for words, newlines for paragraphs).
		void Expand(char separator)
		{
			Func<char, bool> stop = ch => ch == '\n' || (separator == ' ' && char.IsWhiteSpace(ch));
			int a = Math.Min(pos, selectPos), b = Math.Max(pos, selectPos);
			while (a > 0 && !stop(text[a - 1])) a--;
			while (b < text.Length && !stop(text[b])) b++;
			selectPos = a; pos = b;
		}

		public void ReplaceSelection(string replace)
		{
			ClampPos();
			int a = Math.Min(pos, selectPos), b = Math.Max(pos, selectPos);
			content.text = text.Substring(0, a) + replace + text.Substring(b);
			pos = selectPos = a + replace.Length;
		}
		public void Insert(char c) { ReplaceSelection(c.ToString()); }

		// Editing and moving keys; anything else is left to the caller.
		public bool HandleKeyEvent(Event e)
		{
			ClampPos();
			bool selection = pos != selectPos;
			switch (e.keyCode)
			{
				case KeyCode.LeftArrow: pos = selection && !e.shift ? Math.Min(pos, selectPos) : Math.Max(0, pos - 1); break;
				case KeyCode.RightArrow: pos = selection && !e.shift ? Math.Max(pos, selectPos) : Math.Min(text.Length, pos + 1); break;
				case KeyCode.Home: pos = 0; break;
				case KeyCode.End: pos = text.Length; break;
				case KeyCode.Backspace: if (!selection && pos > 0) selectPos = pos - 1; ReplaceSelection(""); return true;
				case KeyCode.Delete: if (!selection && pos < text.Length) selectPos = pos + 1; ReplaceSelection(""); return true;
				case KeyCode.Escape: content.text = backup; pos = selectPos = Math.Min(pos, backup.Length); return true;
				default: return false;
			}
			if (!e.shift) selectPos = pos;
			return true;
		}
	}
}
