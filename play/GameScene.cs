using UnityEngine;

/// <summary>
/// The "gameScene" scene as its scene file holds it: the sounds, the camera rig, the player, the
/// level manager, the air paths, the bonus items, the mega bomb, the game UI and the object with
/// the gameplay managers. The player flies at y = 6 over tiles scrolling along -x at y = 0; the
/// camera looks at the play area from behind (-x) and above, so screen up is +x and screen right -z.
/// The UI waits off screen (more than 480 x 320 units from the UI root) until GameUI brings it in.
/// Objects are made in the order their Starts need: the sounds first, the player before
/// GameplayManager (its Start uses the player's controls), LevelManager before WaveManager (whose
/// Start loads the waves, then the tiles and the ground targets).
/// </summary>
public static class GameScene
{
	public static void Create()
	{
		GameObject sounds = Build.Obj("SoundsGame");
		Build.Fill(sounds.AddComponent<SoundsGame>());

		// camera rig: the pivot follows the player sideways; the camera is tagged MainCamera
		GameObject pivot = Build.Obj("CameraPivot");
		pivot.transform.position = new Vector3(0, 0, 1);
		CameraPivot_CameraRelative rig = pivot.AddComponent<CameraPivot_CameraRelative>();
		GameObject cameraGO = Build.Obj("MainCamera", pivot.transform);
		cameraGO.tag = "MainCamera";
		cameraGO.transform.localPosition = new Vector3(-26, 35, 0);
		cameraGO.transform.localRotation = Quaternion.Euler(55, 90, 0);
		cameraGO.AddComponent<Camera>().fieldOfView = 35;

		PlayerManager player = Player();
		rig.target = player.transform;

		GameObject levelGO = Build.Obj("LevelManager");
		LevelManager level = levelGO.AddComponent<LevelManager>();
		level.levelScrollSpeed = 2.5f;

		// the air paths of the wave files, children of the group that GameplayManager moves
		GameObject paths = Build.Obj("Paths");
		paths.transform.position = new Vector3(0, -2, 0);
		// the plane that touches are cast on (layer 14), under the player's flight height
		GameObject touchPlane = Build.Obj("ColliderPlaneTouches");
		touchPlane.layer = 14;
		touchPlane.transform.position = new Vector3(0, 5, 1);
		touchPlane.AddComponent<BoxCollider>().size = new Vector3(200, 0.1f, 200);

		GameObject items = Build.Obj("BonusItems");
		GameObject bomb = MegaBombObject();
		GameObject uiRoot = Build.Obj("UI Root");
		GameUI ui = UI(uiRoot, player);

		GameObject managers = Build.Obj("GameplayManager");
		GameplayManager gameplay = managers.AddComponent<GameplayManager>();
		BulletRootManager bullets = managers.AddComponent<BulletRootManager>();
		BonusItemsManager bonus = managers.AddComponent<BonusItemsManager>();
		GroundEnemyManager ground = managers.AddComponent<GroundEnemyManager>();
		WaveManager waves = managers.AddComponent<WaveManager>();
		gameplay.MainCameraGO = cameraGO;
		gameplay.levelManager = level;
		gameplay.cameraPivotForPlayer = rig;
		gameplay.colliderPlaneForTouches = touchPlane;
		gameplay.gameUI = ui;
		gameplay.thePlayer = player;
		gameplay.megaBomb = bomb.GetComponent<MegaBomb>();
		gameplay.pathsGroupGO = paths;
		Build.Fill(gameplay, managers.transform, "snowParticlesEffect", "rainParticlesEffect");
		bullets.bulletCasePrefab = (GameObject)Resources.Load("Prefabs/Bullets/BulletCase");
		bullets.bulletRootContainer = Build.Obj("BulletRoot", managers.transform);
		bullets.bulletRootContainer.transform.position = new Vector3(-3000, -4000, -3000);
		waves.enemyGroupObj = ground.enemyGroupObj = Build.Obj("EnemyGroup", managers.transform);
		ground.theLevelManager = level;
		foreach (string name in new[] { "itemWeaponIncrease", "itemWeaponFastFire", "itemWeaponSlowFire", "itemShield", "itemChangeWeapon",
			"itemDoubleScore", "itemMegaBomb", "itemRestoreHealth", "itemExtraLife" })
		{
			GameObject item = Build.Obj(name, items.transform);
			item.transform.position = new Vector3(-3000, -3500, -3000);
			item.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
			ItemBonus itemBonus = Build.Fill(item.AddComponent<ItemBonus>());
			typeof(BonusItemsManager).GetField(name).SetValue(bonus, itemBonus);
		}
		foreach (Path p in AirPaths)
		{
			waves.pathList.Add(new PathWaveData { PathWaypoints = p.Make(paths.transform), pathID = waves.pathList.Count + 1 });
		}
		Prefabs.Scene5to8(gameplay.rainParticlesEffect, paths.transform);
		Prefabs.Scene9to12(gameplay.snowParticlesEffect);

		foreach (GameObject go in new[] { sounds, pivot, player.gameObject, levelGO, paths, touchPlane, items, bomb, uiRoot, managers })
		{
			go.SetActive(true);
		}
	}

