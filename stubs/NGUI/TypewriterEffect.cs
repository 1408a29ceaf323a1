// Stand-in for NGUI's TypewriterEffect, written for Full Blast from its callers; not NGUI's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Reveals the text of the UILabel on its object one character at a time, `charsPerSecond`
/// characters per second of game time: it keeps the full text and gives the label a growing
/// prefix of it. ResetToBeginning starts it (and enables it), taking the label's text as the full
/// text; when the whole text shows (or on Finish) it runs `onFinished` once.
/// Being enabled in a scene does not start it: every caller starts it with ResetToBeginning, and
/// a run at load would fire onFinished (the game-over callback) before any game over.</summary>
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel mLabel;
	string mFullText = "";
	string mShown;			// what this effect last gave the label
	int mOffset;
	float mNextChar;
	bool mActive;

	/// <summary>True while the text is being revealed.</summary>
	public bool isActive { get { return mActive; } }

	/// <summary>Starts revealing again from the first character.</summary>
	public void ResetToBeginning()
	{
		Begin();
		enabled = true;
	}

	/// <summary>Shows the whole text at once and ends the effect (running onFinished if it was revealing).</summary>
	public void Finish()
	{
		if (!mActive) return;
		Show(mFullText.Length);
		End();
	}

	void Begin()
	{
		if (mLabel == null) mLabel = GetComponent<UILabel>();
		if (mLabel == null) return;
		// The label still showing our prefix means nobody gave it new text: keep the full text.
		if (mShown == null || mLabel.text != mShown) mFullText = mLabel.text;
		mOffset = 0;
		mNextChar = Time.time;
		mActive = true;
		Show(0);
	}

	protected void Update()
	{
		if (!mActive || mLabel == null) return;
		if (mLabel.text != mShown) { mFullText = mLabel.text; mOffset = Mathf.Min(mOffset, mFullText.Length); }
		float interval = 1f / Mathf.Max(1, charsPerSecond);
		int offset = mOffset;
		while (offset < mFullText.Length && Time.time >= mNextChar)
		{
			++offset;
			mNextChar += interval;
		}
		if (offset != mOffset) Show(offset);
		if (mOffset >= mFullText.Length) End();
	}

	void Show(int length)
	{
		mOffset = length;
		mShown = mFullText.Substring(0, length);
		mLabel.text = mShown;
	}

	void End()
	{
		mActive = false;
		EventDelegate.Execute(onFinished);
	}
}
