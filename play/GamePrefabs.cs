using System.Linq;
using UnityEngine;

/// <summary>
/// The prefabs of the play scene: bullets, the bullet case, level tiles and the enemies of levels 1
/// and 2. An enemy prefab holds its script with the components it gets with GetComponent (Movements,
/// Health, PrimaryShoot, AdjustShadowEnemies) and a child for each object its public fields name.
/// </summary>
public static partial class Prefabs
{
	static void RegisterGame()
	{
		foreach (string name in new[] { "BulletPlayer", "MissilePlayer", "BulletEnemy", "BulletEnemy3Way", "BulletGround", "BulletTurret3Way", "BulletManta", "BulletBoss" })
		{
			Prefab("Prefabs/Bullets/" + name, go => Build.Obj("shot", go.transform).AddComponent<MeshRenderer>());
		}
		foreach (string name in new[] { "BulletSpritePlayer", "BulletSpritePlayer3Way", "BulletSpritePlayer3Way1", "BulletCase" })
		{
			Prefab("Prefabs/Bullets/" + name, go => go.AddComponent<MeshRenderer>());
		}

		// tiles, 60 units long, centred on their origin; markers are tied to the tile's section number
		// in LevelsList (start tiles 1 and 2, level tiles 3 and 4)
		Tile("Level1Start1");
		Tile("Level1Start2");
		Tile("Level1TileA", 3, Mark(_GroundObjectTargets._Turret, -12, 6), Mark(_GroundObjectTargets._Turret, 4, -6), Mark(_GroundObjectTargets._Turret, 18, 8));
		Tile("Level1TileB", 4, Mark(_GroundObjectTargets._Turret, -6, -8), Mark(_GroundObjectTargets._Turret, 14, 2));
		Tile("Level2Start1");
		Tile("Level2Start2");
		Tile("Level2TileA", 3, Mark(_GroundObjectTargets._Turret, -12, -6), Mark(_GroundObjectTargets._enemy, 4, 8), Mark(_GroundObjectTargets._Pods, 10, -10), Mark(_GroundObjectTargets._Turret, 18, 4));
		Tile("Level2TileB", 4, Mark(_GroundObjectTargets._enemy, -8, 6), Mark(_GroundObjectTargets._Pods, 2, 10), Mark(_GroundObjectTargets._enemy, 16, -6));

		// air enemies
		Ship("EnemyShip", _BulletTypes._enemyBullet, 30, 100, false);
		Ship("EnemyShip3Way", _BulletTypes._3wayBullet, 50, 150, true);
		Enemy<EnemiesInGroup>("EnemySquadron", _BulletTypes._enemyBullet, 0, 2.5f, (go, e) =>
		{
			e.renderMesh = null;
			for (int i = 0; i < 3; i++)
			{
				// close enough to the leader (under waypointDistance) that any of them reaches the waypoints
				GameObject child = Build.Obj("Ship" + i, go.transform);
				child.transform.localPosition = new Vector3(i == 0 ? 0 : -0.4f, 0, (i == 2 ? -1 : i) * 0.5f);
				child.AddComponent<Health>().health = 20;
				Build.Fill(child.AddComponent<EnemyGroupped>());
			}
		});
		Manta<EnemyManta>("EnemyManta", _BulletTypes._enemyBullet, 120, 400, 1);
		Manta<EnemyMantaBoss>("BossManta", _BulletTypes._3wayManta, 500, 5000, 1);
		Enemy<EnemyDragonFlyBoss>("BossDragonFly", _BulletTypes._enemyBossBullet, 0, 2f, (go, e) =>
		{
			e.scoreEnemy = 6000;
			e.detectionBulletRadius = 1.5f;
			go.GetComponent<Movements>().loopInPath = true;
			Build.Fill(e);
			e.healthBody.health = 400;
			e.healthPartWings1.health = e.healthPartWings2.health = 200;
			e.ShootingPoint.parent = e.turretGun;
			// the ray is cast forward from megaRay: at the ship's height (y 6 with the boss at 8)
			e.megaRay.transform.localPosition = new Vector3(0, -2, 0);
			foreach (GameObject part in new[] { e.body, e.bodyPart1, e.bodyPart2, e.bodyTail })
			{
				part.AddComponent<MeshRenderer>();
			}
			// the wings spread across its flight (local x), the body along it
			e.colliderWings1.transform.localPosition = new Vector3(2.5f, 0, 0);
			e.colliderWings2.transform.localPosition = new Vector3(-2.5f, 0, 0);
			e.hitpointsBody = Points(go.transform, "HitBody", 0, -1, 0, 1);
			e.hitpointsWing1 = new[] { 1.8f, 2.6f, 3.4f }.Select(x => Points(go.transform, "HitWing1", x, 0)[0]).ToArray();
			e.hitpointsWing2 = new[] { -1.8f, -2.6f, -3.4f }.Select(x => Points(go.transform, "HitWing2", x, 0)[0]).ToArray();
			Build.Anim(e.explosionAnimation.gameObject, 1.5f, "Take 001");
		});

		// ground enemies
		Enemy<Turrets>("Turret", _BulletTypes._enemyGroundBullet, 60, 0, (go, e) =>
		{
			e.scoreEnemy = 200;
			e.fireRate = 3f;
			Build.Fill(e);
			Build.Anim(e.explosionAnimation.gameObject, 1f, "Take 001");
		});
		Enemy<EnemyGroundTurret>("GroundTurret", _BulletTypes._3wayBulletTurret, 80, 0, (go, e) =>
		{
			e.scoreEnemy = 250;
			e.fireRate = 4f;
			Build.Fill(e);
			e.ShootingPoint.parent = e.turretGun;
			e.idleAnimation = Build.Anim(e.animationComponent.gameObject, 2f, "Idle").clip;
		});
		Enemy<EnemyPod>("Pod", _BulletTypes._enemyGroundBullet, 10, 0, (go, e) => Build.Fill(e));
	}

