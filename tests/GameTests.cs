/*
 * Plays level 1 from the main menu, one test per feature, up to the boss and the hand-off into
 * level 2. The features are the control schemes, waves, scoring, bonuses, the mega bomb, the
 * bullet pool, lives, game over, pause, achievements and sharing. Level1With builds the command
 * list for Boot, and later Play calls continue the same session. Each assertion therefore reads
 * the output printed since the previous call. Visibility is judged in Camera.main viewport
 * coordinates, where on screen means strictly between 0 and 1 on both axes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The play scene of levels 1 and 2: one test a job, played from the menu.</summary>
public class GameTests : Harness
{
	/// <summary>
	/// Three skips close the start dialog; the same three also close the boss dialogs later.
	/// </summary>
	static readonly string[] Skip = { "click ButtonSkipDialog", "click ButtonSkipDialog", "click ButtonSkipDialog" };

	/// <summary>From the menu (after the menu commands given) into level 1, its start dialog skipped,
	/// then the commands after; gives back what these printed.</summary>
	string Level1With(string[] menu, params string[] after)
	{
		// Menu commands come before the Level1 click so that the option and control choices are in
		// place when the level loads.
		Boot(ToLevelList.Concat(menu).Concat(new[] { "click Level1", "wait 10" }).Concat(Skip).ToArray());
		return Play(after);
	}

	string Level1(params string[] after)
	{
		return Level1With(new string[0], after);
	}

	static PlayerManager Player
	{
		get { return Object.FindObjectOfType<PlayerManager>(); }
	}

	static Vector3 OnScreen(Transform t)
	{
		// Returns viewport coordinates, with (0,0) at the bottom left and (1,1) at the top right
		// of the main camera.
		return Camera.main.WorldToViewportPoint(t.position);
	}

	static int EnemyBulletsOnScreen()
	{
		// Counts active objects whose names start with Bullet but do not contain Player, inside
		// the viewport. These are the enemies' bullets.
		return Engine.AllSceneObjects().Count(go => go.activeInHierarchy && go.name.StartsWith("Bullet") && !go.name.Contains("Player")
			&& OnScreen(go.transform).x > 0 && OnScreen(go.transform).x < 1 && OnScreen(go.transform).y > 0 && OnScreen(go.transform).y < 1);
	}

	[Fact]
	public void LevelStartFadesInTheAreaTalksAndStartsTheWaves()
	{
		// Output is captured three times, at 4, 8 and 11 s, to cover the loading title, the area
		// title and the description speech.
		string output = Boot(ToLevelList.Concat(new[] { "click Level1", "wait 4", "show", "wait 4", "show", "wait 3", "show" }).ToArray());
		Assert.Contains("LoadingScreen/levelTitleLabel: \"Area 1\"", output);
		Assert.Contains("areaTitleLabel: \"Area 1\"", output);
		Assert.Contains("descriptionSpeechLabel: \"Pilot, alien forces have landed on the frontier worlds. Clear the area.\"", output);
		// By then the loading panel has faded fully out, to alpha 0.
		Assert.Equal(0.0f, GameObject.FindWithTag("LoadingScreen").GetComponent<UIPanel>().alpha);
		output = Play(Skip.Concat(new[] { "wait 2", "show" }).ToArray());
		Assert.DoesNotContain("descriptionSpeechLabel", output);
		// After the dialog, the ship's entry tween targets (-8, 6, 1).
		Assert.Equal(new Vector3(-8, 6, 1), Player.GetComponent<TweenPosition>().to);
		Assert.Contains(" EnemyShip (", output);
		Assert.Contains("playing: soundEnemy", output);
	}

	[Theory]
	[InlineData("touchesControlToggle", "touch 640 200", "drag 950 200")]
	[InlineData("relativeControlToggle", "touch 640 200", "drag 950 200")]
	[InlineData("gravityControlToggle", "touch 640 200", "drag 950 200")]
	[InlineData("joystickControlToggle", "hold d", "wait 1")]
	public void ThePlayerMovesUnderEachControlAndFiresOnItsOwn(string control, string first, string then)
	{
		// Each case turns one control toggle on in the controls menu before the level. The touch
		// schemes drag 310 pixels right from (640, 200), and the joystick scheme holds d for a
		// second.
		Level1With(new[] { "click ButtonControls", "wait 1", "set " + control + " on", "click ButtonCloseControls", "wait 1" });
		Vector3 before = Player.transform.position;
		string output = Play("wait 3", first, then, "wait 1", "show");
		Assert.NotEqual(before, Player.transform.position);
		// No fire command is sent, so the fire sound proves the ship fires by itself.
		Assert.Contains("soundPlayerFire", output);
		// The ship is then pushed toward the corner and held left and down for 6 s, and must still
		// be inside the viewport.
		Play("drag 1280 0", "hold a", "hold s", "wait 6", "show");
		Vector3 view = OnScreen(Player.transform);
		Assert.InRange(view.x, 0f, 1f);
		Assert.InRange(view.y, 0f, 1f);
	}

	[Fact]
	public void ICadeMovesByItsAxesAndFiresOnlyByItsButton()
	{
		// The preference file is written before boot, so the game starts with iCade controls. Its
		// directory under prefs is created first to give the file a place.
		Directory.CreateDirectory(Path.Combine(prefs, "unity3d", "FullBlast"));
		DataPreferencesStorage saved = new DataPreferencesStorage();
		saved.typeOfControls = ControlType.iCade;
		SaveData.Save(saved, "OptionsPreferences.data");
		string output = Level1("wait 3", "show");
		// Under iCade controls the ship does not fire by itself in 3 s of play.
		Assert.DoesNotContain("soundPlayerFire", output);
		Vector3 before = Player.transform.position;
		// Holding d moves the ship on iCade's horizontal axis, and the h key fires.
		output = Play("hold d", "wait 1", "release d", "key h", "show");
		Assert.NotEqual(before, Player.transform.position);
		Assert.Contains("soundPlayerFire", output);
	}

	[Fact]
	public void AirWavesAndGroundTargetsComeInAndShoot()
	{
		// Air waves show with their shoot sound by 3 s, and ground turrets with their machine gun
		// by 23 s.
		string output = Level1("wait 3", "show");
		Assert.Contains(" EnemyShip (", output);
		Assert.Contains("soundEnemyShoot2", output);
		output = Play("wait 20", "show");
		Assert.Contains(" Turret(Clone) (", output);
		Assert.Contains("soundEnemyMachineGun", output);
	}

	[Fact]
	public void BulletsKillEnemiesForTheirScoreOnTheHud()
	{
		string output = Level1("wait 6", "show");
		Assert.Contains("soundEnemyHitOrganic2", output);
		Assert.Contains("soundEnemyDead", output);
		// By 6 s the ship's own fire has killed enemies worth 400 in all. The HUD digit object
		// score3 shows the 4.
		Assert.Contains("score 0000400", output);
		Assert.Contains("HUD/score3 [4]", output);
	}

	[Fact]
	public void TheLastEnemyOfABonusWaveDropsAnItemThatApplies()
	{
		// On difficulty slider 1, the bonus wave's last enemy dies and its item is collected by
		// 10.6 s, raising weapon power to 2.
		string output = Level1With(new[] { "click ButtonOptions", "wait 1", "set sliderDifficulty 1", "click ButtonCloseOptions", "wait 1" }, "wait 10.6", "show");
		Assert.Contains("messageWeaponChanged: \"WEAPON CHANGED\"", output);
		Assert.Contains("soundPickUpObject", output);
		Assert.Equal(2, Player.GetCurrentWeaponPower());
	}

	[Fact]
	public void TheMegaBombClearsTheScreenOnce()
	{
		string output = Level1("wait 25.5", "show");
		// At 25.5 s one bomb is left and enemy bullets are on screen.
		Assert.Contains("missileLabel: \"1\"", output);
		// Split yields one more piece than there are occurrences of " EnemyShip". It is used only
		// to compare the counts before and after the bomb.
		int enemies = output.Split(" EnemyShip").Length;
		Assert.NotEqual(0, EnemyBulletsOnScreen());
		output = Play("click ButtonMegaBomb", "wait 3", "show");
		// The bomb clears every enemy bullet from the screen, uses up the last bomb, plays its
		// sound and removes ships.
		Assert.Equal(0, EnemyBulletsOnScreen());
		Assert.Contains("missileLabel: \"0\"", output);
		Assert.Contains("soundMegaBombPlayer", output);
		Assert.True(output.Split(" EnemyShip").Length < enemies);
		// With no bombs left, pressing the button again plays no bomb sound.
		output = Play("wait 2", "click ButtonMegaBomb", "wait 1", "show");
		Assert.DoesNotContain("soundMegaBombPlayer", output);
		// a bomb of the high quality type: its thunderbolts strike, then it finishes
		MegaBomb bomb = new GameObject("MegaBombHighQuality").AddComponent<MegaBomb>();
		bomb.megaBombTye = _megaBombType.ExplosionHighQuality;
		bomb.shipsTween = new GameObject("Ships");
		bomb.rootExplosions = new GameObject("RootExplosions");
		bomb.rootExplosions.transform.parent = bomb.transform;
		// 36 particle systems named CFXM_Thunderbolt0 to 35 are parented under rootExplosions.
		// After launch the first of them must be playing.
		for (int i = 0; i < 36; i++)
		{
			new GameObject("CFXM_Thunderbolt" + i).AddComponent<ParticleSystem>().transform.parent = bomb.rootExplosions.transform;
		}
		bool finished = false;
		// The finished event is subscribed before launch so that its firing is caught.
		bomb.E_EvntMegaBombFinished += () => finished = true;
		Play("wait 0.1");
		bomb.LaunchBomb(Object.FindObjectOfType<BulletRootManager>());
		output = Play("wait 1", "show");
		Assert.Contains("soundMegaBombPlayer", output);
		Assert.True(bomb.rootExplosions.transform.Find("CFXM_Thunderbolt0").particleSystem.isPlaying);
		Play("wait 4");
		// The bomb must report itself finished within 5 s of launch.
		Assert.True(finished);
	}

	static GameObject[] PlayerBullets()
	{
		// No activeInHierarchy filter is applied here, so pooled bullets that are not in flight
		// are included too.
		return Engine.AllSceneObjects().Where(go => go.name.StartsWith("BulletPlayer")).ToArray();
	}

	[Fact]
	public void PlayerBulletsFlyOnAfterTheirPoolIsRestartedOrClearedInFlight()
	{
		Level1("wait 8");
		BulletRootManager bullets = Object.FindObjectOfType<BulletRootManager>();
		// restarted: each bullet, shot again later, moves at the one speed of all
		bullets.RestartBullets();
		float slowest = float.MaxValue, fastest = 0;
		// 1200 steps of 16 ms give about 19 s of bullets shot after the restart.
		for (int i = 0; i < 1200; i++)
		{
			Dictionary<GameObject, Vector3> before = PlayerBullets().ToDictionary(b => b, b => b.transform.position);
			Play("wait 0.016");
			// Steps under 0.01 (a bullet at rest) and over 5 (a bullet jumping back to be shot
			// again) are left out, so only flight speeds are compared.
			foreach (float step in before.Select(b => Vector3.Distance(b.Value, b.Key.transform.position)).Where(step => step > 0.01f && step < 5))
			{
				slowest = System.Math.Min(slowest, step);
				fastest = System.Math.Max(fastest, step);
			}
		}
		// The fastest step must be within 10% of the slowest one.
		Assert.True(fastest < slowest * 1.1f, slowest + " to " + fastest);
		// cleared: none is left still on the screen, out of play
		bullets.ClearBullets();
		Dictionary<GameObject, Vector3> at = PlayerBullets().ToDictionary(b => b, b => b.transform.position);
		Play("wait 0.1");
		// After ClearBullets, each bullet must either have moved within 0.1 s or sit below y =
		// -1000, out of play.
		Assert.All(at, b => Assert.True(b.Key.transform.position != b.Value || b.Value.y < -1000));
	}

	[Fact]
	public void DamageCostsLivesUntilGameOverThenRestartOrExit()
	{
		// Joystick controls and difficulty slider 1. The same settings are used for both runs
		// below.
		string[] hard = { "click ButtonControls", "wait 1", "set joystickControlToggle on", "click ButtonCloseControls", "wait 1",
			"click ButtonOptions", "wait 1", "set sliderDifficulty 1", "click ButtonCloseOptions", "wait 1" };
		// Holding a for 0.8 s, 18 s into play, moves the ship left. By 2 s later the log shows the
		// first life lost, with health at 0.
		string output = Level1With(hard, "wait 18", "hold a", "wait 0.8", "release a", "wait 2", "show");
		Assert.Contains("player: lives 1, health 0", output);
		// 0.7 s later the next life starts at 100 health with its shield playing.
		output = Play("wait 0.7", "show");
		Assert.Contains("player: lives 1, health 100", output);
		Assert.True(Player.shieldParticleSystem.isPlaying);
		// 25.5 s more brings game over: the label, the leaderboard submission and the restart
		// button.
		output = Play("wait 25.5", "show", "wait 2", "show");
		Assert.Contains("gameOverLabel: \"GAME", output);
		Assert.Contains("[PlayGames] Score submitted to LEADERBOARD_ID_PLACEHOLDER: ", output);
		Assert.Contains("restartBtnLbl: \"Restart\"", output);
		output = Play("click ButtonRestart", "wait 2", "show");
		// Restart begins the level again from scratch: two lives, full health, a zero score and
		// the Area 1 title.
		Assert.Contains("player: lives 2, health 100, score 0000000", output);
		Assert.Contains("areaTitleLabel: \"Area 1\"", output);
		// A second run, with the same timing, waits 36 s to reach game over and then exits to
		// MainMenu.
		Level1With(hard, "wait 18", "hold a", "wait 0.8", "release a", "wait 36", "click ButtonGameOverExit", "wait 3");
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	[Fact]
	public void PauseStopsTheGameUntilContinueAndExitGoesToTheMenu()
	{
		string output = Level1("wait 5", "click ButtonPause", "show");
		Assert.Contains("continueBtnLbl: \"Continue\"", output);
		// Health and the position of the first active Enemy1 are read while paused. Both must be
		// unchanged after 3 s.
		int health = Player.GetComponent<Health>().GetHealth();
		Vector3 enemy = Object.FindObjectsOfType<Enemy1>().First(e => e.gameObject.activeInHierarchy).transform.position;
		Play("wait 3");
		Assert.Equal(health, Player.GetComponent<Health>().GetHealth());
		Assert.Equal(enemy, Object.FindObjectsOfType<Enemy1>().First(e => e.gameObject.activeInHierarchy).transform.position);
		output = Play("click ButtonContinue", "wait 1", "show", "key escape", "show");
		// The output is split at the escape command: the pause menu must be absent before it and
		// present after it.
		Assert.DoesNotContain("continueBtnLbl", output.Substring(0, output.IndexOf("key escape")));
		Assert.Contains("continueBtnLbl", output.Substring(output.IndexOf("key escape")));
		Play("key escape", "click ButtonPause", "click ButtonPauseExit", "wait 3");
		Assert.Equal("MainMenu", Engine.LoadedScene);
	}

	[Fact]
	public void AfterTheLastWaveTheBossFallsAndTheNextLevelLoads()
	{
		// 56 s into level 1 the boss's warning speech shows.
		string output = Level1("wait 56", "show");
		Assert.Contains("descriptionSpeechLabel: \"Big contact ahead! Take it down!\"", output);
		output = Play(Skip.Concat(new[] { "wait 3", "show" }).ToArray());
		Assert.Contains(" BossManta (", output);
		output = Play("wait 15", "show");
		Assert.Contains("descriptionSpeechLabel: \"Good work, pilot. Area secured.\"", output);
		output = Play(Skip.Concat(new[] { "wait 13", "show" }).ToArray());
		Assert.Contains("descriptionSpeechLabel: \"The aliens are nesting in the jungle. Burn the pods.\"", output);
		// In level 2 the current level number reads 1, and levelUnlocked saved in the preferences
		// also reads 1.
		Assert.Equal(1, RootGameManager.instance.currentLevelNumber);
		Assert.Equal(1, ((DataPreferencesStorage)SaveData.Load("OptionsPreferences.data", typeof(DataPreferencesStorage))).levelUnlocked);
		// Level 2's tiles are present in the scene.
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("Level2Tile"));
	}

	[Fact]
	public void AchievementsEarnedInPlayToastAndAreSaved()
	{
		// A mega bomb at 25.5 s earns Killing Spree. Playing on until the next gameScene load
		// earns Collector and No Bombs Needed.
		string output = Level1("wait 25.5", "click ButtonMegaBomb", "wait 3", "show");
		Assert.Contains("descriptionAchievementsLbl: \"Killing Spree\"", output);
		output = PlayUntil("[scene] gameScene");
		Assert.Contains("descriptionAchievementsLbl: \"Collector\"", output);
		Assert.Contains("descriptionAchievementsLbl: \"No Bombs Needed\"", output);
		List<AchievementsOffline> saved = ((DataPreferencesStorage)SaveData.Load("OptionsPreferences.data", typeof(DataPreferencesStorage))).achievementsOffLineList;
		// Each of the three achievement ids must be saved as unlocked in the preferences file.
		foreach (string id in new[] { "achievement_kill_streak", "achievement_all_powerups", "achievement_boss_no_megabomb" })
		{
			Assert.Contains(saved, a => a.theID == id && a.unlocked);
		}
	}

	[Fact]
	public void ScoresGoToTheLeaderboardAndSharesPostForTheSocialAchievement()
	{
		// Sharing from the pause menu to both services earns Spread the Word.
		string output = Level1("wait 5", "click ButtonPause", "click ButtonPauseFacebook", "wait 1", "click ButtonPauseTwitter", "wait 1", "show");
		Assert.Contains("[Facebook] Post:", output);
		Assert.Contains("[Twitter] Tweet:", output);
		Assert.Contains("descriptionAchievementsLbl: \"Spread the Word\"", output);
		// The output of Continue and of playing until the score submission are joined before the
		// check.
		output = Play("click ButtonContinue") + PlayUntil("[PlayGames] Score submitted");
		Assert.Contains("[PlayGames] Score submitted to LEADERBOARD_ID_PLACEHOLDER: ", output);
	}
}
