using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's toggle that shows one object when on and another when off.
/// A click flips it; a new value runs the onChange callbacks with UIToggle2Objects.current set.
/// </summary>
public class UIToggle2Objects : MonoBehaviour
{
	public static UIToggle2Objects current;

	public GameObject onObject;
	public GameObject offObject;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mValue;

	public bool value
	{
		get
		{
			return mValue;
		}
		set
		{
			if (mValue != value)
			{
				Set(value);
			}
		}
	}

	void Start()
	{
		UpdateObjects();
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	private void Set(bool state)
	{
		mValue = state;
		UpdateObjects();

		UIToggle2Objects previous = current;
		current = this;
		EventDelegate.Execute(onChange);
		current = previous;
	}

	private void UpdateObjects()
	{
		if (onObject != null)
		{
			onObject.SetActive(mValue);
		}
		if (offObject != null)
		{
			offObject.SetActive(!mValue);
		}
	}
}
