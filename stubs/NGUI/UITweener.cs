// Stand-in for NGUI's UITweener, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A tween between `from` and `to` over `duration` seconds of game time, after `delay`.
/// It runs while enabled (enabling it plays it in its current direction), samples each frame, and
/// with style Once it ends at the far end: it disables itself, then runs `onFinished` once (a
/// callback may replace or clear the list, or play the tween again). Loop restarts from the
/// beginning; PingPong goes back and forth; neither ends.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>NGUI's older message target, kept as a plain field: the game sets it but names no
	/// message to send, so nothing is sent to it.</summary>
	public GameObject eventReceiver;

	float mFactor = 0f;
	int mDirection = 1;
	bool mStarted = false;
	float mStartTime = 0f;

	protected void Update()
	{
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = Time.time + delay;
		}
		if (Time.time < mStartTime) return;

		// Game time only here: NGUI's default ignoreTimeScale runs tweens and their delay on real
		// time, so a timeScale of 0 freezes this tween but not NGUI's.
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += mDirection * step;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
			else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
			mFactor = Mathf.Clamp01(mFactor);
		}
		else if (duration <= 0f || (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			return;
		}
		Sample(mFactor, false);
	}

	/// <summary>Applies the tween at a factor (0 = from, 1 = to).</summary>
	void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Plays towards `to` (forward) or towards `from`, from where the tween is now.</summary>
	void Play(bool forward)
	{
		mDirection = forward ? 1 : -1;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction (factor 0 forward, 1 reverse),
	/// applies it, and waits `delay` again before moving.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0 ? 1f : 0f;
		Sample(mFactor, false);
	}
}
