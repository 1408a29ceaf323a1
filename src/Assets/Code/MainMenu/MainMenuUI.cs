/*
 * Drives the main menu scene: it shows the level list, the controls, options and credits panels
 * and the info popups, and loads the chosen level. Awake loads the "Menu" strings and numbers the
 * level buttons, and Start sets up music, quality and the labels. Start then schedules
 * DisableButtons, which schedules ActiveTouches, so input handlers stay inert until about 0.45 s
 * after Start. Settings are written to RootGameManager, which persists them when a panel closes.
 * StartGame leads through LoadGame, InitFadeScreen and InitGame to loading "gameScene".
 */
using UnityEngine;
using System.Collections.Generic;

public class MainMenuUI : MonoBehaviour 
{

	public GameObject mainMenuPanelGO;
	/// <summary>
	/// Whatever is assigned here is replaced in Awake by the component found on the object tagged
	/// "LoadingScreen".
	/// </summary>
	public DontDestroyObject loadingObject;
	public GameObject loadingScreenPanel;
	public TweenAlpha buttonStartTweenAlpha;
	
	public UISprite leaderBoardsSprite;
	public UISprite achievementsSprite;

	public UILabel tapPlayLbl;
	public Animation menuAnimation;
	public Animation flyCameraAnimation;

	public UITable listLevelsTable;
	public UILabel levelTitleLbl;

	public TweenPosition tweenLevelSelection;
	public TweenPosition titleStartTweenPosition;
	
	public UISprite backgroundAnchorControlsSprite;

	public UILabel titleControls;
	public UILabel controlRelativeLbl;
	public UILabel controlGravityLbl;
	public UILabel controlTouchesLbl;
	public UILabel sensibilityLbl;

	public UISlider sliderSensibility;

	public UIToggle gravityControlToggle;
	public UIToggle touchesControlToggle;
	public UIToggle relativeControlToggle;
	public UIToggle iCadeControlToggle;
	public UIToggle joystickControlToggle;
	public UIToggle enableSoundToggle;
	public UIToggle2Objects enableMusicToggle;

	public UISprite backgroundLevelsSprite;

	public UISprite backgroundAnchorOptionsSprite;
	public UISprite backgroundAnchorInfoSprite;

	public UILabel infoLabel;

	public UILabel titleOptions;
	public UILabel graphicsQualityTitle;
	public UILabel difficultyTitle;
	public UILabel lowDifficultyLbl;
	public UILabel mediumDifficultyLbl;
	public UILabel highDifficultyLbl;
	public UILabel lowQualityLbl;
	public UILabel mediumQualityLbl;
	public UILabel highQualityLbl;
	public UIPopupList languageList;
	
	public UISlider sliderQuality;
	public UISlider sliderDifficulty;

	public UILabel languageLbl;
	public UILabel socialNetworkLbl;
	public UILabel enableGamecenterPlayServicesLbl;
	public FadePanels fadePopupInfo;
	
	public PlayerMenu playerMenu;
	
	public UISprite twitterCheckBoxSprite;
	public UISprite facebookCheckBoxSprite;

	public UIToggle enableGamecenterPlayServicesToggle;

	public TypewriterEffect creditsLabelTypewriterEffect;
		
	public AudioClip menuMusic;
			
	public UILabel loginPlayServicesButtonLabel;
	public GameObject buttonLoginPlayServicesGO;

	public UILabel popupInfoLbl;

	public GameObject popupInfoGO;
	public GameObject popupIcadeControlsGO;

	public UILabel shootiCadeLabel;
	public UILabel bombiCadeLabel;
	public UILabel infoIcadeLabel;
	
	/// <summary>
	/// Level buttons in display order; Awake gives button i the value i (0-based), while its label
	/// shows i+1.
	/// </summary>
	public GameObject[] listLevelsGO;	
	
	/// <summary>
	/// Control type chosen in the controls panel but not yet committed; CloseControlsPanel copies
	/// it to RootGameManager._controls and saves it.
	/// </summary>
	private ControlType _control;
	
	/// <summary>
	/// Mirrors the quality slider as one of 0, 0.5 or 1; OnQualityChange compares it to
	/// RootGameManager.qualityValue to decide whether texture limits need changing.
	/// </summary>
	private float qualityLevel;	
	/// <summary>
	/// Set while a panel open or close is in progress, so a second tap during the 0.3 s close delay
	/// or a level load does not start another one.
	/// </summary>
	private bool buttonPressed 						= false;	
	/// <summary>
	/// False until ActiveTouches runs; most handlers check it, so they do nothing while setup code
	/// is still assigning toggle and slider values.
	/// </summary>
	private bool allValuesWereInitiated 			= false;
	
	private bool levelSelectionIsVisible 			= false;
	
	
	private bool internetWasNotAvailableBefore 		= false;
	
	private bool buyButtonTouchedOniOS 				= false;
	
	/// <summary>
	/// These three flags tell Update which panel Escape should close first.
	/// </summary>
	private bool controlPanelOpened 				= false;
	private bool optionsPanelOpened 				= false;
	private bool infoPanelOpened 					= false;
	
	private bool gameWasPurchasedCallbackState		= false;
	
	/// <summary>
	/// Makes sure Application.Quit is requested only once, even if Escape is pressed again before
	/// the app exits.
	/// </summary>
	private bool keyPressed							= false;
	
	//VARIABLES FOR MULTILANGUAGE
	private LanguageManager languageManager			= new LanguageManager();
	
	/// <summary>
	/// Target volume for the menu music; Start fades up to it and MusicChange reloads the music at
	/// it.
	/// </summary>
	private float menuMusicVolume					= 0.6f;
																		
