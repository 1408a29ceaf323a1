/*
 * Builds the main menu scene in code. A UI root carries MainMenuUI, whose fields are filled with
 * the title, the level list, the controls, options and info panels and the popups; a 3D world
 * holds the menu ship and a flying camera; a third object holds the sounds. Every button, toggle,
 * slider and popup list calls back into MainMenuUI by method name through Build.On. The four
 * helpers at the end each add one widget or tween and return it, so Create can store it in a
 * MainMenuUI field or adjust it.
 */
using UnityEngine;

/// <summary>
/// The "MainMenu" scene as its scene file holds it: the menu's UI (title, level list, controls,
/// options and info panels, popups), the menu ship and the sounds, wired to MainMenuUI's methods.
/// Panels wait off screen (more than 480 x 320 units from the UI root) until their tweens bring them in.
/// </summary>
public static class MainMenuScene
{
	public static void Create()
	{
		GameObject uiRoot = Build.Obj("UI Root");
		Transform root = uiRoot.transform;
		MainMenuUI ui = uiRoot.AddComponent<MainMenuUI>();
		Build.Child<Camera>("UICamera", root);
		// An object tagged LoadingScreen must already exist: FindWithTag returns null otherwise,
		// and GetComponent then throws a NullReferenceException.
		ui.loadingObject = GameObject.FindWithTag("LoadingScreen").GetComponent<DontDestroyObject>();
		ui.mainMenuPanelGO = Build.Obj("MainMenuPanel", root);
		Transform menu = ui.mainMenuPanelGO.transform;

		// title: tap to play
		GameObject start = Build.Obj("ButtonStart", menu);
		start.AddComponent<BoxCollider>();
		start.AddComponent<UIButton>().onClick = Build.On(ui, "ShowLevelSelection");
		// The start button begins at its from point (0, -150); playing the tween forward drops it
		// to (0, -1000), far below the menu.
		ui.titleStartTweenPosition = Tween<TweenPosition>(start, new Vector3(0, -150, 0), new Vector3(0, -1000, 0));
		ui.tapPlayLbl = Build.Child<UILabel>("tapPlayLbl", start.transform);
		ui.buttonStartTweenAlpha = ui.tapPlayLbl.gameObject.AddComponent<TweenAlpha>();
		ui.buttonStartTweenAlpha.from = 1.0f;
		ui.buttonStartTweenAlpha.to = 0.5f;
		// PingPong keeps the tap label pulsing between full and half alpha for as long as the
		// tween runs.
		ui.buttonStartTweenAlpha.style = UITweener.Style.PingPong;

		// level selection: 12 level buttons, scores and achievements
		GameObject levels = Build.Obj("LevelSelection", menu);
		// Parked at (400, -75); playing the tween forward carries the list to (-600, -75).
		ui.tweenLevelSelection = Tween<TweenPosition>(levels, new Vector3(400, -75, 0), new Vector3(-600, -75, 0));
		ui.backgroundLevelsSprite = Build.Child<UISprite>("backgroundLevelsSprite", levels.transform);
		Transform levelsPanel = ui.backgroundLevelsSprite.transform;
		ui.levelTitleLbl = Build.Child<UILabel>("levelTitleLbl", levelsPanel);
		ui.listLevelsTable = Build.Child<UITable>("listLevelsTable", levelsPanel);
		// Index i holds the object named Level(i + 1), so listLevelsGO[0] is Level1; all twelve
		// buttons call the same StartGame method.
		ui.listLevelsGO = new GameObject[12];
		for (int i = 0; i < 12; i++)
		{
			GameObject level = Build.Obj("Level" + (i + 1), ui.listLevelsTable.transform);
			level.AddComponent<UIButtons>().onClick = Build.On(ui, "StartGame");
			Build.Child<UILabel>("Label", level.transform);
			Build.Child<UISprite>("LockSprite", level.transform).spriteName = "lock";
			ui.listLevelsGO[i] = level;
		}
		ui.leaderBoardsSprite = Button<UISprite>("ButtonScores", levelsPanel, ui, "OpenScoresPanel");
		ui.achievementsSprite = Button<UISprite>("ButtonAchievements", levelsPanel, ui, "OpenAchievementsPanel");
		Button<UISprite>("ButtonControls", levelsPanel, ui, "OpenControlsPanel").spriteName = "controls";
		Button<UISprite>("ButtonOptions", levelsPanel, ui, "OpenOptionsPanel").spriteName = "options";

		// controls panel
		ui.backgroundAnchorControlsSprite = Build.Child<UISprite>("ControlsPanel", menu);
		Transform controls = ui.backgroundAnchorControlsSprite.transform;
		// The controls panel starts at (-600, 75) and slides right to (0, 75); MainMenuUI keeps no
		// reference to this tween.
		Tween<TweenPosition>(controls.gameObject, new Vector3(-600, 75, 0), new Vector3(0, 75, 0));
		Build.Fill(ui, controls, "titleControls", "controlRelativeLbl", "controlGravityLbl", "controlTouchesLbl", "sensibilityLbl");
		ui.relativeControlToggle = Toggle("relativeControlToggle", controls, ui, "RelativeControl");
		ui.gravityControlToggle = Toggle("gravityControlToggle", controls, ui, "GravityControl");
		ui.touchesControlToggle = Toggle("touchesControlToggle", controls, ui, "TouchesControl");
		ui.iCadeControlToggle = Toggle("iCadeControlToggle", controls, ui, "IcadeControl");
		ui.joystickControlToggle = Toggle("joystickControlToggle", controls, ui, "JoystickControl");
		// Zero steps leaves the sensitivity slider continuous, while quality and difficulty below
		// take three steps, one for each of their low, medium and high labels.
		ui.sliderSensibility = Slider("sliderSensibility", controls, ui, "OnSliderControlSensitivityChange", 0);
		Button<UISprite>("ButtonCloseControls", controls, ui, "CloseControlsPanel");

		// options panel
		ui.backgroundAnchorOptionsSprite = Build.Child<UISprite>("OptionsPanel", menu);
		Transform options = ui.backgroundAnchorOptionsSprite.transform;
		// The options panel waits at (0, -900) and rises to the centre of the UI root.
		Tween<TweenPosition>(options.gameObject, new Vector3(0, -900, 0), Vector3.zero);
		Build.Fill(ui, options, "titleOptions", "graphicsQualityTitle", "difficultyTitle", "lowDifficultyLbl", "mediumDifficultyLbl",
			"highDifficultyLbl", "lowQualityLbl", "mediumQualityLbl", "highQualityLbl", "languageLbl", "socialNetworkLbl", "enableGamecenterPlayServicesLbl");
		ui.sliderQuality = Slider("sliderQuality", options, ui, "OnQualityChange", 3);
		ui.sliderDifficulty = Slider("sliderDifficulty", options, ui, "OnDifficultyChange", 3);
		ui.languageList = Build.Child<UIPopupList>("languageList", options);
		ui.languageList.onChange = Build.On(ui, "LanguageSelect");
		ui.enableSoundToggle = Toggle("enableSoundToggle", options, ui, "AudioChange");
		// Toggle puts every toggle in group 1 with the control toggles; moving sound to group 0
		// takes it out of that group so it switches on its own.
		ui.enableSoundToggle.group = 0;
		ui.enableMusicToggle = Build.Child<UIToggle2Objects>("enableMusicToggle", options);
		ui.enableMusicToggle.onChange = Build.On(ui, "MusicChange");
		Build.Child<UISprite>("MusicOn", ui.enableMusicToggle.transform).spriteName = "music_on";
		Build.Child<UISprite>("MusicOff", ui.enableMusicToggle.transform).spriteName = "music_off";
		// Find only succeeds because the MusicOn and MusicOff children were created just above
		// under exactly these names.
		ui.enableMusicToggle.onObject = ui.enableMusicToggle.transform.Find("MusicOn").gameObject;
		ui.enableMusicToggle.offObject = ui.enableMusicToggle.transform.Find("MusicOff").gameObject;
		ui.enableGamecenterPlayServicesToggle = Toggle("enableGamecenterPlayServicesToggle", options, ui, "EnableGamecenterPlayServices");
		ui.enableGamecenterPlayServicesToggle.group = 0;
		ui.buttonLoginPlayServicesGO = Build.Obj("ButtonPlayGames", options);
		ui.buttonLoginPlayServicesGO.AddComponent<UIButton>().onClick = Build.On(ui, "LoginLogOutPlayServices");
		ui.loginPlayServicesButtonLabel = Build.Child<UILabel>("loginPlayServicesButtonLabel", ui.buttonLoginPlayServicesGO.transform);
		ui.facebookCheckBoxSprite = Build.Child<UISprite>("facebookCheckBoxSprite", Button<UISprite>("ButtonFacebook", options, ui, "Facebook").transform);
		ui.twitterCheckBoxSprite = Build.Child<UISprite>("twitterCheckBoxSprite", Button<UISprite>("ButtonTwitter", options, ui, "Twitter").transform);
		ui.facebookCheckBoxSprite.spriteName = ui.twitterCheckBoxSprite.spriteName = "check";
		Button<UISprite>("ButtonInfo", options, ui, "OpenInfoGame");
		Button<UISprite>("ButtonCloseOptions", options, ui, "CloseOptionsPanel");

		// info panel: the credits, typed
		ui.backgroundAnchorInfoSprite = Button<UISprite>("InfoPanel", root, ui, "CloseInfoGame");
		ui.infoLabel = Build.Child<UILabel>("infoLabel", ui.backgroundAnchorInfoSprite.transform);
		ui.creditsLabelTypewriterEffect = ui.infoLabel.gameObject.AddComponent<TypewriterEffect>();

		// popups
		ui.popupInfoGO = Build.Obj("PopupInfo", root);
		ui.fadePopupInfo = ui.popupInfoGO.AddComponent<FadePanels>();
		ui.popupInfoLbl = Build.Child<UILabel>("popupInfoLbl", ui.popupInfoGO.transform);
		ui.popupIcadeControlsGO = Build.Obj("PopupIcade", root);
		Build.Fill(ui, ui.popupIcadeControlsGO.transform, "shootiCadeLabel", "bombiCadeLabel", "infoIcadeLabel");
		ui.loadingScreenPanel = Build.Obj("LoadingPanel", root);

		// the 3D menu: the ship and the camera flying around it
		GameObject world = Build.Obj("MenuScene");
		ui.menuAnimation = Build.Anim(world, 10.0f, "MenuIdle");
		GameObject camera = Build.Obj("MainCamera", world.transform);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		ui.flyCameraAnimation = Build.Anim(camera, 10.0f, "FlyCamera");
		ui.playerMenu = Build.Child<PlayerMenu>("PlayerShip", world.transform);
		ui.menuMusic = Build.Clip("menuMusic");

		GameObject sounds = Build.Obj("SoundsGame");
		Build.Fill(sounds.AddComponent<SoundsGame>());

		// The three roots are activated last, in the order sounds, world, UI, after every
		// MainMenuUI field has been set.
		sounds.SetActive(true);
		world.SetActive(true);
		uiRoot.SetActive(true);
	}

