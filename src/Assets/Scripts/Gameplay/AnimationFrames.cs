using UnityEngine;

// frame by frame animation of a sprite: each frame is a texture shown on this object's material
public class AnimationFrames : MonoBehaviour
{
	public Texture[] frames;				// the frames, in order
	public float framesPerSecond = 25f;
	public bool loop = false;				// start again after the last frame, or hide the sprite

	private Transform tr;
	private Renderer frameRenderer;
	private int currentFrame;
	private float frameTime;
	private bool isPlaying;

	void Awake()
	{
		tr = transform;
		// Awake resolves the renderer once; every later use checks it for null, so an object
		// without a renderer just never shows frames.
		frameRenderer = renderer;
		// Restarting in Awake shows the first frame and enables the renderer before the first
		// Update.
		Restart();
	}

	void OnDestroy()
	{
		frames = null;
		frameRenderer = null;
	}

	// play from the first frame, facing the camera
	public void ResetAnimation()
	{
		Camera cam = Camera.main;
		if (cam != null)
		{
			Transform camTr = cam.transform;
			// The sprite takes the camera's forward and up directions, so it faces the same way as
			// the camera and is not tilted relative to it.
			tr.LookAt(tr.position + camTr.rotation * Vector3.forward, camTr.rotation * Vector3.up);
		}
		Restart();
	}

	// play from the first frame, keeping the rotation
	public void ResetAnimationWithoutCameraLook()
	{
		Restart();
	}

	private void Restart()
	{
		currentFrame = 0;
		frameTime = 0f;
		isPlaying = true;
		if (frameRenderer != null)
		{
			frameRenderer.enabled = true;
		}
		ShowFrame();
	}

	void Update()
	{
		if (!isPlaying || frames == null || frames.Length == 0)
		{
			return;
		}
		frameTime += Time.deltaTime;
		// The frame index comes from total elapsed time, not from a per-frame step, so slow frames
		// skip images instead of slowing the animation: 0.13 s at 25 fps gives frame 3.
		int frame = (int)(frameTime * framesPerSecond);
		if (frame >= frames.Length)
		{
			if (loop)
			{
				// frameTime keeps growing while looping, so the index wraps: 10 frames, 1.1 s at
				// 25 fps gives 27, shown as frame 7.
				frame = frame % frames.Length;
			}
			else
			{
				// A non-looping animation stops and hides its renderer after the last frame; only
				// a Reset call shows it again.
				isPlaying = false;
				if (frameRenderer != null)
				{
					frameRenderer.enabled = false;
				}
				return;
			}
		}
		// The texture is assigned only when the index changes, not on every Update.
		if (frame != currentFrame)
		{
			currentFrame = frame;
			ShowFrame();
		}
	}

	private void ShowFrame()
	{
		// The bound check also covers a frames array replaced by a shorter one after currentFrame
		// was set.
		if (frameRenderer != null && frames != null && currentFrame < frames.Length)
		{
			// Renderer.material gives this object its own material instance, so other objects
			// sharing the material keep their texture.
			frameRenderer.material.mainTexture = frames[currentFrame];
		}
	}
}
