using UnityEngine;

// sprite sheet animation: the material of a renderer shows one tile of its texture at a time
public class AnimationSpriteSheets
{
	private GameObject animatedGO;
	private Material sheetMaterial;
	private int tilesX;
	private int tilesY;
	private int totalFrames;
	private float framesPerSecond;
	private bool stopAtEnd;
	private float startTime;
	private int currentFrame = -1;
	private Vector2 tileSize;

	public void InitAnimation(GameObject go, Renderer rend, int _tilesX, int _tilesY, float fps, bool _stopAtEnd)
	{
		animatedGO = go;
		// At least one tile per axis keeps tileSize finite and the modulo in SetFrame away from
		// zero.
		tilesX = Mathf.Max(1, _tilesX);
		tilesY = Mathf.Max(1, _tilesY);
		totalFrames = tilesX * tilesY;
		framesPerSecond = fps;
		stopAtEnd = _stopAtEnd;
		tileSize = new Vector2(1.0f / tilesX, 1.0f / tilesY);
		if (rend != null)
		{
			// Renderer.material gives this renderer its own copy; DestroyAnimation destroys that
			// copy.
			sheetMaterial = rend.material;
			sheetMaterial.mainTextureScale = tileSize;
		}
		ResetAnimation();
	}

	// start again from the first tile
	public void ResetAnimation()
	{
		startTime = Time.time;
		currentFrame = -1;
		SetFrame(0);
	}

	public void UpdateAnimation()
	{
		int frame = (int)((Time.time - startTime) * framesPerSecond);
		if (frame >= totalFrames)
		{
			if (stopAtEnd)
			{
				frame = totalFrames - 1;
			}
			else
			{
				frame = frame % totalFrames;
			}
		}
		SetFrame(frame);
	}

	public void DestroyAnimation()
	{
		animatedGO = null;
		Object.Destroy(sheetMaterial);
		sheetMaterial = null;
	}

	// tiles are read left to right, top to bottom
	private void SetFrame(int frame)
	{
		if (frame == currentFrame)
		{
			return;
		}
		currentFrame = frame;
		if (sheetMaterial != null)
		{
			int u = frame % tilesX;
			int v = frame / tilesX;
			// Texture V starts at the bottom, so row 0 is the top row. In a 4 by 2 sheet, frame 5
			// gives u 1, v 1 and offset (0.25, 0).
			sheetMaterial.mainTextureOffset = new Vector2(u * tileSize.x, 1.0f - tileSize.y - v * tileSize.y);
		}
	}
}
