/*
 * Checks the rules the play scenes depend on: timers, bullet hits, the order of waves, bonus
 * effects and lives. Most tests enter level 1 through Level1 and then play on with timed commands.
 * Their checks read the printed output and the live components, found again through Player or
 * FindObjectsOfType after each play step. Some tests change the scene in place first, such as
 * cutting the wave path list or spawning a bonus on the ship, so that a single rule is exercised.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the play jobs rest on: bullet hits, wave order, bonus effects, lives.</summary>
public class GameRulesTests : Harness
{
	static PlayerManager Player
	{
		get { return Object.FindObjectOfType<PlayerManager>(); }
	}

	void Level1(params string[] after)
	{
		// Every test here enters the same way: the menu commands, a click on Level1, ten seconds
		// of loading, then three skips to close the start dialog, and only after that the extra
		// commands given.
		Boot(ToLevelList.Concat(new[] { "click Level1", "wait 10", "click ButtonSkipDialog", "click ButtonSkipDialog", "click ButtonSkipDialog" }).Concat(after).ToArray());
	}

	[Fact]
	public void TimersStartOnAnEmptyListAndPausingStopsOnlyRunningOnes()
	{
		Boot("wait 0.1");
		int fired = 0;
		// The first timer's callback would add its data value, 2, to fired. DestroyAndCleanUp then
		// empties the manager, and the next StartTimer must still succeed on the emptied list.
		TimerManager.InitTimerManager(0);
		Assert.True(TimerManager.StartTimer(0.01f, data => fired += (int)data.dataCallback[0], 2));
		TimerManager.DestroyAndCleanUp();
		Assert.True(TimerManager.StartTimer(0.01f, () => fired++));
		// One update fires only the second timer, so fired is 1. It would be 3 if the cleared
		// timer had fired too.
		TimerManager.UpdateTimers();
		Assert.Equal(1, fired);
		TimerManager.PauseAllTimers(true);
		// A timer started while paused does not fire on this update, so fired stays at 1.
		TimerManager.StartTimer(0.01f, () => fired++);
		TimerManager.UpdateTimers();
		Assert.Equal(1, fired);
		// Unpausing lets the timer started during the pause fire on the next update, taking fired
		// from 1 to 2.
		TimerManager.PauseAllTimers(false);
		TimerManager.UpdateTimers();
		Assert.Equal(2, fired);
	}

	[Fact]
	public void ABulletHitsAnEnemyOnlyWithinItsDetectionRadius()
	{
		// 1.5 s of play gives an active Enemy1 to aim at.
		Level1("wait 1.5");
		Enemy1 enemy = Object.FindObjectsOfType<Enemy1>().First(e => e.gameObject.activeInHierarchy);
		Health health = enemy.GetComponent<Health>();
		int before = health.GetHealth();
		Vector3 at = enemy.transform.position;
		Assert.Equal(0, enemy.CheckBulletCollision(at + new Vector3(0.8f, 0, 0), 10, _BulletTypes._machineGun));
		Assert.Equal(0, enemy.CheckBulletCollision(at + new Vector3(0, 0, -0.8f), 10, _BulletTypes._machineGun));
		Assert.Equal(before, health.GetHealth());
		// The diagonal point is about 0.85 away, further out than the two misses at 0.8, yet it is
		// the one that hits. So the area checked is not a circle centred on transform.position.
		Assert.Equal(1, enemy.CheckBulletCollision(at + new Vector3(0.6f, 0, -0.6f), 10, _BulletTypes._machineGun));
		// A hit removes exactly the damage passed, 10, while the two misses left health unchanged.
		Assert.Equal(before - 10, health.GetHealth());
	}

	[Fact]
	public void WavesComeInTheOrderOfTheWaveFileAndTheBossLast()
	{
		Level1();
		List<string> order = new List<string>();
		for (int i = 0; i < 60; i++)
		{
			foreach (Health h in Object.FindObjectsOfType<Health>())
			{
				// Members of a squadron are recorded under their parent's name, so the whole
				// squadron counts as one entry.
				string name = h.transform.parent != null && h.transform.parent.name == "EnemySquadron" ? "EnemySquadron" : h.name;
				Vector3 view = Camera.main.WorldToViewportPoint(h.transform.position);
				// An enemy is recorded the first time it lies strictly inside the viewport,
				// sampled once a second for 60 s.
				if (name != "Player" && !order.Contains(name) && view.x > 0 && view.x < 1 && view.y > 0 && view.y < 1)
				{
					order.Add(name);
				}
			}
			Play("wait 1");
		}
		// Only names starting with Enemy are compared, so other objects with health do not affect
		// the order. The boss must not appear within this minute.
		Assert.Equal(new[] { "EnemyShip", "EnemyShip3Way", "EnemySquadron" }, order.Where(n => n.StartsWith("Enemy")).ToArray());
		Assert.DoesNotContain("BossManta", order);
	}

	[Theory]
	[InlineData(BonusType.extraLife, "messageExtraLife")]
	[InlineData(BonusType.addShield, "messagesShield")]
	[InlineData(BonusType.increaseWeapon, "messageWeaponChanged")]
	[InlineData(BonusType.changeWeapon, "messageWeaponChanged")]
	[InlineData(BonusType.megaBomb, "messageMegaBomb")]
	[InlineData(BonusType.rapidFire, "messageFastFire")]
	[InlineData(BonusType.slowFire, "messageSlowFire")]
	[InlineData(BonusType.restoreHealth, "messageHealthRestored")]
	[InlineData(BonusType.doubleScore, "messageDoubleScore")]
	public void EachBonusShowsItsMessageAndTakesEffect(BonusType type, string message)
	{
		Level1("wait 2");
		PlayerManager player = Player;
		// Health is taken below full so that the restoreHealth case can see a rise in the printed
		// health.
		player.GetComponent<Health>().RemoveHealth(30);
		// Lives and fire rate are read before the pickup, for the extraLife, rapidFire and
		// slowFire cases to compare against.
		int lives = player.lives;
		float fireRate = player.fireRateMachineGun;
		ItemBonus item = Object.FindObjectsOfType<ItemBonus>().First();
		// An existing bonus item is respawned on the ship's own position, so it is picked up
		// without the ship moving.
		item.SpawnItemOnPositionWithType(player.transform.position, type, 10f);
		string output = Play("wait 0.5", "show");
		// Each type prints its message under PowerUpMessages. increaseWeapon and changeWeapon
		// share the same message.
		Assert.Contains("PowerUpMessages/" + message + ": ", output);
		switch (type)
		{
		case BonusType.extraLife: Assert.Equal(lives + 1, player.lives); break;
		case BonusType.addShield: Assert.True(player.shieldParticleSystem.isPlaying); break;
		case BonusType.increaseWeapon: Assert.Equal(2, player.GetCurrentWeaponPower()); break;
		case BonusType.changeWeapon: Assert.Equal(1, player.GetCurrentSecondaryWeaponPower()); break;
		case BonusType.megaBomb: Assert.Contains("missileLabel: \"2\"", output); break;
		case BonusType.rapidFire: Assert.True(player.fireRateMachineGun < fireRate); break;
		case BonusType.slowFire: Assert.True(player.fireRateMachineGun > fireRate); break;
		case BonusType.restoreHealth: Assert.Contains("health 90", output); break;
		case BonusType.doubleScore: Assert.Contains("doubleScoreMarkerLabel: \"x2\"", output); break;
		}
	}

	[Fact]
	public void AMegaBombAfterTheLastWaveIsLaunchedStillLetsTheBossCome()
	{
		// The difficulty slider is set to 0 before entering, and the mega bomb is fired 40 s into
		// play.
		Boot(ToLevelList.Concat(new[] { "click ButtonOptions", "wait 1", "set sliderDifficulty 0", "click ButtonCloseOptions", "wait 1",
			"click Level1", "wait 10", "click ButtonSkipDialog", "click ButtonSkipDialog", "click ButtonSkipDialog", "wait 40", "click ButtonMegaBomb" }).ToArray());
		Assert.Contains("Big contact ahead!", PlayUntil("Big contact ahead!"));
	}

	[Fact]
	public void WavesWithNoNextPathInASingleAirPathSceneAreSkippedAndTheBossComes()
	{
		Boot(ToLevelList.Concat(new[] { "click Level1", "wait 10" }).ToArray());
		List<PathWaveData> paths = Object.FindObjectOfType<WaveManager>().pathList;
		// Only the first path is kept, before the dialogs are skipped. Waves that need a further
		// path find none, and the boss warning must still arrive.
		paths.RemoveRange(1, paths.Count - 1);
		Play("click ButtonSkipDialog", "click ButtonSkipDialog", "click ButtonSkipDialog");
		Assert.Contains("Big contact ahead!", PlayUntil("Big contact ahead!"));
	}

	/// <summary>Hits the player until it loses a life (a hit counts once it is out of the intro and its last hit flash).</summary>
	void LoseALife(PlayerManager player)
	{
		int lives = player.lives;
		// Stops after 50 tries of 0.1 s each, 5 s in all, even if no life was lost.
		for (int i = 0; i < 50 && player.lives == lives; i++)
		{
			player.EnableHitEffect(100);
			Play("wait 0.1");
		}
	}

	[Fact]
	public void TheShieldAfterALostLifeTakesNoDamageAndTheLastLifeEndsTheGame()
	{
		Level1("wait 2");
		PlayerManager player = Player;
		LoseALife(player);
		Play("wait 2.5");
		// The player started with two lives and has lost one.
		Assert.Equal(1, player.lives);
		// During the shield after a lost life, a hit of 50 leaves health at 100.
		player.EnableHitEffect(50);
		Assert.Equal(100, player.GetComponent<Health>().GetHealth());
		string output = Play("wait 2", "show");
		// The shield phase must not end the game while a life remains.
		Assert.DoesNotContain("gameOverLabel", output);
		LoseALife(player);
		// Losing the last life brings lives to 0 and shows the game-over label within 3 s.
		output = Play("wait 3", "show");
		Assert.Equal(0, player.lives);
		Assert.Contains("gameOverLabel: \"GAME", output);
	}
}
