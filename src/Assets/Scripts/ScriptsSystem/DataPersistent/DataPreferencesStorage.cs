/*
 * Holds the player's saved preferences: quality, unlocked level, language, audio toggles, touch
 * and slider sensitivity, the platform services flag, control type, difficulty and offline
 * achievements. GetObjectData writes each field into a SerializationInfo under a string key, and
 * the two-argument constructor reads every field back under the same key, so the two methods must
 * stay in step. The parameterless constructor leaves the field initializers' defaults in place.
 */
using System.Collections.Generic;

/// <summary>
/// Data preferences storage.
/// It will serialize the Player's preferences
/// </summary>
using UnityEngine;
using System;
using System.Runtime.Serialization;

[Serializable]
public class DataPreferencesStorage
{
	public float sliderQuality;
	public int levelUnlocked;
	/// <summary>
	/// A fresh instance starts at _NONE; the deserializing constructor overwrites it with the
	/// stored value.
	/// </summary>
	public LanguageType globalLanguage = LanguageType._NONE;
	public bool musicEnabled = true;
	public bool soundEnabled = true;
	public float sensitivityTouchValue = 0.3f;
	public float sliderSensitivityValue = 0.3f;
	public bool enableGamecenterPlayServices = true;
	public ControlType typeOfControls = ControlType.Touches;
	public _DifficultyMode difficultyMode = _DifficultyMode.Normal;
	public List<AchievementsOffline> achievementsOffLineList = new List<AchievementsOffline>();

	/// <summary>
	/// Initializes a new instance of the <see cref="DataPreferencesStorage"/> class.
	/// </summary>
	public DataPreferencesStorage()
	{
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="DataPreferencesStorage"/> class.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="ctxt">Ctxt.</param>
	public DataPreferencesStorage(SerializationInfo info, StreamingContext ctxt)
	{
		// Each read uses the key GetObjectData writes. GetValue returns object, hence the casts,
		// and it throws SerializationException when a key is absent, so data saved without one of
		// these keys fails to load.
		this.globalLanguage = (LanguageType)info.GetValue("GlobalLanguage",typeof(LanguageType));
		this.musicEnabled = (bool)info.GetValue("MusicEnabled",typeof(bool));
		this.soundEnabled = (bool)info.GetValue("SoundEnabled",typeof(bool));
		// The key Sensitivity maps to the touch value, which is kept apart from SliderSensitivity
		// on the next line.
		this.sensitivityTouchValue = (float)info.GetValue("Sensitivity",typeof(float));
		this.sliderSensitivityValue = (float)info.GetValue("SliderSensitivity",typeof(float));
		this.sliderQuality = (float)info.GetValue("SliderQuality",typeof(float));
		this.enableGamecenterPlayServices = (bool)info.GetValue("EnableGamecenterPlayServices",typeof(bool));
		this.typeOfControls = (ControlType)info.GetValue("ControlType", typeof(ControlType));
		this.difficultyMode = (_DifficultyMode)info.GetValue("Difficulty",typeof(_DifficultyMode));
		this.levelUnlocked = (int)info.GetValue("LevelUnlocked",typeof(int));
		// The stored list replaces the empty list created by the field initializer.
		this.achievementsOffLineList = (List<AchievementsOffline>)info.GetValue("AchievementsOffLine",typeof(List<AchievementsOffline>));
	}

	/// <summary>
	/// Gets the object data.
	/// </summary>
	/// <param name="info">Info.</param>
	/// <param name="ctxt">Ctxt.</param>
	public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
	{
		// Lookup is by name, so write order need not match read order, but renaming a key here
		// breaks reading older saved data.
		info.AddValue("GlobalLanguage",this.globalLanguage);
		info.AddValue("MusicEnabled",this.musicEnabled);
		info.AddValue("SoundEnabled",this.soundEnabled);
		info.AddValue("Sensitivity",this.sensitivityTouchValue);
		info.AddValue("SliderSensitivity",this.sliderSensitivityValue);
		info.AddValue("SliderQuality",this.sliderQuality);
		info.AddValue("EnableGamecenterPlayServices",this.enableGamecenterPlayServices);
		info.AddValue("ControlType", this.typeOfControls);
		info.AddValue("Difficulty",this.difficultyMode);
		info.AddValue("LevelUnlocked",this.levelUnlocked);
		info.AddValue("AchievementsOffLine",this.achievementsOffLineList);
	}
}
