using UnityEngine;

/// <summary>The prefabs of levels 5 to 8: their tiles and the enemies they bring.</summary>
public static partial class Prefabs
{
	static void RegisterLevels5to8()
	{
		// bullets: the mite's bullets, the green ships and the brain bug's bombs have a hit effect and an animated mesh
		foreach (string name in new[] { "BulletBossEurypterus", "BulletAcid", "BulletSemiBoss" })
		{
			Prefab("Prefabs/Bullets/" + name, go => Build.Obj("shot", go.transform).AddComponent<MeshRenderer>());
		}
		foreach (string name in new[] { "BulletMite", "BulletGreenShip", "BulletBombBrainBug" })
		{
			Prefab("Prefabs/Bullets/" + name, go =>
			{
				Build.Obj("shot", go.transform).AddComponent<MeshRenderer>();
				Build.Child<ParticleSystem>("Hit", go.transform);
				Build.Anim(Build.Obj("AnimatedMesh", go.transform), 1f, "Take 001");
			});
		}

		// air: the eurypterus shows itself at each waypoint of its path in turn and fires from three guns
		Enemy<EnemyEurypterus>("EnemyEurypterus", _BulletTypes._enemySemiBossBullet, 60, 2f, (go, e) =>
		{
			e.scoreEnemy = 300;
			e.detectionBulletRadius = 1f;
			Shots58(go.GetComponent<PrimaryShoot>(), 1, 0.4f, 10);
			Build.Fill(e);
			e.hitPartsRenderer = Renderers58(e.renderMesh, "Body", "Claw1", "Claw2");
			e.hitpointsBody = Points(e.renderMesh, "HitBody", 0, -0.8f, 0, 0.8f);
			Build.Anim(e.explosionAnimation.gameObject, 1.5f, "Take 001");
		});
		// the mite, a semi-boss: fires rounds at its waypoints and spins spraying bullets at the secondary ones
		Enemy<EnemyMite>("EnemyMite", _BulletTypes._enemyMiteBullet, 150, 2.5f, (go, e) =>
		{
			e.scoreEnemy = 2000;
			e.detectionBulletRadius = 1.6f;
			Shots58(go.GetComponent<PrimaryShoot>(), 7, 0.15f, 4);
			Build.Fill(e);
			Build.Anim(e.explosionAnimation.gameObject, 1.5f, "Take 001");
		});
		// the air boss of level 5: a eurypterus with two ghost copies (renderMesh is the real one), two wings each
		Enemy<EnemyEurypterusBoss>("BossEurypterus", _BulletTypes._enemyBoss1Bullet, 700, 2f, (go, e) =>
		{
			e.scoreEnemy = 8000;
			e.detectionBulletRadius = 1.2f;
			e.fireRate = 2.5f;
			Shots58(go.GetComponent<PrimaryShoot>(), 1, 0.3f, 30);
			Build.Fill(e);
			Transform[] copies = { e.renderMesh, e.ghostCopyTR1, e.ghostCopyTR2 };
			e.hitPartsRenderer = new Renderer[3];
			for (int i = 0; i < 3; i++)
			{
				e.hitPartsRenderer[i] = copies[i].gameObject.AddComponent<MeshRenderer>();
			}
			Parent58(e.renderMesh, e.body1Part1, e.body1Part2, e.collider1Wings1, e.collider1Wings2, e.shootingPoint1Transform1, e.shootingPoint1Transform2, e.shootingPoint1Transform3,
				e.muzzle1Flash1, e.muzzle1Flash2, e.muzzle1Flash3, e.hitpoint1Wing1, e.hitpoint1Wing2);
			Parent58(e.ghostCopyTR1, e.body2Part1, e.body2Part2, e.collider2Wings1, e.collider2Wings2, e.shootingPoint2Transform1, e.shootingPoint2Transform2, e.shootingPoint2Transform3,
				e.muzzle2Flash1, e.muzzle2Flash2, e.muzzle2Flash3);
			Parent58(e.ghostCopyTR2, e.body3Part1, e.body3Part2, e.collider3Wings1, e.collider3Wings2, e.shootingPoint3Transform1, e.shootingPoint3Transform2, e.shootingPoint3Transform3,
				e.muzzle3Flash1, e.muzzle3Flash2, e.muzzle3Flash3);
			Parent58(e.collider1Wings1, e.explosionEffectPart1Wings1);
			Parent58(e.collider1Wings2, e.explosionEffectPart1Wings2);
			Parent58(e.collider2Wings1, e.explosionEffectPart2Wings1);
			Parent58(e.collider2Wings2, e.explosionEffectPart2Wings2);
			Parent58(e.collider3Wings1, e.explosionEffectPart3Wings1);
			Parent58(e.collider3Wings2, e.explosionEffectPart3Wings2);
			e.hitpoint1Wing1.transform.localPosition = new Vector3(0, 0, 1.8f);
			e.hitpoint1Wing2.transform.localPosition = new Vector3(0, 0, -1.8f);
			e.hitpointsBody = Points(e.renderMesh, "HitBody", 0, -0.8f, 0, 0.8f);
			Build.Anim(e.explosionAnimation.gameObject, 1.5f, "Take 001");
		});

		// ground: the water alien (on a path of its tile, firing at its waypoints, or still, firing on a timer)
		Enemy<EnemyGroundWater>("GroundWater", _BulletTypes._acidEnemy, 60, 1.5f, (go, e) =>
		{
			e.scoreEnemy = 300;
			e.fireRate = 2.5f;
			e.rotateTurretToPlayer = true;
			e.detectionBulletRadius = 1f;
			go.GetComponent<Movements>().destroyEnemyAtEndPath = false;
			Build.Fill(e);
			e.ShootingPoint.parent = e.turretGun;
		});
		// the angry pod, a ground semi-boss that loses a tentacle for each fifth of its health
		Enemy<EnemyAngryPodSemiBoss>("AngryPod", _BulletTypes._enemySemiBossBullet, 150, 0, (go, e) =>
		{
			e.scoreEnemy = 1500;
			e.fireRate = 1.5f;
			e.detectionBulletRadius = 1.5f;
			Shots58(go.GetComponent<PrimaryShoot>(), 2, 0.25f, 3);
			Build.Fill(e);
			e.ShootingPoint.parent = e.turretGun;
			foreach (Animation anim in new[] { e.explosionAnimation, e.explosionTenctacleAnimation1, e.explosionTenctacleAnimation2, e.explosionTenctacleAnimation3, e.explosionTenctacleAnimation4 })
			{
				Build.Anim(anim.gameObject, 1f, "Take 001");
			}
		});
		// the turret boss: a shielded turret with four machine guns around it; the shield falls with the last gun
		Enemy<TurretBoss>("TurretBoss", _BulletTypes._enemySemiBossBullet, 120, 0, (go, e) =>
		{
			e.scoreEnemy = 2500;
			e.fireRate = 1.5f;
			e.detectionBulletRadius = 1f;
			Shots58(go.GetComponent<PrimaryShoot>(), 2, 0.2f, 3);
			Build.Fill(e);
			Parent58(e.turretTransformGun, e.shootingPointTransform1, e.shootingPointTransform2, e.muzzleFlash1, e.muzzleFlash2);
			Build.Anim(e.explosionAnimation.gameObject, 1f, "Take 001");
			e.childEnemies = new TurretBossChilds[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject gun = Build.Obj("Gun" + i, go.transform);
				gun.transform.localPosition = new Vector3(i < 2 ? 1.2f : -1.2f, 0, i % 2 == 0 ? 1.5f : -1.5f);
				gun.AddComponent<Health>().health = 20;
				e.childEnemies[i] = Build.Fill(gun.AddComponent<TurretBossChilds>());
			}
		});
		// the brain bug: a head with three turret bugs around it, fired in turn
		Enemy<EnemyBrainBug>("BrainBug", _BulletTypes._acidEnemy, 150, 0, (go, e) =>
		{
			e.scoreEnemy = 400;
			e.fireRate = 2.5f;
			e.detectionBulletRadius = 1.2f;
			Shots58(go.GetComponent<PrimaryShoot>(), 3, 0.3f, 3);
			Build.Fill(e);
			for (int i = 0; i < 3; i++)
			{
				GameObject bug = Build.Obj("Bug" + i, go.transform);
				bug.transform.localPosition = Quaternion.Euler(0, 120 * i, 0) * new Vector3(0, 0, 2f);
				EnemyBrainBugGroupped child = Build.Fill(bug.AddComponent<EnemyBrainBugGroupped>());
				bug.AddComponent<Health>().health = 30;
				Parent58(child.turretTransformGun, child.ShootingTurretPoint, child.muzzleFlash);
				e.childEnemies.Add(child);
			}
		});
		// level 8: the brains to destroy before the brain bug boss comes
		Enemy<EnemyBrainBugAlone>("Brain", _BulletTypes._enemyGroundBullet, 80, 0, (go, e) =>
		{
			go.tag = "BrainsLevel8";
			e.scoreEnemy = 500;
			e.detectionBulletRadius = 1.3f;
			Build.Fill(e);
		});
		BrainBugBoss58();

		// tiles, 60 units long: start tiles bare; markers of section n on tile n
		const _GroundObjectTargets T = _GroundObjectTargets._Turret, W = _GroundObjectTargets._enemyWater, P = _GroundObjectTargets._Pods,
			G = _GroundObjectTargets._enemy, B = _GroundObjectTargets._brainBug;
		foreach (int level in new[] { 5, 6, 7, 8 })
		{
			Tile58("Level" + level + "Start1", 1);
			Tile58("Level" + level + "Start2", 2);
		}
		Tile58("Level5TileA", 3, null, M58(T, -12, 6), M58(W, 4, 1), M58(W, 14, -8, null, 14, -8, 8, -3, 2, 1, -6, 1), M58(T, 18, -6));
		Tile58("Level5TileB", 4, null, M58(W, -8, 1), M58(T, 2, -10), M58(W, 16, -4, null, 22, -12, 14, 2, 6, 10));
		Tile58("Level6TileA", 3, null, M58(T, -12, -6), M58(P, 4, 1, "AngryPod"), M58(P, 16, -8, "Pod"), M58(T, 20, 6));
		Tile58("Level6TileB", 4, null, M58(P, -8, -6, "Pod"), M58(G, 2, 8), M58(P, 14, 1, "AngryPod"));
		Tile58("Level7TileA", 3, null, M58(T, -10, 1, "TurretBoss"), M58(B, 10, 1), M58(W, 18, -8));
		Tile58("Level7TileB", 4, null, M58(B, -8, 1), M58(T, 4, 8, "Turret"), M58(T, 16, -4, "TurretBoss"));
		Tile58("Level8TileA", 3, null, M58(B, -10, 1), M58(T, 4, -8), M58(W, 16, 4, null, 22, 10, 14, -2, 6, 1, -2, 1));
		Tile58("Level8TileB", 4, null, M58(T, -8, -6), M58(B, 6, 1), M58(W, 18, -10));
		// the brain bug's lair: where the level stops; three brains; the boss walks in along its ground path
		Tile58("Level8TileBoss", 5, new float[] { 18, 0, 10, 0, -4, 0 }, M58(B, 0, 8, "BrainBugBoss"), M58(B, -14, -6, "Brain"), M58(B, -8, 5, "Brain"), M58(B, -4, -2, "Brain"));
	}

