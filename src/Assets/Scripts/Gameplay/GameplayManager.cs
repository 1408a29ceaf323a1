/*
 * Runs one level of a scrolling shooter scene from loading to completion. It does this by reacting
 * to events from the wave, level, ground-enemy, player, mega-bomb and UI objects, which OnEnable
 * subscribes and OnDisable unsubscribes. Loading is a chain of handlers: all enemies spawned loads
 * the level, then the tiles, then the ground targets, then the timers, and EnableArea finally
 * brings the player in. Speech events start the waves, wave completion brings on the boss, and a
 * boss kill advances currentLevelNumber and either shows the end screen or runs a three-step UI
 * transition into the next level. Flag pairs let two events meet in either order. One shared
 * player tween is reused throughout, and each use rebinds its finish callback.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Game manager. It starts the game level from the beginning. It checks if a new level switch occurs.
/// 
/// This class start and stops the game when it should.
/// </summary>
public class GameplayManager : MonoBehaviour
{
		/// <summary>
		/// The main camera is handed to the player when the text area disappears, and
		/// EnablePriorBossMessages adds a CameraShake component to it for ground bosses.
		/// </summary>
		public GameObject MainCameraGO;
		public LevelManager levelManager;
		public CameraPivot_CameraRelative cameraPivotForPlayer;
		public GameObject colliderPlaneForTouches;
		public GameUI gameUI;
		public PlayerManager thePlayer;
		public MegaBomb megaBomb;
		public GameObject snowParticlesEffect;
		public GameObject rainParticlesEffect;
		public GameObject pathsGroupGO;
		/// <summary>
		/// Taken from the player in Start and shared by every entry, exit and reposition move.
		/// EventDelegate.Set replaces the onFinished list each time, so only the callback bound
		/// most recently fires when the tween ends.
		/// </summary>
		private TweenPosition playerTweenPos;
		private GroundEnemyManager groundEnemyManager;
		private WaveManager waveManager;
		private BulletRootManager bulletManager;
		private BonusItemsManager bonusItemsManager;
		/// <summary>
		/// Boss-phase scroll speed for levels that keep scrolling, used in LevelBossAppear.
		/// EnableScroll halves it, so the default 0.8 becomes 0.4.
		/// </summary>
		public float levelSlowDownSpeed = 0.8f;
		/// <summary>
		/// Target of the player entry tweens. EnablePriorBossMessages offsets it by -2 on x and -1
		/// on z, which turns (-8, 6, 1) into (-10, 6, 0).
		/// </summary>
		public Vector3 InitPlayerPosition = new Vector3 (-8, 6, 1);
		public Vector3 PlayerOffScreenPosition = new Vector3 (-22, 16, 6);
		public Vector3 PlayerOutsideEndLevelPosition = new Vector3 (38f, 10f, 6f);
		/// <summary>
		/// Captured in Start and written back in ContinueLoadingLevelStuff, so every level load
		/// starts the camera pivot from the same local position.
		/// </summary>
		private Vector3 cameraPivotInitPosition = Vector3.zero;
		/// <summary>
		/// Zero-based copy of the level index held by RootGameManager. Analytics report it plus
		/// one, so index 0 is sent as "1". It is incremented and written back when a level's final
		/// speech ends.
		/// </summary>
		private int currentLevelNumber;
		private bool enableTouches = false;
		private bool isStartingLevel = false;
		private bool isMidLevel = false;
		private bool isEndLevel = false;
		private bool playerIsOnScreen = false;
		private bool spawnPlayer = false;
		/// <summary>
		/// Gates TimerManager updates in Update. It is cleared when a level ends, which also makes
		/// the level-end handler run once, and ContinueLoadingLevelStuff sets it again.
		/// </summary>
		private bool gameRunning = true;
		private bool skipDialogs = false;
		/// <summary>
		/// Set when the level scroll has fully stopped. It pairs with scrollLevel4Finished:
		/// whichever of the two events arrives second spawns the ground boss. It also decides
		/// whether the mega bomb pauses the waves.
		/// </summary>
		private bool scrollLevelStopped = false;
		private bool bossHasToAppear = false;
		private bool scrollLevel4Finished = false;
		/// <summary>
		/// Read by UpdateScore. Only the double-score power-up turns it on, and the
		/// power-up-expired event or RestartGame turns it off.
		/// </summary>
		private bool doubleScoreEnabled = false;
		/// <summary>
		/// Counts power-ups picked up in the current level for the collect-all achievement. It is
		/// reset on restart and on level completion, so all of them must be picked up within one
		/// level.
		/// </summary>
		private int totalWaveBonusPickedUp = 0;
		/// <summary>
		/// Counts only levels finished since this manager was created and is not reset by
		/// RestartGame. The game-complete achievement therefore needs every level finished in one
		/// run of the scene.
		/// </summary>
		private int numberOfLevelsCompleted = 0;
		/// <summary>
		/// isGameOver and isEndGameScreen route the Escape key to exiting instead of pausing or
		/// continuing.
		/// </summary>
		private bool isGameOver = false;
		private bool isEndGameScreen = false;
		/// <summary>
		/// dialogFinished and bossReady are the two halves of the index-7 boss start. Each handler
		/// sets its own flag and starts the fight only if the other flag is already set. Only
		/// RestartGame clears them.
		/// </summary>
		private bool dialogFinished = false;
		private bool bossReady = false;

		/// <summary>
		/// Timers advance only while the game is unpaused and running, but explosions update every
		/// frame regardless. The Escape branches are mutually exclusive. In play, Escape pauses;
		/// while paused, it continues; on the game-over or end-game screen, it exits.
		/// </summary>
		void Update ()
		{
				if (!RootGameManager.instance.gameinPause && gameRunning) {
						TimerManager.UpdateTimers ();
				}
				//update explosions
				ExplosionsManager.instance.UpdateExplosionsManager ();
				//input back pressed, pause menu
				if (!RootGameManager.instance.gameinPause && !isGameOver && !isEndGameScreen && Input.GetKeyDown (KeyCode.Escape)) {
						gameUI.PauseGame ();
				} else if (RootGameManager.instance.gameinPause && !isGameOver && !isEndGameScreen && Input.GetKeyDown (KeyCode.Escape)) {
						gameUI.ContinueGame ();
				} else if (isGameOver && Input.GetKeyDown (KeyCode.Escape)) {
						gameUI.ExitGame ();
				} else if (isEndGameScreen && Input.GetKeyDown (KeyCode.Escape)) {
						gameUI.ExitGame ();
				}

		}

		/// <summary>
		/// Awake runs before OnEnable, and OnEnable subscribes to waveManager and
		/// groundEnemyManager. Those components must therefore be fetched here, and they must live
		/// on the same GameObject as this manager.
		/// </summary>
		void Awake ()
		{ 
				// Published on the RootGameManager singleton so other objects reach the player and
				// bullet manager through it. The bullet manager receives the player through the
				// same reference.
				RootGameManager.instance.thePlayer = thePlayer;
				currentLevelNumber = RootGameManager.instance.currentLevelNumber;
				bulletManager = GetComponent<BulletRootManager> ();
				bulletManager.thePlayer = RootGameManager.instance.thePlayer;
				RootGameManager.instance.bulletManagerGlobal = bulletManager;
	
				bonusItemsManager = GetComponent<BonusItemsManager> ();
	
				groundEnemyManager = GetComponent<GroundEnemyManager> ();
				waveManager = GetComponent<WaveManager> ();
		}

		/// <summary>
		/// Picks assets by level index. Indices 0–3 use gameMusic1, 4–7 use gameMusic2 and 8–11 use
		/// gameMusic3, and indices 3, 7 and 11 also preload boss music. Rain (4–7) and snow (8–11)
		/// are enabled only when qualityValue is 1. Any other index loads no music and no effect.
		/// </summary>
		void Start ()
		{
				rainParticlesEffect.SetActive (false);
				snowParticlesEffect.SetActive (false);
	
				playerTweenPos = thePlayer.GetComponent<TweenPosition> ();
				cameraPivotInitPosition = cameraPivotForPlayer.transform.localPosition;
				switch (currentLevelNumber) {
				case 0:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic1, 0.8f, true);
						break;
				case 1:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic1, 0.8f, true);
						break;
				case 2:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic1, 0.8f, true);
						break;
				case 3:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic1, 0.8f, true);
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				case 4:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic2, 0.8f, true);
						break;
				case 5:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic2, 0.8f, true);
						break;
				case 6:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic2, 0.8f, true);
						break;
				case 7:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic2, 0.8f, true);
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				case 8:
						if (RootGameManager.instance.qualityValue == 1) {
								snowParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic3, 0.8f, true);
						break;			
				case 9:
						if (RootGameManager.instance.qualityValue == 1) {
								snowParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic3, 0.8f, true);
						break;
				case 10:
						if (RootGameManager.instance.qualityValue == 1) {
								snowParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic3, 0.8f, true);
						break;
				case 11:
						if (RootGameManager.instance.qualityValue == 1) {
								snowParticlesEffect.SetActive (true);
						}
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic3, 0.8f, true);
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				}
				// stop main menu song
				if (RootGameManager.instance.musicEnabled) {
						// Fades the menu track out over 2 seconds, starting from its current
						// volume, and only when music is enabled.
						StartCoroutine (SoundManager.instance.FadeAudio (2f, SoundsGame.instance.menuMusic, SoundManager.instance.GetMusicVolume (SoundsGame.instance.menuMusic), true, Fade.Out));
				}
				thePlayer.ActivateIntro ();
		}

		// ENABLE / DISABLE
		void OnEnable ()
		{
		
				// The two enemy managers' boss-destroyed events share EnableFinalMessages, and
				// their enemy-dead events share UpdateScore, so air and ground kills score and end
				// the level the same way.
				waveManager.E_EvntSentEnemyDead += UpdateScore;		
				waveManager.E_EvntWaveLevelComplete += LevelBossAppear;		
				waveManager.E_EvntWaveLevelBossDestroyed += EnableFinalMessages;
				waveManager.E_EvntAllEnemiesSpawnned += StartLevelProcess;
				waveManager.E_EvntWaveIsAnEvent += HandleE_EvntWaveIsAnEvent;
		
				levelManager.E_EvntLevelLoaded += LevelTilesLoaded;
				levelManager.E_EvntLevelSlowDownStopped += LevelSlowDownStopped;
				levelManager.E_EvntLevelFullyStopped += LevelScrollFullyStopped;
				levelManager.E_EvntLevelFullyStoppedWithRotation += LevelScrollStoppedForRotation;
		
				groundEnemyManager.E_EvntGroundLevelBossDestroyed += EnableFinalMessages;
				groundEnemyManager.E_EvntGroundManagerLoaded += LevelGroundTargetsLoaded;
				groundEnemyManager.E_EvntSentEnemyDead += UpdateScore;
				groundEnemyManager.E_EvntGroundCinematicsBoss += LevelCinematicAfterDialogs;
				groundEnemyManager.E_EvntEnableBossFightLevel8 += EnableBossFightLevel8;
		
				groundEnemyManager.E_EvntActivateScroll += EnableScroll;
				groundEnemyManager.E_EvntDeactivateScroll += DisableScroll;
		
				groundEnemyManager.E_EvntFinalBossAppear += FinalBossAppear;
		
				megaBomb.E_EvntMegaBombFinished += FinishedSpecialAttack;
		
				gameUI.E_EvntRestartGame += RestartGame;
				gameUI.E_EvntTextAreaGone += HandleE_EvntTextAreaGone;
				gameUI.E_EvntMoreSpeech += HandleE_EvntMoreSpeech;
				gameUI.E_EvntSpeechFinished += HandleE_EvntSpeechFinished;
				gameUI.E_EvntSpeechPriorBossEnded += HandleE_EvntSpeechPriorBossFinished;
				gameUI.E_EvntSpeechFinalBossKilled += HandleE_EvntSpeechFinalBossKilled;
				gameUI.E_EvntSpeechFinalBossKilledEnd += HandleE_EvntSpeechFinalBossKilledEnd;
				gameUI.E_EvntCinematicLevel4Ended += HandleE_EvntCinematicLevel4Ended;
				gameUI.E_EvntCinematicLevel4BossFight += HandleE_EvntCinematicLevel4BossFight;
				gameUI.E_EvntCinematicLevel8Ended += HandleE_EvntCinematicLevel8Ended;
				gameUI.E_EvntCinematicLevel12Ended += HandleE_EvntCinematicLevel12Ended;
				gameUI.E_EvntLoadNewLevelStep1 += HandleE_EvntLoadNewLevelStep1;
				gameUI.E_EvntLoadNewLevelStep2 += HandleE_EvntLoadNewLevelStep2;
				gameUI.E_EvntLoadNewLevelStep3 += HandleE_EvntLoadNewLevelStep3;
		
				thePlayer.E_EvntPlayerDamaged += UpdateLifeBar;
				thePlayer.E_EvntPlayerIsDead += RestoreHealthBarAfterPlayerDead;
				thePlayer.E_EvntPlayerGameOver += ShowGameOverText;
				thePlayer.E_EvntPlayerGotPowerUp += PowerUpEnabled;
				thePlayer.E_EvntPlayerAddedBomb += UpdateMissileCounter;
				thePlayer.E_EvntPlayerUsedSpecialAttack += UsedPlayerSpecialAttack;
				thePlayer.E_EvntPlayerPowerUpDoubleScoreDisabled += PowerupDoubleScoreDisabled;
				thePlayer.E_EvntPlayerHasMissiles += ActiveMissilePlayer;
				thePlayer.E_EvntPlayerHasNOMissiles += DeActiveMissilePlayer;
		}

		/// <summary>
		/// Removes exactly the handlers OnEnable added, including the mega bomb's. A disabled or
		/// destroyed manager is then no longer invoked by the publishers, which can outlive it.
		/// </summary>
		void OnDisable ()
		{
				
		
				waveManager.E_EvntSentEnemyDead -= UpdateScore;
				waveManager.E_EvntWaveLevelBossDestroyed -= EnableFinalMessages;		
				waveManager.E_EvntWaveLevelComplete -= LevelBossAppear;
				waveManager.E_EvntAllEnemiesSpawnned -= StartLevelProcess;
				waveManager.E_EvntWaveIsAnEvent -= HandleE_EvntWaveIsAnEvent;
		
				levelManager.E_EvntLevelLoaded -= LevelTilesLoaded;
				levelManager.E_EvntLevelSlowDownStopped -= LevelSlowDownStopped;
				levelManager.E_EvntLevelFullyStopped -= LevelScrollFullyStopped;
				levelManager.E_EvntLevelFullyStoppedWithRotation -= LevelScrollStoppedForRotation;
		
				groundEnemyManager.E_EvntGroundLevelBossDestroyed -= EnableFinalMessages;
				groundEnemyManager.E_EvntGroundManagerLoaded -= LevelGroundTargetsLoaded;
				groundEnemyManager.E_EvntSentEnemyDead -= UpdateScore;
				groundEnemyManager.E_EvntGroundCinematicsBoss -= LevelCinematicAfterDialogs;
				groundEnemyManager.E_EvntEnableBossFightLevel8 -= EnableBossFightLevel8;
		
				groundEnemyManager.E_EvntActivateScroll -= EnableScroll;
				groundEnemyManager.E_EvntDeactivateScroll -= DisableScroll;
		
				groundEnemyManager.E_EvntFinalBossAppear -= FinalBossAppear;
		
				thePlayer.E_EvntPlayerDamaged -= UpdateLifeBar;
				thePlayer.E_EvntPlayerIsDead -= RestoreHealthBarAfterPlayerDead;
				thePlayer.E_EvntPlayerGameOver -= ShowGameOverText;
				thePlayer.E_EvntPlayerGotPowerUp -= PowerUpEnabled;
				thePlayer.E_EvntPlayerAddedBomb -= UpdateMissileCounter;
				thePlayer.E_EvntPlayerUsedSpecialAttack -= UsedPlayerSpecialAttack;
				thePlayer.E_EvntPlayerPowerUpDoubleScoreDisabled -= PowerupDoubleScoreDisabled;
				thePlayer.E_EvntPlayerHasMissiles -= ActiveMissilePlayer;
				thePlayer.E_EvntPlayerHasNOMissiles -= DeActiveMissilePlayer;
				megaBomb.E_EvntMegaBombFinished -= FinishedSpecialAttack;
		
				gameUI.E_EvntRestartGame -= RestartGame;
				gameUI.E_EvntTextAreaGone -= HandleE_EvntTextAreaGone;
				gameUI.E_EvntMoreSpeech -= HandleE_EvntMoreSpeech;
				gameUI.E_EvntSpeechFinished -= HandleE_EvntSpeechFinished;
				gameUI.E_EvntSpeechPriorBossEnded -= HandleE_EvntSpeechPriorBossFinished;
				gameUI.E_EvntSpeechFinalBossKilled -= HandleE_EvntSpeechFinalBossKilled;
				gameUI.E_EvntSpeechFinalBossKilledEnd -= HandleE_EvntSpeechFinalBossKilledEnd;
				gameUI.E_EvntCinematicLevel4Ended -= HandleE_EvntCinematicLevel4Ended;
				gameUI.E_EvntCinematicLevel4BossFight -= HandleE_EvntCinematicLevel4BossFight;
				gameUI.E_EvntCinematicLevel8Ended -= HandleE_EvntCinematicLevel8Ended;
				gameUI.E_EvntCinematicLevel12Ended -= HandleE_EvntCinematicLevel12Ended;
				gameUI.E_EvntLoadNewLevelStep1 -= HandleE_EvntLoadNewLevelStep1;
				gameUI.E_EvntLoadNewLevelStep2 -= HandleE_EvntLoadNewLevelStep2;
				gameUI.E_EvntLoadNewLevelStep3 -= HandleE_EvntLoadNewLevelStep3;
		}

		// DESTROY
		void OnDestroy ()
		{
				bonusItemsManager = null;
				playerTweenPos = null;
				cameraPivotForPlayer = null;
				groundEnemyManager = null;
				levelManager = null;
				waveManager = null;
				thePlayer = null;
				bulletManager = null;
				megaBomb = null;
		}

		/// <summary>
		/// Invoked 0.08 seconds after a level's final speech ends, once gameRunning is already
		/// false. It tears down all timers and waves before the transition.
		/// </summary>
		void CleanTimersAndObjects ()
		{
				TimerManager.DestroyAndCleanUp ();
				waveManager.ClearAllWaves ();
		}

		/// <summary>
		/// Reached from both the wave manager and the ground enemy manager when their boss is
		/// destroyed. It switches the player to intro mode and hands control to the UI's final
		/// messages.
		/// </summary>
		void EnableFinalMessages ()
		{
				skipDialogs = false;
				isEndLevel = true;
				thePlayer.ActivateIntro ();
				gameUI.EnableFinalMessages ();
		}

		/// <summary>
		/// Behaves differently by level index; other indices do nothing. Index 3 only forwards to
		/// the UI. Index 7 marks dialogs skippable and starts cinematic messages. Index 11 also
		/// resets the phase flags and tweens the player 3.5 units right to y 0, for example from
		/// (-8, 6, 1) to (-4.5, 0, 1). SetPlayerInitialPosition then runs when that tween ends.
		/// </summary>
		void LevelCinematicAfterDialogs ()
		{
				switch (RootGameManager.instance.currentLevelNumber) {
				case 3:
						gameUI.LevelCinematicAfterDialogs ();
						break;
				case 7:
						skipDialogs = true;
						thePlayer.ActivateIntro ();
						gameUI.EnableCinematicMessages ();
						break;
				case 11:
						isMidLevel = false;
						isStartingLevel = false;
						isEndLevel = false;
						skipDialogs = false;
						thePlayer.ActivateIntro ();
						gameUI.EnableCinematicMessages ();
			
						EventDelegate.Set (playerTweenPos.onFinished, SetPlayerInitialPosition);
			
						playerTweenPos.from = thePlayer.GetPlayerPosition ();
						playerTweenPos.to = new Vector3 (thePlayer.GetPlayerPosition ().x + 3.5f, 0, thePlayer.GetPlayerPosition ().z);
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.PlayForward ();
						break;
				}
		}

		/// <summary>
		/// Restores the initial scroll speed and flies the player from its current spot to the
		/// start position, and ActivatePlayer runs when the tween ends. Index 11 uses y 1 instead
		/// of InitPlayerPosition.y and drops the paths group to y -5; other levels drop it to -2.
		/// </summary>
		void HandleE_EvntMoreSpeech ()
		{
				levelManager.SetLevelNewSpeed (levelManager.GetInitialSpeed ());
				spawnPlayer = true;
				EventDelegate.Set (playerTweenPos.onFinished, ActivatePlayer);
				playerTweenPos.eventReceiver = gameObject;
		
				playerTweenPos.from = thePlayer.GetPlayerPosition ();
				switch (currentLevelNumber) {
				case 11:
						playerTweenPos.to = new Vector3 (InitPlayerPosition.x, 1, InitPlayerPosition.z);
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.PlayForward ();
						pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, -5, 0);
						break;
				default:
						playerTweenPos.to = InitPlayerPosition;
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.PlayForward ();
						pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, -2f, 0);
						break;
				}
		}

		/// <summary>
		/// Starts the main section and the waves. If the player tween has already finished, the
		/// player is enabled after 0.15 seconds. If the tween is still running, its bound finish
		/// callback is left to do that.
		/// </summary>
		void HandleE_EvntSpeechFinished ()
		{
				levelManager.SetLevelNewSpeed (levelManager.GetInitialSpeed ());
				gameUI.StartLevelAfterSpeech ();
				skipDialogs = false;
				cameraPivotForPlayer.ActivateFollowTarget ();
				levelManager.ChangeSection (2);
				waveManager.StartWaves ();
				gameUI.StartLevelAfterSpeech ();
		
				if (!playerTweenPos.enabled) {
						TimerManager.StartTimer (0.15f, EnablePlayer);
				}
		}

		/// <summary>
		/// Air bosses are spawned by the wave manager at once. Ground bosses take a level-specific
		/// path: index 3 defers cinematic messages by 0.4 seconds, index 7 wakes the brain boss,
		/// and index 11 only returns control. Other ground-boss indices fall through to the shared
		/// cleanup below.
		/// </summary>
		void HandleE_EvntSpeechPriorBossFinished ()
		{
				isMidLevel = false;
				if (!levelManager.bossIsGroundBased) {
						gameUI.StartLevelAfterSpeech ();
						waveManager.SpawnFinalLevelBoss ();
						thePlayer.DeActivateIntro ();
				} else {
						switch (RootGameManager.instance.currentLevelNumber) {
						case 3:
								gameUI.HideSpeechGameObject ();
								// Invoke looks methods up by name string, so renaming
								// EnableCinematicMessages would stop this call without a compile
								// error. The same applies to every Invoke in this class.
								Invoke ("EnableCinematicMessages", 0.4f);
								break;
						case 7:
								SetPlayerActiveAgain ();
								cameraPivotForPlayer.ActivateFollowTarget ();
								gameUI.StartLevelAfterSpeech ();
								groundEnemyManager.ActivateBrainBoss ();
								break;
						case 11:
								SetPlayerActiveAgain ();
								cameraPivotForPlayer.ActivateFollowTarget ();
								gameUI.StartLevelAfterSpeech ();
								break;
						}
				}
				// Runs for every boss kind, so the screen is cleared of bullets and the player's
				// shield is dropped before the boss fight.
				bulletManager.RemoveBulletsFromScreen ();
		
				thePlayer.DeactiveShieldPowerOnCutScenes ();
		}

		/// <summary>
		/// Marks dialogs as skippable and puts the player in intro mode at any level. Only index 3
		/// then starts the UI cinematic and the ground init sequence.
		/// </summary>
		void EnableCinematicMessages ()
		{
				skipDialogs = true;
				thePlayer.ActivateIntro ();
				if (RootGameManager.instance.currentLevelNumber == 3) {
						gameUI.EnableCinematicMessages ();
						groundEnemyManager.ActivateInitSequence ();
				}
		}

		void HandleE_EvntSpeechFinalBossKilled ()
		{
				cameraPivotForPlayer.DeActivateFollowTarget ();
				thePlayer.ActivateIntro ();
		}

		/// <summary>
		/// The gameRunning check makes this run once per level, and clearing it also stops timer
		/// updates in Update. The player tweens to the off-stage exit point and then PlayerOutScene
		/// runs. The level index advances, so finishing index 3 moves RootGameManager to 4.
		/// </summary>
		void HandleE_EvntSpeechFinalBossKilledEnd ()
		{
				if (gameRunning) {
						thePlayer.ActivateIntro ();
						gameRunning = false;
						Invoke ("CleanTimersAndObjects", 0.08f);
						EventDelegate.Set (playerTweenPos.onFinished, PlayerOutScene);
						playerTweenPos.from = thePlayer.transform.position;
						playerTweenPos.to = PlayerOutsideEndLevelPosition;
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.PlayForward ();
			
						currentLevelNumber = currentLevelNumber + 1;
						numberOfLevelsCompleted++;
						totalWaveBonusPickedUp = 0;
						RootGameManager.instance.currentLevelNumber = currentLevelNumber;
		
						// When no more levels load, levelUnlocked is set outright and the end
						// screen appears after 1 second. Otherwise levelUnlocked is only raised,
						// never lowered: replaying index 2 with 6 unlocked leaves 6. The
						// black-screen transition then starts after 0.5 seconds.
						if (!RootGameManager.instance.CheckIfWeLoadMoreLevels ()) {

								// save level unlocked
								RootGameManager.instance.dataSaved.levelUnlocked = currentLevelNumber;
								RootGameManager.instance.gameinDialogs = false;
								Invoke ("ShowEndGameScreen", 1f);
                // ACHIEVEMENTS HANDLE Game Complete
                if (numberOfLevelsCompleted >= RootGameManager.instance.GetTotalLevelsInGame())
                {
                    AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(0);
                }
				} else {	

						if (RootGameManager.instance.dataSaved.levelUnlocked < currentLevelNumber) {
								RootGameManager.instance.dataSaved.levelUnlocked = currentLevelNumber;
						}					
						Invoke ("LoadTransitionToNextLevel", 0.5f);
				}
		}
		}

		/// <summary>
		/// Setting isEndGameScreen here makes Escape exit the game from now on.
		/// </summary>
		void ShowEndGameScreen ()
		{
				isEndGameScreen = true;
				gameUI.ShowEndGame ();
		}

		void LoadTransitionToNextLevel ()
		{
				gameUI.TransitionToBlackScreen ();
		}

		/// <summary>
		/// Together with LevelScrollFullyStopped, this handler forms a two-event meeting point: the
		/// ground boss spawns from whichever of them runs second. If the cinematic ends first, this
		/// only records that; the scroll stop then spawns the boss.
		/// </summary>
		void HandleE_EvntCinematicLevel4Ended ()
		{
				scrollLevel4Finished = true;
				if (scrollLevelStopped) {
						groundEnemyManager.SpawnGroundBoss ();
						groundEnemyManager.ActivateBossSequence ();
				}
		}

		void HandleE_EvntCinematicLevel4BossFight ()
		{
				thePlayer.DeActivateIntro ();
				groundEnemyManager.ActivateBossGround ();
		}

		/// <summary>
		/// Whichever of this handler and EnableBossFightLevel8 runs second starts the boss fight.
		/// The one that runs first only records its flag and clears skipDialogs.
		/// </summary>
		void HandleE_EvntCinematicLevel8Ended ()
		{
				dialogFinished = true;
				if (bossReady) {
						cameraPivotForPlayer.ActivateFollowTarget ();
						skipDialogs = false;
						thePlayer.DeActivateIntro ();
						gameUI.StartLevelAfterSpeech ();
						groundEnemyManager.ActivateBossFightFromGameplay ();
				} else {
						skipDialogs = false;
				}
		}

		void EnableBossFightLevel8 ()
		{
				bossReady = true;
				if (dialogFinished) {
						cameraPivotForPlayer.ActivateFollowTarget ();
						skipDialogs = false;
						thePlayer.DeActivateIntro ();
						gameUI.StartLevelAfterSpeech ();
						groundEnemyManager.ActivateBossFightFromGameplay ();
				} else {
						skipDialogs = false;
				}
		}

		/// <summary>
		/// Starts the index-11 boss at once if the player tween has finished. If the tween is still
		/// running, it waits playerTweenPos.duration seconds from now through TimerManager.
		/// </summary>
		void HandleE_EvntCinematicLevel12Ended ()
		{
				dialogFinished = true;
				cameraPivotForPlayer.ActivateFollowTarget ();
				skipDialogs = false;
				gameUI.StartLevelAfterSpeech ();
		
				if (!playerTweenPos.enabled) {
						ActivateBoss12AfterPlayerTween ();
				} else {
						TimerManager.StartTimer (playerTweenPos.duration, ActivateBoss12AfterPlayerTween);
				}
		}

		void ActivateBoss12AfterPlayerTween ()
		{
				thePlayer.DeActivateIntro ();
				groundEnemyManager.ActivateBossLevel12 ();
		}

		/// <summary>
		/// Fades gameMusic3 out over 4.5 seconds and starts the boss track at 2.5 seconds, so the
		/// two overlap for about 2 seconds.
		/// </summary>
		void FinalBossAppear ()
		{
				thePlayer.ActivateIntro ();
				StartCoroutine (SoundManager.instance.FadeAudio (4.5f, SoundsGame.instance.gameMusic3, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusic3), true, Fade.Out));
				Invoke ("PlayBossMusic", 2.5f);		
		}

		void GameOver ()
		{
				isGameOver = true;
				RootGameManager.instance.gameinPause = true;
		}

		/// <summary>
		/// Replays the current level from a clean state. currentLevelNumber and
		/// numberOfLevelsCompleted are deliberately left alone. Timers stop first, then flags,
		/// bullets, ground targets, waves, player and level are reset and the level is reactivated.
		/// The restart is logged with the one-based index, so index 0 is sent as "1". The player
		/// re-enters after 1 second.
		/// </summary>
		void RestartGame ()
		{
				TimerManager.StopAllTimers ();
				bonusItemsManager.ResetPowerUpsForNextLevel ();
				dialogFinished = false;
				bossReady = false;
				scrollLevel4Finished = false;
				scrollLevelStopped = false;
				isStartingLevel = false;
				isMidLevel = false;
				isEndLevel = false;
				isEndGameScreen = false;
				doubleScoreEnabled = false;
				gameUI.DisableDoubleScorePowerUp ();
				totalWaveBonusPickedUp = 0;
				bossHasToAppear = false; 
				playerIsOnScreen = false;
				RootGameManager.instance.RestartGameDelegate ();
				bulletManager.DeactiveMissile ();
				bulletManager.RemoveBulletsFromScreen ();
				groundEnemyManager.RestartAllGroundTargets ();
				waveManager.RestartAllWaves ();
				thePlayer.RestartLevel ();
				levelManager.RestartLevel ();
				bulletManager.RestartBullets ();
				levelManager.SetLevelActive ();
				RootGameManager.instance.gameinPause = false;	
				int oneBasedLevelNumber = currentLevelNumber + 1;
        Dictionary<string,string> parameters = new Dictionary<string,string>();
        parameters.Add("RestartGame", oneBasedLevelNumber.ToString());/*don't use TimedEvents in analytics*/
        FlurryAndroid.logEvent("RestartGameInLevel", parameters);
		
				RootGameManager.instance.SavePreferencesValues ();
				isGameOver = false;
				Invoke ("CallRestartAndSetPlayer", 1f);
		}

		/// <summary>
		/// Places the player off-screen, then sets up a tween from (-21.6, 23, 1) to the start
		/// position, using the camera's z. Setting enabled starts that tween. When it ends,
		/// StartLevelWithPlayerOnScreen starts the waves, so a restart skips the intro speech.
		/// Index 11 uses y 1 and paths at y -5, as in HandleE_EvntMoreSpeech.
		/// </summary>
		void CallRestartAndSetPlayer ()
		{
				RootGameManager.instance.gameinPause = false;
		
				thePlayer.SetPlayerPosition (PlayerOffScreenPosition);
				switch (currentLevelNumber) {
				case 11:
						EventDelegate.Set (playerTweenPos.onFinished, StartLevelWithPlayerOnScreen);
			
						playerTweenPos.from = new Vector3 (-21.6f, 23f, 1f);
						playerTweenPos.to = new Vector3 (InitPlayerPosition.x, 1, cameraPivotForPlayer.GetCameraZAxis ());
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.enabled = true;
						pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, -5, 0);
						break;
				default:
						EventDelegate.Set (playerTweenPos.onFinished, StartLevelWithPlayerOnScreen);
			
						playerTweenPos.from = new Vector3 (-21.6f, 23f, 1f);
						playerTweenPos.to = new Vector3 (InitPlayerPosition.x, InitPlayerPosition.y, cameraPivotForPlayer.GetCameraZAxis ());
						playerTweenPos.ResetToBeginning ();
						playerTweenPos.enabled = true;
						pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, -2f, 0);
						break;
				}
		
				gameUI.CallRestartAndSetPlayer ();
		}

		/// <summary>
		/// Receives kill values from both enemy managers. While double score is active, a kill
		/// worth 150 adds 300.
		/// </summary>
		void UpdateScore (int _value)
		{
				if (doubleScoreEnabled) {
						gameUI.UpdateScore (_value * 2);	
				} else {
						gameUI.UpdateScore (_value);
				}
		}

		void UpdateLifeBar (float _value, bool updateHealth)
		{
				gameUI.UpdateLifeBar (_value, updateHealth);
		}

		/// <summary>
		/// If EnablePriorBossMessages was skipped because the player was dead, bossHasToAppear is
		/// set, and the boss messages are replayed here once the player is restored.
		/// </summary>
		void RestoreHealthBarAfterPlayerDead ()
		{
				gameUI.RestoreHealthBar ();
				bulletManager.DeactiveMissile ();
				if (bossHasToAppear) {
						EnablePriorBossMessages ();
				}
		}
	
		/// <summary>
		/// Ends the timed playing-time analytics event that EnableArea started.
		/// </summary>
		void ShowGameOverText ()
		{
				gameUI.SetLifeCounter ();
				isGameOver = true;
				cameraPivotForPlayer.DeActivateFollowTarget ();		
				gameUI.ShowGameOverText ();
				FlurryAndroid.endTimedEvent("PlayingTime_Android");
		}

		/// <summary>
		/// Every power-up type counts toward the collect-all achievement (id 3). The check is
		/// greater-than-or-equal, so it fires on each pickup once the count reaches the number of
		/// waves with a bonus.
		/// </summary>
		void PowerUpEnabled (BonusType theType)
		{
				totalWaveBonusPickedUp++;

        // ACHIEVEMENTS HANDLE COLLECT ALL POWERUPS
        if (totalWaveBonusPickedUp >= waveManager.GetTotalWavesWithBonus())
        {
            AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(3);
        }

				switch (theType) {
				case BonusType.extraLife:
						gameUI.UpdateLivesCounter ();
						break;
				case BonusType.megaBomb:
						gameUI.UpdateMissileCounter ();
						break;
				case BonusType.doubleScore:
						doubleScoreEnabled = true; //enable duplicate score	
						break;
				default:
						break;
				}
				gameUI.PowerUpEnabled (theType);
		}

		void ActiveMissilePlayer ()
		{
				bulletManager.ActiveMissile ();
		}

		void DeActiveMissilePlayer ()
		{
				bulletManager.DeactiveMissile ();
		}

		void PowerupDoubleScoreDisabled ()
		{
				doubleScoreEnabled = false;
				gameUI.DisableDoubleScorePowerUp ();
		}

		void UpdateMissileCounter ()
		{
				gameUI.UpdateMissileCounter ();	
		}

		/// <summary>
		/// Waves are paused only while the scroll is moving. FinishedSpecialAttack applies the same
		/// test before resuming them.
		/// </summary>
		void UsedPlayerSpecialAttack ()
		{
				if (!scrollLevelStopped) {
						waveManager.PauseWavesWithNoNotification (true);
				}

				megaBomb.LaunchBomb (bulletManager);
		}

		void FinishedSpecialAttack ()
		{
				if (!scrollLevelStopped) {
						waveManager.PauseWavesWithNoNotification (false);
				}

				gameUI.MegaAttackBombFinished ();
				thePlayer.SetMegaBombEffectFinished ();
		}

		void HandleE_EvntTextAreaGone ()
		{
				isStartingLevel = true;
				thePlayer.SetMainCameraForPlayer (MainCameraGO);
        enableTouches = true;
		}

		/// <summary>
		/// Resumes scrolling at half the slow-down speed, which is 0.4 with the default value.
		/// DisableScroll sets the speed to 0 without a separate stop call.
		/// </summary>
		void EnableScroll ()
		{
				levelManager.SetLevelNewSpeed (levelSlowDownSpeed * 0.5f);
				levelManager.ResumeScrollMovement ();
		}

		void DisableScroll ()
		{
				levelManager.SetLevelNewSpeed (0);
		}

		/// <summary>
		/// Intentionally empty. Binding it as the tween's onFinished replaces the previous
		/// callback, so later reuse of the tween does not fire stale logic.
		/// </summary>
		void RemoveTweenActivatePlayerPosition ()
		{

		}

		/// <summary>
		/// Runs when the entry tween ends. It puts the touch collider plane 1 unit below the player
		/// (player y 6 gives plane y 5), stores the arrival point as the player's initial position,
		/// and releases the player 0.1 seconds later.
		/// </summary>
		void ActivatePlayer ()
		{
				colliderPlaneForTouches.transform.position = new Vector3 (colliderPlaneForTouches.transform.position.x, thePlayer.GetPlayerPosition ().y - 1f, colliderPlaneForTouches.transform.position.z);
				thePlayer.SetInitialPosition (thePlayer.GetPlayerPosition ());
	
				playerIsOnScreen = true;
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
				TimerManager.StartTimer (0.1f, EnablePlayer);
		}

		/// <summary>
		/// Used as the finish callback after a restart. It sets up the collider plane and the
		/// initial position like ActivatePlayer, then calls HandleE_EvntSpeechFinished to start the
		/// waves directly.
		/// </summary>
		public void StartLevelWithPlayerOnScreen ()
		{
				colliderPlaneForTouches.transform.position = new Vector3 (colliderPlaneForTouches.transform.position.x, thePlayer.GetPlayerPosition ().y - 1f, colliderPlaneForTouches.transform.position.z);
				thePlayer.SetInitialPosition (thePlayer.GetPlayerPosition ());
				skipDialogs = false;
				playerIsOnScreen = true;
				HandleE_EvntSpeechFinished ();
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
		}

		/// <summary>
		/// Same release as ActivatePlayer but without moving the collider plane, and with a
		/// 0.15-second delay.
		/// </summary>
		void SetPlayerActiveAgain ()
		{
				thePlayer.SetInitialPosition (thePlayer.GetPlayerPosition ());
				playerIsOnScreen = true;
				TimerManager.StartTimer (0.15f, EnablePlayer);
		}

		void SetPlayerInitialPosition ()
		{
				colliderPlaneForTouches.transform.position = new Vector3 (colliderPlaneForTouches.transform.position.x, thePlayer.GetPlayerPosition ().y - 1f, colliderPlaneForTouches.transform.position.z);
				thePlayer.SetInitialPosition (thePlayer.GetPlayerPosition ());
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
		}

		/// <summary>
		/// Every delayed player release in this class ends here, by calling DeActivateIntro on the
		/// player.
		/// </summary>
		void EnablePlayer ()
		{
				thePlayer.DeActivateIntro ();
		}

		/// <summary>
		/// First link of the load chain: the wave manager reports all enemies spawned, the level
		/// loads, and then LevelTilesLoaded and LevelGroundTargetsLoaded follow through events.
		/// </summary>
		void StartLevelProcess ()
		{
				levelManager.LoadInitLevel ();
		}

		void LevelTilesLoaded ()
		{
				groundEnemyManager.InstantiateAllGroundTargets ();
		}

		void LevelGroundTargetsLoaded ()
		{
				// Sets the scroll speed to 11 and gives the bullet manager the level's initial
				// speed. The timer pool is three times each enemy pool plus 180: wave pool 20 and
				// ground pool 10 give 60 + 30 + 180 = 270 timers.
				levelManager.levelScrollSpeed = 11f;
		
				levelManager.SetLevelActive ();	
				bulletManager.InitBulletManager ();
				bulletManager.SetExtraBulletSpeed (levelManager.GetInitialSpeed ());
		
				int maxWaveEnemy = waveManager.ReturnPoolSize () * 3;
				int MaxGroundEnemy = groundEnemyManager.ReturnPoolSize () * 3;
				TimerManager.InitTimerManager (maxWaveEnemy + MaxGroundEnemy + 180);
		
				// The rest of the setup waits 0.6 seconds; meanwhile, assets no longer referenced
				// are unloaded.
				Invoke ("ContinueLoadingLevelStuff", 0.6f);
				Resources.UnloadUnusedAssets ();
		
		}

		/// <summary>
		/// Restores the camera pivot, plays the loading-overlay tween, and schedules EnableArea 2.5
		/// seconds later. Setting gameRunning here is what lets Update tick timers again after a
		/// level end.
		/// </summary>
		void ContinueLoadingLevelStuff ()
		{
				cameraPivotForPlayer.transform.localPosition = cameraPivotInitPosition;
		
				gameUI.loadingGODestroyObj.SetAndPlayTweenWithValues (0.9f, 1.5f);
				TimerManager.StartTimer (2.5f, EnableArea);
				RootGameManager.instance.gameinPause = false;
				gameRunning = true;
		
		}

		/// <summary>
		/// Starts the timed playing-time event and logs the one-based level. It resets the phase
		/// flags and tweens the player from its position to (-21.6, 23, 1). The UI's area display
		/// continues the sequence from there.
		/// </summary>
		void EnableArea ()
		{
        FlurryAndroid.logEvent("PlayingTime_Android",true);
        int oneBasedLevelNumber = currentLevelNumber + 1;
        Dictionary<string,string> parameters = new Dictionary<string,string>();
        parameters.Add("LevelToPlayInGame", oneBasedLevelNumber.ToString());/*don't use TimedEvents in analytics*/
        FlurryAndroid.logEvent("LevelToPlayWithinGame", parameters);
				skipDialogs = false;
				isStartingLevel = true;
				isMidLevel = false;
				isEndLevel = false;
				isEndGameScreen = false;
				thePlayer.ActivateIntro ();
				gameUI.EnableArea ();
		
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
				playerTweenPos.from = thePlayer.GetPlayerPosition ();
				playerTweenPos.to = new Vector3 (-21.6f, 23f, 1f);
				playerTweenPos.ResetToBeginning ();
				playerTweenPos.PlayForward ();
		
				// When music is enabled, the level group's track fades in over 2.5 seconds from
				// volume 0, unless it is already playing. Boss indices 3, 7 and 11 use their
				// group's normal track here as well.
				if(RootGameManager.instance.musicEnabled) {
				switch (currentLevelNumber) {
				case 0:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic1)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic1, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic1);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic1, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 1:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic1)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic1, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic1);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic1, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 2:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic1)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic1, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic1);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic1, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 3:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic1)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic1, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic1);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic1, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 4:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic2)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic2, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic2);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic2, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 5:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic2)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic2, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic2);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic2, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 6:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic2)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic2, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic2);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic2, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 7:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic2)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic2, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic2);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic2, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 8:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic3)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic3, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic3);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic3, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 9:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic3)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic3, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic3);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic3, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 10:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic3)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic3, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic3);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic3, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				case 11:
						if (!SoundManager.instance.IsAudioPlaying (SoundsGame.instance.gameMusic3)) {
								SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusic3, 0f);
								SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusic3);
								StartCoroutine (SoundManager.instance.FadeAudio (2.5f, SoundsGame.instance.gameMusic3, SoundsGame.instance.musicVolume, false, Fade.In));
						}
						break;
				}
				}
		}

		/// <summary>
		/// Public version of the speech-finished start. Unlike HandleE_EvntSpeechFinished, it
		/// always stores the current position as the initial one, unbinds the tween callback, and
		/// releases the player after 0.15 seconds.
		/// </summary>
		public void StartLevelAfterSpeech ()
		{
				gameUI.StartLevelAfterSpeech ();
				skipDialogs = false;
				cameraPivotForPlayer.ActivateFollowTarget ();
				//start waves
				levelManager.ChangeSection (2);
				waveManager.StartWaves ();
				gameUI.StartLevelAfterSpeech ();
		
				thePlayer.SetInitialPosition (thePlayer.GetPlayerPosition ());
		
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
				TimerManager.StartTimer (0.15f, EnablePlayer);
		}

		/// <summary>
		/// Levels flagged stopOnBoss halt on the center tile. Others slow scrolling and bullets to
		/// levelSlowDownSpeed. Pre-boss messages follow after 0.4 seconds except at index 11, which
		/// does not trigger them from here.
		/// </summary>
		void LevelBossAppear ()
		{
				if (levelManager.stopOnBoss) {
						levelManager.StopLevelOnCenterTile ();
				} else {
						levelManager.SetLevelNewSpeed (levelSlowDownSpeed);	
						bulletManager.SetExtraBulletSpeed (levelSlowDownSpeed);
				}
	
				if (currentLevelNumber != 11) {
						Invoke ("EnablePriorBossMessages", 0.4f);
				}
		}

		/// <summary>
		/// If the player is dead, it only sets bossHasToAppear, and RestoreHealthBarAfterPlayerDead
		/// calls it again. Otherwise it shields the player, shows the pre-boss dialog and, for
		/// ground bosses, adds 1.5 to the scroll speed and shakes the camera. A new CameraShake
		/// component is added on each call.
		/// </summary>
		void EnablePriorBossMessages ()
		{
				if (!thePlayer.GetPlayerDead ()) {
						bossHasToAppear = false;
						isStartingLevel = false;
						isMidLevel = true;
						skipDialogs = false;
						thePlayer.ActiveShieldAfterDialogs ();
						thePlayer.ActivateIntro ();
						gameUI.EnablePriorBossMessages ();
			
						// move the level a bit
						if (levelManager.bossIsGroundBased) {
								levelManager.levelScrollSpeed += 1.5f;
								MainCameraGO.AddComponent<CameraShake> ().Shake ();
						}
			
						// At indices 3, 7 and 11 the level track fades out over 2 seconds while
						// the boss track starts at the 2-second mark.
						if (RootGameManager.instance.musicEnabled) {
						switch (currentLevelNumber) {
						case 3:
								StartCoroutine (SoundManager.instance.FadeAudio (2f, SoundsGame.instance.gameMusic1, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusic1), true, Fade.Out));
								Invoke ("PlayBossMusic", 2f);
								break;
						case 7:
								StartCoroutine (SoundManager.instance.FadeAudio (2f, SoundsGame.instance.gameMusic2, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusic2), true, Fade.Out));
								Invoke ("PlayBossMusic", 2f);
								break;
						case 11:
								StartCoroutine (SoundManager.instance.FadeAudio (2f, SoundsGame.instance.gameMusic3, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusic3), true, Fade.Out));
								Invoke ("PlayBossMusic", 2f);
								break;
						}
						}
						// Index 7 spawns the brain boss and moves the player to (-10, 2.5, 0),
						// with the plane at y 0 and paths at -2.6. Other levels move the player to
						// (-10, 6, 0) with the defaults, and put the plane 1 below
						// InitPlayerPosition.y (at 5) and the paths at 0.
						switch (RootGameManager.instance.currentLevelNumber) {
						case 7:
								groundEnemyManager.SpawnGroundBrainBoss ();		
								EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
								playerTweenPos.from = thePlayer.GetPlayerPosition ();
								playerTweenPos.to = new Vector3 (InitPlayerPosition.x - 2f, 2.5f, InitPlayerPosition.z - 1);
								playerTweenPos.ResetToBeginning ();
								playerTweenPos.PlayForward ();

								colliderPlaneForTouches.transform.position = new Vector3 (colliderPlaneForTouches.transform.position.x, 0, colliderPlaneForTouches.transform.position.z);
								pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, -2.6f, 0);
								break;
						default:
								pathsGroupGO.transform.position = new Vector3 (pathsGroupGO.transform.position.x, 0, 0);
								EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
								playerTweenPos.from = thePlayer.GetPlayerPosition ();
								playerTweenPos.to = new Vector3 (InitPlayerPosition.x - 2f, InitPlayerPosition.y, InitPlayerPosition.z - 1);
								playerTweenPos.ResetToBeginning ();
								playerTweenPos.PlayForward ();
								colliderPlaneForTouches.transform.position = new Vector3 (colliderPlaneForTouches.transform.position.x, InitPlayerPosition.y - 1f, colliderPlaneForTouches.transform.position.z);
								break;
						}
				} else {
						bossHasToAppear = true;
				}
		}

		/// <summary>
		/// The boss track starts at volume 0 and fades in to 0.8 over 4 seconds.
		/// </summary>
		void PlayBossMusic ()
		{
				SoundManager.instance.ChangeMusicVolume (SoundsGame.instance.gameMusicBoss, 0f);
				SoundManager.instance.PlayMusic (SoundsGame.instance.gameMusicBoss);
				StartCoroutine (SoundManager.instance.FadeAudio (4f, SoundsGame.instance.gameMusicBoss, 0.8f, false, Fade.In));
		}

		void LevelSlowDownStopped ()
		{
		}

		void LevelScrollFullyStopped ()
		{
				scrollLevelStopped = true;
				if (scrollLevel4Finished) {
						groundEnemyManager.SpawnGroundBoss ();
						groundEnemyManager.ActivateBossSequence ();
				}
		}

		/// <summary>
		/// A stop that rotates the camera does not count as a full stop. Clearing the flag lets the
		/// mega bomb pause waves again and keeps the index-3 boss from spawning on it.
		/// </summary>
		void LevelScrollStoppedForRotation ()
		{
				scrollLevelStopped = false;
		}

		/// <summary>
		/// Once the exit tween ends, the player snaps to the off-screen position 0.3 seconds later
		/// and its rotation is reset.
		/// </summary>
		void PlayerOutScene ()
		{
				Invoke ("PlayerOutAfterDelay", 0.3f);
				EventDelegate.Set (playerTweenPos.onFinished, RemoveTweenActivatePlayerPosition);
		}

		void PlayerOutAfterDelay ()
		{
				thePlayer.transform.position = PlayerOffScreenPosition;
				thePlayer.ResetRotation ();
		}

		/// <summary>
		/// This step follows the index increment in HandleE_EvntSpeechFinalBossKilledEnd, so the
		/// switch sees the level being entered. Entering 3, 7 or 11 preloads boss music. Entering 4
		/// or 8 loads the new group's track and fades the previous boss track out over 1.5 seconds.
		/// </summary>
		void HandleE_EvntLoadNewLevelStep1 ()
		{
				groundEnemyManager.DestroyAllGroundTargets ();
				bulletManager.ClearBullets ();
				enableTouches = false;
				playerIsOnScreen = false;
				scrollLevelStopped = false;
		
				if (RootGameManager.instance.musicEnabled) {
				switch (currentLevelNumber) {
				case 3:					
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				case 4:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic2, 0.8f, true);
						StartCoroutine (SoundManager.instance.FadeAudio (1.5f, SoundsGame.instance.gameMusicBoss, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusicBoss), true, Fade.Out));
						break;
				case 7:						
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				case 8:
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusic3, 0.8f, true);
						StartCoroutine (SoundManager.instance.FadeAudio (1.5f, SoundsGame.instance.gameMusicBoss, SoundManager.instance.GetMusicVolume (SoundsGame.instance.gameMusicBoss), true, Fade.Out));
						break;
				case 11:						
						SoundManager.instance.LoadMusic (SoundsGame.instance.gameMusicBoss, 0.8f, true);
						break;
				}
				}
		}

		/// <summary>
		/// Second transition step. It clears the current level before step 3 loads the next waves.
		/// </summary>
		void HandleE_EvntLoadNewLevelStep2 ()
		{
				levelManager.ClearAllLevel ();
		}

		/// <summary>
		/// Loads the next level's waves and resets power-ups, then sets weather for the level being
		/// entered. Indices 4–7 enable rain. Index 8 swaps rain for snow. 9–11 keep whatever is
		/// already active, and 0–3 change nothing.
		/// </summary>
		void HandleE_EvntLoadNewLevelStep3 ()
		{
				waveManager.LoadNextLevelWaves ();
				bonusItemsManager.ResetPowerUpsForNextLevel ();
				switch (currentLevelNumber) {
				case 4:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						break;
				case 5:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						break;
				case 6:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						break;
				case 7:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (true);
						}
						break;
				case 8:
						if (RootGameManager.instance.qualityValue == 1) {
								rainParticlesEffect.SetActive (false);
								snowParticlesEffect.SetActive (true);
						}
						break;
				}
		}

		/// <summary>
		/// A wave flagged as an event spawns a specific tile. On levels that do not stop for the
		/// boss, the camera also rotates, and that stop reaches LevelScrollStoppedForRotation.
		/// </summary>
		void HandleE_EvntWaveIsAnEvent ()
		{
				if (levelManager.stopOnBoss) {
						levelManager.SpawnSpecificLevelTile ();
				} else {
						levelManager.SpawnSpecificTileAndRotateCamera ();
				}
		}
}