	/// <summary>
	/// Runs before Start, so the strings read here are ready when Start calls UpdateLanguageLabels.
	/// Only the exact stored quality values 0, 0.5 and 1 are copied into qualityLevel.
	/// </summary>
	void Awake()
	{
	    //READ FILES FOR MULTILANGUAGE
		languageManager.ReadJsonFileWithStrings("Menu", RootGameManager.instance.globalLanguage);

		if(RootGameManager.instance.qualityValue == 0.0f)
		{
			qualityLevel = 0.0f;
		}

		else if(RootGameManager.instance.qualityValue == 0.5f)
		{
			qualityLevel = 0.5f;
		}

		else if(RootGameManager.instance.qualityValue == 1.0f)
		{
			qualityLevel = 1.0f;
		}
		// Looked up by tag at runtime, so the scene must contain an object tagged "LoadingScreen"
		// that has a DontDestroyObject component.
		loadingObject = GameObject.FindWithTag("LoadingScreen").GetComponent<DontDestroyObject>();

		// Each button gets the label "level" text plus i+1 and the send value i. For example, the
		// third button shows the number 3 and sends 2, and StartGame and CheckLevels compare that
		// 2 against levelUnlocked.
		for(int i = 0; i < listLevelsGO.Length;i++){
			listLevelsGO[i].transform.FindChild("Label").GetComponent<UILabel>().text = languageManager.TextStrings["level"]+(i+1);
			listLevelsGO[i].GetComponent<UIButtons>().valueToSend = i;
		}
	}
	
	void Start()
	{

		SoundManager.instance.LoadMusic(menuMusic, menuMusicVolume, true);
			
		// The volume is set to zero before playing, so the FadeAudio coroutine given
		// menuMusicVolume starts from silence rather than jumping to full volume.
		SoundManager.instance.ChangeMusicVolume(menuMusic, 0.0f);
		
		SoundManager.instance.PlayMusic(menuMusic);

		StartCoroutine(SoundManager.instance.FadeAudio(2, menuMusic, menuMusicVolume, false, Fade.In));

		// Clearing the anchor targets detaches the widget from its anchors, so later position
		// changes are not overridden by anchoring.
		tapPlayLbl.bottomAnchor.target = null;
		tapPlayLbl.topAnchor.target = null;
		tapPlayLbl.leftAnchor.target = null;
		tapPlayLbl.rightAnchor.target = null;
		
		leaderBoardsSprite.spriteName = "games_leaderboards_google";
		achievementsSprite.spriteName = "games_achievements_google";	

		enableGamecenterPlayServicesLbl.enabled = false;

		enableGamecenterPlayServicesToggle.gameObject.SetActive(false);

		iCadeControlToggle.gameObject.SetActive(false);
		
		RootGameManager.instance.gameinPause = false;
		
		// The sensitivity slider is restored from saved data; the value is only written back when
		// the controls panel closes.
		sliderSensibility.value = RootGameManager.instance.dataSaved.sliderSensitivityValue;

		// With no saved data, quality defaults to high. Because qualityValue was just set to 1.0,
		// only the last branch below runs, giving masterTextureLimit 0 (full-resolution textures).
		if(RootGameManager.instance.noDataFound)
		{
			qualityLevel = 1.0f;
			sliderQuality.value = 1.0f;
			RootGameManager.instance.qualityValue = qualityLevel;
			if(RootGameManager.instance.qualityValue == 0.0f)
			{
				QualitySettings.masterTextureLimit = 2;
			}
			
			else if(RootGameManager.instance.qualityValue == 0.5f)
			{
				QualitySettings.masterTextureLimit = 1;
			}
			
			else if(RootGameManager.instance.qualityValue == 1.0f)
			{
				QualitySettings.masterTextureLimit = 0;
			}
		}

		else
		{
			// With saved data, the slider is restored and qualityLevel follows it. A saved value
			// other than 0, 0.5 or 1 leaves the value that Awake chose.
			sliderQuality.value = RootGameManager.instance.dataSaved.sliderQuality;
			if(sliderQuality.value == 1.0f)
			{
				qualityLevel = 1.0f;
			}

			else if(sliderQuality.value == 0.5f)
			{
				qualityLevel = 0.5f;
			}

			else if(sliderQuality.value == 0.0f)
			{
				qualityLevel = 0.0f;
			}
		}

		// The pending control type starts as the committed one, so closing the controls panel
		// without touching a toggle keeps the current setting.
		_control = RootGameManager.instance._controls;
		
		UpdateLanguageLabels();
		
		loadingObject.LoadLanguage();

		// Both popups start hidden by being moved away from the zero local position used to show
		// them; they are never deactivated.
		popupInfoGO.transform.localPosition = new Vector3(9000.0f, 5000.0f, 0.0f);

		popupIcadeControlsGO.transform.localPosition = new Vector3(9000.0f, 5000.0f, 0.0f);

		// The rest of the setup is delayed 0.15 s and done in DisableButtons, which in turn
		// enables input 0.30 s after that.
		Invoke("DisableButtons", 0.15f);

		// Start is the only place that subscribes to the login event, and it does so only if the
		// manager exists; OnDestroy removes the handler under the same check. If services were
		// enabled last time, login is attempted straight away.
		if(AchievementsAndLeaderBoardsManager.instance != null)
		{
			AchievementsAndLeaderBoardsManager.instance.EvntLogged += LoggedInGamecenterPlayServices;

			if(RootGameManager.instance.gamecenterPlayServicesEnabled)
			{
				AchievementsAndLeaderBoardsManager.instance.LoginServices();
			}
		}

	}
	