	/// <summary>The brain bug boss of level 8: head (part 0), four legs (1-4) and the shield's hit box (5), each with its
	/// health, collider, renderer and hit effect; the shield; ten green ships on a circle that turns before they fire; a
	/// turret that throws bombs while it walks backwards; walk, idle and die animations.</summary>
	static void BrainBugBoss58()
	{
		Enemy<EnemyBrainBugBoss>("BrainBugBoss", _BulletTypes._greenShip, 0, 0.8f, (go, e) =>
		{
			e.scoreEnemy = 20000;
			e.detectionBulletRadius = 0.9f;
			e.fireRate = 2f;
			e.colorhits = new Color(1f, 0.6f, 0f, 1f);
			Shots58(go.GetComponent<PrimaryShoot>(), 5, 0.4f, 4);
			go.GetComponent<Movements>().destroyEnemyAtEndPath = false;
			// the body turns on the root (to walk backwards and back)
			e.rotateBodyTween = Turn58(go, Vector3.zero, Vector3.zero, 1.5f, e, "FinishTurningBackReadyToAttack");
			e.turretGun = Build.Obj("TurretGun", go.transform).transform;
			e.turretGun.localPosition = new Vector3(0, 1.5f, 0);
			e.turretRotationTween = Turn58(e.turretGun.gameObject, Vector3.zero, new Vector3(0, 0, 160), 1f, e, "TweenRotationTurretFinished");
			GameObject circle = Build.Obj("Circle", go.transform);
			circle.transform.localPosition = new Vector3(0, 1f, 0);
			e.rotationCircleTween = Turn58(circle, Vector3.zero, new Vector3(0, 180, 0), 2f, e, "ShootChildProcess");
			e.childEnemies = new EnemyBulletGreenShip[10];
			for (int i = 0; i < 10; i++)
			{
				GameObject ship = Build.Obj("GreenShip" + i, circle.transform);
				ship.transform.localPosition = Quaternion.Euler(0, 36 * i, 0) * new Vector3(0, 0, 4f);
				ship.AddComponent<Health>().health = 20;
				e.childEnemies[i] = Build.Fill(ship.AddComponent<EnemyBulletGreenShip>());
			}
			e.childsForIntro = new GameObject[0];
			e.healthBodyParts = new Health[6];
			e.bodyHitableParts = new GameObject[6];
			e.hitPartRenderers = new Renderer[6];
			e.hitEffectBodyPart = new ParticleSystem[6];
			string[] names = { "Head", "Leg1", "Leg2", "Leg3", "Leg4", "ShieldHit" };
			Vector3[] at = { new Vector3(0, 0, 1.5f), new Vector3(2.8f, 0, 1f), new Vector3(-2.8f, 0, 1f), new Vector3(1.8f, 0, -1f), new Vector3(-1.8f, 0, -1f), new Vector3(0, 0, 1.5f) };
			int[] health = { 300, 80, 80, 80, 80, 80 };
			for (int i = 0; i < 6; i++)
			{
				GameObject part = Build.Obj(names[i], go.transform);
				part.transform.localPosition = at[i];
				// the legs stand in a row across the body, each in its own lane
				float size = i == 0 ? 2f : i == 5 ? 3.2f : 1.4f;
				part.AddComponent<BoxCollider>().size = new Vector3(i == 0 || i == 5 ? size : 0.8f, 1f, size);
				e.bodyHitableParts[i] = part;
				e.healthBodyParts[i] = part.AddComponent<Health>();
				e.healthBodyParts[i].health = health[i];
				e.hitPartRenderers[i] = part.AddComponent<MeshRenderer>();
				e.hitEffectBodyPart[i] = Build.Child<ParticleSystem>("HitEffect", part.transform);
			}
			Build.Fill(e);
			Parent58(e.turretGun, e.secondaryShootingPoint, e.muzzleFlash, e.shootingBombsEffect);
			// the bomb turret on the back throws behind the boss: towards the player while it walks backwards
			e.secondaryShootingPoint.localRotation = Quaternion.Euler(0, 180, 0);
			e.shieldGO.AddComponent<MeshRenderer>();
			e.shieldGO.AddComponent<AnimationFrames>();
			Shots58(e.secondaryShoot, 3, 0.5f, 3);
			e.secondaryShoot.bulletType = _BulletTypes._bombBrainBug;
			e.secondaryShoot.aimToTarget = true;
			Animation anim = Build.Anim(e.animationComponent.gameObject, 1f, "Idle", "Walk", "Die");
			e.idleAnimation = anim["Idle"].clip;
			e.walkAnimation = anim["Walk"].clip;
			e.dieAnimation = anim["Die"].clip;
		});
	}