	/// <summary>The player's ship, layer 12: PlayerManager with its Rigidbody, Health, trigger collider,
	/// intro tween, mesh, gun (facing +x), muzzle flashes, particles and death effects.</summary>
	static PlayerManager Player()
	{
		GameObject go = Build.Obj("Player");
		go.tag = "Player";
		go.layer = 12;
		go.transform.position = new Vector3(-22, 16, 6);
		go.AddComponent<Rigidbody>();
		go.AddComponent<Health>().health = 100;
		SphereCollider body = go.AddComponent<SphereCollider>();
		body.radius = 0.5f;
		body.isTrigger = true;
		TweenPosition tween = go.AddComponent<TweenPosition>();
		tween.duration = 2f;
		tween.enabled = false;
		PlayerManager player = go.AddComponent<PlayerManager>();
		player.LeftRightRotationLimit = new Vector2(-35, 35);
		player.TurretGun = Build.Obj("TurretGun", go.transform).transform;
		player.TurretGun.localPosition = new Vector3(1, 0, 0);
		player.TurretGun.localRotation = Quaternion.Euler(0, 90, 0);
		// an ExplosionSprites prefab instance of its own: it keeps itself through loads and leaves its parent, as ExplosionEffect does
		player.explosionDeadEffect = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/ExplosionEffects/ExplosionSprites"))).GetComponent<ExplosionEffect>();
		Build.Fill(player);
		Build.Anim(player.explosionAnimation.gameObject, 1.5f, "Take 001");
		return player;
	}

	/// <summary>The mega bomb: the ships that fly over the screen and 24 explosions in 8 rows of 3.</summary>
	static GameObject MegaBombObject()
	{
		GameObject go = Build.Obj("MegaBomb");
		go.transform.position = new Vector3(0, 6, 1);
		MegaBomb bomb = go.AddComponent<MegaBomb>();
		bomb.shipsTween = Build.Obj("ShipsTween", go.transform);
		bomb.shipsTween.transform.localPosition = new Vector3(-20, 0, 0);
		bomb.rootExplosions = Build.Obj("RootExplosions", go.transform);
		for (int i = 0; i < 24; i++)
		{
			Transform explosion = Build.Obj("Explosion" + i, bomb.rootExplosions.transform).transform;
			explosion.localPosition = new Vector3(-14 + (i / 3) * 3.4f, 0, (i % 3 - 1) * 8);
			Build.Child<MeshRenderer>("planeExplosion", explosion).gameObject.AddComponent<AnimationFrames>();
		}
		return go;
	}