	/// <summary>
	/// Unsubscribes from the services login event so the manager does not call into this destroyed
	/// menu, and releases the menu strings.
	/// </summary>
	void OnDestroy()
	{		
		menuMusic = null;

		languageManager.ClearAllStrings();
		
		languageManager = null;
		
		if(AchievementsAndLeaderBoardsManager.instance != null)
		{
			AchievementsAndLeaderBoardsManager.instance.EvntLogged -= LoggedInGamecenterPlayServices;
		}
	}
	
	/// <summary>
	/// The social login events are subscribed here and removed in OnDisable, so the checkbox
	/// handlers only run while this component is enabled.
	/// </summary>
	void OnEnable()
	{
		if(SocialNetworkManager.instance != null)
		{
			SocialNetworkManager.instance.E_evntTwitterLogged += TwitterLogged;
			SocialNetworkManager.instance.E_evntFacebookLogged += FacebookLogged;
		}

	}
	
	void OnDisable()
	{
		if(SocialNetworkManager.instance != null)
		{
			SocialNetworkManager.instance.E_evntTwitterLogged -= TwitterLogged;
			SocialNetworkManager.instance.E_evntFacebookLogged -= FacebookLogged;
		}

	}
	
	/// <summary>
	/// Delayed setup. It detaches the four panel backgrounds from their anchors, then places them
	/// at their starting positions, starts the menu and camera animations, and syncs the
	/// checkboxes, difficulty slider and toggles with saved state. It ends by hiding the loading
	/// screen and scheduling ActiveTouches.
	/// </summary>
	private void DisableButtons(){
		backgroundLevelsSprite.bottomAnchor.target = null;
		backgroundLevelsSprite.topAnchor.target = null;
		backgroundLevelsSprite.leftAnchor.target = null;
		backgroundLevelsSprite.rightAnchor.target = null;
		
		backgroundAnchorControlsSprite.bottomAnchor.target 	= null;
		backgroundAnchorControlsSprite.topAnchor.target 	= null;
		backgroundAnchorControlsSprite.leftAnchor.target 	= null;
		backgroundAnchorControlsSprite.rightAnchor.target 	= null;
		
		backgroundAnchorOptionsSprite.bottomAnchor.target 	= null;
		backgroundAnchorOptionsSprite.topAnchor.target 		= null;
		backgroundAnchorOptionsSprite.leftAnchor.target 	= null;
		backgroundAnchorOptionsSprite.rightAnchor.target 	= null;
		
		backgroundAnchorInfoSprite.bottomAnchor.target 		= null;
		backgroundAnchorInfoSprite.topAnchor.target 		= null;
		backgroundAnchorInfoSprite.leftAnchor.target 		= null;
		backgroundAnchorInfoSprite.rightAnchor.target 		= null;
		
		backgroundAnchorInfoSprite.gameObject.SetActive(false);
		
		menuAnimation.Play();
		
		flyCameraAnimation.Play();
		
		// A social checkbox is hidden when there is no connection or that network is not logged
		// in. TwitterLogged and FacebookLogged show it again when a login succeeds later.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			facebookCheckBoxSprite.enabled = false;
			twitterCheckBoxSprite.enabled = false;
		}
		
		else
		{	
			if(!SocialNetworkManager.instance.CheckFacebookIsLogged())
			{
				facebookCheckBoxSprite.enabled = false;
			}
			
			if(!SocialNetworkManager.instance.CheckTwitterIsLogged())
			{
				twitterCheckBoxSprite.enabled = false;
			}
		}
		
		CheckLevels();
		
		// Explicit starting positions, written after the anchors were cleared above; the panels'
		// TweenPositions move them in and out from here.
		backgroundLevelsSprite.transform.localPosition = new Vector3(600, 75, 0.0f);
		
		backgroundAnchorControlsSprite.transform.localPosition = new Vector3(-600,75,0.0f);
		
		backgroundAnchorOptionsSprite.transform.localPosition = new Vector3(0,-900,0.0f);

		// Maps the saved difficulty onto the slider's three stops: Easy 0, Normal 0.5, Hard 1.
		if(RootGameManager.instance.dataSaved.difficultyMode == _DifficultyMode.Easy)
		{
			sliderDifficulty.value = 0.00f;
		}

		else if(RootGameManager.instance.dataSaved.difficultyMode == _DifficultyMode.Normal)
		{
			sliderDifficulty.value = 0.50f;
		}

		else if(RootGameManager.instance.dataSaved.difficultyMode == _DifficultyMode.Hard)
		{
			sliderDifficulty.value = 1.00f;
		}
				
		// Only the toggle matching the committed control type is switched on. Toggle handlers
		// reached here set _control to the same value that is already committed.
		if(RootGameManager.instance._controls == ControlType.Relative)
		{
			relativeControlToggle.value = true;
		}
		
		if(RootGameManager.instance._controls == ControlType.GravityBased)
		{
			gravityControlToggle.value = true;
		}
		
		if(RootGameManager.instance._controls == ControlType.Touches)
		{
			touchesControlToggle.value = true;
		}

		if(RootGameManager.instance._controls == ControlType.iCade)
		{
			iCadeControlToggle.value = true;
		}

		if(RootGameManager.instance._controls == ControlType.Joystick)
		{
			joystickControlToggle.value = true;
		}
		
		// These assignments come before allValuesWereInitiated is true, so AudioChange and
		// MusicChange ignore them and the music is not restarted.
		enableMusicToggle.value = RootGameManager.instance.musicEnabled;
		
		enableSoundToggle.value = RootGameManager.instance.soundEnabled;
		
		loadingScreenPanel.SetActive(false);
		
