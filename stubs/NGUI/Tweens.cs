// Stand-in for NGUI 2.x tweens: UITweener (played over frames in Update), TweenPosition, TweenScale, TweenColor, and SpringPosition.
using UnityEngine;

/// <summary>
/// UITweener's Update advances a factor by the frame step divided by duration, wraps or reflects it
/// by style, eases it, and passes it to each subclass's OnUpdate. Begin reuses the object's
/// existing tween component. SpringPosition shares FrameDelta for its exponential approach.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }
	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public int tweenGroup;
	public bool ignoreTimeScale = true;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mFactor;
	float mDirection = 1f;
	float mLastRealTime = -1f;

	public float tweenFactor { get { return mFactor; } }

	void OnEnable() { mLastRealTime = -1f; }

	// The frame's time step; ignoring the time scale, the real time since the last call (none at the first).
	internal static float FrameDelta(bool ignoreTimeScale, ref float lastRealTime)
	{
		if (!ignoreTimeScale) return Time.deltaTime;
		float delta = lastRealTime < 0f ? 0f : Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		return delta;
	}

	void Update()
	{
		float delta = FrameDelta(ignoreTimeScale, ref mLastRealTime);
		mFactor += duration > 0f ? mDirection * delta / duration : mDirection;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= System.MathF.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
			case Method.EaseOut: f = Mathf.Sin(0.5f * Mathf.PI * f); break;
			case Method.EaseInOut: f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
			case Method.BounceIn: f = 1f - Bounce(1f - f); break;
			case Method.BounceOut: f = Bounce(f); break;
		}
		OnUpdate(f, isFinished);
	}

	// Reaches 1 three times, each rebound lower than the last.
	static float Bounce(float t)
	{
		if (t < 0.5f) { t /= 0.5f; return t * t; }
		if (t < 0.8f) { t = (t - 0.65f) / 0.15f; return 1f - 0.25f * (1f - t * t); }
		t = (t - 0.9f) / 0.1f;
		return 1f - 0.06f * (1f - t * t);
	}

	// Plays towards 1 (forward) or 0 from where the tween stands.
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction.
	public void Reset()
	{
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>
	/// Unlike NGUI, whose Begin also clears eventReceiver, callWhenFinished and onFinished, this
	/// stub keeps them when it reuses a tween already on the object, so an earlier callback can
	/// still fire.
	/// </summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.mFactor = 0f;
		tween.mDirection = 1f;
		tween.enabled = true;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		if (duration <= 0f) { tween.OnUpdate(1f, true); tween.enabled = false; }
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// Only a UIWidget or a Renderer's material is tinted here; NGUI's TweenColor also drives the
	/// color of a Light on the object.
	/// </summary>
	Color current
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.color;
			Renderer r = GetComponent<Renderer>();
			return r != null && r.material != null ? r.material.color : Color.white;
		}
		set
		{
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.color = value; return; }
			Renderer r = GetComponent<Renderer>();
			if (r != null && r.material != null) r.material.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		current = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		tween.from = tween.current;
		tween.to = color;
		if (duration <= 0f) { tween.OnUpdate(1f, true); tween.enabled = false; }
		return tween;
	}
}

// Moves its object towards target a little more each frame (exponential approach), then stops and calls back.
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mLastRealTime = -1f;

	void OnEnable() { mLastRealTime = -1f; }

	void Update()
	{
		float delta = UITweener.FrameDelta(ignoreTimeScale, ref mLastRealTime);
		float t = 1f - System.MathF.Exp(-strength * delta);
		Vector3 pos = worldSpace ? transform.position : transform.localPosition;
		pos = pos + (target - pos) * t;
		bool arrived = (target - pos).sqrMagnitude < 1e-6f;
		if (arrived) pos = target;
		if (worldSpace) transform.position = pos; else transform.localPosition = pos;
		if (!arrived) return;
		enabled = false;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}
}
