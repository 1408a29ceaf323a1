// Stand-in for NGUI's UISprite and UITexture, written for Full Blast from their callers; not NGUI's code.

/// <summary>A widget that draws one sprite of an atlas, named by `spriteName`.</summary>
public class UISprite : UIWidget
{
	public string spriteName;
}

/// <summary>A widget that draws a whole texture (the game only holds a reference to one).</summary>
public class UITexture : UIWidget
{
}
