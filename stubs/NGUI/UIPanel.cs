// Stand-in for NGUI's UIPanel and UITable, written for Full Blast from their callers; not NGUI's code.
using UnityEngine;

/// <summary>A group of widgets drawn together; its alpha fades the whole group.</summary>
public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}

/// <summary>Lays out its children in a grid; the game only holds a reference to one.</summary>
public class UITable : MonoBehaviour
{
}
