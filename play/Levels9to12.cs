using UnityEngine;

/// <summary>The prefabs of levels 9 to 12: their tiles and the enemies they bring. The sea levels hold
/// tentacles (EnemyTentacles, each with turret-like tips, EnemyTentaclesGroupped) among the turrets;
/// level 12 ends on the battleship tile: the final tentacles around the ship (EnemyFinalTentacles) and
/// the octopus boss (EnemyOctopus) that sinks the ship and rises with its tentacles and helper fish.</summary>
public static partial class Prefabs
{
	static void RegisterLevels9to12()
	{
		Tentacles<EnemyTentacles, EnemyTentaclesGroupped>("Tentacles", 60, 150, false);
		Tentacles<EnemyTentacles, EnemyTentaclesGroupped>("BigTentacle", 120, 300, true);
		GameObject finalTentacles = Tentacles<EnemyFinalTentacles, EnemyFinalTentaclesGroupped>("FinalTentacles", 80, 250, true);
		GameObject octopus = Octopus();

		// tiles of levels 9-12 (section numbers as in LevelsList: start tiles 1 and 2, level tiles 3 and 4)
		for (int n = 9; n <= 12; n++)
		{
			Tile("Level" + n + "Start1");
			Tile("Level" + n + "Start2");
		}
		Tile("Level9TileA", 3, Mark(_GroundObjectTargets._Turret, -12, 6), Mark(_GroundObjectTargets._enemyWater, 4, 1), Mark(_GroundObjectTargets._Turret, 18, 8));
		Tile("Level9TileB", 4, Mark(_GroundObjectTargets._enemyWater, -6, 1), Mark(_GroundObjectTargets._enemy, 14, -2));
		Tile("Level10TileA", 3, Mark(_GroundObjectTargets._enemyWater, -12, 0), Mark(_GroundObjectTargets._Turret, 4, 8), Mark(_GroundObjectTargets._Turret, 18, -4));
		Tile("Level10TileB", 4, Mark(_GroundObjectTargets._enemy, -8, 6), Mark(_GroundObjectTargets._enemyWater, 12, 2));
		Tile("Level11TileA", 3, Mark(_GroundObjectTargets._enemyWater, -12, 1), Mark(_GroundObjectTargets._Turret, 6, -8), Mark(_GroundObjectTargets._Turret, 18, 6));
		Tile("Level11TileB", 4, Mark(_GroundObjectTargets._enemyWater, -6, 0), Mark(_GroundObjectTargets._enemy, 10, 8));
		Tile("Level12TileA", 3, Mark(_GroundObjectTargets._enemyWater, -12, 1), Mark(_GroundObjectTargets._enemyWater, 14, -2));
		Tile("Level12TileB", 4, Mark(_GroundObjectTargets._enemyWater, 0, 2));

		// the battleship tile (section 5), where level 12 stops with its origin some 16 units above the player:
		// the ship (its immersion clips) held by the big tentacles, with its foam; the final tentacles on the
		// ship, the octopus under it and the pivots of its fish
		Prefab("Prefabs/LevelTiles/Level12Battleship", go =>
		{
			Build.Child<MeshRenderer>("Ground", go.transform);
			GameObject ship = Build.Child<MeshRenderer>("battleship", go.transform).gameObject;
			ship.tag = "Level12TileImmersion";
			ship.transform.localPosition = new Vector3(-4, 0, 1);
			Build.Anim(ship, 1f, "shipIdle", "shipImmersion");
			foreach (string name in new[] { "big_tentacle04", "big_tentacle05", "ship_foam" })
			{
				Build.Child<MeshRenderer>(name, go.transform).transform.localPosition = new Vector3(-4, 0, name == "ship_foam" ? 1 : name == "big_tentacle04" ? -3 : 5);
			}
			for (int i = 0; i < 2; i++)
			{
				GameObject pivot = Build.Obj("PivotFish" + i, go.transform);
				pivot.tag = "PivotEnemiesOctopus";
				pivot.transform.localPosition = new Vector3(-12, 0, i == 0 ? -7 : 9);
			}
			float[] places = { -10, -6, 0, -6, -10, 0, 0, 0 };
			for (int i = 0; i <= places.Length / 2; i++)
			{
				ObjectMarker marker = Build.Child<ObjectMarker>("GroundEnemy", go.transform);
				marker.gameObject.tag = "GroundEnemy";
				marker.transform.localPosition = i < places.Length / 2 ? new Vector3(places[2 * i], 0, places[2 * i + 1]) : new Vector3(-4, 0, 1);
				marker.thePrefab = i < places.Length / 2 ? finalTentacles : octopus;
				marker.objectTileID = 5;
				if (i < places.Length / 2)
				{
					// the final tentacles hold the ship and sink with it
					marker.transform.parent = ship.transform;
				}
			}
		});
	}