	/// <summary>The game UI: HUD, speech, area title, pause, game over and end menus, the achievement
	/// toast and the fades, with its buttons wired to GameUI's methods.</summary>
	static GameUI UI(GameObject uiRoot, PlayerManager player)
	{
		Transform root = uiRoot.transform;
		root.position = new Vector3(0, -5000, 0);
		GameUI ui = uiRoot.AddComponent<GameUI>();
		Build.Child<Camera>("UICamera", root);
		ui.thePlayer = player;
		ui.loadingGODestroyObj = GameObject.FindWithTag("LoadingScreen").GetComponent<DontDestroyObject>();
		ui.HudGO = Build.Obj("HUD", root);
		ui.SpeechGO = Build.Obj("Speech", root);
		ui.GameoverRootGO = Build.Obj("GameOverMenu", root);
		ui.pauseRootObj = Build.Obj("PauseMenu", root);
		ui.endGameGO = Build.Obj("EndGameMenu", root);
		ui.loadingScreen = Build.Obj("LoadingPanel", root);

		// HUD: life bar, lives, bombs, score digits, pause and mega bomb buttons
		Transform hud = ui.HudGO.transform;
		Build.Fill(ui, hud, "lifeBar", "livesLabel", "missileLabel", "doubleScoreMarkerLabel", "score1", "score2", "score3", "score4", "score5", "score6", "score7");
		ui.lifeBar.value = 1f;
		ui.doubleScoreMarkerLabel.text = "x2";
		foreach (UISprite digit in new[] { ui.score2, ui.score3, ui.score4, ui.score5, ui.score6, ui.score7 })
		{
			digit.spriteName = "0";
		}
		ui.livesTextScaleTW = Scale(ui.livesLabel, ui, "IncreaseLifeValue");
		ui.missileTextScaleTW = Scale(ui.missileLabel, ui, "IncreaseMissileValue");
		ui.pauseBtnGO = Button("ButtonPause", hud, ui, "PauseGame").gameObject;
		Button("ButtonMegaBomb", hud, ui, "LaunchSpecialAttack");

		// power-up messages, shown by a scale tween
		GameObject messages = Build.Obj("PowerUpMessages", root);
		ui.messagePowerUpScale = messages.AddComponent<TweenScale>();
		ui.messagePowerUpScale.from = Vector3.zero;
		ui.messagePowerUpScale.duration = 1.5f;
		ui.messagePowerUpScale.enabled = false;
		Build.Fill(ui, messages.transform, "messageSlowFire", "messageFastFire", "messagesShield", "messageWeapon", "messageDoubleScore",
			"messageMegaBomb", "messageHealthRestored", "messageWeaponChanged", "messageExtraLife");
		ui.messageSlowFire.text = "SLOW FIRE";
		ui.messageFastFire.text = "RAPID FIRE";
		ui.messagesShield.text = "SHIELD";
		ui.messageWeapon.text = "WEAPON UP";
		ui.messageDoubleScore.text = "DOUBLE SCORE";
		ui.messageMegaBomb.text = "MEGA BOMB";
		ui.messageHealthRestored.text = "HEALTH RESTORED";
		ui.messageWeaponChanged.text = "WEAPON CHANGED";
		ui.messageExtraLife.text = "EXTRA LIFE";

		// area title and game over text, typed
		Build.Fill(ui, root, "areaTitleLabel", "gameOverLabel");
		ui.areaLabelTypewriterEffect = ui.areaTitleLabel.gameObject.AddComponent<TypewriterEffect>();
		ui.gameOverLabel.text = "GAME OVER";
		ui.gameOverTypewriterEffect = ui.gameOverLabel.gameObject.AddComponent<TypewriterEffect>();
		ui.gameOverTypewriterEffect.onFinished = Build.On(ui, "GameOverCallbackTypewriterEffect");

		// speech: portrait, name, line and the skip button
		Transform speech = Button("ButtonSkipDialog", ui.SpeechGO.transform, ui, "SkipDialogOnButtonPressed");
		Build.Fill(ui, speech, "titleSpeechLabel", "descriptionSpeechLabel", "portraitImg", "skipDialogsLabel");

		// menus
		Transform pause = ui.pauseRootObj.transform;
		ui.pauseLbl = Build.Child<UILabel>("pauseLbl", pause);
		ui.continueBtnLbl = Build.Child<UILabel>("continueBtnLbl", Button("ButtonContinue", pause, ui, "ContinueGame"));
		ui.exitBtnLbl = Build.Child<UILabel>("exitBtnLbl", Button("ButtonPauseExit", pause, ui, "ExitGame"));
		ui.socialPauseLbl = Build.Child<UILabel>("socialPauseLbl", pause);
		Button("ButtonPauseFacebook", pause, ui, "ShareOnFacebook");
		Button("ButtonPauseTwitter", pause, ui, "ShareOnTwitter");
		Transform over = ui.GameoverRootGO.transform;
		ui.restartBtnLbl = Build.Child<UILabel>("restartBtnLbl", Button("ButtonRestart", over, ui, "RestartGame"));
		ui.exitGameoverBtnLbl = Build.Child<UILabel>("exitGameoverBtnLbl", Button("ButtonGameOverExit", over, ui, "ExitGame"));
		ui.socialLbl = Build.Child<UILabel>("socialLbl", over);
		Button("ButtonGameOverFacebook", over, ui, "ShareScoreOnFacebook");
		Button("ButtonGameOverTwitter", over, ui, "ShareScoreOnTwitter");
		ui.endGameLabel = Build.Child<UILabel>("endGameLabel", ui.endGameGO.transform);
		ui.buttonMenuEndGameLbl = Build.Child<UILabel>("buttonMenuEndGameLbl", Button("ButtonEndGame", ui.endGameGO.transform, ui, "EndGameScreenButton"));

		// achievement toast: shown at `from`, hidden at `to`
		GameObject toast = Build.Obj("AchievementToast", root);
		ui.achievementsTween = toast.AddComponent<TweenPosition>();
		ui.achievementsTween.from = new Vector3(0, 250, 0);
		ui.achievementsTween.to = new Vector3(0, 700, 0);
		ui.achievementsTween.duration = 0.5f;
		ui.achievementsTween.enabled = false;
		toast.transform.localPosition = ui.achievementsTween.to;
		Build.Fill(ui, toast.transform, "backgroundPanelAchievementsSprite", "iconAchievementsSprite", "titleAchievementsLbl", "descriptionAchievementsLbl", "soundAchievements");

		// fades to black: between levels and on the way out
		ui.transitionAlphaObject = Fade("Transition", root);
		ui.transitionPanel = ui.transitionAlphaObject.GetComponent<UIPanel>();
		ui.fadeAlphaPanel = Fade("FadeOut", root);
		return ui;
	}

