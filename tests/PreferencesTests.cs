/*
 * Checks that preferences survive a save and load through SaveData, that the first-run language
 * comes from the LANG variable, and that LanguageManager falls back to English.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>The rules the menu rests on: the saved preferences and the choice of language.</summary>
public class PreferencesTests : Harness
{
	[Fact]
	public void PreferencesRoundTripAndAbsentFileGivesNull()
	{
		// Before the Save in this test, loading the file is expected to give null.
		Assert.Null(SaveData.Load("OptionsPreferences.data", typeof(DataPreferencesStorage)));
		DataPreferencesStorage saved = new DataPreferencesStorage();
		saved.levelUnlocked = 5;
		saved.globalLanguage = LanguageType._DEUTSCH;
		saved.typeOfControls = ControlType.iCade;
		saved.difficultyMode = _DifficultyMode.Easy;
		saved.musicEnabled = false;
		saved.sliderQuality = 0.5f;
		// One offline achievement is added so the list's length can be checked after the load.
		saved.achievementsOffLineList.Add(new AchievementsOffline());
		SaveData.Save(saved, "OptionsPreferences.data");
		DataPreferencesStorage loaded = (DataPreferencesStorage)SaveData.Load("OptionsPreferences.data", typeof(DataPreferencesStorage));
		Assert.Equal(5, loaded.levelUnlocked);
		Assert.Equal(LanguageType._DEUTSCH, loaded.globalLanguage);
		Assert.Equal(ControlType.iCade, loaded.typeOfControls);
		Assert.Equal(_DifficultyMode.Easy, loaded.difficultyMode);
		Assert.False(loaded.musicEnabled);
		Assert.Equal(0.5f, loaded.sliderQuality);
		Assert.Single(loaded.achievementsOffLineList);
	}

	[Theory]
	[InlineData("es_ES.UTF-8", LanguageType._SPANISH)]
	[InlineData("ca_ES.UTF-8", LanguageType._CATALAN)]
	[InlineData("fr_FR.UTF-8", LanguageType._ENGLISH)]
	public void FirstRunTakesTheMachineLanguageElseEnglish(string machine, LanguageType expected)
	{
		// LANG is set before Boot, since the first run reads the machine language; fr_FR is
		// expected to fall back to English.
		Environment.SetEnvironmentVariable("LANG", machine);
		Boot("wait 1.5");
		Assert.Equal(expected, RootGameManager.instance.globalLanguage);
	}

	[Fact]
	public void AMissingTranslationFallsBackToEnglish()
	{
		LanguageManager french = new LanguageManager();
		french.ReadJsonFileWithStrings("Menu", LanguageType._FRENCH);
		// French has no tapToPlay string, so the English one is expected.
		Assert.Equal("Tap to play", french.TextStrings["tapToPlay"]);
	}
}
