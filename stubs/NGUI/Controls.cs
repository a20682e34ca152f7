// Stand-in for NGUI 2.x controls: UIButton, UIButtonMessage, UIButtonScale, UIButtonTween, UIEventListener, UICheckbox, UISlider, UIInput, and the UIJoystick add-on; they change on the input the host sends (OnClick, OnPress, typed text) and notify receivers by SendMessage.
using UnityEngine;

public class UIButton : MonoBehaviour { }

public class UIEventListener : MonoBehaviour { }

// On click, sends functionName(this button's object) to target (itself when none).
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// Grows its target while hovered or pressed, by a short TweenScale.
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;

	Vector3 mScale;
	bool mStarted, mHovered;

	void Start()
	{
		if (tweenTarget == null) tweenTarget = transform;
		mScale = tweenTarget.localScale;
		mStarted = true;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		Vector3 to = isPressed ? Vector3.Scale(mScale, pressed) : mHovered ? Vector3.Scale(mScale, hover) : mScale;
		TweenScale.Begin(tweenTarget.gameObject, duration, to).method = UITweener.Method.EaseInOut;
	}

	void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mStarted) Start();
		mHovered = isOver;
		TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale).method = UITweener.Method.EaseInOut;
	}
}

// Plays the tweens of tweenTarget (and its children when includeChildren) that belong to tweenGroup.
public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;

	void OnClick() { if (enabled) Play(true); }

	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>(true) : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
			if (tw.tweenGroup == tweenGroup) tw.Play(forward);
	}
}

// A toggle: OnClick flips it; within radioButtonRoot only one is checked. Sends functionName(bool) to eventReceiver.
public class UICheckbox : MonoBehaviour
{
	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool mChecked;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start() { mChecked = startsChecked; mStarted = true; ShowState(); }

	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool state)
	{
		if (!mStarted) { startsChecked = state; ShowState(); return; }
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		mChecked = state;
		ShowState();
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}

	void ShowState() { if (checkSprite != null) checkSprite.alpha = isChecked ? 1f : 0f; }
}

// Value 0..1 (snapped to numberOfSteps); a change scales the foreground and sends functionName(value) to eventReceiver.
public class UISlider : MonoBehaviour
{
	public Transform foreground;
	public Vector2 fullSize = Vector2.zero;
	public int numberOfSteps;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float rawValue = 1f;

	float mValue = -1f;

	public float sliderValue
	{
		get { return mValue < 0f ? Snap(rawValue) : mValue; }
		set { Set(value); }
	}

	void Start() { if (mValue < 0f) Set(rawValue); }

	float Snap(float v)
	{
		v = Mathf.Clamp01(v);
		if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
		return v;
	}

	void Set(float value)
	{
		rawValue = Mathf.Clamp01(value);
		float v = Snap(rawValue);
		if (v == mValue) return;
		mValue = v;
		if (foreground != null)
		{
			if (fullSize == Vector2.zero) fullSize = foreground.localScale;
			Vector3 s = foreground.localScale;
			foreground.localScale = new Vector3(fullSize.x * v, s.y, s.z);
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);
	}
}

// Text field: the host types with Type(chars) ('\b' erases, '\n' submits). Each typed character sends
// OnInputChanged(char) and a submit sends functionName(text), both to eventReceiver (itself when none).
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public int maxChars;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string mText = "";
	string mDefaultText = "";
	bool mDoInit = true;

	public virtual string text
	{
		get { if (mDoInit) Init(); return mText; }
		set
		{
			if (mDoInit) Init();
			mText = value ?? "";
			if (maxChars > 0 && mText.Length > maxChars) mText = mText.Substring(0, maxChars);
			UpdateLabel();
		}
	}

	void Start() { Init(); }

	protected void Init()
	{
		if (!mDoInit) return;
		mDoInit = false;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label != null) mDefaultText = label.text;
	}

	void UpdateLabel()
	{
		if (label != null) label.text = mText.Length == 0 ? mDefaultText : mText;
	}

	GameObject receiver { get { return eventReceiver != null ? eventReceiver : gameObject; } }

	public void Type(string chars)
	{
		if (mDoInit) Init();
		foreach (char c in chars)
		{
			if (c == '\n' || c == '\r')
			{
				if (!string.IsNullOrEmpty(functionName))
					receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
				continue;
			}
			if (c == '\b')
			{
				if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1);
			}
			else if (maxChars <= 0 || mText.Length < maxChars) mText += c;
			else continue;
			UpdateLabel();
			receiver.SendMessage("OnInputChanged", c, SendMessageOptions.DontRequireReceiver);
		}
	}
}

// Touch stick add-on: position is the stick's offset, -1..1 on each axis (set by the host's drag).
public class UIJoystick : MonoBehaviour
{
	public Vector2 position;
}