	/// <summary>An enemy prefab: its script T on the root with Health (when it has one of its own), PrimaryShoot (firing bulletType)
	/// and a shadow (not for a group: its children are its ships), and Movements when it flies (speed > 0); fill adds the children its fields name.</summary>
	static void Enemy<T>(string name, _BulletTypes bulletType, int health, float speed, System.Action<GameObject, T> fill) where T : BaseEnemy
	{
		Prefab("Prefabs/Enemies/" + name, go =>
		{
			if (speed > 0)
			{
				go.AddComponent<Movements>().movementSpeed = speed;
			}
			if (health > 0)
			{
				go.AddComponent<Health>().health = health;
			}
			PrimaryShoot shoot = go.AddComponent<PrimaryShoot>();
			shoot.bulletType = bulletType;
			shoot.aimToTarget = true;
			shoot.angleBullets = 12f;
			if (typeof(T) != typeof(EnemiesInGroup))
			{
				go.AddComponent<AdjustShadowEnemies>().shadowObject = Build.Obj("Shadow", go.transform);
			}
			T enemy = go.AddComponent<T>();
			enemy.primaryShoot = shoot;
			fill(go, enemy);
		});
	}

	static void Ship(string name, _BulletTypes bulletType, int health, int score, bool aim)
	{
		Enemy<Enemy1>(name, bulletType, health, 2.5f, (go, e) =>
		{
			e.scoreEnemy = score;
			go.GetComponent<PrimaryShoot>().aimToTarget = aim;
			Build.Fill(e);
		});
	}

	/// <summary>The manta and the manta boss: two turrets, hit points across the body; the boss loops its path.</summary>
	static void Manta<T>(string name, _BulletTypes bulletType, int health, int score, int shots) where T : BaseEnemy
	{
		Enemy<T>(name, bulletType, health, 2f, (go, e) =>
		{
			e.scoreEnemy = score;
			e.detectionBulletRadius = 1.2f;
			go.GetComponent<PrimaryShoot>().shotsPerRound = shots;
			go.GetComponent<Movements>().loopInPath = typeof(T) == typeof(EnemyMantaBoss);
			Build.Fill(e);
			GameObject body = (GameObject)typeof(T).GetField("bodyMesh").GetValue(e);
			body.AddComponent<MeshRenderer>();
			typeof(T).GetField("hitpointsBody").SetValue(e, Points(go.transform, "HitPoint", 0, -2, -1, 0, 1, 2));
			Build.Anim(((Animation)typeof(T).GetField("explosionAnimation").GetValue(e)).gameObject, 1.5f, "Take 001");
		});
	}

	/// <summary>Hit point children at x, across z.</summary>
	static GameObject[] Points(Transform parent, string name, float x, params float[] z)
	{
		GameObject[] points = new GameObject[z.Length];
		for (int i = 0; i < z.Length; i++)
		{
			points[i] = Build.Obj(name + i, parent);
			points[i].transform.localPosition = new Vector3(x, 0, z[i]);
		}
		return points;
	}

	struct Marker
	{
		public _GroundObjectTargets type;
		public float x, z;
	}

	static Marker Mark(_GroundObjectTargets type, float x, float z)
	{
		return new Marker { type = type, x = x, z = z };
	}

	/// <summary>A level tile: the ground, its enemy markers, a ground path and a hole, all of section tileID.</summary>
	static void Tile(string name, int tileID = 0, params Marker[] markers)
	{
		Prefab("Prefabs/LevelTiles/" + name, go =>
		{
			Build.Child<MeshRenderer>("Ground", go.transform);
			foreach (Marker m in markers)
			{
				ObjectMarker marker = Build.Child<ObjectMarker>("GroundEnemy", go.transform);
				marker.gameObject.tag = "GroundEnemy";
				marker.transform.localPosition = new Vector3(m.x, 0, m.z);
				marker.thisTargetType = m.type;
				marker.objectTileID = tileID;
			}
			if (tileID > 0)
			{
				GameObject path = Build.Obj("GroundPath", go.transform);
				path.tag = "GroundPaths";
				Build.Child<Waypoint>("Waypoint0", path.transform).transform.localPosition = new Vector3(20, 0, -10);
				Build.Child<Waypoint>("Waypoint1", path.transform).transform.localPosition = new Vector3(-20, 0, 10);
				path.AddComponent<WaypointsManager>().tileID = tileID;
				HoleID hole = Build.Child<HoleID>("GroundHole", go.transform);
				hole.gameObject.tag = "GroundHoles";
				hole.tileID = tileID;
			}
		});
	}
}
