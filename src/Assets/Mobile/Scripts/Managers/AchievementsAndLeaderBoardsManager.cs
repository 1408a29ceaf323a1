/*
 * Signs the player in to Play Game Services, tracks achievement progress locally, shows an in-game
 * unlock popup, and forwards unlocks and scores to the service while signed in. The achievement
 * list comes from saved data when that has entries; otherwise it is read from a per-language JSON
 * file in Resources. After each sign-in it is merged with the service's metadata. Game code
 * reports progress by list index, and unlocks raise EvntShowAchivement. Two TimerClass instances,
 * ticked in Update, hide the popup and pace later unlocks, queuing those that arrive while one is
 * on screen. Authentication results arrive asynchronously through GPGManager events, which are
 * subscribed only while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AchievementsAndLeaderBoardsManager : MonoBehaviour
{
    /// <summary>
    /// Tag carried in the achievement timer's parameters so TimerEndAchievement knows whether the
    /// held unlock should be shown now or was deferred because another popup was on screen.
    /// </summary>
    public enum achievementStatus
    {
        None,
        UnlockingNow,
        UnlockDelayed
    }

    /// <summary>
    /// Set in Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static AchievementsAndLeaderBoardsManager instance = null;

    /// <summary>
    /// True after a successful authentication and false after logout, sign-out or failure; score
    /// submission and online unlocks are skipped while it is false.
    /// </summary>
    public bool isLogged { get; private set; }

    private achievementStatus _achievementStatus = achievementStatus.None;

    /// <summary>
    /// Index held for a timer-driven unlock and read back by TimerEndAchievement.
    /// </summary>
    private int numberAchievementTmp = -1;
    private string localizedString;

    /// <summary>
    /// Seconds the unlock popup stays visible; a deferred unlock waits timeleft + 3, so 8 seconds
    /// with the default.
    /// </summary>
    public float timeleft = 5.0f;
    /// <summary>
    /// True while an unlock popup is on screen; UnlockAchievement uses it to decide between showing
    /// at once and deferring.
    /// </summary>
    private bool achievementUnlocked = false;

    /// <summary>
    /// Raised with the localized header, the achievement title and its image path when a popup
    /// should appear.
    /// </summary>
    public System.Action<string, string, string> EvntShowAchivement = null;
    public System.Action EvntHideAchivement = null;
    public System.Action<bool> EvntLogged = null;

    /// <summary>
    /// Drives deferred and queued unlocks, calling TimerEndAchievement with the status stored in
    /// its parameters.
    /// </summary>
    TimerClass achievementTimer = new TimerClass();
    /// <summary>
    /// Runs for timeleft seconds after each popup and then calls HideDrawAchievement.
    /// </summary>
    TimerClass achievementTimerComplete = new TimerClass();

    /// <summary>
    /// Keeps LoginServices from starting a second authentication while one is pending.
    /// </summary>
    bool _loginInProgress = false;
    /// <summary>
    /// Lets CheckForAchievementKill10EnemiesCompletion run only one counter-reset timer at a time.
    /// </summary>
    bool _timerIsRunning = false;
    bool _hasAchievements = false;

    /// <summary>
    /// Index whose online unlock is waiting for the service's success event; -1 when none is
    /// waiting.
    /// </summary>
    int idAchievementActive = -1;

    /// <summary>
    /// Per-achievement progress, indexed by the numbers game code passes in; after InitLocalList or
    /// PostAchievementOffline it is the same list object as the saved data.
    /// </summary>
    List<AchievementsOffline> localAchievementList = new List<AchievementsOffline>();
    /// <summary>
    /// Indices that arrived while a popup was showing and the achievement timer was busy;
    /// HideDrawAchievement serves them oldest first.
    /// </summary>
    List<int> achievementsWaitingList = new List<int>();
    List<GPGAchievementMetadata> _achievementList;

    /// <summary>
    /// Set by ShowAchievements or ShowLeaderboards when not logged in, so the requested screen
    /// opens after authentication.
    /// </summary>
    bool showAchievementsAfterLogin = false;
    bool showLeaderboardsAfterLogin = false;

    public LanguageManager languageManager = new LanguageManager();

    /// <summary>
    /// If the service already reports a signed-in player, the success handler runs directly.
    /// Otherwise authentication starts and the result arrives later through GPGManager events. When
    /// already logged in, the success handler runs again, which rereads achievements and opens any
    /// pending screen. While a login is pending and the player is not logged in, the call does
    /// nothing.
    /// </summary>
    public void LoginServices()
    {
        if (isLogged == false && _loginInProgress == false)
        {
            _loginInProgress = true;

            if (CheckLoggedPlayServices() == true)
            {
                AuthenticationSucceededEvent(string.Empty);
            }
            else
            {
                _loginInProgress = true;
                PlayGameServices.authenticate();
                PlayGameServices.setAchievementToastSettings(GPGToastPlacement.Bottom, 50);
            }
        }
        else if (isLogged)
        {
            AuthenticationSucceededEvent(string.Empty);
        }
    }

     /// <summary>
     /// Only acts when logged in, and clears isLogged straight away rather than waiting for a
     /// sign-out event.
     /// </summary>
     public void LogoutServices()
    {
        if (isLogged == true)
        {
            isLogged = false;
            PlayGameServices.signOut();
        }
    }

    /// <summary>
    /// Changes the login flag without contacting the service.
    /// </summary>
    public void SetLogged(bool newValue)
    {
        isLogged = newValue;
    }

    public bool CheckLoggedPlayServices()
    {
        if (PlayGameServices.isSignedIn())
        {
			return true;
        }
        else
        {
			return false;
        }
    }

    /// <summary>
    /// RootGameManager.instance must already exist, because its language sets both the language
    /// manager and the popup header. The static language-change subscription is removed in
    /// OnDestroy.
    /// </summary>
    void Awake()
    {
        instance = this;

        isLogged = false;
        languageManager.SetNewLanguage(RootGameManager.instance.globalLanguage);
        UpdateAchievementsLanguageTitle();
        LanguageManager.EvntLanguageChanged += UpdateAchievementsTranslation;
    }

    void Start()
    {
        achievementTimer.setTimerCompletedWithParameters(TimerEndAchievement);
        achievementTimerComplete.setTimerCompletedCallback(HideDrawAchievement);
        InitLocalList();
    }
		
    /// <summary>
    /// Unhooks both timers and the static language event so they no longer call into a destroyed
    /// component.
    /// </summary>
    void OnDestroy()
    {
        if (languageManager != null)
        {
            languageManager.ClearAllStrings();
            languageManager = null;
        }

        achievementTimer.setTimerCompletedWithParameters(null);
        achievementTimerComplete.setTimerCompletedCallback(null);

        LanguageManager.EvntLanguageChanged -= UpdateAchievementsTranslation;
    }

    /// <summary>
    /// Paired with OnDisable, so a disabled manager ignores service events.
    /// </summary>
    void OnEnable()
    {
        GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
        GPGManager.authenticationFailedEvent += AuthenticationFailedEvent;
        GPGManager.userSignedOutEvent += PlayerLoggedOut;
        GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedEvent;
        GPGManager.submitScoreFailedEvent += SubmitScoreFailedEvent;
        GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededEvent;
    }

    void OnDisable()
    {
        GPGManager.authenticationSucceededEvent -= AuthenticationSucceededEvent;
        GPGManager.authenticationFailedEvent -= AuthenticationFailedEvent;
        GPGManager.userSignedOutEvent -= PlayerLoggedOut;
        GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedEvent;
        GPGManager.submitScoreFailedEvent -= SubmitScoreFailedEvent;
        GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededEvent;
    }

    void PlayerLoggedOut()
    {
        isLogged = false;
        _loginInProgress = false;
        if (EvntLogged != null)
        {
            EvntLogged(false);
        }
    }

    /// <summary>
    /// Also called directly with an empty string. Marks the player logged in, notifies listeners
    /// and merges service progress into the local list. It then opens at most one pending screen,
    /// with achievements taking priority over leaderboards, and finally clears both pending flags.
    /// </summary>
    void AuthenticationSucceededEvent(string param)
    {
        _loginInProgress = false;
        isLogged = true;
        if (EvntLogged != null)
        {
            EvntLogged(true);
        }
        ReadAchievementsAndroid();
        if (showAchievementsAfterLogin)
        {
            ShowAchievements();
        }
        else if (showLeaderboardsAfterLogin)
        {
            ShowLeaderboards();
        }
        showAchievementsAfterLogin = false;
        showLeaderboardsAfterLogin = false;
    }

    /// <summary>
    /// Pending screen requests are dropped so that a later successful login does not open a screen
    /// that was asked for before this failure.
    /// </summary>
    void AuthenticationFailedEvent(string error)
    {
        _loginInProgress = false;
        isLogged = false;
        showAchievementsAfterLogin = false;
        showLeaderboardsAfterLogin = false;
        if (EvntLogged != null)
        {
            EvntLogged(false);
        }
    }

    void UnlockAchievementFailedEvent(string achievementId, string error)
    {
    }

    /// <summary>
    /// Finds the list entry through idAchievementActive, which was set when the popup was shown,
    /// marks it unlocked online, and resets the index to -1.
    /// </summary>
    void UnlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked)
    {
        if (idAchievementActive != -1)
        {
            localAchievementList[idAchievementActive].unlockedOnline = true;
            idAchievementActive = -1;
        }
    }

    void SubmitScoreFailedEvent(string leaderboardId, string error)
    {
    }

    /// <summary>
    /// Reloads the local list through InitLocalList whenever metadata is returned. Each entry whose
    /// ID matches a service achievement with progress of at least 99 is marked unlocked, which on
    /// its own makes the completion checks skip it. Entries not yet flagged as unlocked online
    /// receive that flag too.
    /// </summary>
    void ReadAchievementsAndroid()
    {

        _achievementList = PlayGameServices.getAllAchievementMetadata();

        if (_achievementList != null)
        {
            _hasAchievements = true;
            InitLocalList();

            for (int i = 0; i < localAchievementList.Count; i++)
            {
                for (int j = 0; j < _achievementList.Count; j++)
                {
                    if (localAchievementList[i].theID == _achievementList[j].achievementId)
                    {
                        if (localAchievementList[i].unlockedOnline == false && _achievementList[j].progress >= 99.0f)
                        {
                            localAchievementList[i].unlocked = true;
                            localAchievementList[i].unlockedOnline = true;
                            localAchievementList[i].numTimesCalled = 9999999;
                        }
                        else if (localAchievementList[i].unlockedOnline == true && _achievementList[j].progress >= 99.0f)
                        {
                            localAchievementList[i].unlocked = true;
                            localAchievementList[i].numTimesCalled = 9999999;
                        }
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Timers advance only here, so disabling this component stops both popup hiding and queued
	/// unlocks.
	/// </summary>
	void Update ()
    {
        achievementTimer.UpdateTimer();
        achievementTimerComplete.UpdateTimer();
    }

    /// <summary>
    /// A non-empty saved list is adopted by reference, so later progress changes write straight
    /// into the saved data, and its texts are refreshed for the current language. An empty saved
    /// list triggers a fresh read of the achievements file, and the result of that read is ignored.
    /// </summary>
    void InitLocalList()
    {
        if (RootGameManager.instance.dataSaved.achievementsOffLineList.Count > 0)
        {
            localAchievementList = RootGameManager.instance.dataSaved.achievementsOffLineList;
            UpdateAchievementsTranslation();
        }
        else
        {
            ReadAchievementsFile((bool sucess) =>
            {

            });
        }
    }

    /// <summary>
    /// Reads AchievementsAndroid plus the language extension from Resources. The local and saved
    /// lists are both cleared first and may be the same object. Every entry starts locked. The
    /// callback receives false when the file is missing and true after parsing; a missing key or a
    /// non-numeric count throws instead.
    /// </summary>
    public void ReadAchievementsFile(System.Action<bool> callback)
    {
        localAchievementList.Clear();
        RootGameManager.instance.dataSaved.achievementsOffLineList.Clear();

        string fileToLoad = string.Empty;
        fileToLoad = "AchievementsAndroid" + languageManager.ReturnLanguageExtension();

        TextAsset bindata = Resources.Load("GameConfigFiles/AchievementsFiles/" + fileToLoad, typeof(TextAsset)) as TextAsset;
        if (bindata == null)
        {
            Debug.LogError("Could not find file in Resources GameConfigFiles/AchievementsFiles/ folder: " + fileToLoad);
            callback(false);
            return;
        }

        // Expected shape: an AchievementsList array whose items each wrap an AchievementProperties
        // object holding id, numTimesCalledTobeUnlocked, TitleToRead, Description and ImageName.
        Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);

        ArrayList mainLevelArray = (ArrayList)hashTable["AchievementsList"];
        for (int i = 0; i < mainLevelArray.Count; i++)
        {
            Hashtable achievementPropertiesHashtable = (Hashtable)((Hashtable)mainLevelArray[i])["AchievementProperties"];
            AchievementsOffline achTemp = new AchievementsOffline();
            achTemp.theID = achievementPropertiesHashtable["id"].ToString();
            achTemp.numTimesToUnlock = int.Parse(achievementPropertiesHashtable["numTimesCalledTobeUnlocked"].ToString());
            achTemp.theTitle = achievementPropertiesHashtable["TitleToRead"].ToString();
            achTemp.theDescription = achievementPropertiesHashtable["Description"].ToString();
            achTemp.theImagePath = achievementPropertiesHashtable["ImageName"].ToString();
            achTemp.unlocked = false;
            localAchievementList.Add(achTemp);
            achTemp = null;
        }
        callback(true);
    }

    /// <summary>
    /// English, Catalan and Spanish get their own header; any other language falls back to English.
    /// </summary>
    void UpdateAchievementsLanguageTitle()
    {
        switch (RootGameManager.instance.globalLanguage)
        {
            case LanguageType._ENGLISH:
                localizedString = "Achievement unlocked";
            break;

            case LanguageType._CATALAN:
                localizedString = "Assoliment desbloquejat";
            break;

            case LanguageType._SPANISH:
                localizedString = "Logro desbloqueado";
            break;

            default:
                localizedString = "Achievement unlocked";
            break;
        }
     }

    /// <summary>
    /// Refreshes titles and descriptions without touching progress. File entries and list entries
    /// are walked together by position, and an entry is updated only when the IDs at the same
    /// position match. The walk stops at the end of the shorter list.
    /// </summary>
    void UpdateAchievementsTranslation()
    {
        UpdateAchievementsLanguageTitle();
        string fileToLoad = string.Empty;
        fileToLoad = "AchievementsAndroid" + languageManager.ReturnLanguageExtension();

        TextAsset bindata = Resources.Load("GameConfigFiles/AchievementsFiles/" + fileToLoad, typeof(TextAsset)) as TextAsset;
        if (bindata == null)
        {
            Debug.LogError("Could not find file in Resources GameConfigFiles/AchievementsFiles/ folder: " + fileToLoad);
            return;
        }

        Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);

        ArrayList mainLevelArray = (ArrayList)hashTable["AchievementsList"];
        int achievementCounter = 0;
        for (int i = 0; i < mainLevelArray.Count && achievementCounter < localAchievementList.Count; i++)
        {
            Hashtable achievementPropertiesHashtable = (Hashtable)((Hashtable)mainLevelArray[i])["AchievementProperties"];
            if (localAchievementList[achievementCounter].theID == achievementPropertiesHashtable["id"].ToString())
            {
                localAchievementList[achievementCounter].theTitle = achievementPropertiesHashtable["TitleToRead"].ToString();
                localAchievementList[achievementCounter].theDescription = achievementPropertiesHashtable["Description"].ToString();
            }
            achievementCounter++;
        }
    }

	/// <summary>
	/// The held index is unlocked now when the tag is UnlockingNow or no popup is showing any more.
	/// Otherwise UnlockAchievementDelayed clears the showing flag and re-arms the timer tagged
	/// UnlockingNow, so the index is shown on the next expiry.
	/// </summary>
	void TimerEndAchievement(TimerCallBackData data)
    {
        achievementStatus _achievementStatusTemp = achievementStatus.None;
		_achievementStatusTemp = (AchievementsAndLeaderBoardsManager.achievementStatus)data.dataCallback[0];

		if ( _achievementStatusTemp == achievementStatus.UnlockingNow || achievementUnlocked == false)
		{
			UnlockAchievement(numberAchievementTmp);
		}
		else
		{
			UnlockAchievementDelayed();
		}
	}

    /// <summary>
    /// Checks for achievement too see if has been achieved and if so UnlockAchievement(number);
    /// </summary>
    /// <param name="number">
    /// Number of achievement given in AchievementsAndroid text file.
    /// </param>
    public void CheckForAchievementCompletion(int number)
    {
        // Unlocks only when the count equals numTimesToUnlock exactly, and the extra increment
        // moves the count past it. Example: with numTimesToUnlock 3, the third call brings the
        // count to 3, unlocks, and leaves it at 4. An out-of-range number throws.
        localAchievementList[number].numTimesCalled++;
        if (localAchievementList[number].numTimesCalled == localAchievementList[number].numTimesToUnlock && localAchievementList[number].unlocked == false)
        {
            localAchievementList[number].numTimesCalled++;
            UnlockAchievement(number);
        }
    }

    /// <summary>
    /// Counts like CheckForAchievementCompletion, but a call that does not unlock starts a 0.1
    /// second timer that resets the count to 0, unless such a timer is already running. The
    /// threshold must therefore be reached within about 0.1 seconds: with numTimesToUnlock 10, all
    /// ten calls must fall inside one window.
    /// </summary>
    public void CheckForAchievementKill10EnemiesCompletion(int number)
    {
        localAchievementList[number].numTimesCalled++;
        if (localAchievementList[number].numTimesCalled == localAchievementList[number].numTimesToUnlock && localAchievementList[number].unlocked == false)
        {
            localAchievementList[number].numTimesCalled++;
            UnlockAchievement(number);
        }
        else
        {
            if (_timerIsRunning == false)
            {
                _timerIsRunning = true;
                TimerManager.StartTimer(0.1f, ResetAchievementStats, new object[] { number });
            }
        }
    }

    void ResetAchievementStats(TimerCallBackData data)
    {
        int achievementIndex = (int)data.dataCallback[0];

        localAchievementList[achievementIndex].numTimesCalled = 0;

        _timerIsRunning = false;
    }
   
    /// <summary>
    /// With no popup on screen, the achievement is shown at once. If a popup is showing and the
    /// achievement timer is busy, the index is queued. If a popup is showing and the timer is idle,
    /// the index is held and the timer runs timeleft + 3 seconds tagged UnlockDelayed. Only one
    /// index can be held this way, because the busy timer sends later ones to the queue.
    /// </summary>
    void UnlockAchievement(int number)
    {
        if (achievementUnlocked == false)
        {
            achievementUnlocked = true;

            idAchievementActive = number;
            PostAchievementOffline(number);
        }
        else if (achievementTimer.GetTimerIsActive())
        {
            achievementsWaitingList.Add(number);
        }
        else
        {
            numberAchievementTmp = number;
            _achievementStatus = achievementStatus.UnlockDelayed;
            achievementTimer.StartTimerParameters(timeleft + 3.0f, true, new object[] { _achievementStatus });
        }
    }

    /// <summary>
    /// Marks the entry unlocked, raises the show event, starts the hide timer and points the saved
    /// data at the local list. The unlock goes to the service only when logged in, so offline
    /// unlocks keep unlockedOnline false.
    /// </summary>
    void PostAchievementOffline(int number)
    {
        localAchievementList[number].unlocked = true;

        if (EvntShowAchivement != null)
        {
            EvntShowAchivement(localizedString, localAchievementList[number].theTitle, localAchievementList[number].theImagePath);
        }

        achievementTimerComplete.StartTimer(timeleft, true);

        RootGameManager.instance.dataSaved.achievementsOffLineList = localAchievementList;
        if (isLogged)
        {
            PlayGameServices.unlockAchievement(localAchievementList[number].theID, true);
        }
    }

    /// <summary>
    /// Acts only while a popup is flagged as showing: it clears that flag and re-arms the timer
    /// tagged UnlockingNow, so the held index is shown timeleft + 3 seconds later.
    /// </summary>
    void UnlockAchievementDelayed()
    {
        if (achievementUnlocked == true)
        {
            achievementUnlocked = false;
            _achievementStatus = achievementStatus.UnlockingNow;

            achievementTimer.StartTimerParameters(timeleft + 3.0f, true, new object[] { _achievementStatus });
        }
    }

    /// <summary>
    /// After the popup is hidden, the oldest queued index, if any, is scheduled 3 seconds later
    /// with the UnlockingNow tag. This is skipped while the achievement timer is already counting
    /// for a held index.
    /// </summary>
    void HideDrawAchievement()
    {
        if (EvntHideAchivement != null)
            EvntHideAchivement();

        achievementUnlocked = false;
        if (achievementsWaitingList.Count > 0 && achievementTimer.GetTimerIsActive() == false)
        {
            numberAchievementTmp = achievementsWaitingList[0];
            achievementsWaitingList.RemoveAt(0);
            achievementTimer.StartTimerParameters(3.0f, true, new object[] { achievementStatus.UnlockingNow });
        }
    }

    /// <summary>
    /// When not logged in, the score is discarded without any notice.
    /// </summary>
    public void PostScore(int theScore)
    {
        if (isLogged)
        {
            PlayGameServices.submitScore("LEADERBOARD_ID_PLACEHOLDER", theScore);
        }
    }

    /// <summary>
    /// When not logged in, starts a login and leaves opening the screen to
    /// AuthenticationSucceededEvent; a failed login drops the request.
    /// </summary>
    public void ShowLeaderboards()
    {
        if (isLogged)
        {
            PlayGameServices.showLeaderboards();
        }
        else
        {
            showLeaderboardsAfterLogin = true;
            LoginServices();
        }
    }

    /// <summary>
    /// Defers like ShowLeaderboards, but achievements win when both requests are pending at login.
    /// </summary>
    public void ShowAchievements()
    {
        if (isLogged)
        {
            PlayGameServices.showAchievements();
        }
        else
        {
            showAchievementsAfterLogin = true;
            LoginServices();
        }
    }
}
