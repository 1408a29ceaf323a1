/*
 * Drives the in-game HUD and every overlay on top of gameplay: lives, mega-bomb and score
 * readouts, the life bar, power-up banners, speech and cinematic dialogs, pause, game over,
 * end-of-game, level transitions and achievement popups. Panels are never disabled to hide them;
 * they are moved to far-off local positions and moved back to zero to show them. Progress through
 * each dialog is kept in shared counters (_totalDialogLines, _actualDialogLine) and in
 * actualDialog, which the skip button reads to pick the method that advances the current sequence.
 * Timed steps are chained with Invoke, TimerManager timers and tween onFinished delegates, and the
 * end of each stage is announced through the public E_Evnt* actions. _gameLoading, gameDialogsON,
 * gameReadyToPlay and goingOut together gate which buttons have any effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Setup runs in three stages: Awake loads dialog and string data, Start wires labels and events,
/// and HideGUI, invoked 0.1 s later, parks every panel and clears _gameLoading.
/// </summary>
public class GameUI : MonoBehaviour {
    
	#region PRIVATE_MEMBERS

    #region ELEMENTS
    /// <summary>
    /// Both loading-screen references below are not assigned anywhere in this class; loading uses
    /// loadingGODestroyObj instead.
    /// </summary>
    private GameObject loadingNextLevelScreen;
    private UITexture loadingTexture;
    #endregion

	#region DELEGATES
    /// <summary>
    /// Each of these actions is null-checked before it is invoked, so any listener may be left
    /// unset without error.
    /// </summary>
    public System.Action E_EvntRestartGame;
	public System.Action E_EvntTextAreaGone;
	public System.Action E_EvntMoreSpeech;
	public System.Action E_EvntSpeechFinished;
	public System.Action E_EvntSpeechPriorBossEnded;
	public System.Action E_EvntSpeechFinalBossKilled;
	public System.Action E_EvntSpeechFinalBossKilledEnd;
	public System.Action E_EvntCinematicLevel4Ended;
	public System.Action E_EvntCinematicLevel4BossFight;
	public System.Action E_EvntCinematicLevel8Ended;
	public System.Action E_EvntCinematicLevel12Ended;
	public System.Action E_EvntLoadNewLevelStep1;
	public System.Action E_EvntLoadNewLevelStep2;
	public System.Action E_EvntLoadNewLevelStep3;
	#endregion
    
    #region OTHERS
    /// <summary>
    /// Filled in Awake from the "MainGame" string set in the current global language; Start and the
    /// area title read keys from it.
    /// </summary>
    private LanguageManager languageManager = new LanguageManager();
	/// <summary>
	/// Stays true until HideGUI has run, so the special attack, pause, restart, continue, exit and
	/// share buttons do nothing during the first 0.1 s.
	/// </summary>
	private bool _gameLoading = true;
    #endregion

    #region VECTORS
    /// <summary>
    /// Local position used to park panels off screen; assigning it hides a panel while leaving it
    /// active.
    /// </summary>
    private Vector3 outsideScreenPosition = new Vector3(7500.0f, 30000.0f, 0.0f);
    #endregion
	#region ENUM
	/// <summary>
	/// Names the dialog sequence the skip button should advance. EnableSkipLabel sets it and each
	/// sequence resets it to None when it ends; the two Level4 values are never assigned, so the
	/// skip button cannot advance the level-4 cinematic.
	/// </summary>
	private enum actualDialogEnum
	{
		None,
		LevelStart,
		LevelMiddle,
		LevelEnd,
		Level4Boss,
		Level4BossAfterDyingPartner,
		Level8Boss,
		Level12Boss,
		_Max

	}
	#endregion
	#endregion
	
	#region PUBLIC_MEMBERS
    public TweenAlpha transitionAlphaObject;
    public UIPanel transitionPanel;
    public PlayerManager thePlayer;
	public UISlider lifeBar;
	public UILabel livesLabel;
	public UILabel gameOverLabel;
    public TypewriterEffect gameOverTypewriterEffect;
    public UILabel missileLabel;
    public TweenScale missileTextScaleTW;
    public TweenScale livesTextScaleTW;
    public TweenScale messagePowerUpScale;
    public GameObject HudGO;
	public UILabel messageSlowFire;
    public UILabel messageFastFire;
    public UILabel messagesShield;
    public UILabel messageWeapon;
    public UILabel messageDoubleScore;
    public UILabel messageMegaBomb;
    public UILabel messageHealthRestored;
    public UILabel messageWeaponChanged;
    public UILabel messageExtraLife;
	public UILabel doubleScoreMarkerLabel;
	public UILabel skipDialogsLabel;

	public UISprite score1;
	public UISprite score2;
	public UISprite score3;
	public UISprite score4;
	public UISprite score5;
	public UISprite score6;
	public UISprite score7;

	public UILabel titleSpeechLabel;
	public UILabel descriptionSpeechLabel;
	public UILabel areaTitleLabel;
	public TypewriterEffect areaLabelTypewriterEffect;
	public UISprite portraitImg;
	public GameObject SpeechGO;

	public GameObject GameoverRootGO;

	public UILabel pauseLbl;
	public UILabel continueBtnLbl;
	public UILabel exitBtnLbl;
    public UILabel restartBtnLbl;
    public UILabel exitGameoverBtnLbl;
    public UILabel socialLbl;
    public UILabel socialPauseLbl;

    public GameObject pauseRootObj;
    public GameObject pauseBtnGO;

	public TweenAlpha fadeAlphaPanel;
    public GameObject loadingScreen;
    public GameObject endGameGO;
	public UILabel endGameLabel;
	public UILabel buttonMenuEndGameLbl;

    public TweenPosition achievementsTween;
	public UISprite backgroundPanelAchievementsSprite;
	public UISprite iconAchievementsSprite;
    public UILabel titleAchievementsLbl;
    public UILabel descriptionAchievementsLbl;
    public AudioClip soundAchievements;

	public DontDestroyObject loadingGODestroyObj;
	#endregion
	
	#region PRIVATE_METHODS
    /// <summary>
    /// Set by ExitGame and never cleared, so once exiting starts, later pause, continue and exit
    /// presses are ignored.
    /// </summary>
    private bool goingOut;
	/// <summary>
	/// Mirrors RootGameManager's pause event through SetGamePaused; this is separate from
	/// RootGameManager.gameinPause, which this class sets directly.
	/// </summary>
	private bool gameIsPaused;
	/// <summary>
	/// Must be true for PauseGame to open the menu; it is set when a level or a restart begins and
	/// cleared on game over or exit.
	/// </summary>
	private bool gameReadyToPlay;
	private LevelSpeechDialogs _speechDialogs;
	private int _scoreGame;
	private int _totalDialogLines;
	private int _actualDialogLine;
    /// <summary>
    /// Makes E_EvntMoreSpeech fire once per level; LoadNextLevelStep1 clears it again.
    /// </summary>
    private bool spawnPlayer;
    /// <summary>
    /// True while a mega bomb is in use, which blocks further launches until
    /// MegaAttackBombFinished, a level load or a restart clears it.
    /// </summary>
    private bool _megaAttackOnUse;
	private bool _gameDialogsON;
	private actualDialogEnum actualDialog;

	/// <summary>
	/// Written by SetScoreLabelsRecursive but not read anywhere in this class.
	/// </summary>
	private int lastUnitsDigit = -1;
    /// <summary>
    /// Recursion state for SetScoreLabelsRecursive: which digit sprite to write next, starting at 1
    /// for score2, and the divisor for that place, starting at 10. Both must hold 1 and 10 between
    /// calls, which the method restores at the end of each pass.
    /// </summary>
    private int totalScorePositionsToCheck = 1;   
    private int numberToDivideScore = 10;
    /// <summary>
    /// Tint applied to every score digit sprite whenever its digit is written.
    /// </summary>
    private Color fontColours = new Color(0.750f, 0.930f, 1f, 1f);

	/// <summary>
	/// The setter also copies the value into RootGameManager.instance.gameinDialogs, so other
	/// systems see dialog state without a reference to this UI.
	/// </summary>
	public bool gameDialogsON
	{
		get
		{
			return _gameDialogsON;
		}
		set
		{
			_gameDialogsON = value;
			RootGameManager.instance.gameinDialogs = _gameDialogsON;
		}
	}

    private void Awake() 
	{
        // FindWithTag returns null when no object has the tag, so an object tagged "LoadingScreen"
        // must exist when this component wakes, or GetComponent throws here.
        loadingGODestroyObj = GameObject.FindWithTag ("LoadingScreen").GetComponent<DontDestroyObject>();
        _speechDialogs = new LevelSpeechDialogs();
        _speechDialogs.gameDialogs.ReadDialogFromFile("LevelSpeech");
        languageManager.ReadJsonFileWithStrings("MainGame", RootGameManager.instance.globalLanguage);
		// Starts in dialog mode, so LaunchSpecialAttack is blocked until a speech sequence ends.
		gameDialogsON = true;
		
	}

    private void Start () 
	{
        SoundManager.instance.LoadSound(soundAchievements, 1f, false);
        AchievementsAndLeaderBoardsManager.instance.EvntShowAchivement += ShowAchievement;
        AchievementsAndLeaderBoardsManager.instance.EvntHideAchivement += HideAchievement;
        _scoreGame = 0;
		livesLabel.text = string.Format("{0}", thePlayer.lives);
		gameOverLabel.enabled = false;
		areaTitleLabel.enabled = false;
		score1.spriteName = "0";
		missileLabel.text = "" + thePlayer.megaBombs;

		// Each key must exist in the loaded string table; a missing key makes the dictionary
		// indexer throw and stops the rest of Start.
		pauseLbl.text = languageManager.TextStrings["titleScreen"];
		continueBtnLbl.text = languageManager.TextStrings["continue"];
		exitBtnLbl.text = languageManager.TextStrings["exit"];
        exitGameoverBtnLbl.text = languageManager.TextStrings["exit"];
		restartBtnLbl.text = languageManager.TextStrings["restart"];
        socialLbl.text = languageManager.TextStrings["social"];
        socialPauseLbl.text = languageManager.TextStrings["social"];
		endGameLabel.text = languageManager.TextStrings["endGame"];
		buttonMenuEndGameLbl.text = languageManager.TextStrings["exit"];
		skipDialogsLabel.text = languageManager.TextStrings["SkipDialogs"];

        RootGameManager.instance.E_EventGamePaused += SetGamePaused;
        goingOut = false;
		gameIsPaused = false;
        NGUITools.SetActive(loadingScreen, false);
		NGUITools.SetActive(pauseBtnGO, false);
        // Runs by method name, so renaming HideGUI silently breaks this call; the same holds for
        // every string passed to Invoke in this class.
        Invoke("HideGUI", 0.1f);
    }

    /// <summary>
    /// Also called from ShowEndGame, so every step here must be safe to repeat.
    /// </summary>
    private void HideGUI()
    {
        // Clearing the anchor targets detaches these widgets from their NGUI anchors, so they keep
        // their current placement instead of being repositioned by the anchor system.
        backgroundPanelAchievementsSprite.bottomAnchor.target = null;
        backgroundPanelAchievementsSprite.topAnchor.target = null;
        backgroundPanelAchievementsSprite.leftAnchor.target = null;
        backgroundPanelAchievementsSprite.rightAnchor.target = null;
        // Forward play is the hidden state of the achievement panel; ShowAchievement plays it in
        // reverse to slide it in.
        achievementsTween.PlayForward();

		messageSlowFire.bottomAnchor.target = null;
        messageSlowFire.topAnchor.target = null;
        messageSlowFire.leftAnchor.target = null;
        messageSlowFire.rightAnchor.target = null;
        messageFastFire.bottomAnchor.target = null;
        messageFastFire.topAnchor.target = null;
        messageFastFire.leftAnchor.target = null;
        messageFastFire.rightAnchor.target = null;
        messagesShield.bottomAnchor.target = null;
        messagesShield.topAnchor.target = null;
        messagesShield.leftAnchor.target = null;
        messagesShield.rightAnchor.target = null;
        messageWeapon.bottomAnchor.target = null;
        messageWeapon.topAnchor.target = null;
        messageWeapon.leftAnchor.target = null;
        messageWeapon.rightAnchor.target = null;
        messageMegaBomb.bottomAnchor.target = null;
        messageMegaBomb.topAnchor.target = null;
        messageMegaBomb.leftAnchor.target = null;
        messageMegaBomb.rightAnchor.target = null;
        messageHealthRestored.bottomAnchor.target = null;
        messageHealthRestored.topAnchor.target = null;
        messageHealthRestored.leftAnchor.target = null;
        messageHealthRestored.rightAnchor.target = null;
        messageWeaponChanged.bottomAnchor.target = null;
        messageWeaponChanged.topAnchor.target = null;
        messageWeaponChanged.leftAnchor.target = null;
        messageWeaponChanged.rightAnchor.target = null;
        messageDoubleScore.bottomAnchor.target = null;
        messageDoubleScore.topAnchor.target = null;
        messageDoubleScore.leftAnchor.target = null;
        messageDoubleScore.rightAnchor.target = null;
        messageExtraLife.bottomAnchor.target = null;
        messageExtraLife.topAnchor.target = null;
        messageExtraLife.leftAnchor.target = null;
        messageExtraLife.rightAnchor.target = null;

		messageSlowFire.enabled = false;
        messageFastFire.enabled = false;
        messagesShield.enabled = false;
        messageWeapon.enabled = false;
        messageMegaBomb.enabled = false;
        messageHealthRestored.enabled = false;
        messageWeaponChanged.enabled = false;
        messageDoubleScore.enabled = false;
        messageExtraLife.enabled = false;
		doubleScoreMarkerLabel.enabled = false;
        // Parks every overlay off screen; the HUD stays hidden until a speech sequence ends and
        // StartLevelAfterSpeech brings it back.
        pauseRootObj.transform.localPosition = outsideScreenPosition;
		endGameGO.transform.localPosition = outsideScreenPosition;
		GameoverRootGO.transform.localPosition = outsideScreenPosition;
		SpeechGO.transform.localPosition = outsideScreenPosition;
		HudGO.transform.localPosition = outsideScreenPosition;

        // Removing before adding keeps a single subscription even when HideGUI runs a second time
        // from ShowEndGame.
        SocialNetworkManager.instance.E_evntTwitterPosted -= AchievementCheckCallback;
        SocialNetworkManager.instance.E_evntFacebookPosted -= AchievementCheckCallback;
        SocialNetworkManager.instance.E_evntTwitterPosted += AchievementCheckCallback;
        SocialNetworkManager.instance.E_evntFacebookPosted += AchievementCheckCallback;
		// From here on the input-gated methods respond.
		_gameLoading = false;
    }

	/// <summary>
	/// The singletons may already be gone during scene teardown, hence the null checks before
	/// unsubscribing.
	/// </summary>
	private void OnDestroy()
	{
        if(SocialNetworkManager.instance != null)
        {
            SocialNetworkManager.instance.E_evntTwitterPosted -= AchievementCheckCallback;
            SocialNetworkManager.instance.E_evntFacebookPosted -= AchievementCheckCallback;
        }
        SoundManager.instance.RemoveSound(soundAchievements);

		if(AchievementsAndLeaderBoardsManager.instance != null)
		{
			AchievementsAndLeaderBoardsManager.instance.EvntShowAchivement -= ShowAchievement;
        	AchievementsAndLeaderBoardsManager.instance.EvntHideAchivement -= HideAchievement;
		}
		
		// Releases loaded strings and dialog data; any late callback that reads languageManager or
		// _speechDialogs after this would throw.
		languageManager.ClearAllStrings();
		languageManager = null;
		
		_speechDialogs.gameDialogs.ClearDialogs();
		_speechDialogs = null;

		loadingGODestroyObj = null;

		if(RootGameManager.instance != null)
		{
			RootGameManager.instance.E_EventGamePaused -= SetGamePaused;
		}

		// Elements
		pauseLbl = null;
		continueBtnLbl = null;
		exitBtnLbl = null;
		pauseRootObj  = null;
		pauseBtnGO  = null;
		fadeAlphaPanel = null;
		socialLbl = null;
		socialPauseLbl = null;

	}

	/// <summary>
	/// Fires only when no dialog is running, the game is neither paused nor loading, no bomb is
	/// already in use and the player has at least one mega bomb; otherwise the press is ignored.
	/// </summary>
	public void LaunchSpecialAttack()
	{
		if(!gameDialogsON)
		{
			if ((!RootGameManager.instance.gameinPause) && (!_gameLoading))
			{
				if ((!_megaAttackOnUse))
				{
					if (thePlayer.megaBombs > 0)
					{
						thePlayer.UseSpecialAttack();
						_megaAttackOnUse = true;
					}
				}
			}
		}
	}

    /// <summary>
    /// The only path, outside level loads and restarts, that allows another mega bomb launch.
    /// </summary>
    public void MegaAttackBombFinished()
    {
        _megaAttackOnUse = false;
    }

	/// <summary>
	/// Pulses the missile counter from scale 1 to 1.2; IncreaseMissileValue resets the scale to 1
	/// half a second later.
	/// </summary>
	public void UpdateMissileCounter()
    {
        missileTextScaleTW.from = Vector3.one;
        missileTextScaleTW.to = new Vector3(1.2f, 1.2f, 1.0f);
        missileTextScaleTW.ResetToBeginning();
        missileTextScaleTW.PlayForward();
    }

    /// <summary>
    /// Text comes from thePlayer.megaBombs, so the player must update its count before this is
    /// called.
    /// </summary>
    public void IncreaseMissileValue()
    {
        missileLabel.text = string.Format("{0}", thePlayer.megaBombs);
        Invoke("RestoreLabelMissile", 0.5f);
    }

    private void RestoreLabelMissile()
    {
        missileTextScaleTW.gameObject.transform.localScale = Vector3.one;
    }

	/// <summary>
	/// Same pulse-and-reset pattern as the missile counter, applied to the lives label.
	/// </summary>
	public void UpdateLivesCounter()
    {
        livesTextScaleTW.from = Vector3.one;
        livesTextScaleTW.to = new Vector3(1.2f, 1.2f, 1.0f);
        livesTextScaleTW.ResetToBeginning();
        livesTextScaleTW.PlayForward();
    }

	public void IncreaseLifeValue()
	{
		livesLabel.text = string.Format("{0}", thePlayer.lives);
		Invoke("RestoreLabelLife", 0.5f);
	}

	private void RestoreLabelLife()
    {
        livesTextScaleTW.gameObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Maps a digit 0 to 9 to the sprite of the same name. Any other value leaves the sprite name
    /// unchanged but still applies the tint.
    /// </summary>
    private void SetScoreSpriteNumber(int spriteID, UISprite spriteImg)
    {
        switch (spriteID)
        {
            case 0:
                spriteImg.spriteName = "0";
                break;
            case 1:
                spriteImg.spriteName = "1";
                break;
            case 2:
                spriteImg.spriteName = "2";
                break;
            case 3:
                spriteImg.spriteName = "3";
                break;
            case 4:
                spriteImg.spriteName = "4";
                break;
            case 5:
                spriteImg.spriteName = "5";
                break;
            case 6:
                spriteImg.spriteName = "6";
                break;
            case 7:
                spriteImg.spriteName = "7";
                break;
            case 8:
                spriteImg.spriteName = "8";
                break;
            case 9:
                spriteImg.spriteName = "9";
                break;

        }
        spriteImg.color = fontColours;
    }

    /// <summary>
    /// Writes one digit per call and calls itself until six places are done, score2 holding tens up
    /// to score7 holding millions. Example, score 4567: units digit 7, then (4560/10)%10=6 to
    /// score2, 4560/100=45, %10=5 to score3, 4 to score4, and 0 to score5 through score7. Digits
    /// above the millions place are not shown.
    /// </summary>
    private void SetScoreLabelsRecursive()
    {
        // Subtracting the units digit first does not change any result, because the integer
        // division below already drops it.
        int unitsDigit = (_scoreGame % 10);
        if (unitsDigit != lastUnitsDigit)
        {
            lastUnitsDigit = unitsDigit;
        }
        int digit = ((_scoreGame - unitsDigit) / numberToDivideScore) % 10;

        switch (totalScorePositionsToCheck)
        {
            case 1:
                SetScoreSpriteNumber(digit, score2);
                break;
            case 2:
                SetScoreSpriteNumber(digit, score3);
                break;
            case 3:
                SetScoreSpriteNumber(digit, score4);
                break;
            case 4:
                SetScoreSpriteNumber(digit, score5);
                break;
            case 5:
                SetScoreSpriteNumber(digit, score6);
                break;
            case 6:
                SetScoreSpriteNumber(digit, score7);
                break;
            default:
                break;

        }
        // Advances to the next sprite and the next power of ten; the sixth pass ends with the
        // counters at 7 and 10,000,000 and resets them.
        totalScorePositionsToCheck++;
        numberToDivideScore *= 10;

        if (totalScorePositionsToCheck < 7)
        {
            SetScoreLabelsRecursive();
        }
        else
        {
            totalScorePositionsToCheck = 1;
            numberToDivideScore = 10;
        }
    }

    /// <summary>
    /// Score is cumulative and never clamped; RestartGame is the only place in this class that sets
    /// it back to zero.
    /// </summary>
    public void UpdateScore(int _value)
	{
        _scoreGame += _value;
        SetScoreLabelsRecursive();
	}

	/// <summary>
	/// _value is a percentage of the bar: 25 with updateHealth false moves a bar at 0.6 to 0.35.
	/// The result is clamped to the range 0 to 1, so overshooting heals or damage cannot leave it.
	/// </summary>
	public void UpdateLifeBar(float _value, bool updateHealth)
	{
		float value = _value / 100.0f;
		if(updateHealth)
        {
			lifeBar.value += value;
			
		}
		else
		{
			lifeBar.value -= value;
        }
		if(lifeBar.value <= 0.0f)
		{
			lifeBar.value = 0.0f;
		}
		if(lifeBar.value > 1.0f)
        {
			lifeBar.value = 1.0f;
        }
	}

	/// <summary>
	/// Fills the bar and refreshes the lives text; called on level loads and restarts.
	/// </summary>
	public void RestoreHealthBar()
	{
		lifeBar.value = 1.0f;
		livesLabel.text = string.Format("{0}", thePlayer.lives);
	}

	public void SetLifeCounter()
    {
        livesLabel.text = string.Format("{0}", thePlayer.lives);
    }
	#region POWERUPS
    /// <summary>
    /// EventDelegate.Set replaces any earlier onFinished handler, so a second power-up while the
    /// tween plays still ends in a single HideText.
    /// </summary>
    public void PowerUpEnabled(BonusType theType)
    {
        EventDelegate.Set(messagePowerUpScale.onFinished, HideText);
        messagePowerUpScale.PlayForward();
        switch (theType)
        {
            case BonusType.extraLife:
                messageExtraLife.enabled = true;
                break;
            case BonusType.addShield:
                messagesShield.enabled = true;
                break;
            case BonusType.increaseWeapon:
                messageWeapon.enabled = true;
                break;
            case BonusType.megaBomb:
                messageMegaBomb.enabled = true;
                break;
            case BonusType.rapidFire:
                messageFastFire.enabled = true;
                break;
            case BonusType.slowFire:
                messageSlowFire.enabled = true;
                break;
            case BonusType.changeWeapon:
                messageWeaponChanged.enabled = true;
                break;
            case BonusType.restoreHealth:
                messageHealthRestored.enabled = true;
                break;
            // The double-score marker stays on after the banner hides, until
            // DisableDoubleScorePowerUp is called.
            case BonusType.doubleScore:
                messageDoubleScore.enabled = true;
                doubleScoreMarkerLabel.enabled = true;
                break;
            default:
                break;

        }
    }

    public void DisableDoubleScorePowerUp()
    {
        doubleScoreMarkerLabel.enabled = false;
    }

    /// <summary>
    /// Runs when the scale tween finishes forward; it hides every banner whatever type was shown,
    /// then starts the reverse play 0.1 s later.
    /// </summary>
    private void HideText()
    {
        messageExtraLife.enabled = false;
        messageSlowFire.enabled = false;
        messageFastFire.enabled = false;
        messagesShield.enabled = false;
        messageWeapon.enabled = false;
        messageDoubleScore.enabled = false;
        messageMegaBomb.enabled = false;
        messageHealthRestored.enabled = false;
        messageWeaponChanged.enabled = false;
        Invoke("PlayTweenPowerupBackwards", 0.1f);
    }

    private void PlayTweenPowerupBackwards()
    {
        // Swapping to a no-op first keeps the end of the reverse play from calling HideText again.
        EventDelegate.Set(messagePowerUpScale.onFinished, EmptyDelegate);
        messagePowerUpScale.PlayReverse();
    }

	private void EmptyDelegate()
	{
		
	}
	#endregion

	#region SPEECH
	/// <summary>
	/// Advances whichever sequence actualDialog names. It stays None until EnableSkipLabel fires,
	/// so presses during the first one or two seconds of a dialog do nothing.
	/// </summary>
	public void SkipDialogOnButtonPressed()
	{
		switch(actualDialog)
		{
			case actualDialogEnum.LevelStart:
				MoreSpeech();
				break;
			case actualDialogEnum.LevelMiddle:
				EndLevelPriorBossSpeech();
				break;
			case actualDialogEnum.LevelEnd:
				EndLevelFinalSpeech();
				break;
			case actualDialogEnum.Level4Boss:
				break;
			case actualDialogEnum.Level4BossAfterDyingPartner:
				break;
			case actualDialogEnum.Level8Boss:
				CinematicsSpeechBoss8();
				break;
			case actualDialogEnum.Level12Boss:
				CinematicsSpeechBoss12();
				break;
		}
	}

	/// <summary>
	/// Called by TimerManager with the sequence value in dataCallback[0]; it shows the skip label
	/// and then enables skipping for that sequence. The two Level4 values show the label but leave
	/// actualDialog unchanged.
	/// </summary>
	private void EnableSkipLabel(TimerCallBackData dataCallback)
	{
		actualDialogEnum control = (actualDialogEnum) dataCallback.dataCallback[0];
        skipDialogsLabel.enabled = true;

		switch(control)
		{
			case actualDialogEnum.LevelStart:
				actualDialog = actualDialogEnum.LevelStart;
				break;
			case actualDialogEnum.LevelMiddle:
				actualDialog = actualDialogEnum.LevelMiddle;
				break;
			case actualDialogEnum.LevelEnd:
				actualDialog = actualDialogEnum.LevelEnd;
				break;
			case actualDialogEnum.Level4Boss:
				break;
			case actualDialogEnum.Level4BossAfterDyingPartner:
				break;
			case actualDialogEnum.Level8Boss:
				actualDialog = actualDialogEnum.Level8Boss;
				break;
			case actualDialogEnum.Level12Boss:
				actualDialog = actualDialogEnum.Level12Boss;
				break;

		}
	}

	public void HideSpeechGameObject()
	{
		SpeechGO.transform.localPosition = outsideScreenPosition;
	}
	#region AREA
	/// <summary>
	/// Area numbers shown to the player are one-based, while currentLevelNumber is zero-based:
	/// level index 2 displays the "area" string followed by 3.
	/// </summary>
	public void EnableArea()
	{
		gameDialogsON = true;
		EnableAreaText(RootGameManager.instance.currentLevelNumber + 1);
	}

	/// <summary>
	/// Types the title at 5 characters per second, then 1.5 s later DisableAreaTitle raises
	/// E_EvntTextAreaGone and starts the level-start speech.
	/// </summary>
	public void EnableAreaText(int levelnumber)
	{
		areaTitleLabel.text = languageManager.TextStrings["area"] + levelnumber;
		areaTitleLabel.enabled = true;
		areaLabelTypewriterEffect.charsPerSecond = 5;
		areaLabelTypewriterEffect.ResetToBeginning();
		Invoke("DisableAreaTitle", 1.5f);
	}

	private void DisableAreaTitle()
	{
		if(E_EvntTextAreaGone != null)
		{
			E_EvntTextAreaGone();
		}
		// The title stays on screen 0.6 s longer, while the speech panel appears at the same time.
		Invoke("DisableAreaText", 0.6f);

		ActivateSpeechPlayer();
	}

	private void DisableAreaText()
	{
		areaLabelTypewriterEffect.Finish();
		areaTitleLabel.enabled = false;
	}

	private void ActivateSpeechPlayer()
	{
		skipDialogsLabel.enabled = false;
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 0, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_commander";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;

		TimerManager.StartTimer(1f, EnableSkipLabel, actualDialogEnum.LevelStart);
		SpeechGO.transform.localPosition = Vector3.zero;
    }

    private void MoreSpeech()
	{
		// This check runs before the bounds check so the player-spawn event fires when the last
		// line appears, one press before the speech closes.
		if(_actualDialogLine >= _totalDialogLines - 1)
		{
            if(!spawnPlayer)
            {
                spawnPlayer = true;
                if (E_EvntMoreSpeech != null)
                {
                    E_EvntMoreSpeech();
				}
            }
			
        }
        if (_actualDialogLine < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_commander";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
			
			_actualDialogLine++;
		}
		else
		{
			// Restores the HUD and pause button before listeners of E_EvntSpeechFinished run.
			StartLevelAfterSpeech();

			if (E_EvntSpeechFinished != null)
			{
				E_EvntSpeechFinished();
			}
			actualDialog = actualDialogEnum.None;
		}
	}
	#endregion
	#region LEVEL
	/// <summary>
	/// Starts the before-boss speech, section 1. The skip label is hidden here, after
	/// LevelBossDialogs has started its one-second timer, so it appears only when that timer fires.
	/// </summary>
	public void EnablePriorBossMessages()
	{
		EnablePauseButton(false);
		gameDialogsON = true;
		HudGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		LevelBossDialogs();
		skipDialogsLabel.enabled = false;
	}

	#region DIALOGS
	/// <summary>
	/// Same layout as the level-start speech but reads section 1 and enables skipping as
	/// LevelMiddle.
	/// </summary>
	private void LevelBossDialogs()
	{
		TimerManager.StartTimer(1f, EnableSkipLabel, actualDialogEnum.LevelMiddle);
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1);
		_actualDialogLine = 0;
		if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_commander";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine2;

		SpeechGO.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Each press writes the current section 1 line and advances. After the last one, dialogs end
	/// and the pause button returns; the HUD is not moved back here.
	/// </summary>
	private void EndLevelPriorBossSpeech()
	{
		if (_actualDialogLine < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_commander";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine1; 
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine2;

            _actualDialogLine++;

        }
        else
        {
			gameDialogsON = false;
			if (E_EvntSpeechPriorBossEnded != null)
            {
				E_EvntSpeechPriorBossEnded();
			}
			EnablePauseButton(true);
			actualDialog = actualDialogEnum.None;
		}
	}
	#endregion
 
	/// <summary>
	/// Reloads the LevelSpeech file before the after-boss speech and posts the current score to the
	/// leaderboard manager; the speech itself starts one second later in LevelStopped.
	/// </summary>
	public void EnableFinalMessages()
	{	
		_speechDialogs.gameDialogs.ClearDialogs();
		_speechDialogs.gameDialogs.ReadDialogFromFile("LevelSpeech");
		EnablePauseButton(false);
		gameDialogsON = true;
		HudGO.transform.localPosition = outsideScreenPosition;
		skipDialogsLabel.enabled = false;
		TimerManager.StartTimer(1f, LevelStopped);
		AchievementsAndLeaderBoardsManager.instance.PostScore(_scoreGame);
	}
    #region DIALOGS
    private void LevelStopped()
	{
		TimerManager.StartTimer(1f, EnableSkipLabel, actualDialogEnum.LevelEnd);
		if(E_EvntSpeechFinalBossKilled != null)
		{
			E_EvntSpeechFinalBossKilled();
		}
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,2);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 2, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_commander";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[2].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[2].dialogLines[_actualDialogLine].dialogLine2;

		SpeechGO.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// At the end it hides the speech panel and raises E_EvntSpeechFinalBossKilledEnd; the pause
	/// button and HUD are left as EnableFinalMessages set them.
	/// </summary>
	private void EndLevelFinalSpeech()
	{
		if (_actualDialogLine < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,2, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_commander";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[2].dialogLines[_actualDialogLine].dialogLine1; 
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[2].dialogLines[_actualDialogLine].dialogLine2;
			
            _actualDialogLine++;
        }
        else
        {
			SpeechGO.transform.localPosition = outsideScreenPosition;
			if (E_EvntSpeechFinalBossKilledEnd != null)
            {
				E_EvntSpeechFinalBossKilledEnd();
			}
			actualDialog = actualDialogEnum.None;
			gameDialogsON = false;
		}
	}
	#endregion
	#endregion

	#region CINEMATICS
	/// <summary>
	/// Switches the dialog source to the "CinematicsSpeech" file, so dialogData now holds cinematic
	/// lines for the same level indices. The next LevelSpeech sequence reloads its own file.
	/// </summary>
	public void EnableCinematicMessages()
	{
		_speechDialogs.gameDialogs.ClearDialogs();
		_speechDialogs.gameDialogs.ReadDialogFromFile("CinematicsSpeech");
		EnablePauseButton(false);
		gameDialogsON = true;
		HudGO.transform.localPosition = outsideScreenPosition;
		TimerManager.StartTimer(0.1f, SetLevelTextDialogAfterDelay);
	}

	/// <summary>
	/// Only zero-based levels 3, 7 and 11 have a cinematic; for any other level nothing is shown
	/// and gameDialogsON stays true.
	/// </summary>
	private void SetLevelTextDialogAfterDelay()
	{
		switch (RootGameManager.instance.currentLevelNumber)
		{
			case 3:
				LevelCinematicDialogs();
				break;
			case 7:
				LevelCinematicDialogsBoss8();
				break;
			case 11:
				LevelCinematicDialogsBoss12();
				break;
		}
		
	}

	#region DIALOGS
	/// <summary>
	/// The level-3 cinematic runs by itself: each line stays for the level's dialogSpeed seconds
	/// and no skip timer is started.
	/// </summary>
	private void LevelCinematicDialogs()
    {
		skipDialogsLabel.enabled = false;
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 0, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_alpha_leader";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;

		TimerManager.StartTimer(_speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogSpeed, CinematicsSpeech);
        SpeechGO.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Reschedules itself after every line. Once all lines are written it raises
    /// E_EvntCinematicLevel4Ended but leaves the HUD and pause button hidden for the next stage.
    /// </summary>
    private void CinematicsSpeech()
    {
        if (_actualDialogLine < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_alpha_leader";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1; 
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
			
            _actualDialogLine++;
			TimerManager.StartTimer(_speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogSpeed, CinematicsSpeech);
        }
        else
        {
			gameDialogsON = false;
            SpeechGO.transform.localPosition = outsideScreenPosition;
			if (E_EvntCinematicLevel4Ended != null)
            {
				E_EvntCinematicLevel4Ended();
			}
        }
    }

	/// <summary>
	/// Public second half of the level-3 cinematic, reading section 1 and advancing automatically
	/// like the first half.
	/// </summary>
	public void LevelCinematicAfterDialogs()
    {
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 1, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_alpha_leader";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine2;

		TimerManager.StartTimer(_speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogSpeed, CinematicsAfterSpeech);
        SpeechGO.transform.localPosition = Vector3.zero;
    }

	/// <summary>
	/// Both branches write the current line and reschedule, so every line gets dialogSpeed seconds.
	/// The final branch restores the HUD and pause button before raising
	/// E_EvntCinematicLevel4BossFight.
	/// </summary>
	private void CinematicsAfterSpeech()
	{
		if (_actualDialogLine+1 < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_alpha_leader";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine1;
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine2; 

			_actualDialogLine++;
			TimerManager.StartTimer(_speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogSpeed, CinematicsAfterSpeech);
		}
		else if (_actualDialogLine < _totalDialogLines)
        {
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,1, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_alpha_leader";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine1;
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[1].dialogLines[_actualDialogLine].dialogLine2;

			_actualDialogLine++;
			TimerManager.StartTimer(_speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogSpeed, CinematicsAfterSpeech);
		}
        else
        {
			EnablePauseButton(true);
			HudGO.transform.localPosition = Vector3.zero;
			gameDialogsON = false;
			SpeechGO.transform.localPosition = outsideScreenPosition;
			if (E_EvntCinematicLevel4BossFight != null)
            {
				E_EvntCinematicLevel4BossFight();
			}
        }
	}

	/// <summary>
	/// The level-7 cinematic advances only through the skip button; the label appears after two
	/// seconds.
	/// </summary>
	private void LevelCinematicDialogsBoss8()
	{
		TimerManager.StartTimer(2f, EnableSkipLabel, actualDialogEnum.Level8Boss);
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 0, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_brain_boss";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
        SpeechGO.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Ends by raising E_EvntCinematicLevel8Ended with the HUD and pause button still hidden.
	/// </summary>
	private void CinematicsSpeechBoss8()
	{
		if(_actualDialogLine < _totalDialogLines)
		{
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_brain_boss";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
			
            _actualDialogLine++;
		}
		else
		{
			gameDialogsON = false;
            SpeechGO.transform.localPosition = outsideScreenPosition;
            if (E_EvntCinematicLevel8Ended != null)
            {
                E_EvntCinematicLevel8Ended();
            }
            actualDialog = actualDialogEnum.None;
		}
	}

    /// <summary>
    /// Same flow as the level-7 cinematic with a one-second skip delay and a different non-pilot
    /// portrait.
    /// </summary>
    private void LevelCinematicDialogsBoss12()
	{
		TimerManager.StartTimer(1f, EnableSkipLabel, actualDialogEnum.Level12Boss);
		_totalDialogLines = _speechDialogs.gameDialogs.GetTotalDialogsNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0);
		_actualDialogLine = 0;
        if (_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber, 0, 0))
		{
			portraitImg.spriteName = "portrait_pilot";
		}
		else
		{
			portraitImg.spriteName = "portrait_octopus_boss";
		}
		titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
		descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
        SpeechGO.transform.localPosition = Vector3.zero;
	}

	private void CinematicsSpeechBoss12()
	{
		if(_actualDialogLine < _totalDialogLines)
		{
			if(_speechDialogs.gameDialogs.IsDialogPilotForNumberForLevelAndSection(RootGameManager.instance.currentLevelNumber,0, _actualDialogLine))
			{
				portraitImg.spriteName = "portrait_pilot";
			}
			else
			{
				portraitImg.spriteName = "portrait_octopus_boss";
			}
			titleSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine1;
			descriptionSpeechLabel.text = _speechDialogs.gameDialogs.dialogData[RootGameManager.instance.currentLevelNumber].dialogLevel[0].dialogLines[_actualDialogLine].dialogLine2;
			
            _actualDialogLine++;
		}
		else
		{
			gameDialogsON = false;
            SpeechGO.transform.localPosition = outsideScreenPosition;
            if (E_EvntCinematicLevel12Ended != null)
            {
                E_EvntCinematicLevel12Ended();
            }
            actualDialog = actualDialogEnum.None;
		}
	}
	#endregion


	#endregion

	/// <summary>
	/// Returns to play: shows the HUD and pause button, parks the speech panel and sets
	/// gameReadyToPlay, which PauseGame requires.
	/// </summary>
	public void StartLevelAfterSpeech()
	{
		EnablePauseButton(true);
		gameDialogsON = false;
		HudGO.transform.localPosition = Vector3.zero;
		SpeechGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		gameReadyToPlay = true;
	}


    /// <summary>
    /// Fades the transition panel to black over 0.9 s; its end starts a chain that shows the
    /// loading screen 0.3 s later and finishes the level reset 0.9 s after that, about 2.1 s in
    /// total.
    /// </summary>
    public void TransitionToBlackScreen()
    {
		transitionAlphaObject.gameObject.SetActive(true);
		transitionPanel.alpha = 0.0f;
		transitionAlphaObject.delay = 0.0f;
        transitionAlphaObject.duration = 0.9f;
        transitionAlphaObject.from = 0.0f;
        transitionAlphaObject.to = 1.0f;
        transitionAlphaObject.ResetToBeginning();
        transitionAlphaObject.PlayForward();
        // Registered after PlayForward, which is fine because the finish callback fires only when
        // the tween ends.
        EventDelegate.Set(transitionAlphaObject.onFinished, LoadNextLevelStep1);
    }

    /// <summary>
    /// No-op used to replace a tween's onFinished once its chained step has run.
    /// </summary>
    private void NullDelegateTween()
    {
        
    }
    #region LOGIC_FOR_LOADING_SCREEN_LEVELS
    /// <summary>
    /// Delegates the loading screen to the persistent DontDestroyObject, which fades to solid over
    /// 0.9 s.
    /// </summary>
    public void LoadNextLevelScreen(int levelNumber)
    {
		loadingGODestroyObj.SetLevelLoadingValues(levelNumber);
		loadingGODestroyObj.SetAndPlayTweenWithValuesFromZeroToSolid(0.9f);
		
    }

    private void LoadNextLevelStep1()
    {
		_megaAttackOnUse = false;
		if(E_EvntLoadNewLevelStep1 != null)
		{
			E_EvntLoadNewLevelStep1();
		}
		// Clearing spawnPlayer lets the next level-start speech raise E_EvntMoreSpeech again.
		spawnPlayer = false;
        Invoke("LoadNextLevelStep2", 0.3f);
    }

    private void LoadNextLevelStep2()
    {
		LoadNextLevelScreen(RootGameManager.instance.currentLevelNumber);
        // Detaches LoadNextLevelStep1 so later plays of the transition tween do not restart the
        // load chain.
        EventDelegate.Set(transitionAlphaObject.onFinished, NullDelegateTween);
		pauseRootObj.transform.localPosition = new Vector3(7000.0f, 3000.0f, 0.0f);
		endGameGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		GameoverRootGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		SpeechGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		HudGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
		if(E_EvntLoadNewLevelStep2 != null)
		{
			E_EvntLoadNewLevelStep2();
		}
		Invoke("LoadNextLevelStep3", 0.9f);
    }

    /// <summary>
    /// Final step: refills the UI bar and the player's health, announces the step, hides the
    /// transition overlay and saves preferences.
    /// </summary>
    private void LoadNextLevelStep3()
    {
        RestoreHealthBar();
        thePlayer.RestartHealthOnNewLevel();
		if(E_EvntLoadNewLevelStep3 != null)
		{
			E_EvntLoadNewLevelStep3();
		}
		transitionAlphaObject.gameObject.SetActive(false);
		RootGameManager.instance.SavePreferencesValues();

    }
    #endregion

    /// <summary>
    /// Game-over entry: blocks the special attack through gameDialogsON and pausing through
    /// gameReadyToPlay, then replays the typewriter on the game-over text and posts the score.
    /// </summary>
    public void ShowGameOverText()
    {
		HideSpeechGameObject();
		pauseRootObj.transform.localPosition = new Vector3(7000.0f, 3000.0f, 0.0f);
		gameDialogsON = true;
		gameReadyToPlay = false;
        gameOverLabel.enabled = true;
        gameOverTypewriterEffect.ResetToBeginning();
        AchievementsAndLeaderBoardsManager.instance.PostScore(_scoreGame);
    }

    /// <summary>
    /// Pauses the game and opens the restart menu one second after it is called.
    /// </summary>
    public void GameOverCallbackTypewriterEffect()
    {
		Invoke("ShowRestartGameMenu", 1.0f);
		gameDialogsON = false;
		RootGameManager.instance.gameinPause = true;
    }

    private void ShowRestartGameMenu()
    {
        gameOverLabel.enabled = false;
        GameoverRootGO.SetActive(true);
        GameoverRootGO.transform.localPosition = Vector3.zero;
    }

	#region BUTTONS_GAME_OVER

    /// <summary>
    /// Resets dialog state for a restart, reloading the LevelSpeech file in case a cinematic file
    /// was loaded. Unlike EnableAreaText it types twice as fast and neither raises
    /// E_EvntTextAreaGone nor starts the level-start speech.
    /// </summary>
    public void CallRestartAndSetPlayer()
    {
		actualDialog = actualDialogEnum.None;
		_speechDialogs.gameDialogs.ClearDialogs();
		_speechDialogs.gameDialogs.ReadDialogFromFile("LevelSpeech");
		_megaAttackOnUse = false;
		areaTitleLabel.enabled = true;
		areaTitleLabel.text = languageManager.TextStrings["area"] + (RootGameManager.instance.currentLevelNumber + 1);
		areaLabelTypewriterEffect.charsPerSecond = 10;
		areaLabelTypewriterEffect.ResetToBeginning();
		Invoke("DisableAreaTitleOnRestartCallbackTypewriter", 1.5f);
    }

	/// <summary>
	/// Public wrapper so the restart flow can hide the area text by name through Invoke.
	/// </summary>
	public void DisableAreaTitleOnRestartCallbackTypewriter()
	{
		DisableAreaText();
	}

    /// <summary>
    /// Posts the score and logs a Flurry event tagged as coming from the game-over screen; ignored
    /// while loading.
    /// </summary>
    public void ShareScoreOnFacebook()
    {
		if(!_gameLoading)
		{
			SocialNetworkManager.instance.PostScoreToFacebookWall(_scoreGame);
			Dictionary<string, string> flurryData = new Dictionary<string,string>();
			flurryData.Add("ShareScoreOnFacebook","true");
			FlurryAndroid.logEvent("ShareScoreOnFacebookFromGameover",flurryData);
		}
		
    }

    public void ShareScoreOnTwitter()
    {
        if (!_gameLoading)
        {
			SocialNetworkManager.instance.PostScoreInTwitter(_scoreGame);
			Dictionary<string, string> flurryData = new Dictionary<string,string>();
			flurryData.Add("ShareScoreOnTwitter","true");
			FlurryAndroid.logEvent("ShareOnTwitterFromGameover",flurryData);
		}
		
    }
    #endregion

	#region SOCIAL_NETWORKS_PAUSE_GAME

    /// <summary>
    /// Pause-menu variants: they post a generic message rather than the score and log with
    /// "FromPause" event names.
    /// </summary>
    public void ShareOnFacebook()
    {
		if(!_gameLoading)
		{
			SocialNetworkManager.instance.PostInFacebook();
			Dictionary<string, string> flurryData = new Dictionary<string,string>();
			flurryData.Add("ShareOnFacebook","true");
			FlurryAndroid.logEvent("ShareOnFacebookFromPause",flurryData);
		}
		
    }

    public void ShareOnTwitter()
    {
        if (!_gameLoading)
        {
			SocialNetworkManager.instance.PostInTwitter();
			Dictionary<string, string> flurryData = new Dictionary<string,string>();
			flurryData.Add("ShareOnTwitter","true");
			FlurryAndroid.logEvent("ShareOnTwitterFromPause",flurryData);
		}
    }

    #endregion

    #region GAME_BUTTONS

	/// <summary>
	/// Handler for RootGameManager.E_EventGamePaused; while it reports true, PauseGame does
	/// nothing.
	/// </summary>
	private void SetGamePaused(bool theValue)
	{
		gameIsPaused = theValue;
	}

    private void EnablePauseButton(bool theValue)
    {
        NGUITools.SetActive(pauseBtnGO, theValue);
    }

    /// <summary>
    /// Opens the pause menu only during live play, not while already paused, exiting, loading or
    /// before gameReadyToPlay is set, then asks Unity to release unused assets.
    /// </summary>
    public void PauseGame()
    {
        if ((!gameIsPaused) && (!goingOut) && (gameReadyToPlay) && (!_gameLoading))
        {
			RootGameManager.instance.gameinPause = true;
			pauseRootObj.transform.localPosition = Vector3.zero;
            Resources.UnloadUnusedAssets();
        }
    }

	/// <summary>
	/// Raises E_EvntRestartGame before resetting the UI, so the missile label reads
	/// thePlayer.megaBombs after listeners have run. Zeroing the score and redrawing sets score2 to
	/// score7 to "0".
	/// </summary>
	public void RestartGame()
    {
		if(!_gameLoading)
		{
			if(E_EvntRestartGame != null)
			{
				E_EvntRestartGame();
			}
			_scoreGame = 0;
			SetScoreLabelsRecursive();
			missileLabel.text = string.Format("{0}", thePlayer.megaBombs);
			RestoreHealthBar();

			GameoverRootGO.transform.localPosition = new Vector3(7500.0f, 3000.0f, 0.0f);
			gameReadyToPlay = true;
		}
		
    }

	/// <summary>
	/// Unpauses and hides the pause menu; ignored once exiting has started or while loading.
	/// </summary>
	public void ContinueGame()
	{
		if ((!goingOut))
		{
			if(!_gameLoading)
			{
				HidePauseGUI();
				gameReadyToPlay = true;
				RootGameManager.instance.gameinPause = false;
			}
		}
	}

    /// <summary>
    /// Starts the one-way exit: the fade to black begins after 0.2 s and lasts 1.5 s, the pause
    /// menu is parked halfway through at 0.75 s, and the fade's end hands over to ExitGamePart2.
    /// </summary>
    public void ExitGame()
    {
        if ((!goingOut))
        {
			if (!_gameLoading)
            {
				endGameGO.transform.localPosition = new Vector3(9000.0f, 8000.0f, 0.0f);
                // Latching goingOut first makes a second press, or a later pause or continue, do
                // nothing.
                goingOut = true;
                gameReadyToPlay = false;
                SoundManager.instance.StopAllMusicAndDestroy();
                // Resets transitionPanel's alpha, not the fade panel's own, before the fade tween
                // plays.
                fadeAlphaPanel.gameObject.SetActive(true);
				transitionPanel.alpha = 0.0f;
                fadeAlphaPanel.delay = 0.2f;
                fadeAlphaPanel.duration = 1.5f;
                fadeAlphaPanel.from = 0.0f;
                fadeAlphaPanel.to = 1.0f;
                fadeAlphaPanel.ResetToBeginning();
                fadeAlphaPanel.PlayForward();
                EventDelegate.Set(fadeAlphaPanel.onFinished, ExitGamePart2);
                Invoke("HidePauseGUI", fadeAlphaPanel.duration / 2.0f);
            }
            
        }
    }

    private void HidePauseGUI()
    {
        pauseRootObj.transform.localPosition = new Vector3(7000.0f, 3000.0f, 0.0f);
    }

    /// <summary>
    /// Detaches itself from the fade, shows the loading screen, tears down all TimerManager timers
    /// so none fire into the unloading scene, saves preferences and loads the menu 0.5 s later.
    /// </summary>
    private void ExitGamePart2()
    {
        EventDelegate.Set(fadeAlphaPanel.onFinished, NullDelegateTween);
		NGUITools.SetActive(loadingScreen, true);
        Invoke("LoadMenuAgain", 0.5f);
        TimerManager.DestroyAndCleanUp();
        RootGameManager.instance.SavePreferencesValues();
    }

    private void LoadMenuAgain()
    {
		
        // Replaces the current scene with "MainMenu", which destroys this object and triggers
        // OnDestroy.
        Application.LoadLevel("MainMenu");

    }

    /// <summary>
    /// Runs HideGUI again to park every overlay and clear banners before showing the end-of-game
    /// panel.
    /// </summary>
    public void ShowEndGame()
    {
        HideGUI();
        endGameGO.transform.localPosition = Vector3.zero;
        
    }

    public void EndGameScreenButton()
    {
        ExitGame();
    }
	#endregion
	#region ACHIEVEMENTS
    /// <summary>
    /// Subscribed in HideGUI to both social post events; each successful post reports achievement
    /// progress id 1.
    /// </summary>
    private void AchievementCheckCallback()
    {
        AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(1);
    }

    /// <summary>
    /// Reverse play slides the achievement panel into view; _imagePath is not used.
    /// </summary>
    private void ShowAchievement(string _title, string _titleAchievement, string _imagePath)
    {
        titleAchievementsLbl.text = _title;
        descriptionAchievementsLbl.text = _titleAchievement;
        achievementsTween.PlayReverse();
    }

    private void HideAchievement()
    {
        achievementsTween.PlayForward();
    }
	#endregion
    #endregion
    #endregion
    
}