	/// <summary>A tentacle (T: EnemyTentacles or EnemyFinalTentacles) rising from the water with three tips (C) that turn
	/// to the player and fire, a round every 3 s as the turrets; a big one plays the big tentacle's idle and death clips
	/// (EnemyTentacles: with its foam and water effect). Returns the prefab.</summary>
	static GameObject Tentacles<T, C>(string name, int health, int score, bool big) where T : BaseEnemy where C : MonoBehaviour
	{
		Enemy<T>(name, _BulletTypes._enemyGroundBullet, health, 0, (go, e) =>
		{
			e.scoreEnemy = score;
			typeof(T).GetField("fireRate").SetValue(e, 3f);
			Build.Fill(e, null, "renderMesh", "hitBox", "hitPartRenderer", "tentacleDestroyedAnimation");
			Build.Anim(((Animation)typeof(T).GetField("tentacleDestroyedAnimation").GetValue(e)).gameObject, 1f, "Take 001");
			if (big)
			{
				Build.Fill(e, null, "animationBigTentacle", "foamBigTentacleGO", "waterEffectBigTentaclePS");
				Build.Anim(((Animation)typeof(T).GetField("animationBigTentacle").GetValue(e)).gameObject, 1f, "bigTentacleIdle", "bigTentacleDie");
			}
			System.Collections.IList tips = (System.Collections.IList)typeof(T).GetField("childEnemies").GetValue(e);
			for (int i = 0; i < 3; i++)
			{
				GameObject tip = Build.Obj("Tip" + i, go.transform);
				tip.transform.localPosition = new Vector3(i == 0 ? 1.2f : -0.8f, 0, i == 0 ? 0 : i == 1 ? -1.2f : 1.2f);
				// the tip's script before its Health: the tentacle lists each tip by its first MonoBehaviour
				C c = Build.Fill(tip.AddComponent<C>(), null, "turretDestroyed", "turretTransformGun", "ShootingTurretPoint", "muzzleFlash", "renderMesh", "hitPartRenderer", "hitBox");
				tip.AddComponent<Health>().health = big ? 40 : 20;
				((Transform)typeof(C).GetField("ShootingTurretPoint").GetValue(c)).parent = (Transform)typeof(C).GetField("turretTransformGun").GetValue(c);
				tips.Add(c);
			}
		});
		return (GameObject)Resources.Load("Prefabs/Enemies/" + name);
	}

