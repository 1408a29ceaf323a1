// Stand-in for NGUI's UIToggle, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A checkbox, or a radio button when `group` is not 0: turning one of a group on turns
/// the others of that group off, and a click on the one that is on leaves it on. Each change of
/// `value` (by a click or by code) runs `onChange` with `current` set, while the toggle is active
/// and enabled; a value given while inactive (as a scene sets it) is kept silently.</summary>
public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	/// <summary>The enabled toggles, searched for the other members of a group.</summary>
	static readonly List<UIToggle> active = new List<UIToggle>();

	public int group = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (value == mValue) return;
			if (!value && group != 0) return;	// a radio button only goes off when another one goes on
			Set(value);
		}
	}

	protected void OnEnable() { if (!active.Contains(this)) active.Add(this); }

	protected void OnDisable() { active.Remove(this); }

	protected void OnClick()
	{
		if (enabled) value = !mValue;
	}

	void Set(bool state)
	{
		if (state && group != 0)
		{
			active.RemoveAll(t => t == null);
			foreach (UIToggle other in active.ToArray())
				if (other != this && other.group == group && other.mValue) other.Set(false);
		}
		mValue = state;
		if (!enabled || !gameObject.activeInHierarchy) return;
		UIToggle before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}
}