	/// <summary>A rotation tween on go, idle until played, calling method of target when it ends.</summary>
	static TweenRotation Turn58(GameObject go, Vector3 from, Vector3 to, float duration, MonoBehaviour target, string method)
	{
		TweenRotation tween = go.AddComponent<TweenRotation>();
		tween.from = from;
		tween.to = to;
		tween.duration = duration;
		tween.enabled = false;
		tween.onFinished = Build.On(target, method);
		return tween;
	}

	static void Shots58(PrimaryShoot shoot, int perRound, float interval, int total)
	{
		shoot.shotsPerRound = perRound;
		shoot.fireInterval = interval;
		shoot.totalShotsToFire = total;
	}

	/// <summary>Moves the objects under parent.</summary>
	static void Parent58(Transform parent, params Object[] items)
	{
		foreach (Object item in items)
		{
			(item is GameObject ? ((GameObject)item).transform : ((Component)item).transform).parent = parent;
		}
	}

	static Renderer[] Renderers58(Transform parent, params string[] names)
	{
		Renderer[] renderers = new Renderer[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			renderers[i] = Build.Child<MeshRenderer>(names[i], parent);
		}
		return renderers;
	}

	struct Marker58
	{
		public _GroundObjectTargets type;
		public float x, z;
		public string prefab;
		public float[] path;
	}