	/// <summary>
	/// Adds a disabled half-second tween and moves the object onto its from point, so the panel
	/// rests there until MainMenuUI plays the tween.
	/// </summary>
	static T Tween<T>(GameObject go, Vector3 from, Vector3 to) where T : TweenPosition
	{
		T tween = go.AddComponent<T>();
		tween.from = from;
		tween.to = to;
		tween.duration = 0.5f;
		tween.enabled = false;
		go.transform.localPosition = from;
		return tween;
	}

	/// <summary>
	/// Returns the widget rather than the button, so callers can set its sprite or add children to
	/// it.
	/// </summary>
	static T Button<T>(string name, Transform parent, MonoBehaviour target, string method) where T : Component
	{
		T widget = Build.Child<T>(name, parent);
		widget.gameObject.AddComponent<UIButton>().onClick = Build.On(target, method);
		return widget;
	}

	static UIToggle Toggle(string name, Transform parent, MonoBehaviour target, string method)
	{
		UIToggle toggle = Build.Child<UIToggle>(name, parent);
		// Every toggle starts in group 1; callers that need an independent toggle reset the group
		// afterwards.
		toggle.group = 1;
		toggle.onChange = Build.On(target, method);
		return toggle;
	}

	static UISlider Slider(string name, Transform parent, MonoBehaviour target, string method, int steps)
	{
		UISlider slider = Build.Child<UISlider>(name, parent);
		slider.numberOfSteps = steps;
		slider.onChange = Build.On(target, method);
		return slider;
	}
}
