// Stand-in for NGUI's UISlider, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A slider (or progress bar) with a value from 0 to 1, snapped to `numberOfSteps` evenly
/// spaced values when that is above 1. Each change of `value` runs `onChange` with `current` set,
/// while the slider is active and enabled; a value given while inactive is kept silently.</summary>
public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == mValue) return;
			mValue = v;
			if (!enabled || !gameObject.activeInHierarchy) return;
			UISlider before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
}