	/// <summary>A ground marker at x, z: of a type (its enemy drawn from the level's lists) or of a named prefab, with an
	/// optional path of (x, z) points on the tile that its enemy follows, firing at each point.</summary>
	static Marker58 M58(_GroundObjectTargets type, float x, float z, string prefab = null, params float[] path)
	{
		return new Marker58 { type = type, x = x, z = z, prefab = prefab, path = path };
	}

	/// <summary>A level tile of section tileID: the ground, its markers and, for a boss lair, the ground path (tagged
	/// GroundPaths) that the boss walks in along.</summary>
	static void Tile58(string name, int tileID, float[] bossPath = null, params Marker58[] markers)
	{
		Prefab("Prefabs/LevelTiles/" + name, go =>
		{
			Build.Child<MeshRenderer>("Ground", go.transform);
			if (bossPath != null)
			{
				WaypointsManager boss = Path58("BossPath", go.transform, bossPath, false);
				boss.gameObject.tag = "GroundPaths";
				boss.tileID = tileID;
			}
			foreach (Marker58 m in markers)
			{
				ObjectMarker marker = Build.Child<ObjectMarker>("GroundEnemy", go.transform);
				marker.gameObject.tag = "GroundEnemy";
				marker.transform.localPosition = new Vector3(m.x, 0, m.z);
				marker.thisTargetType = m.type;
				marker.objectTileID = tileID;
				if (m.prefab != null)
				{
					marker.thePrefab = (GameObject)Resources.Load("Prefabs/Enemies/" + m.prefab);
				}
				if (m.path != null && m.path.Length > 0)
				{
					marker.assignedPathWP = Path58("Path" + m.x, go.transform, m.path, true);
				}
			}
		});
	}

