// Stand-in for NGUI's UIPopupList, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A drop-down list of `items`; `value` is the chosen item. Each change of `value` runs
/// `onChange` with `current` set, while the list is active and enabled.</summary>
public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	string mValue;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == mValue) return;
			mValue = value;
			if (!enabled || !gameObject.activeInHierarchy) return;
			UIPopupList before = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = before; }
		}
	}
}
