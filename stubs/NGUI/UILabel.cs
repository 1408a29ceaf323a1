// Stand-in for NGUI's UILabel, written for Full Blast from its callers; not NGUI's code.
using UnityEngine;

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>The [url=...] link under a world position. Nothing is drawn in this stand-in, so no
	/// glyph is at any position and there is never a link to return.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		return null;
	}
}