	static WaypointsManager Path58(string name, Transform tile, float[] xz, bool fire)
	{
		GameObject path = Build.Obj(name, tile);
		for (int i = 0; i < xz.Length / 2; i++)
		{
			Waypoint wp = Build.Child<Waypoint>("Waypoint" + i, path.transform);
			wp.transform.localPosition = new Vector3(xz[2 * i], 0, xz[2 * i + 1]);
			wp.canFire = fire;
		}
		return path.AddComponent<WaypointsManager>();
	}

	/// <summary>What the play scene holds for levels 5 to 8: the rain effect's particles and looped sound, and the air
	/// paths that their wave files name (the mite pauses to spin at its secondary waypoints; the eurypterus shows
	/// itself at each point of its path).</summary>
	public static void Scene5to8(GameObject rain, Transform paths)
	{
		rain.AddComponent<ParticleSystem>();
		AudioSource sound = rain.AddComponent<AudioSource>();
		sound.clip = Build.Clip("soundRain");
		sound.loop = true;
		WaypointsManager mite = new GameScene.Path("PathMite", new float[] { 24, 1, 7, 1, 6, -6, 5, 7, 3, 1, -30, 1 }, 1, 3).Make(paths);
		foreach (int i in new[] { 2, 4 })
		{
			Waypoint wp = mite.transform.GetChild(i).GetComponent<Waypoint>();
			wp.secondaryFire = wp.pause = true;
			wp.pausedTime = 4.5f;
			wp.aimToTarget = false;
		}
		new GameScene.Path("PathEury", new float[] { 8, 1, 5, -7, 9, 7, 4, 1 }).Make(paths);
		new GameScene.Path("PathEury2", new float[] { 6, 1, 9, -5, 3, 7, 7, 1 }).Make(paths);
	}
}
