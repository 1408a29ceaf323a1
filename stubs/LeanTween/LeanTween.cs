// Stand-in for LeanTween (LeanTween, LTDescr, LeanTweenType), written for Full Blast from its callers; not LeanTween's code.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only linear exists in this stub; LeanTween's own LeanTweenType also offers easing curves such as
/// easeInQuad and easeOutBounce.
/// </summary>
public enum LeanTweenType { linear }

/// <summary>Tweens of transforms and values, advanced every frame on game time (Time.deltaTime)
/// by one hidden MonoBehaviour on a GameObject "~LeanTween" that survives scene loads (and is
/// made again if it is gone). A tween reads its start values when its delay has run out; a tween
/// whose object has been destroyed is dropped.</summary>
public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static LeanTweenRunner runner;

	public static LTDescr moveLocal(GameObject go, Vector3 to, float time) { return Add(go, LTDescr.Kind.MoveLocal, to, time); }

	public static LTDescr scale(GameObject go, Vector3 to, float time) { return Add(go, LTDescr.Kind.Scale, to, time); }

	/// <summary>Turns the local Euler angles to `to`, each axis the short way round.</summary>
	public static LTDescr rotateLocal(GameObject go, Vector3 to, float time) { return Add(go, LTDescr.Kind.RotateLocal, to, time); }

	/// <summary>Turns the world Euler angle Y to `to`, the short way round.</summary>
	public static LTDescr rotateY(GameObject go, float to, float time) { return Add(go, LTDescr.Kind.RotateY, new Vector3(0f, to, 0f), time); }

	/// <summary>Turns the object `add` degrees about its own local `axis`.</summary>
	public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float add, float time)
	{
		LTDescr d = Add(go, LTDescr.Kind.RotateAroundLocal, new Vector3(add, 0f, 0f), time);
		d.axis = axis;
		return d;
	}

	/// <summary>Calls `callback` each frame with a value going from `from` to `to`.</summary>
	public static LTDescr value(GameObject go, Action<Vector3> callback, Vector3 from, Vector3 to, float time)
	{
		LTDescr d = Add(go, LTDescr.Kind.Value, to, time);
		d.from = from;
		d.onUpdateVector3 = callback;
		return d;
	}

	/// <summary>True while the object has a tween that has not ended (a paused one counts).</summary>
	public static bool isTweening(GameObject go)
	{
		foreach (LTDescr d in tweens) if (!d.done && d.target == go) return true;
		return false;
	}

	public static void pause(GameObject go) { foreach (LTDescr d in tweens) if (d.target == go) d.paused = true; }

	public static void resume(GameObject go) { foreach (LTDescr d in tweens) if (d.target == go) d.paused = false; }

	/// <summary>Ends the object's tweens where they stand, without their onComplete.</summary>
	public static void cancel(GameObject go) { foreach (LTDescr d in tweens) if (d.target == go) d.done = true; }

	static LTDescr Add(GameObject go, LTDescr.Kind kind, Vector3 to, float time)
	{
		EnsureRunner();
		LTDescr d = new LTDescr(go, kind, to, time);
		tweens.Add(d);
		return d;
	}

	static void EnsureRunner()
	{
		if (runner != null) return;
		tweens.Clear();		// the runner is destroyed only with its world (Engine.Reset): its tweens went with it
		GameObject go = new GameObject("~LeanTween");
		UnityEngine.Object.DontDestroyOnLoad(go);
		runner = go.AddComponent<LeanTweenRunner>();
	}

	/// <summary>Advances every tween by one frame (tweens made during the step start next frame).</summary>
	internal static void Step(LeanTweenRunner from, float dt)
	{
		if (from != runner) return;
		foreach (LTDescr d in tweens.ToArray()) if (!d.done) d.Update(dt);
		tweens.RemoveAll(d => d.done);
	}
}

/// <summary>The hidden component that drives LeanTween each frame.</summary>
internal class LeanTweenRunner : MonoBehaviour
{
	protected void Update() { LeanTween.Step(this, Time.deltaTime); }
}

