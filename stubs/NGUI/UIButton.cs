// Stand-in for NGUI's UIButton, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A clickable control: a click (SendMessage("OnClick") on its object) runs `onClick`
/// with `current` set to the button.</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	protected void OnClick()
	{
		if (!enabled) return;
		UIButton before = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = before; }
	}
}
