/*
 * Holds one achievement's progress as a serializable record: its id, how many calls unlock it, the
 * calls so far, and local and online unlock flags.
 */
using UnityEngine;
using System;

[Serializable]
public class AchievementsOffline {
	
	public string theID = string.Empty;
	public int numTimesToUnlock;
	public int numTimesCalled;
	public bool unlocked;
	public bool unlockedOnline;

	/// <summary>
	/// The display text and image path are left out of XML serialization, so only progress fields
	/// are stored.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore]
	public string theTitle =string.Empty;
	[System.Xml.Serialization.XmlIgnore]
	public string theDescription =string.Empty;
	[System.Xml.Serialization.XmlIgnore]
	public string theImagePath =string.Empty;
}
