using UnityEngine;
using System;
using System.Collections.Generic;

// We use serializable, so this class will be visible in the editor
[Serializable]
public class PathWaveData
{
    #region variables
    // Our wave path this wave will use
    public WaypointsManager PathWaypoints;

    // Each pathWave has an ID so in the semiboss or boss scenes, it does not do conflict with the wave that is being used
    public int pathID = 0;
    /// <summary>
    /// Path IDs are 1-based, and 0 in nextPathID or notAllowedPathID means none.
    /// </summary>
    public int nextPathID = 0;
    public int notAllowedPathID = 0;
    /// <summary>
    /// Read only for semiboss paths, to avoid picking the same one twice running.
    /// </summary>
    [HideInInspector]
    public bool waveIsNotUsed = true;
    #endregion
}
public class WaveManager : MonoBehaviour {
    // Assign the enemyGroup object so all the enemies have a parent in order to keep scene clean
    public GameObject enemyGroupObj;
    LoadWavesBase wavesObj;
    // Structure with the paths it has to use to be able to spawn
    public List<PathWaveData> pathList = new List<PathWaveData>(); // from editor
    public List<PathWaveData> semiBossespathList = new List<PathWaveData>(); // from editor
    // Basic time to spawn the wave, scaled down by the difficulty so the player is being pressured "a bit"
    public float timeToSpawnNewWave = 5;
  
	public float timeToSpawnNewWaveBoss = 30;

    public System.Action<Vector3,int> E_EvntSpawnItem;
    public System.Action E_EvntAllEnemiesSpawnned;
    public System.Action<int> E_EvntSentEnemyDead;
    public System.Action E_EvntWaveLevelComplete;
    public System.Action E_EvntWaveLevelBossDestroyed;
    public System.Action E_EvntWaveIsAnEvent;

    // enemies area
    BetterList<BaseEnemy> theEnemiesPool = new BetterList<BaseEnemy>();
    BetterList<BaseEnemy> theEnemiesAliveSorted;
    // Logical type of flags
    bool waveBossLaunched = false;
    bool _stopWaves = false;
    bool _stopWavesForPause = false;
    int wavesActive = 0;
    int totalEnemiesInPool = 0;
    // Timer area
    BetterList<TimerClass> aTimerWaves = new BetterList<TimerClass>();
    // values that are serving in the game logic
    int selectedFreePahtID = -1;
    int currentActiveWaveID = 1;
    int totalWavesWithBonus = 0; // will be used to determine if X2 or X3 money
    bool allWavesEnded = false;
    int _totalBosses = 0;
    #region properties

    public bool stopWaves
    {
        get
        {
            return _stopWaves;
        }
        set
        {
            _stopWaves = value;
            // Setting this also updates RootGameManager.NoMoreWaves, so the two always agree.
            RootGameManager.instance.NoMoreWaves = _stopWaves;
        }
    }
    public bool stopWavesForPause
    {
        get
        {
            return _stopWavesForPause;
        }
        set
        {
            _stopWavesForPause = value;
        }
    }
    #endregion

    #region Data control
    public BetterList<BaseEnemy> ReturnEnemiesPool()
    {
        return theEnemiesPool;
    }
    public int ReturnPoolSize()
    {
        return totalEnemiesInPool;
    }
    public BetterList<BaseEnemy> ReturnEnemiesSortedAlive()
    {
        // Returns null rather than an empty list, so callers must check for null.
        if (theEnemiesAliveSorted.size >= 1)
            return theEnemiesAliveSorted;
        else
            return null;
	}
    public int GetTotalWavesWithBonus()
    {
        return totalWavesWithBonus;
    }
    #endregion

    #region Standard functions

    void Awake()
    {
        wavesObj = new LoadWavesBase();
        // Created in Awake so it exists before Start's load callback can spawn anything.
        theEnemiesAliveSorted = new BetterList<BaseEnemy>();
    }
    // Use this for initialization
    void Start () {
        // Set all the flags
        stopWaves = true;
        // Waves stay blocked until StartWaves is called.
        stopWavesForPause = true;
        LoadWaveList( );
    }
    void OnDestroy()
    {
        theEnemiesAliveSorted.Clear();
        theEnemiesAliveSorted = null;
        // ClearAllWaves runs after theEnemiesAliveSorted is nulled, which it checks for. It also
        // runs before the pool and wavesObj are released, which it still uses.
        ClearAllWaves();
        RemoveAndClearAllTimers();
        enemyGroupObj = null;
        pathList.Clear();
        pathList = null;
        wavesObj = null;
        theEnemiesPool.Clear();
        theEnemiesPool = null;
        aTimerWaves = null;
    }
    #endregion