		// From now on, taps reach the menu handlers.
		Invoke("ActiveTouches", 0.30f);
	}
	
	void ActiveTouches()
	{
		allValuesWereInitiated = true;
	}
	
	/// <summary>
	/// Hides the lock icon on every button whose send value is at or below levelUnlocked. For
	/// example, levelUnlocked 2 unlocks the first three buttons; the rest keep their lock.
	/// </summary>
	private void CheckLevels()
	{
		for(int i =0;i<listLevelsGO.Length;i++)
		{
			int ind = listLevelsGO[i].GetComponent<UIButtons>().valueToSend;
			// Same rule as in StartGame, so a button shown unlocked can always be started.
			if((ind)<= RootGameManager.instance.dataSaved.levelUnlocked)
			{
				listLevelsGO[i].transform.FindChild("LockSprite").GetComponent<UISprite>().enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Writes every localized label from the currently loaded strings, so it must run after
	/// ReadJsonFileWithStrings. Awake and LanguageSelect both reload the strings before it runs.
	/// </summary>
	private void UpdateLanguageLabels()
	{
		//SET LABELS AND TITLES
		tapPlayLbl.text = languageManager.TextStrings["tapToPlay"];
		levelTitleLbl.text = languageManager.TextStrings["selectlevel"];		
		for(int i = 0; i < listLevelsGO.Length;i++){
			listLevelsGO[i].transform.FindChild("Label").GetComponent<UILabel>().text = languageManager.TextStrings["level"]+(i+1);
		}
		titleControls.text = languageManager.TextStrings["ControlsTitle"];
		controlRelativeLbl.text = languageManager.TextStrings["ControlTypeRelative"];
		controlGravityLbl.text = languageManager.TextStrings["ControlTypeGravity"];
		controlTouchesLbl.text = languageManager.TextStrings["ControlTypeTouches"];
		sensibilityLbl.text = languageManager.TextStrings["AdjustSensibility"];
		titleOptions.text = languageManager.TextStrings["OptionsTitle"];
		graphicsQualityTitle.text = languageManager.TextStrings["GraphicsQualityLabel"];
		difficultyTitle.text = languageManager.TextStrings["Difficulty"];
		lowDifficultyLbl.text = languageManager.TextStrings["DifficultyLow"];
		mediumDifficultyLbl.text = languageManager.TextStrings["DifficultyMedium"];
		highDifficultyLbl.text = languageManager.TextStrings["DifficultyHigh"];
		lowQualityLbl.text = languageManager.TextStrings["GraphicsQualityLow"];
		mediumQualityLbl.text = languageManager.TextStrings["GraphicsQualityMedium"];
		highQualityLbl.text = languageManager.TextStrings["GraphicsQualityHigh"];
		socialNetworkLbl.text = languageManager.TextStrings["SocialNetwork"];
		shootiCadeLabel.text = languageManager.TextStrings["icadeShoot"];
		bombiCadeLabel.text = languageManager.TextStrings["icadeBomb"];
		infoIcadeLabel.text = languageManager.TextStrings["icadeInfo"];

		infoLabel.text = languageManager.TextStrings["Credits"];

		// The Play Services button label follows the stored enabled flag, not a fresh check of the
		// login state.
		if(RootGameManager.instance.gamecenterPlayServicesEnabled)
		{
			loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesConnected"];
		}

		else
		{
			loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesDisconnected"];
		}


		// The language list is rebuilt with the current language first, and languageLbl shows it.
		// From the switch, English uses Language2, Spanish Language1, Catalan Language3, Italian
		// Language4 and German Language5.
		languageList.items.Clear();

		//SETTING LANGUAGE LABELS
		switch(RootGameManager.instance.globalLanguage)
		{
		case (LanguageType._ENGLISH):
			languageLbl.text = languageManager.TextStrings["Language2"];	
			languageList.items.Add(languageManager.TextStrings["Language2"]);
			languageList.items.Add(languageManager.TextStrings["Language1"]);
			languageList.items.Add(languageManager.TextStrings["Language3"]);
			languageList.items.Add(languageManager.TextStrings["Language4"]);
			languageList.items.Add(languageManager.TextStrings["Language5"]);
			break;
		case (LanguageType._SPANISH):
			languageLbl.text = languageManager.TextStrings["Language1"];
			languageList.items.Add(languageManager.TextStrings["Language1"]);
			languageList.items.Add(languageManager.TextStrings["Language2"]);
			languageList.items.Add(languageManager.TextStrings["Language3"]);
			languageList.items.Add(languageManager.TextStrings["Language4"]);
			languageList.items.Add(languageManager.TextStrings["Language5"]);
			break;
		case (LanguageType._CATALAN):
			languageLbl.text = languageManager.TextStrings["Language3"];
			languageList.items.Add(languageManager.TextStrings["Language3"]);
			languageList.items.Add(languageManager.TextStrings["Language1"]);
			languageList.items.Add(languageManager.TextStrings["Language2"]);
			languageList.items.Add(languageManager.TextStrings["Language4"]);
			languageList.items.Add(languageManager.TextStrings["Language5"]);
			break;
		case (LanguageType._ITALIAN):
			languageLbl.text = languageManager.TextStrings["Language4"];
			languageList.items.Add(languageManager.TextStrings["Language4"]);
			languageList.items.Add(languageManager.TextStrings["Language5"]);
			languageList.items.Add(languageManager.TextStrings["Language1"]);
			languageList.items.Add(languageManager.TextStrings["Language2"]);
			languageList.items.Add(languageManager.TextStrings["Language3"]);
			break;
		case (LanguageType._DEUTSCH):
			languageLbl.text = languageManager.TextStrings["Language5"];
			languageList.items.Add(languageManager.TextStrings["Language5"]);
			languageList.items.Add(languageManager.TextStrings["Language2"]);
			languageList.items.Add(languageManager.TextStrings["Language1"]);
			languageList.items.Add(languageManager.TextStrings["Language3"]);
			languageList.items.Add(languageManager.TextStrings["Language4"]);
			break;
		}

		// Lets the loading screen pick up the new language as well; this also runs in Start right
		// after this method.
		loadingObject.LoadLanguage();
	}
	
	private void TwitterLogged()
	{
		twitterCheckBoxSprite.enabled = true;
	}
	
	private void FacebookLogged()
	{
		facebookCheckBoxSprite.enabled = true;
	}
	
	/// <summary>
	/// Login result from the services manager. It sets the stored flag and the button label to the
	/// real outcome, which can correct the optimistic flip made in LoginLogOutPlayServices.
	/// </summary>
	private void LoggedInGamecenterPlayServices(bool islogged)
	{
		//If its logged change buttons to true
		if(islogged)
		{
			loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesConnected"];
			RootGameManager.instance.gamecenterPlayServicesEnabled = true;
		}
		
		//If it isn't logged change buttons to false
		else
		{
			loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesDisconnected"];
			RootGameManager.instance.gamecenterPlayServicesEnabled = false;
		}
	}
	
	/// <summary>
	/// Slides the title away, stops its alpha pulse, disables its collider so it can't be tapped
	/// again, and slides the level list in. Taps before setup finishes do nothing.
	/// </summary>
	public void ShowLevelSelection()
	{

		
		if(allValuesWereInitiated)
		{
			titleStartTweenPosition.PlayForward();
			titleStartTweenPosition.gameObject.collider.enabled = false;
			buttonStartTweenAlpha.enabled = false;
			tweenLevelSelection.PlayForward();
			levelSelectionIsVisible = true;
		}
		
	}
	
	private void DisableTweenEnableLevels()
	{
			
	}

	/// <summary>
	/// Opening a panel slides the level list out and the panel in. buttonPressed is cleared again
	/// inside EnableControlPanel, so it only blocks re-entry during this call.
	/// </summary>
	public void OpenControlsPanel()
	{
		if(!buttonPressed && allValuesWereInitiated)
		{
			levelSelectionIsVisible = false;
			buttonPressed = true;
			EnableControlPanel();
		}	
	}
	
	private void EnableControlPanel()
	{
		controlPanelOpened = true;
		
		buttonPressed = false;

		tweenLevelSelection.PlayReverse();
		
		backgroundAnchorControlsSprite.GetComponent<TweenPosition>().PlayForward();
	}
	
	public void OpenOptionsPanel()
	{
		if(!buttonPressed && allValuesWereInitiated)
		{
			levelSelectionIsVisible = false;
			buttonPressed = true;
			EnableOptionsPanel();
		}	
	}
	
	private void EnableOptionsPanel()
	{
		optionsPanelOpened = true;
		
		buttonPressed = false;

		tweenLevelSelection.PlayReverse();
		
		backgroundAnchorOptionsSprite.GetComponent<TweenPosition>().PlayForward();
	}
	
	/// <summary>
	/// Both calls go straight to the services manager without the allValuesWereInitiated check.
	/// </summary>
	public void OpenScoresPanel()
	{
		AchievementsAndLeaderBoardsManager.instance.ShowLeaderboards();
	}
	
	public void OpenAchievementsPanel()
	{
		AchievementsAndLeaderBoardsManager.instance.ShowAchievements();
	}
	
	/// <summary>
	/// With no connection, a notice is shown. If not logged in, a login is started, and its success
	/// event later shows the checkbox. If already logged in, a warning popup appears instead.
	/// </summary>
	public void Facebook()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			popupInfoLbl.text = languageManager.TextStrings["NoInternetConnection"];
			ShowPopupSocialNetwork();
		}
		
		else
		{
			if(!SocialNetworkManager.instance.CheckFacebookIsLogged())
			{
				SocialNetworkManager.instance.LoginFacebook();
			}
			
			else
			{
				popupInfoLbl.text = languageManager.TextStrings["SocialNetworkWarning"];
				ShowPopupSocialNetwork();
			}
		}

	}
	
	public void Twitter()
	{
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			popupInfoLbl.text = languageManager.TextStrings["NoInternetConnection"];
			ShowPopupSocialNetwork();
		}
		
		else
		{
			if(!SocialNetworkManager.instance.CheckTwitterIsLogged())
			{
				SocialNetworkManager.instance.LoginTwitter();
			}
			
			else
			{
				popupInfoLbl.text = languageManager.TextStrings["SocialNetworkWarning"];
				ShowPopupSocialNetwork();
			}
		}
	}
	
	/// <summary>
	/// Cancels any pending hide before scheduling a new one. Repeated taps therefore keep the popup
	/// up for a full 3 s after the last tap instead of hiding it early.
	/// </summary>
	private void ShowPopupSocialNetwork()
	{
		
		CancelInvoke("RemovePopupInfo");

		RemovePopupInfo();

		popupInfoGO.transform.localPosition = Vector3.zero;

		Invoke("RemovePopupInfo", 3.00f);
	}
	
	/// <summary>
	/// Commits the pending control type and the sensitivity slider to RootGameManager and saves
	/// them, then closes after 0.3 s. buttonPressed blocks repeat presses in the meantime.
	/// </summary>
	public void CloseControlsPanel()
	{
		if(!buttonPressed)
		{
			buttonPressed = true;
			
			RootGameManager.instance._controls = _control;

			RootGameManager.instance.dataSaved.sliderSensitivityValue = sliderSensibility.value;
			
			RootGameManager.instance.SavePreferencesValues();				

			Invoke("CloseControlsPanelWithDelay", 0.3f);
		}
	}
	
	/// <summary>
	/// Clears both popups, including any pending timed hides, then swaps the controls panel back
	/// for the level list and allows input again.
	/// </summary>
	private void CloseControlsPanelWithDelay()
	{
		
		CancelInvoke("RemovePopupIcade");

		RemovePopupIcade();

		controlPanelOpened = false;
		
		CancelInvoke("RemovePopupInfo");
		
		RemovePopupInfo();
		
		backgroundAnchorControlsSprite.GetComponent<TweenPosition>().PlayReverse();
		
		tweenLevelSelection.PlayForward();

		buttonPressed = false;
		
		levelSelectionIsVisible = true;
	}
	
	/// <summary>
	/// Toggle callbacks act only for the toggle being switched on, so switching a toggle off never
	/// changes the pending choice.
	/// </summary>
	public void GravityControl()
	{
		if (UIToggle.current.value)
		{
			_control = ControlType.GravityBased;
						
		}
	}
	
	public void RelativeControl()
	{
		if (UIToggle.current.value)
		{
			_control = ControlType.Relative;
						
		}
	}
	
	public void TouchesControl()
	{
		if (UIToggle.current.value)
		{
			_control = ControlType.Touches;
						
		}
	}

	/// <summary>
	/// Choosing iCade also shows its button layout popup for 3.5 s; ShowicadeControls skips this
	/// during setup.
	/// </summary>
	public void IcadeControl()
	{
		if (UIToggle.current.value)
		{
			_control = ControlType.iCade;
			ShowicadeControls();
		}
	}

	public void JoystickControl()
	{
		if (UIToggle.current.value)
		{
			_control = ControlType.Joystick;
						
		}
	}
	
	/// <summary>
	/// The slider value (0 to 1) scales a range of 100 × 4.5 = 450 added to the default. For
	/// example, slider 0.5 gives defaultSensitivityValue + 225. This takes effect immediately,
	/// while the slider value itself is only saved when the panel closes.
	/// </summary>
	public void OnSliderControlSensitivityChange()
	{
		float value = 100.0f;

		value *= 4.50f;
		
		RootGameManager.instance.sensitivityTouches = RootGameManager.instance.defaultSensitivityValue + (sliderSensibility.value * value);
	}
	
	/// <summary>
	/// Same cancel, hide, show and reschedule pattern as ShowPopupSocialNetwork, but for the iCade
	/// popup with a 3.5 s hold.
	/// </summary>
	private void ShowicadeControls()
	{
		if(allValuesWereInitiated)
		{
			CancelInvoke("RemovePopupIcade");
			RemovePopupIcade();
			
			popupIcadeControlsGO.transform.localPosition = Vector3.zero;
			
			Invoke("RemovePopupIcade", 3.50f);
		}
	}
	
	private void RemovePopupIcade()
	{
		popupIcadeControlsGO.transform.localPosition = new Vector3(9000.0f, 5000.0f, 0.0f);
	}
	
	/// <summary>
	/// Options are already applied live by their handlers, so this only saves them and closes the
	/// panel after 0.3 s.
	/// </summary>
	public void CloseOptionsPanel()
	{
		if(!buttonPressed)
		{
			buttonPressed = true;
			
			RootGameManager.instance.SavePreferencesValues();				
			
			Invoke("CloseOptionsPanelWithDelay", 0.3f);
		}
	}
	
	private void CloseOptionsPanelWithDelay()
	{
		optionsPanelOpened = false;
		
		CancelInvoke("RemovePopupInfo");
		RemovePopupInfo();
		
		backgroundAnchorOptionsSprite.GetComponent<TweenPosition>().PlayReverse();
		tweenLevelSelection.PlayForward();
		buttonPressed = false;
		levelSelectionIsVisible = true;	
	}
	
	/// <summary>
	/// Stores the sound toggle state; the guard keeps the value assigned during setup from being
	/// treated as a user change.
	/// </summary>
	public void AudioChange()
	{
		if(allValuesWereInitiated)
		{
			RootGameManager.instance.soundEnabled = UIToggle.current.value;	
		}
	}
	
	/// <summary>
	/// Turning music off stops the track. Turning it on reloads and plays it at menuMusicVolume
	/// straight away, without the fade used in Start.
	/// </summary>
	public void MusicChange()
	{
		if(allValuesWereInitiated)
		{
			RootGameManager.instance.musicEnabled = UIToggle2Objects.current.value;
			
			if(!RootGameManager.instance.musicEnabled)
			{
				SoundManager.instance.StopSound(menuMusic);
			}
			
			else
			{
				SoundManager.instance.LoadMusic(menuMusic, menuMusicVolume, true);
				
				SoundManager.instance.PlayMusic(menuMusic); 
			}
		}
	}
	
	/// <summary>
	/// Stores the toggle state as the enabled flag and logs in or out to match it.
	/// </summary>
	public void EnableGamecenterPlayServices()
	{
		if(allValuesWereInitiated)
		{
			RootGameManager.instance.gamecenterPlayServicesEnabled = UIToggle.current.value;

			if(UIToggle.current.value)
			{
				AchievementsAndLeaderBoardsManager.instance.LoginServices();
			}
			
			else
			{
				AchievementsAndLeaderBoardsManager.instance.LogoutServices();
			}
		}
	}
	
	/// <summary>
	/// Flips the stored enabled flag, asks the manager to log in or out, and updates the label from
	/// the new flag. LoggedInGamecenterPlayServices may change both again once the real login
	/// result arrives.
	/// </summary>
	public void LoginLogOutPlayServices() //PlayServices
	{
		if(allValuesWereInitiated)
		{
			if(RootGameManager.instance.gamecenterPlayServicesEnabled)
			{
				RootGameManager.instance.gamecenterPlayServicesEnabled = false;
				AchievementsAndLeaderBoardsManager.instance.LogoutServices();
			}

			else
			{
				RootGameManager.instance.gamecenterPlayServicesEnabled = true;
				AchievementsAndLeaderBoardsManager.instance.LoginServices();
			}

			// The label follows the flag as just flipped, before any login result has arrived.
			if(RootGameManager.instance.gamecenterPlayServicesEnabled)
			{
				loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesConnected"];
			}
			
			else
			{
				loginPlayServicesButtonLabel.text = languageManager.TextStrings["PlayGamesDisconnected"];
			}
		}
	}
	
	/// <summary>
	/// The language is chosen from the first three characters of the selected item, so several
	/// spellings map to each language, e.g. "Ger", "Deu", "Ale" and "Ted" all give German. If no
	/// prefix matches, the language stays the same, but the strings are still reloaded and
	/// relabelled.
	/// </summary>
	public void LanguageSelect()
	{
		if(allValuesWereInitiated)
		{
			string langString = languageList.value;
			string pfix = langString.Substring(0,3);
			
			if(pfix == "Esp")
			{
				RootGameManager.instance.globalLanguage = LanguageType._SPANISH;
			}
			else if(pfix == "Spa")
			{
				RootGameManager.instance.globalLanguage = LanguageType._SPANISH;
			}
			else if(pfix == "Cat")
			{
				RootGameManager.instance.globalLanguage = LanguageType._CATALAN;
			}
			else if(pfix == "Ing")
			{
				RootGameManager.instance.globalLanguage = LanguageType._ENGLISH;
			}
			else if(pfix == "Eng")
			{
				RootGameManager.instance.globalLanguage = LanguageType._ENGLISH;
			}
			else if(pfix == "Ang")
			{
				RootGameManager.instance.globalLanguage = LanguageType._ENGLISH;
			}
			else if(pfix == "Cas")
			{
				RootGameManager.instance.globalLanguage = LanguageType._SPANISH;
			}
			else if(pfix == "Ita")
			{
				RootGameManager.instance.globalLanguage = LanguageType._ITALIAN;
			}
			else if(pfix == "Deu")
			{
				RootGameManager.instance.globalLanguage = LanguageType._DEUTSCH;
			}
			else if(pfix == "Ale")
			{
				RootGameManager.instance.globalLanguage = LanguageType._DEUTSCH;
			}
			else if(pfix == "Kat")
			{
				RootGameManager.instance.globalLanguage = LanguageType._CATALAN;
			}
			else if(pfix == "Ted")
			{
				RootGameManager.instance.globalLanguage = LanguageType._DEUTSCH;
			}
			else if(pfix == "Ger")
			{
				RootGameManager.instance.globalLanguage = LanguageType._DEUTSCH;
			}
			
			// Old strings are cleared before reading, so no key from the previous language remains
			// once the new file is loaded.
			languageManager.ClearAllStrings();
			
			languageManager.ReadJsonFileWithStrings("Menu", RootGameManager.instance.globalLanguage);	
			
			UpdateLanguageLabels();
			
			//Analytics
			Dictionary<string, string> analyticsValues = new Dictionary<string, string>();
			// Sends the selected item's text as it was shown, not the mapped language type.
			analyticsValues.Add("LanguageSelected", langString);
			FlurryAndroid.logEvent("LanguageSelectedInOptions", analyticsValues); 
		}
	}
	
	/// <summary>
	/// Only the exact slider stops 0, 0.5 and 1 update qualityLevel, and texture limits change only
	/// when the level differs from RootGameManager's. masterTextureLimit drops that many mip
	/// levels: 0.5 gives limit 1 (half-resolution textures) and 0 gives limit 2 (quarter).
	/// </summary>
	public void OnQualityChange()
	{
		if(sliderQuality.value == 0.0f)
		{
			qualityLevel = 0.0f;
		}

		else if(sliderQuality.value == 0.5f)
		{
			qualityLevel = 0.5f;
		}

		else if(sliderQuality.value == 1.0f)
		{
			qualityLevel = 1.0f;
		}
		
		if(RootGameManager.instance.qualityValue != qualityLevel)
		{
			RootGameManager.instance.qualityValue = qualityLevel;
			
			if(RootGameManager.instance.qualityValue == 0.0f)
			{
				QualitySettings.masterTextureLimit = 2;
			}
			
			else if(RootGameManager.instance.qualityValue == 0.5f)
			{
				QualitySettings.masterTextureLimit = 1;
			}
			
			else if(RootGameManager.instance.qualityValue == 1.0f)
			{
				QualitySettings.masterTextureLimit = 0;
			}
			
		}
	}
	
	/// <summary>
	/// Sets the live difficulty from the slider stop. The saved difficulty is only written in
	/// LoadGame, from the same slider.
	/// </summary>
	public void OnDifficultyChange()
	{
		if(sliderDifficulty.value == 0.00f)
		{
			RootGameManager.instance.difficultyMode = _DifficultyMode.Easy;
		}

		else if(sliderDifficulty.value == 0.50f)
		{
			RootGameManager.instance.difficultyMode = _DifficultyMode.Normal;
		}

		else if(sliderDifficulty.value == 1.00f)
		{
			RootGameManager.instance.difficultyMode = _DifficultyMode.Hard;
		}
	}
	
	/// <summary>
	/// Swaps the options panel for the credits panel and restarts the typewriter text from the
	/// beginning.
	/// </summary>
	public void OpenInfoGame()
	{
		infoPanelOpened = true;
		
		backgroundAnchorInfoSprite.gameObject.SetActive(true);
		backgroundAnchorOptionsSprite.gameObject.SetActive(false);
		
		creditsLabelTypewriterEffect.ResetToBeginning();
	}
	
	/// <summary>
	/// Tapping the credits opens a link if the tap hit one in the label. When Escape leads here
	/// through Update, GetKeyDown is true that frame, so no link is opened.
	/// </summary>
	public void CloseInfoGame()
	{
		infoPanelOpened = false;
		
		string url = infoLabel.GetUrlAtPosition(UICamera.lastHit.point);
		if (!string.IsNullOrEmpty(url) && !Input.GetKeyDown(KeyCode.Escape))
		{
			Application.OpenURL(url);
		}

		// Finishing an unfinished typewriter run shows the full text, so reopening starts from a
		// known state.
		if(creditsLabelTypewriterEffect.isActive)
		{
			creditsLabelTypewriterEffect.Finish();
		}
		
		backgroundAnchorInfoSprite.gameObject.SetActive(false);
		backgroundAnchorOptionsSprite.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The level index comes from the tapped button's send value, which Awake set to its 0-based
	/// position. A level at or below levelUnlocked starts loading; a locked one shows a notice for
	/// 2 s.
	/// </summary>
	public void StartGame()
	{
		if(allValuesWereInitiated)
		{
			int levelNumber = UIButtons.current.valueToSend;
			
			if(!buttonPressed && levelNumber <= RootGameManager.instance.dataSaved.levelUnlocked)
			{
				buttonPressed = true;

				//Analytics
				Dictionary<string, string> analyticsValues = new Dictionary<string, string>();
				analyticsValues.Add("LevelToPlayInMenu", levelNumber.ToString());
                FlurryAndroid.logEvent("LevelSelectedToPlay", analyticsValues); 
				
				LoadGame(levelNumber);
			}
			
			else if(!buttonPressed && levelNumber > RootGameManager.instance.dataSaved.levelUnlocked)
			{
				
			
				// Same cancel, hide, show and reschedule pattern as the other popups, here with a
				// 2 s hold.
				CancelInvoke("RemovePopupInfo");		
				
				RemovePopupInfo();
				
				popupInfoLbl.text = languageManager.TextStrings["UnlockPreviousLevels"];
				
				popupInfoGO.transform.localPosition = Vector3.zero;
				
				Invoke("RemovePopupInfo", 2.00f);
				
			}
		}
	}

	/// <summary>
	/// Starts the scene change. It records the level, prepares the loading screen, hides the menu
	/// and saves the difficulty from the slider. After 2 s InitFadeScreen fades in the loading
	/// screen, and 1.1 s after that InitGame loads the game scene, about 3.1 s after the tap.
	/// </summary>
	private void LoadGame(int levelNumber){
		playerMenu.ActivePlayerShip();
		
		RootGameManager.instance.currentLevelNumber = levelNumber;
		
		loadingObject.SetLevelLoadingValues(RootGameManager.instance.currentLevelNumber);

		CancelInvoke("RemovePopupInfo");
		RemovePopupInfo();
		
		mainMenuPanelGO.SetActive(false);
		
		// Writes the slider stop into saved data so the chosen difficulty carries into the game
		// scene.
		if(sliderDifficulty.value == 0.00f)
		{
			RootGameManager.instance.dataSaved.difficultyMode = _DifficultyMode.Easy;
		}
		
		else if(sliderDifficulty.value == 0.50f)
		{
			RootGameManager.instance.dataSaved.difficultyMode = _DifficultyMode.Normal;
		}
		
		else if(sliderDifficulty.value == 1.00f)
		{
			RootGameManager.instance.dataSaved.difficultyMode = _DifficultyMode.Hard;
		}
		
		// Resources.UnloadUnusedAssets releases assets that nothing references any more, such as
		// those used only by the menu panel just hidden.
		Invoke("InitFadeScreen", 2.0f);
		
		Resources.UnloadUnusedAssets();
	}

	private void RemovePopupInfo()
	{
		popupInfoGO.transform.localPosition = new Vector3(-5000.0f, 3000.0f, 0.0f);
	}
	
	/// <summary>
	/// Fades the loading overlay to solid and raises the UI camera depth to 5 so the overlay
	/// renders above the other cameras while the next scene loads.
	/// </summary>
	private void InitFadeScreen()
	{
		loadingObject.SetAndPlayTweenWithValuesFromZeroToSolid(1.0f);
		loadingObject.cameraUI.depth = 5.0f;
		Invoke("InitGame", 1.1f);
	}

	/// <summary>
	/// The reference is dropped before loading the game scene.
	/// </summary>
	private void InitGame()
	{
		loadingObject = null;
		Application.LoadLevel("gameScene");
	}
	
	/// <summary>
	/// Escape closes the topmost open panel in the order info, options, controls. Only when none is
	/// open does it quit the application.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			if(infoPanelOpened)
			{
				CloseInfoGame();
			}
			
			else if(optionsPanelOpened)
			{
				CloseOptionsPanel();
			}
								
			else if(controlPanelOpened)
			{
				CloseControlsPanel();
			}
			
			else if(!infoPanelOpened && !optionsPanelOpened && !controlPanelOpened && !keyPressed)
			{
				// Set before quitting so further Escape presses do nothing.
				keyPressed = true;
				
				Application.Quit();
			}		
        }
	}
}