	/// <summary>The octopus boss: a head (the body to hit once its tentacles are dead) whose gun turns to fire the mega ray,
	/// four tentacles around it (EnemyTentaclesOctopus), the tentacle that whips at the player, two helper fish
	/// (EnemyFishOctopus), water effects, and the clips of its emersion, idle, attack and death and of the ship's immersion.</summary>
	static GameObject Octopus()
	{
		Enemy<EnemyOctopus>("Octopus", _BulletTypes._enemyBossBullet, 0, 0, (go, e) =>
		{
			e.scoreEnemy = 20000;
			e.detectionBulletRadius = 1.5f;
			e.colorhits = new Color(1f, 0.6f, 0f, 1f);
			Build.Fill(e, null, "renderMesh", "turretGun", "beamExplosion", "headFoamGO", "tentacleAttackObject", "tentaclesObject", "bodyHitablePart",
				"healthBody", "hitEffectBody", "hitBox", "waterEffectTentacleAttackPS", "soundEvilLaugh", "soundWhip", "soundMegaRayInit", "soundMegaRay");
			e.hitPartRenderer = e.renderMesh.gameObject.AddComponent<MeshRenderer>();
			e.healthBody.health = 300;
			// the mega ray leaves the head's gun downwards (-x), at the player's height, and sweeps across the screen
			Build.Fill(e, e.turretGun, "megaRay", "megaRayParticles");
			e.megaRay.transform.localPosition = new Vector3(-2.5f, 0, 0);
			e.megaRay.AddComponent<MeshRenderer>();
			e.animationComponent = Build.Anim(e.renderMesh.gameObject, 0.5f, "emersion", "idle", "attack", "die");
			e.emersionAnimation = e.animationComponent["emersion"].clip;
			e.idleAnimation = e.animationComponent["idle"].clip;
			e.attackAnimation = e.animationComponent["attack"].clip;
			e.dieAnimation = e.animationComponent["die"].clip;
			e.animationTentaclesComponent = Build.Anim(e.tentaclesObject, 0.5f, "tentaclesEmersion", "tentaclesIdle");
			e.emersionAnimationTentacles = e.animationTentaclesComponent["tentaclesEmersion"].clip;
			e.idleAnimationTentacles = e.animationTentaclesComponent["tentaclesIdle"].clip;
			// the ship's clips, played on the tile's "Level12TileImmersion" object
			e.shipIdle = new AnimationClip { name = "shipIdle", length = 1f };
			e.shipImmersion = new AnimationClip { name = "shipImmersion", length = 1f };
			e.tentacleAttackAnimation = Build.Anim(e.tentacleAttackObject, 1f, "Take 001");
			e.tentacleAttackCollider = e.tentacleAttackObject.AddComponent<BoxCollider>();
			e.tentacleAttackCollider.size = new Vector3(2.5f, 12, 2.5f);
			e.tentacleAttackCollider.isTrigger = true;
			e.explosionAnimationTentacle = Build.Anim(Build.Obj("explosionAnimationTentacle", go.transform), 1f, "Take 001");
			e.waterEffectForOctopusEmmersion = new[] { Build.Child<ParticleSystem>("WaterHead0", go.transform), Build.Child<ParticleSystem>("WaterHead1", go.transform) };
			e.waterEffectForEmmersionPS = new[] { Build.Child<ParticleSystem>("WaterShip0", go.transform), Build.Child<ParticleSystem>("WaterShip1", go.transform) };
			e.waterTweenEffectForEmmersion = new TweenPosition[2];
			for (int i = 0; i < 2; i++)
			{
				TweenPosition tween = e.waterEffectForEmmersionPS[i].gameObject.AddComponent<TweenPosition>();
				tween.to = new Vector3(0, 0, i == 0 ? -3 : 3);
				tween.duration = 2f;
				tween.enabled = false;
				e.waterTweenEffectForEmmersion[i] = tween;
			}
			// four tentacles, two on each side of the head
			for (int i = 0; i < 4; i++)
			{
				GameObject tentacle = Build.Obj("Tentacle" + i, e.tentaclesObject.transform);
				tentacle.transform.localPosition = new Vector3(i % 2 == 0 ? -2 : 1, 0, i < 2 ? -3.5f : 4.5f);
				tentacle.AddComponent<Health>().health = 60;
				EnemyTentaclesOctopus t = Build.Fill(tentacle.AddComponent<EnemyTentaclesOctopus>(), null, "renderMesh", "hitBox", "explosionAnimation");
				t.colorhits = e.colorhits;
				t.detectionBulletRadius = 1.5f;
				t.renderMesh.gameObject.AddComponent<MeshRenderer>();
				Build.Anim(t.explosionAnimation.gameObject, 1f, "Take 001");
				e.childEnemies.Add(t);
			}
			e.fishSupportBuddy1 = Fish(go.transform, "Fish1");
			e.fishSupportBuddy2 = Fish(go.transform, "Fish2");
		});
		return (GameObject)Resources.Load("Prefabs/Enemies/Octopus");
	}

	/// <summary>A helper fish of the octopus: it turns to the player and fires from its mouth.</summary>
	static EnemyFishOctopus Fish(Transform parent, string name)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<Health>().health = 60;
		PrimaryShoot shoot = go.AddComponent<PrimaryShoot>();
		shoot.bulletType = _BulletTypes._enemyGroundBullet;
		shoot.aimToTarget = true;
		shoot.angleBullets = 12f;
		go.AddComponent<AdjustShadowEnemies>().shadowObject = Build.Obj("Shadow", go.transform);
		EnemyFishOctopus fish = go.AddComponent<EnemyFishOctopus>();
		fish.primaryShoot = shoot;
		fish.scoreEnemy = 500;
		fish.detectionBulletRadius = 1.2f;
		Build.Fill(fish, null, "renderMesh", "shootingPoint", "hitBox", "hitPartRenderer");
		fish.shootingPoint.localPosition = new Vector3(0, 0, 1);
		return fish;
	}

	/// <summary>What the play scene holds for levels 9 to 12: the snow effect's particles and its looped wind sound.</summary>
	public static void Scene9to12(GameObject snow)
	{
		snow.AddComponent<ParticleSystem>();
		AudioSource sound = snow.AddComponent<AudioSource>();
		sound.clip = Build.Clip("soundSnowWind");
		sound.loop = true;
	}
}