    #region public controls
    void InstantiateAllEnemies( )
    {
        Dictionary<string, int> enemyNames = new Dictionary<string, int>();
        Dictionary<string, int> enemyTotalIDs = new Dictionary<string, int>();
        int assignID = 0;
         
        for (int dd = 0; dd < wavesObj.waveDataList.size; dd++)
        {
            int enemyTotalValue = 0;
            if (wavesObj.waveDataList[dd].waveWithBonus == true)
                totalWavesWithBonus += 1;

            for (int zzz = 0; zzz < wavesObj.waveDataList[dd].listOfEnemiesPerPrefab.size; zzz++)
            {
                wavesObj.waveDataList[dd].enemyDead = wavesObj.waveDataList[dd].listOfEnemiesPerPrefab[zzz];
                enemyTotalValue = wavesObj.waveDataList[dd].listOfEnemiesPerPrefab[zzz];
                if (enemyNames.ContainsKey( wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]) == false)
                {
                    // Pool size per prefab is the largest count any single wave asks for, plus 2
                    // when that count comes from a wave other than wave 0. Example: "A" with 4 in
                    // wave 0, 3 in wave 1 and 6 in wave 2 gives 4, stays 4, then becomes 8.
                    if (dd != 0)
                        enemyNames.Add(wavesObj.waveDataList[dd].prefabEnemiesNames[zzz], (enemyTotalValue + 2));
                    else
                        enemyNames.Add(wavesObj.waveDataList[dd].prefabEnemiesNames[zzz], enemyTotalValue);
                    // Each distinct prefab name gets the next sequential enemy ID in first-seen
                    // order, and later waves reuse it. The spawn loops match pool entries against
                    // these IDs.
                    enemyTotalIDs.Add(wavesObj.waveDataList[dd].prefabEnemiesNames[zzz],assignID);
                    wavesObj.waveDataList[dd].enemyIDs[zzz] = assignID;
                    assignID++;
                }
                else
                {
                    if(enemyTotalIDs.ContainsKey(wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]) == true)
                    {
                        wavesObj.waveDataList[dd].enemyIDs[zzz] = enemyTotalIDs[wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]];
                    }
                    if (enemyTotalValue > enemyNames[wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]])
                    {
                        if (dd != 0)
                            enemyNames[wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]] = (enemyTotalValue + 2);
                        else
                            enemyNames[wavesObj.waveDataList[dd].prefabEnemiesNames[zzz]] = enemyTotalValue;
                    }
                }
            }
        }
        // Pooled enemies wait far off screen until ActivateEnemy is called on them.
        Vector3 outsideScreenPos = new Vector3(-3000, -30000, -4500);
        int id = 0;
        // here we instantiate all the enemies we need to play that wave
        foreach(KeyValuePair<string,int> enemyPrefab in enemyNames)
        {
            // "None" entries still take an ID and a count, but no objects are created for them.
            if (enemyPrefab.Key != "None")
            {
                int totalEnemies = enemyPrefab.Value;
                for (int ii = 0; ii < totalEnemies; ii++)
                {
                    GameObject enemyObj = (GameObject)Instantiate(Resources.Load("Prefabs/Enemies/" + enemyPrefab.Key), outsideScreenPos, Quaternion.identity);
                    enemyObj.transform.parent = enemyGroupObj.transform;
                    // Every pooled enemy starts on the first main path, so pathList must not be
                    // empty.
                    enemyObj.GetComponent<BaseEnemy>().AssignPath(pathList[0].PathWaypoints, -1);
                    enemyObj.GetComponent<BaseEnemy>().setDelegateEnemyDead(DecreaseEnemiesAlive);
                    // The unique ID equals the enemy's index in theEnemiesPool, because both
                    // advance together.
                    enemyObj.GetComponent<BaseEnemy>().SetUniqueID(id);
                    enemyObj.name = enemyPrefab.Key;
                    if(enemyTotalIDs.ContainsKey(enemyObj.name))
                    enemyObj.GetComponent<BaseEnemy>().SetEnemyID(enemyTotalIDs[enemyObj.name]);
                    theEnemiesPool.Add(enemyObj.GetComponent<BaseEnemy>());
                    id++;
                }
            }
        }
        // totalEnemiesInPool bounds every pool loop from here on. The fourteen timers created next
        // form the ring that wavesActive walks through, so a fifteenth scheduled wave reuses slot
        // 0.
        totalEnemiesInPool = theEnemiesPool.size;
        // we initialise the timers we think that we need
        for (int xx = 0; xx < 14; xx++ )
        {
            TimerClass tempTimer = new TimerClass();
            tempTimer.E_EvntTimerCompleted += TimerEndCheckStatusInterval;
            aTimerWaves.Add(tempTimer);
        }
        enemyNames = null;
        enemyTotalIDs = null;
        // Fired once the pool is built, before any enemy enters play.
        if (E_EvntAllEnemiesSpawnned != null)
            E_EvntAllEnemiesSpawnned();
    }
    void LoadWaveList( )
    {
        string waveString = string.Empty;
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Easy:
                // Level numbers are zero-based here, so level 0 on Normal loads
                // "WaveListLevel1_normal".
                waveString = "WaveListLevel" + (RootGameManager.instance.currentLevelNumber + 1) + "_easy";
                break;
            case _DifficultyMode.Normal:
                waveString = "WaveListLevel" + (RootGameManager.instance.currentLevelNumber + 1) + "_normal";
                break;
            case _DifficultyMode.Hard:
                waveString = "WaveListLevel" + (RootGameManager.instance.currentLevelNumber + 1) + "_hard";
                break;
        }
        wavesObj.InitWaveStats(waveString, (bool success) =>
        {
            // The pool is built only when the wave data loaded successfully.
            if (success)
                InstantiateAllEnemies();
        });
    }
    public void LoadNextLevelWaves()
    {
        // This must run before LoadWaveList, because InstantiateAllEnemies appends another 14
        // timers.
        RemoveAndClearAllTimers();
        allWavesEnded = false;
        // Reset because InstantiateAllEnemies adds one for every bonus wave it reads.
        totalWavesWithBonus = 0;
        currentActiveWaveID = 1;
        selectedFreePahtID = -1;
        // Set all the flags
        stopWaves = true;
        stopWavesForPause = true;
        waveBossLaunched = false;
        wavesActive = 0;
        _totalBosses = 0;
        // reset the wave starting state
        for( int i =0; i< wavesObj.waveDataList.size; i++)
        {
            wavesObj.waveDataList[i].waveReadyForLaunch = true;
        }
        LoadWaveList( );
    }

    /// <summary>
    /// The flags are cleared first, since LaunchWavesInterval returns at once while either is set.
    /// </summary>
    public void StartWaves()
    {
        // Set all the flags
        stopWavesForPause = false;
        stopWaves = false;
        LaunchWavesInterval();
    }
    #endregion

    #region wave controls
    public void ClearAllWaves()
    {
        // This runs from the pool count recorded at load, and the death callback is unhooked
        // before each enemy is destroyed.
        for (int i = (totalEnemiesInPool - 1); i > -1; i--)
        {
            theEnemiesPool[i].setDelegateEnemyDead(null);
            if (theEnemiesPool[i] != null)
            {
                Destroy(theEnemiesPool[i].gameObject);
            }
        }
        theEnemiesPool.Clear();
        wavesObj.waveDataList.Clear();
        if(theEnemiesAliveSorted != null)
        theEnemiesAliveSorted.Clear();
        for (int i = 0; i < semiBossespathList.Count; i++)
            semiBossespathList[i].waveIsNotUsed = true;
    }
    /// <summary>
    /// The level end is polled after 0.1s and then every 0.4s until no enemy is alive. The 15
    /// second fallback accepts one straggler, and whichever completes first stops the other.
    /// </summary>
    void StopWaves()
    {
        // Set all the flags
        stopWaves = true;
        stopWavesForPause = true;
        allWavesEnded = true;
        ///// stop all timers
        if (IsInvoking("CheckStatusInterval"))
        {
            CancelInvoke("CheckStatusInterval");
        }
        // 1. Check status of total enemies in the pool
        TimerManager.StartTimer(0.1f, CheckTotalEnemiesAlive);
        // 2. If some enemies are not destroyed - force the level completion after 15 seconds
		TimerManager.StartTimer(15, ForceLevelCompletion);

    }
    public void PauseWavesWithNoNotification(bool pauseValue)
    {
        // cannot pause if we are in a boss fight
        if (_totalBosses > 0)
        {
            return;
        }
        // cannot pause if we ended the levels
        if (allWavesEnded)
        {
            return;
        }
        // if we want to pause
        if ( pauseValue)
        {
            stopWavesForPause = true;
            StopAllTimers();
        }
        // if we want to unpause
        else
        {
            stopWavesForPause = false;
            // Unpausing also clears stopWaves through StartWaves and relaunches from the current
            // wave.
            StartWaves(); // will actually "restart" or  launch the waves based on waves completion state
        }
    }
    void RemoveAndClearAllTimers()
    {
        for (int i = 0; i < aTimerWaves.size; i++)
        {
            aTimerWaves[i].StopTimer();
            aTimerWaves[i].E_EvntTimerCompleted -= TimerEndCheckStatusInterval;
        }
        aTimerWaves.Clear();
    }
    void StopAllTimers()
    {
        for (int i = 0; i < aTimerWaves.size; i++)
        {
            aTimerWaves[i].StopTimer();
        }
    }
    void RestartWaves()
    {
        // cleanup all wave data so we can launch the waves again
        for (int i = 0; i < wavesObj.waveDataList.size; i++)
        {
            wavesObj.waveDataList[i].waveReadyForLaunch = true;
        }
        for (int i = 0; i < semiBossespathList.Count; i++)
            semiBossespathList[i].waveIsNotUsed = true;
    }
    public void RestartAllWaves()
    {
        // Clear the main flags
        wavesActive = 0;
        selectedFreePahtID = -1;
        stopWaves = true;
        stopWavesForPause = true;
        currentActiveWaveID = 1;
        waveBossLaunched = false;
        allWavesEnded = false;
        _totalBosses = 0;
        RestartWaves();
        StopAllTimers();
        if (theEnemiesAliveSorted != null)
        {
            theEnemiesAliveSorted.Clear();
        }
        for (int i = 0; i < totalEnemiesInPool; i++)
        {
            // The existing pool is reused, and nothing is reinstantiated on restart.
            theEnemiesPool[i].RestartEnemy();
        }
    }
    #endregion

    #region spawn all level enemy 
    // We spawn all the enemies in the boss component by taking them from the pool
    public void SpawnFinalLevelBoss()
    {
        int timer = 0;
        // we also count the paths we added so we can send it to another end point if needed
        int pathArraySize = wavesObj.waveDataList[0].PathWaypoints.size;
        int pathCounter = 0;
        // loop through the list of enemies specified - based on the index of list
        for ( int i = 0; i < wavesObj.waveDataList[0].listOfEnemiesPerPrefab.size; i++ )
        {
            // we already know how many enemies we have in the wave!
            wavesObj.waveDataList[0].enemyDead += wavesObj.waveDataList[0].listOfEnemiesPerPrefab[i];
            int enemiesToSpawn = wavesObj.waveDataList[0].listOfEnemiesPerPrefab[i];
            // we loop through the pool to get from there the enemies we need
            for (int iii = 0; iii < totalEnemiesInPool; iii++)
            {
                // we do the loop while we still have enemies to spawn
                if ( theEnemiesPool[iii].GetEnemyID() == wavesObj.waveDataList[0].enemyIDs[i] && theEnemiesPool[iii].GetEnemyAlive() == false && enemiesToSpawn > 0
                    && theEnemiesPool[iii].GetEnemyReadyToSpawn() == false)
                {
                    theEnemiesPool[iii].setDelegateEnemyDead(null);
					// Boss deaths go to BossKilled instead of DecreaseEnemiesAlive, so they never
					// touch the alive list or the per-wave counters.
					theEnemiesPool[iii].setDelegateEnemyDead(BossKilled);
					theEnemiesPool[iii].AssignPath(wavesObj.waveDataList[0].PathWaypoints[pathCounter], 99999);
                    // Here the path advances per enemy rather than per group, holding at the last
                    // path.
                    if (pathCounter < pathArraySize - 1)
                    {
                        pathCounter++;
                    }
                    theEnemiesPool[iii].SetEnemyReadyToSpawn(true);
					theEnemiesPool[iii].SetWaveID(iii);
                    enemiesToSpawn--;
                    _totalBosses++;
                    waveBossLaunched = true;
                    // this basically cleares the time between spawns
                    TimerManager.StartTimer(wavesObj.waveDataList[0].delayBetweenEnemies * timer, TimerEnded,iii);
                    ++timer;
                }
            }
        }
    }
    void BossKilled(BaseEnemy theEnemy)
    {
        _totalBosses--;
        if( E_EvntSentEnemyDead != null)
            E_EvntSentEnemyDead(theEnemy.scoreEnemy);
        // The boss flag clears only after the last enemy spawned by SpawnFinalLevelBoss dies.
        if(_totalBosses <= 0)
        {
            waveBossLaunched = false;
            if (E_EvntWaveLevelBossDestroyed != null)
                E_EvntWaveLevelBossDestroyed();
        }
    }
    // if we need to end the level and some enemies are still there
    void ForceLevelCompletion()
    {
        // complete the level if at most one enemy is left and we are not fighting a boss wave
        if (waveBossLaunched == false)
        {
            int totalEnemiesAlive = ReturnTotalEnemiesAlive();
            // One leftover enemy is tolerated. With more, nothing is rescheduled here, and
            // CheckTotalEnemiesAlive keeps polling.
            if (totalEnemiesAlive <= 1)
            {
                TimerManager.StopTimer(CheckTotalEnemiesAlive);
                StopAllTimers();
                totalEnemiesAlive = 99999;
                if (E_EvntWaveLevelComplete != null)
                    E_EvntWaveLevelComplete();
            }
        }
    }
    // Check periodically to see when the level should end
    void CheckTotalEnemiesAlive()
    {
        int totalEnemiesAlive = ReturnTotalEnemiesAlive();
        // complete the level once all the enemies are gone
        if (totalEnemiesAlive <= 0)
        {
            TimerManager.StopTimer(ForceLevelCompletion);
            StopAllTimers();
            totalEnemiesAlive  = 99999;
            if (E_EvntWaveLevelComplete != null)
                E_EvntWaveLevelComplete();
        }
        // if all enemies are still not destroyed, 
        else
        {
            TimerManager.StartTimer(0.4f, CheckTotalEnemiesAlive);
        }
    }
    // Returns total enemies still alive in the pool
    int ReturnTotalEnemiesAlive()
    {
        int totalEnemiesAlive = 0;
        for(int i =0; i < totalEnemiesInPool; i++)
        {
            if (theEnemiesPool[i].GetEnemyAlive() == true)
                totalEnemiesAlive += 1;
        }
        return totalEnemiesAlive;
    }
    /// here we receive the deligate call whenever an enemy sends us this - we also check for the logic
	void DecreaseEnemiesAlive(BaseEnemy theEnemy)
    {
        // check by unique id
        for(int i = 0; i < theEnemiesAliveSorted.size; i++)
        {
            // The enemy is matched by unique ID, and only when it already reports itself as not
            // alive.
            if( theEnemy.GetUniqueID() == theEnemiesAliveSorted[i].GetUniqueID() && theEnemy.GetEnemyAlive() == false)
            {
                theEnemiesAliveSorted.RemoveAt(i);
                break;
            }
        }
        // update the score 
        if(theEnemy.GetWasKilled() == true)
        {
            if(E_EvntSentEnemyDead != null)
            E_EvntSentEnemyDead(theEnemy.scoreEnemy);
        }
        // we spawn a bonus if there are no more enemies left to spawn for that group of enemies
        wavesObj.waveDataList[theEnemy.GetWaveID()].enemyDead -= 1;
        if (wavesObj.waveDataList[theEnemy.GetWaveID()].enemyDead == 0 && wavesObj.waveDataList[theEnemy.GetWaveID()].waveWithBonus == true)
        {
            if(theEnemy.GetWasKilled())
            {
              
                // The item appears at the enemy's x and z but at the player's height.
                if (E_EvntSpawnItem != null)
                    E_EvntSpawnItem(new Vector3(theEnemy.GetEnemyPosition().x, RootGameManager.instance.thePlayer.GetPlayerPosition().y, theEnemy.GetEnemyPosition().z), totalWavesWithBonus);
            }
        }
        // A semiboss death cancels every pending wave timer, restarts the ring at slot 0 and
        // launches the next wave at once instead of waiting for the scheduled delay.
        if (wavesObj.waveDataList[theEnemy.GetWaveID()].EnemyIsABoss)
        {
            for (int i = 0; i < aTimerWaves.size; i++)
            {
                aTimerWaves[i].StopTimer();
            }
            wavesActive = 0;
			if (IsInvoking("CheckStatusInterval"))
			{
				CancelInvoke("CheckStatusInterval");
			}
			CheckStatusInterval();
        }
    }
    int CheckForAFreeWave()
    {
        int index = 0;
        do
        {
            // A random semiboss path other than the last one used is picked, and then only it is
            // marked used. With two or more paths the same one does not come twice in a row.
            // Example: with three paths and path 1 last used, draws repeat until 0 or 2 comes up.
            // With a single path the loop stops after one draw and returns it anyway.
            index = UnityEngine.Random.Range(0, semiBossespathList.Count);
            if (semiBossespathList[index].waveIsNotUsed)
            {
                for (int i = 0; i < semiBossespathList.Count; i++)
                    semiBossespathList[i].waveIsNotUsed = true;
                semiBossespathList[index].waveIsNotUsed = false;
                return index;
            }
        } while (semiBossespathList[index].waveIsNotUsed == false && semiBossespathList.Count > 1);
        return index;

    }
    void CheckStatusInterval()
    {
        // A finished wave timer or a semiboss death lifts the boss block so LaunchWavesInterval
        // can proceed.
        waveBossLaunched = false;
        if (CheckIntervalFinishedWaves())
        {
            StopWaves();
        }
        else
        {
            LaunchWavesInterval();
        }
    }
    bool CheckIntervalFinishedWaves()
    {
        int totalWavesTrue = 1;
        // Wave 0 is reserved for SpawnFinalLevelBoss, so it counts as done up front and the loop
        // starts at 1. Example: with 5 waves, once waves 1 to 4 are all launched the total is 5 >
        // 4 and this returns true.
        for(int i = 1; i < wavesObj.waveDataList.size; i++)
        {
            if (wavesObj.waveDataList[i].waveReadyForLaunch == false)
            {
                totalWavesTrue++;
            }
        }
        if( totalWavesTrue > (wavesObj.waveDataList.size-1) )
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    int GetRandomPath()
    {
        int randomWaveObject = 0;
        // we go do this if we want to see if there is a path X that can be reached only in this fashion
        if (pathList[selectedFreePahtID].notAllowedPathID != 0)
        {
            do
            {
                for ( int i = 0; i < (pathList.Count - 1); ++i)
                {
                    randomWaveObject = UnityEngine.Random.Range(0, pathList.Count);
                    // notAllowedPathID is 1-based while selectedFreePahtID and the result are list
                    // indices, hence the - 1.
                    if ((selectedFreePahtID != pathList[randomWaveObject].pathID - 1 ) && randomWaveObject != (pathList[selectedFreePahtID].notAllowedPathID - 1))
                    {
                        return randomWaveObject;
                    }
                }
            } while ( (selectedFreePahtID !=  pathList[randomWaveObject].pathID - 1) && randomWaveObject != (pathList[randomWaveObject].notAllowedPathID - 1));
        }
        else
        {
            do
            {
                for (int i = 0; i < (pathList.Count - 1); ++i)
                {
                    randomWaveObject = UnityEngine.Random.Range(0, pathList.Count);
                    if ( (selectedFreePahtID != pathList[randomWaveObject].pathID - 1) )
                    {
                        return randomWaveObject;
                    }
                }
            } while ( (selectedFreePahtID != pathList[randomWaveObject].pathID - 1) && randomWaveObject != (selectedFreePahtID));
        }
            
        return 0;
    }
    //GET THE NEXT PATH IDS
    int ReturnNextPathID()
    {
        // pathID and nextPathID are 1-based with 0 meaning unset, and the returned value is used
        // as a pathList index, so pathIDs must run 1..Count in list order. Every branch returns on
        // the first pass, so -1 comes back only when pathList has fewer than two entries, and the
        // wave is then skipped.
        for (int i = 0; i < (pathList.Count - 1); ++i )
        {
            if (selectedFreePahtID != -1)
            {
                if (pathList[selectedFreePahtID].nextPathID != 0)
                {
                    return (pathList[selectedFreePahtID].nextPathID - 1);
                }
                else
                {
                    int index = GetRandomPath();
                    return (pathList[index].pathID - 1);
                }
            }
            else
            {
                // With no previous path, only the first entry is ever consulted.
                if (pathList[i].nextPathID != 0)
                {
                    return (pathList[i].nextPathID - 1);
                }
                else
                {
                    // GetRandomPath needs a valid index, so index 0 stands in for the previous
                    // path.
                    selectedFreePahtID = 0;
                    int index = GetRandomPath();
                    return (pathList[index].pathID - 1);
                }
            }
        }
        return -1;
    }
    #endregion

    #region core spawn controls
    /// <summary>
    /// Both stop flags start set and are cleared only by StartWaves or an unpause.
    /// </summary>
    void LaunchWavesInterval()
    {
        // This will prevent any enemies from spawming and prevent the wave logic from starting
        if (_stopWaves == true || _stopWavesForPause == true)
        {
            return;
        }
        // This will prevent the logic from going forward if there is a semiboss fight
        if(waveBossLaunched == true)
        {
            return;
        }
        // we check if the wave is ready to be launched
        if(currentActiveWaveID < wavesObj.waveDataList.size && wavesObj.waveDataList[currentActiveWaveID].waveReadyForLaunch == true)
        {
            // we check if this is an event
            if (wavesObj.waveDataList[currentActiveWaveID].IsEventWave)
            {
                // An event wave spawns nothing. It fires the event, uses up its slot and checks
                // the next wave 0.1 seconds later.
                wavesObj.waveDataList[currentActiveWaveID].waveReadyForLaunch = false;
                if (E_EvntWaveIsAnEvent != null)
                    E_EvntWaveIsAnEvent();
                // Boss wave index is changed to false so we can actually continue after a boss has been killed
                waveBossLaunched = false;
                selectedFreePahtID = -1;
                currentActiveWaveID += 1;
                TimerManager.StartTimer( 0.1f, LaunchWavesInterval);
                return;
            }
            int wavePosition = -1;
            // Reset here because InstantiateAllEnemies leaves a load-time value in it, and the
            // loop below sums the real total.
            wavesObj.waveDataList[currentActiveWaveID].enemyDead = 0;
            // we determine if this is actually a boss fight on the semiboss paths
            if ( wavesObj.waveDataList[currentActiveWaveID].EnemyIsABoss)
            {
                wavePosition = CheckForAFreeWave();
                // Boss wave flag is set so no other wave is launched during the boss fight
                waveBossLaunched = true;
                for(int i =0; i < aTimerWaves.size; i++ )
                {
                    aTimerWaves[i].StopTimer();
                }
            }
            else
            {
                // we assing the default paths here based on the JSON data received
                wavePosition = ReturnNextPathID();
            }

            if( wavePosition != -1)
            {
                int timer = 0;
                int pathCounter = 0;
                for (int i = 0; i < wavesObj.waveDataList[currentActiveWaveID].listOfEnemiesPerPrefab.size; i++)
                {
                    wavesObj.waveDataList[currentActiveWaveID].enemyDead += wavesObj.waveDataList[currentActiveWaveID].listOfEnemiesPerPrefab[i];
                    int enemiesToSpawn = wavesObj.waveDataList[currentActiveWaveID].listOfEnemiesPerPrefab[i];

                    // we also count the path size so we can spawn a wave on several sub paths
                    int pathArraySize = 0;
                    if (wavesObj.waveDataList[currentActiveWaveID].PathWaypoints != null)
                        pathArraySize = wavesObj.waveDataList[currentActiveWaveID].PathWaypoints.size;
                    for (int ii = 0; ii < totalEnemiesInPool; ii++)
                    {
                        // Only pool entries with this group's enemy ID are taken, and only if they
                        // are neither alive nor already reserved by a pending spawn timer.
                        if ( theEnemiesPool[ii].GetEnemyID() == wavesObj.waveDataList[currentActiveWaveID].enemyIDs[i] &&
                            theEnemiesPool[ii].GetEnemyAlive() == false && enemiesToSpawn > 0 &&
                            theEnemiesPool[ii].GetEnemyReadyToSpawn() == false )
                        {
                            if (wavesObj.waveDataList[currentActiveWaveID].PathWaypoints != null)
                            {
                                theEnemiesPool[ii].AssignPath(wavesObj.waveDataList[currentActiveWaveID].PathWaypoints[pathCounter],currentActiveWaveID);
                            }
                            else
                            {
								if( wavesObj.waveDataList[currentActiveWaveID].EnemyIsABoss)
							    {
									theEnemiesPool[ii].AssignPath(semiBossespathList[wavePosition].PathWaypoints,currentActiveWaveID);
								}
								else
								{
									theEnemiesPool[ii].AssignPath(pathList[wavePosition].PathWaypoints,currentActiveWaveID);
							    }

                            }
                            theEnemiesPool[ii].SetEnemyReadyToSpawn(true);
                            enemiesToSpawn--;
                            // according to the delay between enemies this is the way we use the pool and launch the next enemy based on time
                            TimerManager.StartTimer(wavesObj.waveDataList[currentActiveWaveID].delayBetweenEnemies * timer, TimerEnded, ii);
                            ++timer;
                        }
                    }
                    // With per-wave sub paths, each enemy group moves on to the next sub path and
                    // stays on the last one once they run out.
                    if (pathCounter < pathArraySize - 1)
                    {
                        pathCounter++;
                    }
                    
                }
                // After a semiboss, the next normal wave picks its path afresh.
                selectedFreePahtID = wavesObj.waveDataList[currentActiveWaveID].EnemyIsABoss ? -1 : wavePosition;
                // This runs before the current wave is flagged as launched, so launching the last
                // wave still schedules one more timer. That timer finds no wave left and ends the
                // level through CheckStatusInterval.
                if( CheckIntervalFinishedWaves() == false)
                {
                    // The delay before the next wave is the spawn time of every enemy group except
                    // the last, plus a difficulty fraction of the base time. Example: groups of 3
                    // and 2 at 0.5s on Normal give 1.5 + 5 * 0.5 = 4.0 seconds.
                    float extraWaitTime = GetLastSpawnTime(currentActiveWaveID);
                    float timeToWaitSpawn = 0;
                    float timeToAdd = 0;
                    if (wavesObj.waveDataList[currentActiveWaveID].EnemyIsABoss)
                    {
                        // Boss base of 30 gives Easy 27, Normal 19.5 and Hard 7.5 seconds. The
                        // non-boss base of 5 gives 4.5, 2.5 and 0.5.
                        switch (RootGameManager.instance.difficultyMode)
                        {
                            case _DifficultyMode.Easy:
                                timeToAdd = timeToSpawnNewWaveBoss * 0.9f;
                                break;
                            case _DifficultyMode.Normal:
                                timeToAdd = timeToSpawnNewWaveBoss * 0.65f;
                                break;
                            case _DifficultyMode.Hard:
                                timeToAdd = timeToSpawnNewWaveBoss * 0.25f;
                                break;
                        }
                        timeToWaitSpawn = extraWaitTime + timeToAdd;
                        TimerManager.StartTimer(0.6f, PlaySoundSemibossWave);
                    }
                    else
                    {
                        switch(RootGameManager.instance.difficultyMode)
                        {
                            case _DifficultyMode.Easy:
                                timeToAdd = timeToSpawnNewWave * 0.9f;
                                break;
                            case _DifficultyMode.Normal:
                                 timeToAdd = timeToSpawnNewWave * 0.5f;
                                break;
                            case _DifficultyMode.Hard:
                                timeToAdd = timeToSpawnNewWave * 0.1f;
                                break;
                        }
                        if( wavesObj.waveDataList[currentActiveWaveID].waveWithBonus == true)
                        {
                            TimerManager.StartTimer(0.3f, PlaySoundBonusWave);
                        }
                        timeToWaitSpawn = extraWaitTime + timeToAdd;
                    }
                    // Basically this sets the next wave timing
                    aTimerWaves[wavesActive].StartTimerParameters(timeToWaitSpawn,true,new object[0]);
                    // wavesActive wraps back to 0 after the last slot, so with 14 timers slot 13
                    // is followed by 0.
                    if (wavesActive < (aTimerWaves.size - 1))
                    {
                        wavesActive += 1;
                    }
                    else
                    {
                        wavesActive = 0;
                    }
                    // we we spawn the current wave that we can spawn ( isReadyForSpawn == true) we need to flip the boolean to false so this wave will not be choosen again
                    wavesObj.waveDataList[currentActiveWaveID].waveReadyForLaunch = false;
                    // and we finally increment
                    currentActiveWaveID += 1;
                }
                else
                {
                    allWavesEnded = true;
                }
            }
            // if we actually do NOT have a valid wave number, we just skip this wave
            else
            {
                waveBossLaunched = false;
                selectedFreePahtID = -1;
                wavesObj.waveDataList[currentActiveWaveID].waveReadyForLaunch = false;
                currentActiveWaveID += 1;
                TimerManager.StartTimer(0.5f,LaunchWavesInterval);
            }
            
        }
        else
        {
            // Reached when the current wave index is out of range or that wave was already
            // launched.
            CheckStatusInterval();
        }
    }
    void PlaySoundBonusWave()
    {
        SoundManager.instance.PlaySound(SoundsGame.instance.soundWaveCreated);
    }
    void PlaySoundSemibossWave()
    {
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyCreated);
    }
    /// <summary>
    /// Fired by a ring timer when the delay before the next wave expires.
    /// </summary>
    void TimerEndCheckStatusInterval()
    {
		CheckStatusInterval();
    }
    void TimerEnded(TimerCallBackData data)
    {
        // -1 marks a callback with no enemy to spawn.
        if ((int)data.dataCallback[0] != -1)
            SpawnEnemy((int)data.dataCallback[0]);
    }
    void SpawnEnemy(int index)
    {
        theEnemiesPool[index].ActivateEnemy();
        // The alive list is kept in spawn order.
        theEnemiesAliveSorted.Add(theEnemiesPool[index]);
    }
    float GetLastSpawnTime(int wave)
    {
        float timeToWaitNextSpawn = 0;
        if( wavesObj.waveDataList[wave].listOfEnemiesPerPrefab.size > 1)
        {
            for( int i = 0; i < wavesObj.waveDataList[wave].listOfEnemiesPerPrefab.size-1; ++i)
            {
                // Only the groups before the last are summed, while a single group is counted in
                // full. Example: [3,2] at 0.5s gives 1.5, and [4] at 0.5s gives 2.0.
                float spawnTime = (wavesObj.waveDataList[wave].listOfEnemiesPerPrefab[i] * wavesObj.waveDataList[wave].delayBetweenEnemies);
                timeToWaitNextSpawn += spawnTime;
            }
        }
        else
        {
            float spawnTime = (wavesObj.waveDataList[wave].listOfEnemiesPerPrefab[0] * wavesObj.waveDataList[wave].delayBetweenEnemies);
            timeToWaitNextSpawn += spawnTime;
        }
        return timeToWaitNextSpawn;
    }
    #endregion

    #region update
    // Update is called once per frame
    void Update ()
    {
        if ( RootGameManager.instance.gameinPause == false)
        {
            // Enemies and wave timers advance only here and only while the game is not paused, so
            // a game pause freezes the countdown to the next wave.
            for (int i = 0; i < totalEnemiesInPool; ++i)
            {
                BaseEnemy enemy = theEnemiesPool[i];
                if (enemy.GetEnemyAlive() == true)
                {
                    enemy.UpdateEnemy();
                }
            }
            for (int i = 0; i < aTimerWaves.size; ++i)
            {
                aTimerWaves[i].UpdateTimer();
            }
        }
    }
    #endregion
}