	static TweenScale Scale(UILabel label, GameUI ui, string onFinished)
	{
		TweenScale tween = label.gameObject.AddComponent<TweenScale>();
		tween.duration = 0.25f;
		tween.enabled = false;
		tween.onFinished = Build.On(ui, onFinished);
		return tween;
	}

	static TweenAlpha Fade(string name, Transform parent)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<UIPanel>().alpha = 0f;
		TweenAlpha tween = go.AddComponent<TweenAlpha>();
		tween.enabled = false;
		go.SetActive(false);
		return tween;
	}

	/// <summary>A button calling method of target.</summary>
	static Transform Button(string name, Transform parent, MonoBehaviour target, string method)
	{
		GameObject go = Build.Obj(name, parent);
		go.AddComponent<UIButton>().onClick = Build.On(target, method);
		return go.transform;
	}

	/// <summary>An air path: waypoints (x, z) at height 8 in the path group (6 once the group is moved
	/// down to y = -2 for the waves), each firing or not.</summary>
	public class Path
	{
		public string name;
		public float[] xz;
		public int[] fire;

		public Path(string name, float[] xz, params int[] fire)
		{
			this.name = name;
			this.xz = xz;
			this.fire = fire;
		}

		public WaypointsManager Make(Transform parent)
		{
			GameObject go = Build.Obj(name, parent);
			for (int i = 0; i < xz.Length / 2; i++)
			{
				Waypoint wp = Build.Child<Waypoint>("Waypoint" + i, go.transform);
				wp.transform.localPosition = new Vector3(xz[2 * i], 8, xz[2 * i + 1]);
				wp.canFire = System.Array.IndexOf(fire, i) >= 0;
			}
			return go.AddComponent<WaypointsManager>();
		}
	}

	/// <summary>The paths the wave files name. Enemies come in above the top of the screen (x > 12)
	/// and leave below its bottom (x < -17); the boss paths stay on screen, their first leg down the screen (a boss faces along it).</summary>
	static readonly Path[] AirPaths =
	{
		new Path("PathCenter", new float[] { 24, 1, 8, 1, -2, 1, -30, 1 }, 1),
		new Path("PathLeftToRight", new float[] { 24, 12, 8, 8, -2, 0, -12, -8, -30, -12 }, 1, 2),
		new Path("PathRightToLeft", new float[] { 24, -12, 8, -8, -2, 0, -12, 8, -30, 12 }, 1, 2),
		new Path("PathSwoopLeft", new float[] { 24, 14, 6, 10, 2, 0, 6, -10, 24, -14 }, 1, 3),
		new Path("PathSwoopRight", new float[] { 24, -14, 6, -10, 2, 0, 6, 10, 24, 14 }, 1, 3),
		new Path("PathLeftSide", new float[] { 24, 12, 6, 12, -4, 9, -30, 9 }, 1),
		new Path("PathBoss", new float[] { 9, 1, 6, 1, 4, -4, 1, 1, 4, 6 }, 2, 3, 4),
	};
}
