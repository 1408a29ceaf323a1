// Stand-in for NGUI's TweenPosition, TweenScale, TweenRotation and TweenAlpha, written for Full Blast from their callers; not NGUI's code.
using UnityEngine;

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the object's local rotation, interpolating the Euler angles `from` to `to`
/// (so 160 to 210 degrees turns through 185, and 0 to 270 turns three quarters of a turn).</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
	}
}

/// <summary>Tweens the alpha of the UIWidget or UIPanel on its object (or else the first one
/// among its children).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (mRect == null) mRect = GetComponent<UIRect>();
		if (mRect == null) mRect = GetComponentInChildren<UIRect>();
		if (mRect != null) mRect.alpha = from * (1f - factor) + to * factor;
	}
}
