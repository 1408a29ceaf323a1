/*
 * Keeps one persistent object that holds the game's global state: scores, the level counter,
 * player options and the events for pause, dialogs and restart. Awake publishes the static
 * instance and keeps the object across scene loads. Start loads the saved options from
 * "OptionsPreferences.data" and, one second later, switches to the MainMenu scene. The music and
 * sound setters push their value into SoundManager.instance, and the pause and dialog setters
 * raise events carrying the new value.
 */
using UnityEngine;

public class RootGameManager : MonoBehaviour {
	
	public static RootGameManager instance = null;
	public LanguageManager languageManager = new LanguageManager();
	[HideInInspector]
	public PlayerManager thePlayer;
	[HideInInspector]
	public int mainScore = 0;
	[HideInInspector]
	public int highScore = 0;
	[HideInInspector]
	public int currentLevelNumber = 0;
	[HideInInspector]
	public bool NoMoreWaves = false;
	[HideInInspector]
	public LanguageType globalLanguage = LanguageType._ENGLISH;
	[HideInInspector]
	public bool dataFound = false;
	[HideInInspector]
	public DataPreferencesStorage dataSaved;
	[HideInInspector]
	public BulletRootManager bulletManagerGlobal;
	public float defaultSpeedForStaticObjects = 3.2f;
	bool _gamecenterPlayServicesEnabled = false;
	bool _musicEnabled = false;
	bool _soundEnabled = false;
	[HideInInspector]
	public bool noDataFound = false;
	[HideInInspector]
	public float qualityValue = 0.0f;
	int _totalLevelsInGame = 12;
	bool _gameinPause;
	bool _gameinDialogs;
	public float defaultSensitivityValue = 50.0f;
	[HideInInspector]
	public float sensitivityTouches = 0.30f;
	[HideInInspector]
	public ControlType _controls = ControlType.Touches;
	[HideInInspector]
	public _DifficultyMode difficultyMode = _DifficultyMode.Normal;
    public float damageValueFor2Bullets = 0.7f;
	public float damageValueFor3OrMoreBullets = 0.6f;

	public System.Action E_EvntRestartGame;
	public System.Action<bool> E_EventGamePaused;
	public System.Action<bool> E_EventGameInDialogs;

	/// <summary>
	/// Compares the counter with the fixed total of 12: level 11 gives true, while 12 or more gives
	/// false.
	/// </summary>
	public bool CheckIfWeLoadMoreLevels()
	{
		
		if(currentLevelNumber >= _totalLevelsInGame)
		{
			return false;
		}
		
		return true;
	}


	public int GetTotalLevelsInGame()
	{
		return _totalLevelsInGame;
	}


	/// <summary>
	/// A stored flag only; unlike the sound and music setters, changing it notifies nothing.
	/// </summary>
	public bool gamecenterPlayServicesEnabled
	{
		get{ return _gamecenterPlayServicesEnabled;}
		
		set{
			
			if(_gamecenterPlayServicesEnabled != value)
			{
				_gamecenterPlayServicesEnabled = value;
			}
		}
	}


	/// <summary>
	/// The setter writes straight into SoundManager.instance, so that singleton must already exist
	/// when this is assigned, including inside LoadPreferences.
	/// </summary>
	public bool musicEnabled
	{
		get{ return _musicEnabled;}
		
		set{
			
			_musicEnabled = value;
			SoundManager.instance.musicActive = value;
		}
	}
	
	public bool soundEnabled
	{
		get{ return _soundEnabled;}
		
		set{
			
			_soundEnabled = value;
			SoundManager.instance.soundsActive = value;
		}
	}


	/// <summary>
	/// The field is stored before the event fires, so listeners reading gameinPause see the new
	/// state. The event fires even when the value is unchanged.
	/// </summary>
	public bool gameinPause
	{
		get{ return _gameinPause;}
		
		set{
			_gameinPause = value;
			
			if(E_EventGamePaused != null)
				E_EventGamePaused(_gameinPause);
		}
	}

	public bool gameinDialogs
	{
		get{ return _gameinDialogs;}
		
		set{
			
			_gameinDialogs = value;
			
			if(E_EventGameInDialogs != null)
				E_EventGameInDialogs(_gameinDialogs);
		}
	}


	/// <summary>
	/// Does nothing when no listener is subscribed.
	/// </summary>
	public void RestartGameDelegate()
	{
		if(E_EvntRestartGame != null)
			E_EvntRestartGame();
	}


	void Awake()
	{
		// Each Awake overwrites the static reference with this object, and DontDestroyOnLoad keeps
		// it alive through Application.LoadLevel.
		instance = this;

		DontDestroyOnLoad(this);

		Application.targetFrameRate=60;
		globalLanguage = LanguageType._ENGLISH;
		dataSaved = new DataPreferencesStorage();

		ExplosionsManager exm = new ExplosionsManager();
		exm.InitManager();
	}


