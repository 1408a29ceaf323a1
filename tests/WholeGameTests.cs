/*
 * Sets Easy (difficulty slider 0), then a Pilot plays from Level1 until endGameLabel shows. It
 * then checks the log for all twelve area titles, the end text and the completion achievement.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The whole game in one play-scene session on Easy, played from the menu by a player who watches the screen.</summary>
public class WholeGameTests : Harness
{
	[Fact]
	public void APlayerWhoBeatsAllTwelveLevelsInOneSessionCompletesTheGame()
	{
		Boot(ToLevelList.Concat(new[] { "click ButtonOptions", "wait 1", "set sliderDifficulty 0", "click ButtonCloseOptions", "wait 1" }).ToArray());
		Pilot pilot = new Pilot(Play);
		pilot.Do("click Level1");
		// 4000 seconds means up to 8000 rounds of "wait 0.5" and "show" in PlayUntil.
		Assert.True(pilot.PlayUntil("endGameLabel", 4000), "no end of the game; the last screen:\n" + pilot.LastScreen);
		string log = pilot.Log.ToString();
		// Exactly one gameScene load: all twelve levels run in one scene session, with no return
		// to the menu.
		Assert.Single(Regex.Matches(log, @"\[scene\] gameScene"));
		for (int area = 1; area <= 12; area++)
		{
			Assert.Contains("areaTitleLabel: \"Area " + area + "\"", log);
		}
		Assert.Contains("EndGameMenu/endGameLabel: \"Mission complete! / The alien threat is over.\"", log);
		Assert.Contains("[PlayGames] Achievement unlocked: achievement_game_complete", log);
		Assert.Contains("AchievementToast/descriptionAchievementsLbl: \"Planet Saved\"", log);
		Assert.Contains("[scene] MainMenu", pilot.Do("click ButtonEndGame", "wait 4"));
	}
}
