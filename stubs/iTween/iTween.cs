// Stand-in for the iTween plug-in: MoveTo (to a point or along a path) and PunchScale animate the target over frames and send their callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInOutSine }

	public enum LoopType { none, loop, pingPong }

	internal string type;
	Hashtable args;
	float duration, delayLeft, elapsed;
	bool running, reversed;
	EaseType ease;
	LoopType loop;
	bool isLocal, ignoreTimeScale;
	Vector3[] points;
	Vector3 startScale, punchAmount;
	Vector3 startEuler;

	public static Hashtable Hash(params object[] keysAndValues)
	{
		var hash = new Hashtable();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			hash[keysAndValues[i]] = keysAndValues[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, "punchscale", args); }

	public static void DrawPathGizmos(Vector3[] path, Color color)
	{
		Gizmos.color = color;
		for (int i = 0; i + 1 < path.Length; i++)
			Gizmos.DrawLine(path[i], path[i + 1]);
	}

	internal static void Stop(GameObject target, string type)
	{
		if (target == null) return;
		foreach (var tween in target.GetComponents<iTween>())
			if (tween.type == type) Destroy(tween);
	}

	static void Launch(GameObject target, string type, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween.type = type;
		tween.args = new Hashtable(args);
		tween.duration = Float("time", 1f, args);
		tween.delayLeft = Float("delay", 0f, args);
		// When no ease type is given, this stub uses easeOutQuad; iTween's own default is
		// easeOutExpo, which this stub's EaseType does not define.
		tween.ease = args["easetype"] is EaseType e ? e : EaseType.easeOutQuad;
		tween.loop = args["looptype"] is LoopType l ? l : LoopType.none;
		tween.isLocal = args["islocal"] is bool local && local;
		tween.ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
	}

	static float Float(string key, float fallback, Hashtable args)
	{
		return args.Contains(key) && args[key] != null ? Convert.ToSingle(args[key]) : fallback;
	}

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!running)
		{
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			Begin();
			return;
		}
		elapsed += dt;
		float p = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		Apply(reversed ? 1f - p : p, dt);
		if (p >= 1f) Complete();
	}

	void Begin()
	{
		foreach (var other in GetComponents<iTween>())
			if (other != this && other.type == type && other.running) Destroy(other);
		running = true;
		startEuler = transform.eulerAngles;
		if (type == "move")
		{
			Vector3 start = isLocal ? transform.localPosition : transform.position;
			var list = new List<Vector3>();
			if (args["path"] is Vector3[] path && path.Length > 0)
			{
				if (!(args["movetopath"] is bool toPath) || toPath) list.Add(start);
				list.AddRange(path);
			}
			else
			{
				list.Add(start);
				list.Add(args["position"] is Vector3 end ? end : start);
			}
			points = list.ToArray();
			if (args.Contains("speed"))
			{
				float speed = Float("speed", 0f, args);
				duration = speed > 0f ? PathLength(points) / speed : 0f;
			}
		}
		else
		{
			startScale = transform.localScale;
			punchAmount = args["amount"] is Vector3 amount ? amount : Vector3.zero;
		}
		Callback("onstart");
	}

	void Apply(float p, float dt)
	{
		if (type == "move")
		{
			float t = Ease(p);
			// iTween moves along a Catmull-Rom curve through the path points; this stub's
			// positions lie on the straight lines between them, so corners are sharp.
			Vector3 position = PointOnPath(points, t);
			if (isLocal) transform.localPosition = position; else transform.position = position;
			Orient(t, dt);
		}
		else
		{
			float punch = p <= 0f || p >= 1f ? 0f : Mathf.Sin(p * Mathf.PI * 4f) * (1f - p);
			transform.localScale = startScale + punchAmount * punch;
		}
	}

	void Orient(float t, float dt)
	{
		bool hasLook = args.Contains("looktarget");
		bool orientToPath = args["orienttopath"] is bool o && o;
		if (!hasLook && !orientToPath) return;
		Vector3 look;
		if (hasLook && args["looktarget"] is Vector3 lookTarget)
			look = lookTarget;
		else if (orientToPath)
		{
			float ahead = Float("lookahead", 0.05f, args);
			look = PointOnPath(points, Mathf.Clamp01(t + (reversed ? -ahead : ahead)));
			if (isLocal && transform.parent != null) look = transform.parent.TransformPoint(look);
		}
		else return;
		Vector3 direction = look - transform.position;
		if (direction.sqrMagnitude < 1e-8f) return;
		Quaternion wanted = Quaternion.LookRotation(direction);
		float lookTime = Float("looktime", 0f, args);
		Quaternion rotation = lookTime > 0f ? Quaternion.Slerp(transform.rotation, wanted, dt / lookTime) : wanted;
		string axis = args["axis"] as string;
		if (!string.IsNullOrEmpty(axis))
		{
			Vector3 e = rotation.eulerAngles;
			rotation = Quaternion.Euler(axis.Contains("x") ? e.x : startEuler.x,
				axis.Contains("y") ? e.y : startEuler.y, axis.Contains("z") ? e.z : startEuler.z);
		}
		transform.rotation = rotation;
	}

	void Complete()
	{
		if (loop == LoopType.none)
		{
			Destroy(this);
			running = false;
		}
		else
		{
			elapsed = 0f;
			if (loop == LoopType.pingPong) reversed = !reversed;
			else Apply(0f, 0f);
		}
		Callback("oncomplete");
	}

	void Callback(string key)
	{
		if (!(args[key] is string method) || string.IsNullOrEmpty(method)) return;
		var target = args[key + "target"] as GameObject ?? gameObject;
		if (args.Contains(key + "params"))
			target.SendMessage(method, args[key + "params"], SendMessageOptions.DontRequireReceiver);
		else
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	float Ease(float p)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return p * p;
			case EaseType.easeOutQuad: return p * (2f - p);
			case EaseType.easeInOutQuad: return p < 0.5f ? 2f * p * p : -1f + (4f - 2f * p) * p;
			case EaseType.easeInOutSine: return 0.5f - 0.5f * Mathf.Cos(p * Mathf.PI);
			default: return p;
		}
	}

	static float PathLength(Vector3[] path)
	{
		float length = 0f;
		for (int i = 0; i + 1 < path.Length; i++) length += Vector3.Distance(path[i], path[i + 1]);
		return length;
	}

	// Point at a fraction of the path's length, along its straight segments.
	static Vector3 PointOnPath(Vector3[] path, float fraction)
	{
		if (path.Length == 1) return path[0];
		float left = PathLength(path) * Mathf.Clamp01(fraction);
		for (int i = 0; i + 1 < path.Length; i++)
		{
			float segment = Vector3.Distance(path[i], path[i + 1]);
			if (left <= segment && segment > 0f) return Vector3.Lerp(path[i], path[i + 1], left / segment);
			left -= segment;
		}
		return path[path.Length - 1];
	}
}