	void Start()
	{
		FlurryAndroid.onStartSession("FLURRY_API_KEY", false, false);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Sets the default first; LoadPreferences then replaces it with the stored value.
		sensitivityTouches = defaultSensitivityValue;
		
		LoadPreferences();

		// Invoke finds the method by its name string, so renaming LoadMainMenu would stop the
		// scene switch without a compile error.
		Invoke("LoadMainMenu", 1.0f);
	}


	void LoadMainMenu()
	{
		Resources.UnloadUnusedAssets();
		Application.LoadLevel("MainMenu");
	}


	void OnDestroy()
	{
		dataSaved = null;
		// Clearing the static field stops later callers from reaching a destroyed object. The
		// timers are torn down only if they were started.
		instance = null;

		if(TimerManager.CheckIfTimerManagerWasInitiated())
			TimerManager.DestroyAndCleanUp();
	}


	/// <summary>
	/// Queries Android's java.util.Locale. A saved language wins; only _NONE falls back to the
	/// device code, where "en", "es" and "ca" map to their languages and anything else maps to
	/// English. The result goes back into dataSaved but reaches disk only through
	/// SavePreferencesValues.
	/// </summary>
	void CheckLanguageSettings()
	{

		using (AndroidJavaClass ajc = new AndroidJavaClass("java.util.Locale"))
		{
			using (AndroidJavaObject loc = ajc.CallStatic<AndroidJavaObject>("getDefault"))
			{
				globalLanguage = dataSaved.globalLanguage;
				
				if(globalLanguage == LanguageType._NONE)
				{
					if(loc.Call<string>("getLanguage") == "en")
					{
						globalLanguage = LanguageType._ENGLISH;
					}else if(loc.Call<string>("getLanguage") == "es")
					{
						globalLanguage = LanguageType._SPANISH;
					}else if(loc.Call<string>("getLanguage") == "ca")
					{
						globalLanguage = LanguageType._CATALAN;
					}else
					{
						globalLanguage = LanguageType._ENGLISH;
					}
				}
				
				dataSaved.globalLanguage = globalLanguage;
			}
		}
	}
	
	public void SavePreferencesValues()
	{
		dataSaved.soundEnabled = soundEnabled;
		dataSaved.musicEnabled = musicEnabled;
		dataSaved.globalLanguage = globalLanguage;
		dataSaved.sensitivityTouchValue = sensitivityTouches;
		dataSaved.sliderQuality = qualityValue;
		dataSaved.typeOfControls = _controls;
		dataSaved.difficultyMode = difficultyMode;
		dataSaved.globalLanguage = globalLanguage;
		dataSaved.enableGamecenterPlayServices = gamecenterPlayServicesEnabled;
		
		// Writes under the same file name that LoadPreferences reads.
		SaveData.Save(dataSaved, "OptionsPreferences.data");
	}
	
	
	public void LoadPreferences()
	{
		// A null result means nothing was loaded, so a fresh storage object supplies the defaults.
		dataSaved = (DataPreferencesStorage)SaveData.Load("OptionsPreferences.data", typeof(DataPreferencesStorage));
		
		if(dataSaved != null)
		{
			noDataFound = false;
			dataFound = true;
			
		}else
		{
			noDataFound = true;
			
			dataSaved = new DataPreferencesStorage();
		}
		
		
		globalLanguage = dataSaved.globalLanguage;
		// Assigning through the properties, not the fields, also updates SoundManager.
		soundEnabled = dataSaved.soundEnabled;
		musicEnabled = dataSaved.musicEnabled;
		sensitivityTouches = dataSaved.sensitivityTouchValue;
		_controls = dataSaved.typeOfControls;
		qualityValue = dataSaved.sliderQuality;
		difficultyMode = dataSaved.difficultyMode;
		gamecenterPlayServicesEnabled = dataSaved.enableGamecenterPlayServices;

		// Exact float matches: slider 0, 0.5 and 1 give texture limits 2, 1 and 0, and each step
		// of the limit halves texture resolution. Any other value leaves the limit as it was.
		if(qualityValue == 0.0f)
		{
			QualitySettings.masterTextureLimit = 2;
		}else if(qualityValue == 0.5f)
		{
			QualitySettings.masterTextureLimit = 1;
		}else if(qualityValue == 1.0f)
		{
			QualitySettings.masterTextureLimit = 0;
		}

		// Runs after dataSaved is loaded, so a stored language overrides the device locale.
		CheckLanguageSettings();
	}
}
