/*
 * Plays levels 3 to 12 from the menu through a Pilot, which runs its commands with this session's
 * Play. Watch is handed to the pilot as its Watch callback. The fields build up a record of the
 * run: each enemy class's marks, where each enemy was first seen, and the top-level tiles that
 * appeared. StartLevel must come first in every test, since it saves the preferences, boots and
 * creates the pilot. Several tests replace pilot.Watch with a lambda that calls Watch and also
 * samples one boss or effect, then assert on what was gathered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels 3 to 12, each played from the menu (the levels before it saved as done) by a player
/// who watches the screen, while the test watches the enemies.</summary>
public class LevelTests : Harness
{
	/// <summary>For each enemy class, what was seen of it: " seen", " moved", " killed" (by the player, for its score).</summary>
	readonly Dictionary<string, string> enemies = new Dictionary<string, string>();
	/// <summary>
	/// Holds the position of each enemy instance when it was first alive on screen. Movement is
	/// measured from it, and only enemies in it can be marked killed.
	/// </summary>
	readonly Dictionary<BaseEnemy, Vector3> firstSeen = new Dictionary<BaseEnemy, Vector3>();
	/// <summary>
	/// Names of root objects starting with Level, gathered across the whole run.
	/// </summary>
	readonly HashSet<string> tiles = new HashSet<string>();
	/// <summary>
	/// Set by StartLevel; null before it.
	/// </summary>
	Pilot pilot;

	static bool OnScreen(Transform t)
	{
		Vector3 view = Camera.main.WorldToViewportPoint(t.position);
		// The inequalities are strict, so an object exactly on the edge counts as off screen.
		return view.x > 0 && view.x < 1 && view.y > 0 && view.y < 1;
	}

	void Mark(string type, string mark)
	{
		string marks;
		// marks stays null for a class not yet recorded.
		enemies.TryGetValue(type, out marks);
		// Each mark is appended once per class. For example, "seen" gives " seen", then "moved"
		// gives " seen moved", and a repeated "seen" changes nothing. A null marks concatenates as
		// empty.
		if (!(marks ?? "").Contains(mark))
		{
			enemies[type] = marks + " " + mark;
		}
	}

	void Watch()
	{
		foreach (BaseEnemy e in UnityEngine.Object.FindObjectsOfType<BaseEnemy>())
		{
			// The runtime class name is used, so each subclass of BaseEnemy is recorded on its
			// own.
			string type = e.GetType().Name;
			if (e.GetEnemyAlive() && OnScreen(e.transform))
			{
				if (!firstSeen.ContainsKey(e))
				{
					firstSeen[e] = e.transform.position;
				}
				Mark(type, "seen");
				// The distance is taken from the first position, not from the previous sample, so
				// slow movement still passes 0.5 in the end.
				if (Vector3.Distance(firstSeen[e], e.transform.position) > 0.5f)
				{
					Mark(type, "moved");
				}
			}
			// Kills of enemies never seen alive on screen are ignored.
			if (firstSeen.ContainsKey(e) && e.GetWasKilled())
			{
				Mark(type, "killed");
			}
		}
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			// Only root objects count; anything named Level nested under another object is
			// skipped.
			if (t.name.StartsWith("Level") && t.parent == null)
			{
				tiles.Add(t.name);
			}
		}
	}

	/// <summary>Boots with the levels before level saved as done, at the highest quality (or the one given),
	/// on Easy (or the difficulty given), and starts that level.</summary>
	void StartLevel(int level, float quality = 1.0f, _DifficultyMode difficulty = _DifficultyMode.Easy)
	{
		DataPreferencesStorage saved = new DataPreferencesStorage();
		// The levels before this one are saved as done. For example, level 6 saves levelUnlocked
		// 5.
		saved.levelUnlocked = level - 1;
		saved.sliderQuality = quality;
		saved.difficultyMode = difficulty;
		SaveData.Save(saved, "OptionsPreferences.data");
		Boot(ToLevelList);
		// The pilot plays through this session's Play, so its commands continue the booted game.
		pilot = new Pilot(Play);
		pilot.Watch = Watch;
		pilot.Do("click Level" + level);
	}

	/// <summary>Plays on until an enemy of that class is ready (at most five minutes); gives it back.</summary>
	T PlayUntilSeen<T>(Func<T, bool> ready) where T : UnityEngine.Object
	{
		T found = null;
		for (int i = 0; i < 300 && found == null; i++)
		{
			// "never" is not expected in the output, so each call just plays for its limit of 1.
			// 300 rounds give the five minutes.
			pilot.PlayUntil("never", 1);
			found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(ready);
		}
		// Fails the test here rather than returning null.
		Assert.NotNull(found);
		return found;
	}

	/// <summary>Plays on until the next level's loading screen (or the end of the game); gives back the log.</summary>
	string PlayToTheEnd(int level)
	{
		// Below level 12 the end is the next area's loading title, and at level 12 it is the
		// end-game label. The last screen becomes the failure message.
		Assert.True(pilot.PlayUntil(level < 12 ? "LoadingScreen/levelTitleLabel: \"Area " + (level + 1) + "\"" : "endGameLabel", 600), pilot.LastScreen);
		return pilot.Log.ToString();
	}

	[Theory]
	[InlineData(3, "EnemyBonus EnemyDragonFly EnemyPodAngry EnemySandWorm EnemyMantaBoss", _DifficultyMode.Normal)]
	[InlineData(4, "EnemyBonus EnemySandWorm")]
	[InlineData(5, "EnemyEurypterus EnemyGroundWater EnemyEurypterusBoss")]
	[InlineData(6, "EnemyMite EnemyAngryPodSemiBoss EnemyGroundTurret EnemyDragonFlyBoss")]
	[InlineData(7, "TurretBoss EnemyBrainBug EnemyMantaBoss")]
	[InlineData(8, "EnemyBrainBugAlone EnemyBrainBug")]
	[InlineData(9, "EnemyTentacles EnemyMantaBoss")]
	[InlineData(10, "EnemyTentacles EnemyEurypterusBoss")]
	[InlineData(11, "EnemyTentacles EnemyDragonFlyBoss")]
	[InlineData(12, "EnemyFinalTentacles EnemyTentacles")]
	public void EachLevelPlaysItsTilesWavesAndEnemiesToItsEnd(int level, string killed, _DifficultyMode difficulty = _DifficultyMode.Easy)
	{
		// Level 3 is played on Normal, and every other case on Easy.
		StartLevel(level, 1.0f, difficulty);
		string log = PlayToTheEnd(level);
		Assert.Contains("areaTitleLabel: \"Area " + level + "\"", log);
		Assert.Contains(tiles, t => t.StartsWith("Level" + level + "Tile"));
		// Either an enemy shoot sound or the machine-gun sound counts as enemy fire.
		Assert.True(log.Contains("playing: soundEnemyShoot") || log.Contains("soundEnemyMachineGun"));
		foreach (string type in killed.Split(' '))
		{
			// Each listed class needs all three marks. The failure message lists the marks of
			// every class recorded.
			Assert.True(enemies.ContainsKey(type) && enemies[type].Contains("seen") && enemies[type].Contains("moved") && enemies[type].Contains("killed"),
				string.Join("; ", enemies.Select(e => e.Key + ":" + e.Value)));
		}
	}

	[Fact]
	public void TheDragonFlyBossLosesItsWingsAndFiresItsRayAtAShipInFront()
	{
		StartLevel(6);
		EnemyDragonFlyBoss boss = null;
		// The boss is captured the first time it is alive on screen, and kept after that.
		pilot.Watch = () => { Watch(); boss = boss ?? UnityEngine.Object.FindObjectsOfType<EnemyDragonFlyBoss>().FirstOrDefault(b => b.GetEnemyAlive() && OnScreen(b.transform)); };
		pilot.PlayUntil("HUD/lifeBar", 600);
		// Play goes on in one-second steps until the boss has been captured.
		while (boss == null)
		{
			pilot.PlayUntil("never", 1);
		}
		// the ship held under the boss: the ray, once on, hits it (its explosion shows) and its health drops
		Health health = UnityEngine.Object.FindObjectOfType<PlayerManager>().GetComponent<Health>();
		bool hit = false;
		for (int i = 0; i < 120 && !hit; i++)
		{
			Vector3 ship = health.transform.position;
			// The touch point is the screen position of (ship x, 5, boss z). The first step
			// touches and the later ones drag, at the fixed vertical offset.
			var touch = View.Screen(ship.x, 5, boss.transform.position.z);
			int before = health.GetHealth();
			string output = pilot.Do(string.Format("{0} {1:0} {2:0}", i == 0 ? "touch" : "drag", touch.sx, touch.sy - 93.6), "wait 0.1", "show");
			// A hit needs the ray sound as a whole word, the beam explosion active and a drop in
			// health within the same 0.1 s step.
			hit = System.Text.RegularExpressions.Regex.IsMatch(output, @"\bsoundMegaRay\b") && boss.beamExplosion.activeSelf && health.GetHealth() < before;
		}
		// The touch is lifted so the rest of the level plays without it.
		pilot.Do("lift");
		Assert.True(hit);
		bool wingsFirst = false;
		// wingsFirst records any moment when both wing parts are at 0 or below while the body
		// still has health.
		pilot.Watch = () => { Watch(); wingsFirst |= boss != null && boss.healthBody.GetHealth() > 0 && boss.healthPartWings1.GetHealth() <= 0 && boss.healthPartWings2.GetHealth() <= 0; };
		PlayToTheEnd(6);
		Assert.True(wingsFirst);
		Assert.Contains("killed", enemies["EnemyDragonFlyBoss"]);
	}

	[Fact]
	public void TheDragonFlyBossHasItsTurretAgainAfterARestart()
	{
		StartLevel(6);
		EnemyDragonFlyBoss boss = PlayUntilSeen<EnemyDragonFlyBoss>(b => b.GetEnemyAlive() && OnScreen(b.transform));
		// Emptying the body's health kills the boss. 2 s later its turret gun is inactive.
		boss.healthBody.RemoveHealth(boss.healthBody.GetHealth());
		pilot.Do("wait 2");
		Assert.False(boss.turretGun.gameObject.activeSelf);
		boss.RestartEnemy();	// as a restart after a game over does to every enemy of the level
		Assert.True(boss.turretGun.gameObject.activeSelf);
	}

	[Fact]
	public void AnAngryPodWithoutABrokenBodyStillDies()
	{
		StartLevel(6);
		EnemyAngryPodSemiBoss pod = PlayUntilSeen<EnemyAngryPodSemiBoss>(p => p.GetEnemyAlive() && OnScreen(p.transform));
		// With bodyBroken null, a kill through health must still mark the pod as killed and not
		// alive.
		pod.bodyBroken = null;
		pod.GetComponent<Health>().RemoveHealth(pod.GetComponent<Health>().GetHealth());
		pilot.Do("wait 1");
		Assert.True(pod.GetWasKilled() && !pod.GetEnemyAlive());
	}

	[Fact]
	public void ABrainBugsTurretIsHitWithinItsOwnRadius()
	{
		StartLevel(8);
		// A brain bug is waited for whose child turrets are all alive.
		EnemyBrainBug bug = PlayUntilSeen<EnemyBrainBug>(b => b.GetEnemyAlive() && b.childEnemies.All(c => c.GetAlive()) && OnScreen(b.transform));
		EnemyBrainBugGroupped turret = bug.childEnemies[0];
		Health health = turret.GetComponent<Health>();
		int before = health.GetHealth();
		Vector3 away = turret.transform.position - bug.transform.position;
		// The direction from the bug's centre to the turret, flattened onto the ground plane and
		// normalised. Test points along it lie beyond the turret, away from the bug.
		away = new Vector3(away.x, 0, away.z).normalized;
		// a missile, checked without hit boxes: 1.05 from the turret is out of its radius (0.9), not of the bug's (1.2)
		Assert.Equal(0, bug.CheckBulletCollisionNohitBox(turret.transform.position + away * 1.05f, 10, _BulletTypes._missileBullet));
		Assert.Equal(before, health.GetHealth());
		// 0.8 along the same line is within the turret's radius: a hit, and the turret's own
		// health loses 10.
		Assert.Equal(1, bug.CheckBulletCollisionNohitBox(turret.transform.position + away * 0.8f, 10, _BulletTypes._missileBullet));
		Assert.Equal(before - 10, health.GetHealth());
	}

	[Fact]
	public void TheEurypterusBossSpreadsItsCopiesAndDies()
	{
		StartLevel(5);
		float spread = 0;
		bool fired = false;
		pilot.Watch = () =>
		{
			Watch();
			foreach (EnemyEurypterusBoss b in UnityEngine.Object.FindObjectsOfType<EnemyEurypterusBoss>().Where(b => b.GetEnemyAlive()))
			{
				// spread keeps the largest distance of either ghost copy from the render mesh over
				// all samples.
				spread = Math.Max(spread, Math.Max(Vector3.Distance(b.ghostCopyTR1.position, b.renderMesh.position), Vector3.Distance(b.ghostCopyTR2.position, b.renderMesh.position)));
				// fired is set once a boss bullet is on screen while a boss is alive.
				fired |= Engine.AllSceneObjects().Any(g => g.name.StartsWith("BulletBossEurypterus") && OnScreen(g.transform));
			}
		};
		PlayToTheEnd(5);
		Assert.True(spread > 2, "copies at " + spread);
		Assert.True(fired);
		Assert.Contains("killed", enemies["EnemyEurypterusBoss"]);
	}

	[Fact]
	public void APlayersMissileHomesOnTheNearestTipOfATentacle()
	{
		DataPreferencesStorage saved = new DataPreferencesStorage();
		// levelUnlocked 8 opens level 9, which is booted directly with its dialog skipped.
		saved.levelUnlocked = 8;
		saved.typeOfControls = ControlType.iCade; // the ship holds its fire
		SaveData.Save(saved, "OptionsPreferences.data");
		Boot(ToLevelList.Concat(new[] { "click Level9", "wait 10", "click ButtonSkipDialog", "click ButtonSkipDialog", "click ButtonSkipDialog" }).ToArray());
		PlayerManager player = UnityEngine.Object.FindObjectOfType<PlayerManager>();
		EnemyTentacles tentacle = null;
		// until a tentacle is the nearest enemy by far
		for (int i = 0; i < 900 && tentacle == null; i++)
		{
			Play("wait 0.1");
			// A tentacle is taken when it is the nearest living enemy and the next one is at least
			// 3 further away, so the missile has one clear target.
			BaseEnemy[] near = UnityEngine.Object.FindObjectsOfType<BaseEnemy>().Where(e => e.GetEnemyAlive()).OrderBy(e => Vector3.Distance(e.GetEnemyPosition(), player.transform.position)).ToArray();
			if (near.Length > 0 && near[0] is EnemyTentacles && (near.Length == 1 || Vector3.Distance(near[1].GetEnemyPosition(), player.transform.position) > Vector3.Distance(near[0].GetEnemyPosition(), player.transform.position) + 3))
			{
				tentacle = (EnemyTentacles)near[0];
			}
		}
		BulletRootManager bullets = UnityEngine.Object.FindObjectOfType<BulletRootManager>();
		bullets.ActiveMissile();
		// One missile is fired from the ship's turret gun.
		bullets.StartShootMissile(player.TurretGun.position, player.TurretGun.rotation, 1f);
		Play("wait 2");
		// At least one tip must be dead, and the tentacle's own health must read 60.
		Assert.Contains(tentacle.childEnemies, tip => !tip.GetIsAlive());
		Assert.Equal(60, tentacle.GetComponent<Health>().GetHealth());
	}

	[Fact]
	public void Level4TheWormKillsAlphaLeaderFightsFromItsHolesAndInFlightAndDies()
	{
		StartLevel(4);
		HashSet<AIWORM> ai = new HashSet<AIWORM>();
		// Every AI state reported by any worm during the level is collected.
		pilot.Watch = () => { Watch(); foreach (EnemyWorm w in UnityEngine.Object.FindObjectsOfType<EnemyWorm>()) ai.Add(w.GetWormAI()); };
		string log = PlayToTheEnd(4);
		Assert.Contains("descriptionSpeechLabel: \"Alpha Leader here, flying on your wing.\"", log);
		Assert.Contains("soundAlphaLeaderScream", log);
		Assert.Contains("descriptionSpeechLabel: \"It's got me! Aaargh!\"", log);
		Assert.Contains(AIWORM.ShootingFromHole, ai);
		Assert.Contains(AIWORM.FlyingAround, ai);
		Assert.Contains("descriptionSpeechLabel: \"The giant worm is dead. We lost Alpha Leader... I'm sorry.\"", log);
	}

	[Fact]
	public void Level4AGroundTargetDyingWhileTheWormFightsDoesNotEndTheLevel()
	{
		StartLevel(4);
		// Plays until the line that starts the worm fight.
		pilot.PlayUntil("You'll pay for this, worm!", 600);
		GroundEnemyManager ground = UnityEngine.Object.FindObjectOfType<GroundEnemyManager>();
		// These BetterLists are valid only in their first size entries of buffer, hence the Take
		// calls.
		BetterList<BaseEnemy> alive = ground.ReturnEnemiesSortedAlive(), targets = ground.ReturnGroundTargetsList();
		Assert.Contains(alive.buffer.Take(alive.size), e => e is EnemyWorm);
		// an ordinary ground target is shot down while the worm is out
		targets.buffer.Take(targets.size).First(e => !e.GetIsBoss()).EnemyDead();
		// The worm's death line must not appear within 5 more of play.
		Assert.False(pilot.PlayUntil("The giant worm is dead", 5));
	}

	[Fact]
	public void Level8TheBrainsFallThenTheBrainBugComesWithItsShieldShipsAndLegsAndDies()
	{
		StartLevel(8);
		bool shield = false, ships = false, legsFirst = false;
		pilot.Watch = () =>
		{
			Watch();
			foreach (EnemyBrainBugBoss b in UnityEngine.Object.FindObjectsOfType<EnemyBrainBugBoss>().Where(b => b.GetEnemyAlive()))
			{
				shield |= b.shieldGO.activeInHierarchy;
				ships |= b.childEnemies.Any(s => s.gameObject.activeInHierarchy && OnScreen(s.transform));
				// legsFirst holds when body part 0 is still alive while at least two of the other
				// parts are at 0 or below.
				legsFirst |= b.healthBodyParts[0].GetHealth() > 0 && b.healthBodyParts.Skip(1).Count(h => h.GetHealth() <= 0) >= 2;
			}
		};
		string log = PlayToTheEnd(8);
		Assert.Contains("killed", enemies["EnemyBrainBugAlone"]);
		Assert.Contains("descriptionSpeechLabel: \"Little human... you cannot stop the swarm.\"", log);
		Assert.True(shield && ships && legsFirst, "shield " + shield + ", ships " + ships + ", legs " + legsFirst);
		Assert.Contains("descriptionSpeechLabel: \"The brain bug is dead. The swarm is in chaos!\"", log);
	}

	[Fact]
	public void EachTipOfTheFinalTentaclesFiresAndADeadTipIsBackOnItsTentacleAfterARestart()
	{
		StartLevel(12);
		PlayUntilSeen<EnemyFinalTentacles>(t => t.GetEnemyAlive() && OnScreen(t.transform));
		EnemyFinalTentacles[] tentacles = UnityEngine.Object.FindObjectsOfType<EnemyFinalTentacles>();
		// each tip's gun flash, left on once it has fired
		foreach (EnemyFinalTentaclesGroupped tip in tentacles.SelectMany(t => t.childEnemies))
		{
			GameObject flash = new GameObject("Flash");
			flash.AddComponent<MeshRenderer>();
			tip.muzzleFlash = flash.AddComponent<MuzzleFlash>();
			// With flashTime 1000, a flash once lit stays lit through the 20 s of play.
			tip.muzzleFlash.flashTime = 1000;
		}
		pilot.PlayUntil("never", 20);
		// For each of the first three tip slots, some tentacle must show its flash lit, so every
		// slot index has fired.
		for (int i = 0; i < 3; i++)
		{
			Assert.Contains(tentacles, t => t.childEnemies[i].muzzleFlash.GetComponent<MeshRenderer>().enabled);
		}
		// A tentacle is chosen whose first tip is still alive; that tip is killed, then restarted.
		EnemyFinalTentacles tentacle = tentacles.First(t => t.childEnemies[0].GetAlive());
		Transform dead = tentacle.childEnemies[0].transform;
		Vector3 place = dead.localPosition;
		dead.GetComponent<Health>().RemoveHealth(1000);
		pilot.Do("wait 1");
		tentacle.RestartEnemy();	// as a restart after a game over does to every ground target
		Assert.Same(tentacle.transform, dead.parent);
		// The tip must be back under its tentacle at its old local position.
		Assert.Equal(place, dead.localPosition);
	}

	[Fact]
	public void Level12TheOctopusRisesAttacksWithRayTentaclesAndFishAndDiesThenTheGameEnds()
	{
		StartLevel(12);
		int sweeping = 0, longest = 0;
		pilot.Watch = () =>
		{
			Watch();
			EnemyOctopus octopus = UnityEngine.Object.FindObjectsOfType<EnemyOctopus>().FirstOrDefault(o => o.GetEnemyAlive());
			// sweeping counts consecutive samples in which the octopus is alive, its ray is off
			// and LeanTween is moving its turret gun. longest keeps the longest such run.
			sweeping = octopus != null && !octopus.megaRay.activeSelf && LeanTween.isTweening(octopus.turretGun.gameObject) ? sweeping + 1 : 0;
			longest = Math.Max(longest, sweeping);
		};
		string log = PlayToTheEnd(12);
		// At most 5 such samples in a row are allowed. The failure message converts samples to
		// seconds at two per second.
		Assert.True(longest <= 5, "the head's gun turned on for " + longest / 2.0 + " s with its ray off");
		Assert.Contains("killed", enemies["EnemyFinalTentacles"]);
		Assert.Contains("descriptionSpeechLabel: \"Your journey ends here, little ship.\"", log);
		Assert.Contains("soundMegaRay", log);
		Assert.Contains("soundWhip", log);
		Assert.Contains("seen", enemies["EnemyFishOctopus"]);
		Assert.Contains("descriptionSpeechLabel: \"The giant octopus is destroyed! The planet is free!\"", log);
		Assert.Contains("EndGameMenu/endGameLabel: \"Mission complete! / The alien threat is over.\"", log);
		Assert.Contains("[scene] MainMenu", pilot.Do("click ButtonEndGame", "wait 4"));
	}

	[Theory]
	[InlineData(5, "rain", "soundRain")]
	[InlineData(9, "snow", "soundSnowWind")]
	public void RainAndSnowFallOnlyAtTheHighestQuality(int level, string weather, string sound)
	{
		GameplayManager game = null;
		foreach (float quality in new[] { 0.5f, 1.0f })
		{
			// Each quality boots the level afresh with that saved quality.
			StartLevel(level, quality);
			string output = pilot.Do("wait 12", "show");
			game = UnityEngine.Object.FindObjectOfType<GameplayManager>();
			GameObject effect = weather == "rain" ? game.rainParticlesEffect : game.snowParticlesEffect;
			// At 12 s in, the weather object and its sound must both be present at quality 1.0,
			// and both absent at 0.5.
			Assert.Equal(quality == 1.0f, effect.activeInHierarchy);
			Assert.Equal(quality == 1.0f, output.Contains(sound));
		}
	}
}
