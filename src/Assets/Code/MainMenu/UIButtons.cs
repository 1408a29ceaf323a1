using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's button: on a click it runs its onClick callbacks with UIButtons.current set to itself,
/// so they can read the value it sends (the level buttons send their level number).
/// </summary>
public class UIButtons : MonoBehaviour
{
	public static UIButtons current;

	public int valueToSend;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (current == null && enabled)
		{
			current = this;
			EventDelegate.Execute(onClick);
			current = null;
		}
	}
}