/// <summary>One tween; its set* methods configure it and return it for chaining.</summary>
public class LTDescr
{
	internal enum Kind { MoveLocal, Scale, RotateLocal, RotateY, RotateAroundLocal, Value }

	internal readonly GameObject target;
	internal readonly Kind kind;
	internal Vector3 from, to, axis;
	internal Action<Vector3> onUpdateVector3;
	internal bool paused, done;

	readonly float time;
	float delay, passed;
	int loops = 1;			// cycles left to run; -1 runs for ever
	bool pingPong, backwards, started;
	LeanTweenType ease = LeanTweenType.linear;
	Action onComplete;
	Quaternion startRotation;

	internal LTDescr(GameObject go, Kind kind, Vector3 to, float time)
	{
		target = go;
		this.kind = kind;
		this.to = to;
		this.time = time;
	}

	/// <summary>
	/// Because only linear can be passed, every tween in this stub moves at constant speed, unlike
	/// LeanTween with its other ease types.
	/// </summary>
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }

	public LTDescr setDelay(float seconds) { delay = seconds; return this; }

	/// <summary>Runs the tween `count` times over, each time from its start (-1: for ever);
	/// onComplete runs after the last.</summary>
	public LTDescr setRepeat(int count) { loops = count; return this; }

	/// <summary>Goes from start to end and back again, for ever.</summary>
	public LTDescr setLoopPingPong() { pingPong = true; loops = -1; return this; }

	public LTDescr setOnComplete(Action callback) { onComplete = callback; return this; }

	internal void Update(float dt)
	{
		if (target == null) { done = true; return; }
		if (paused) return;
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f) return;
			dt = -delay;
			delay = 0f;
		}
		if (!started) { Begin(); started = true; }

		passed += dt;
		if (time > 0f && passed < time) { Apply(passed / time); return; }

		Apply(1f);
		if (loops == 1 || loops == 0)
		{
			done = true;
			if (onComplete != null) onComplete();
			return;
		}
		if (loops > 1) --loops;
		passed = time > 0f ? passed - time : 0f;
		if (pingPong) backwards = !backwards;
	}

	void Begin()
	{
		Transform t = target.transform;
		switch (kind)
		{
			case Kind.MoveLocal: from = t.localPosition; break;
			case Kind.Scale: from = t.localScale; break;
			case Kind.RotateLocal:
				from = t.localEulerAngles;
				to = new Vector3(ClosestAngle(from.x, to.x), ClosestAngle(from.y, to.y), ClosestAngle(from.z, to.z));
				break;
			case Kind.RotateY:
				from = new Vector3(0f, t.eulerAngles.y, 0f);
				to = new Vector3(0f, ClosestAngle(from.y, to.y), 0f);
				break;
			case Kind.RotateAroundLocal: startRotation = t.localRotation; break;
		}
	}

	/// <summary>The angle equal to `to` (modulo 360) that is nearest to `from`.</summary>
	static float ClosestAngle(float from, float to)
	{
		return from + Mathf.DeltaAngle(from, to);
	}

	static float Ease(LeanTweenType type, float ratio)
	{
		switch (type)
		{
			case LeanTweenType.linear:
			default: return ratio;
		}
	}

	void Apply(float ratio)
	{
		float k = Ease(ease, backwards ? 1f - ratio : ratio);
		Vector3 v = from * (1f - k) + to * k;
		Transform t = target.transform;
		switch (kind)
		{
			case Kind.MoveLocal: t.localPosition = v; break;
			case Kind.Scale: t.localScale = v; break;
			case Kind.RotateLocal: t.localEulerAngles = v; break;
			case Kind.RotateY: { Vector3 e = t.eulerAngles; t.eulerAngles = new Vector3(e.x, v.y, e.z); break; }
			case Kind.RotateAroundLocal: t.localRotation = startRotation * Quaternion.AngleAxis(to.x * k, axis); break;
			case Kind.Value: if (onUpdateVector3 != null) onUpdateVector3(v); break;
		}
	}
}
