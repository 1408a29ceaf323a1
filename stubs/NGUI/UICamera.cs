// Stand-in for NGUI's UICamera and NGUITools, written for Full Blast from their callers; not NGUI's code.
using UnityEngine;

/// <summary>NGUI's event camera. Its statics describe the last UI touch; the start that delivers
/// clicks and touches may set them (nothing is drawn, so nothing here hit-tests widgets).</summary>
public class UICamera : MonoBehaviour
{
	/// <summary>The last raycast hit of a UI touch or click.</summary>
	public static RaycastHit lastHit;

	/// <summary>True while the touch or mouse is over a UI element.</summary>
	public static bool isOverUI;
}

public static class NGUITools
{
	/// <summary>Activates or deactivates the object. Activating, as NGUI does, also activates its
	/// children when none of them is active (recursively), so a hierarchy saved all-inactive comes on whole.</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (!state) { go.SetActive(false); return; }
		Activate(go.transform);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; ++i)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
	}
}
