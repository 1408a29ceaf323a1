/*
 * Holds one LoadDialogs instance that keeps the game's speech dialog data.
 */
using UnityEngine;

public class LevelSpeechDialogs{
	//dialog Text
	public LoadDialogs gameDialogs = new LoadDialogs();
}
