// Stand-in for NGUI's UIRect and UIWidget, written for Full Blast from its callers; not NGUI's code.
using UnityEngine;

/// <summary>Anything NGUI lays out: it has an alpha and four edge anchors.</summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>An edge anchor. There is no screen layout in this stand-in: the game only clears
	/// `target` to stop a widget following its anchor, so the anchor only records it.</summary>
	public class AnchorPoint
	{
		public Transform target;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }
}

/// <summary>A drawn UI element: colour and alpha; `enabled` shows or hides it.</summary>
public class UIWidget : UIRect
{
	public Color color = Color.white;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = Mathf.Clamp01(value); }
	}
}
