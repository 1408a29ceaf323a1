/*
 * Drives the launcher and main menu by script: each test calls Boot with command strings ("wait",
 * "show", "click", "set", "key") and checks the text it returns and the state left in
 * RootGameManager.instance and other singletons. Play carries on in the same run with more
 * commands. Tests that call Boot a second time check what lasts across a restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The launcher and the main menu: one test a job, through the scenes the start builds.</summary>
public class MenuTests : Harness
{
	/// <summary>
	/// Puts ToLevelList's commands first, so Then("show", "x") is the steps to the level list, then
	/// "show", then "x".
	/// </summary>
	string[] Then(params string[] more)
	{
		return ToLevelList.Concat(more).ToArray();
	}

	[Fact]
	public void BootLoadsDefaultsAndShowsTheMenuInTheMachineLanguage()
	{
		// The show after 0.5 s and the one after 2 s in all make the output that must hold both
		// the launcher heading and the MainMenu scene.
		string output = Boot("wait 0.5", "show", "wait 1.5", "show");
		Assert.Contains("== Launcher", output);
		Assert.Contains("[scene] MainMenu", output);
		// With no saved data found, the defaults apply, so the language is English and the menu
		// label is in English.
		Assert.True(RootGameManager.instance.noDataFound);
		Assert.Equal(LanguageType._ENGLISH, RootGameManager.instance.globalLanguage);
		Assert.Contains("tapPlayLbl: \"Tap to play\"", output);
	}

	[Fact]
	public void TapToPlayListsTheLevelsWithOnlyUnlockedOnesOpen()
	{
		string output = Boot(Then("show"));
		// All twelve level buttons carry their label, but the lock is checked only at the ends:
		// absent on Level1, present on Level12.
		for (int i = 1; i <= 12; i++)
		{
			Assert.Contains("Level" + i + "/Label: \"Level " + i + "\"", output);
		}
		Assert.DoesNotContain("Level1/LockSprite", output);
		Assert.Contains("Level12/LockSprite [lock]", output);
	}

	[Fact]
	public void AnUnlockedLevelLoadsTheGameAndALockedOneSaysSo()
	{
		// Level2 is still locked after a fresh boot, so clicking it brings up the popup instead of
		// loading.
		string output = Boot(Then("click Level2", "show"));
		Assert.Contains("popupInfoLbl: \"Complete the previous levels first.\"", output);
		// At 3.05 s the loading screen is fully opaque; only after 1.5 s more has gameScene
		// loaded.
		output = Play("click Level1", "wait 3.05");
		Assert.Equal(1.0f, GameObject.FindWithTag("LoadingScreen").GetComponent<UIPanel>().alpha);
		output = Play("wait 1.5");
		Assert.Contains("[scene] gameScene", output);
		// Level1 maps to level number 0.
		Assert.Equal(0, RootGameManager.instance.currentLevelNumber);
	}

	[Fact]
	public void ControlsAreSavedOnCloseAndLoadedOnTheNextStart()
	{
		// The controls are only kept once ButtonCloseControls is clicked; the second Boot then has
		// to load them back.
		Boot(Then("click ButtonControls", "wait 1", "set joystickControlToggle on", "set sliderSensibility 0.5", "click ButtonCloseControls", "wait 1"));
		Assert.Equal(ControlType.Joystick, RootGameManager.instance._controls);
		string output = Boot(Then("click ButtonControls", "wait 1", "show"));
		Assert.Equal(ControlType.Joystick, RootGameManager.instance._controls);
		Assert.Contains("joystickControlToggle (on)", output);
		Assert.Contains("touchesControlToggle (off)", output);
		Assert.Contains("sliderSensibility (0.5)", output);
	}

	[Fact]
	public void OptionsChangeSoundQualityDifficultyLanguageAndPlayGames()
	{
		string output = Boot(Then("click ButtonOptions", "wait 1", "show"));
		Assert.Contains("playing: menuMusic", output);
		// Quality slider 0 is expected to give a texture limit of 2, and difficulty slider 1 Hard
		// mode.
		output = Play("set enableMusicToggle off", "set sliderQuality 0", "set sliderDifficulty 1", "set languageList Spanish", "click ButtonPlayGames", "show");
		Assert.DoesNotContain("playing: menuMusic", output);
		Assert.Equal(2, QualitySettings.masterTextureLimit);
		Assert.Equal(_DifficultyMode.Hard, RootGameManager.instance.difficultyMode);
		Assert.Contains("titleOptions: \"Opciones\"", output);
		Assert.Contains("[PlayGames] Signed out", output);
		Assert.Contains("loginPlayServicesButtonLabel: \"Play Games: conectar\"", output);
		output = Play("set enableMusicToggle on", "click ButtonCloseOptions", "wait 1", "show");
		Assert.Contains("playing: menuMusic", output);
		Assert.Contains("levelTitleLbl: \"Elige nivel\"", output);
		// A bare boot with only a wait shows that language and difficulty were kept.
		output = Boot("wait 2");
		Assert.Equal(LanguageType._SPANISH, RootGameManager.instance.globalLanguage);
		Assert.Equal(_DifficultyMode.Hard, RootGameManager.instance.difficultyMode);
	}

	[Fact]
	public void ScoresAndAchievementsShowThePlayGamesLists()
	{
		string output = Boot(Then("click ButtonScores", "click ButtonAchievements"));
		Assert.Contains("[PlayGames] Leaderboards: no scores", output);
		Assert.Contains("[PlayGames] Achievements: none unlocked", output);
		AchievementsAndLeaderBoardsManager achievements = AchievementsAndLeaderBoardsManager.instance;
		// Achievements 1 to 3 are expected to map, in order, to the three ids checked below, each
		// unlocked after the waits.
		achievements.CheckForAchievementCompletion(1);
		Play("wait 1");
		achievements.CheckForAchievementCompletion(2);
		Play("wait 1");
		achievements.CheckForAchievementCompletion(3);
		output = Play("wait 30", "click ButtonAchievements");
		foreach (string id in new[] { "achievement_social_share", "achievement_boss_no_megabomb", "achievement_all_powerups" })
		{
			Assert.Contains("[PlayGames] Achievement " + id + ": unlocked", output);
		}
		// Signing out and back in three times must not repeat the achievement: only one line for
		// achievement_social_share may appear.
		output = Play("click ButtonOptions", "wait 1", "click ButtonPlayGames", "click ButtonAchievements", "click ButtonPlayGames", "click ButtonPlayGames");
		Assert.Single(output.Split('\n'), line => line.StartsWith("[PlayGames] Achievement achievement_social_share"));
	}

	[Fact]
	public void SocialButtonsLogInThenWarn()
	{
		string output = Boot(Then("click ButtonOptions", "wait 1", "show"));
		Assert.DoesNotContain("facebookCheckBoxSprite", output);
		output = Play("click ButtonFacebook", "click ButtonTwitter", "show");
		Assert.Contains("facebookCheckBoxSprite [check]", output);
		Assert.Contains("twitterCheckBoxSprite [check]", output);
		Assert.DoesNotContain("popupInfoLbl", output);
		// A second click on a network already connected brings up the warning popup.
		output = Play("click ButtonTwitter", "show");
		Assert.Contains("popupInfoLbl: \"You are already connected to this network.\"", output);
	}

	[Fact]
	public void InfoPanelTypesTheCreditsAndCloses()
	{
		Boot(Then("click ButtonOptions", "wait 1", "click ButtonInfo", "wait 0.5"));
		UILabel credits = GameObject.Find("infoLabel").GetComponent<UILabel>();
		string typed = credits.text;
		Play("wait 10");
		Assert.StartsWith("FULL BLAST", credits.text);
		// The text after 0.5 s is a non-empty, strictly shorter prefix of the text 10 s later, so
		// the credits appear bit by bit.
		Assert.True(typed.Length > 0 && typed.Length < credits.text.Length && credits.text.StartsWith(typed));
		string output = Play("click InfoPanel", "show");
		Assert.DoesNotContain("infoLabel", output);
		Assert.Contains("titleOptions", output);
	}

	[Fact]
	public void EscapeClosesTheOpenPanelAndQuitsOnTheBareMenu()
	{
		// The first escape only closes the open controls panel; the quit request comes from escape
		// on the bare menu.
		string output = Boot(Then("click ButtonControls", "wait 1", "key escape", "wait 1", "show"));
		Assert.DoesNotContain("titleControls", output);
		Assert.Contains("levelTitleLbl", output);
		Assert.False(Engine.QuitRequested);
		Play("key escape");
		Assert.True(Engine.QuitRequested);
	}
}
