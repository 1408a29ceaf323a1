// Stand-in for the iCade input plug-in (iCadeInput), written for Full Blast from its callers; not the plug-in's code.
using UnityEngine;

/// <summary>The iCade arcade cabinet types keys: its joystick is w (up), a (left), s (down) and
/// d (right), its buttons are character keys. Read from Unity's Input, only while activated.</summary>
public static class iCadeInput
{
	static bool active;

	public static void Activate(bool state) { active = state; }

	/// <summary>"HORIZONTAL" (a = -1, d = +1) or "VERTICAL" (s = -1, w = +1); 0 for none or both.</summary>
	public static float GetAxis(string axis)
	{
		if (!active) return 0f;
		switch (axis)
		{
			case "HORIZONTAL": return Direction("a", "d");
			case "VERTICAL": return Direction("s", "w");
			default: return 0f;
		}
	}

	/// <summary>True in the frame the button's key goes down ('h' is the key "h").</summary>
	public static bool GetButtonDown(char button)
	{
		return active && Input.GetKeyDown(button.ToString());
	}

	static float Direction(string negative, string positive)
	{
		return (Input.GetKey(positive) ? 1f : 0f) - (Input.GetKey(negative) ? 1f : 0f);
	}
}
