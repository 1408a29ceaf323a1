/*
 * Builds and runs the pool of ground enemies for the current level. InstantiateAllGroundTargets
 * reads the level's prefab name lists from the ground wave data, creates one enemy per
 * "GroundEnemy" marker and hooks up its death and boss callbacks. After that, the level manager's
 * tile events drive the pool: ActivateEnemy places the enemies of a newly spawned tile at their
 * markers and adds them to the alive list, and DestroyEnemy removes them when their tile goes.
 * Update ticks only that alive list, so an enemy acts only between its activation and its removal,
 * while the boss methods find boss components in the pool and pass their cinematic and fight
 * events on through the public Action fields.
 */
using UnityEngine;
using System.Collections.Generic;


public class GroundEnemyManager : MonoBehaviour
{  
    public GameObject enemyGroupObj;
	public LevelManager theLevelManager;
    /// <summary>
    /// Loaded in Awake. waveGroundDataList is indexed by the current level number, so that level's
    /// entry must exist before InstantiateAllGroundTargets runs.
    /// </summary>
    private LoadGroundWavesBase wavesGroundObj;
    /// <summary>
    /// Markers found by tag. Index i here matches index i in theGroundObjectsPool because one enemy
    /// is added per marker in the same order, and ActivateEnemy relies on that pairing to read each
    /// enemy's marker.
    /// </summary>
    private GameObject[] gos;
    private GameObject[] groundPaths;
    private GameObject[] groundHoles;

    private int totalEnemiesInPool;
    /// <summary>
    /// Tile ID from the latest tile-spawned event. SpawnGroundBoss uses it to choose which paths
    /// and holes the worm boss gets.
    /// </summary>
    private int currentTileID;


	/// <summary>
	/// Prefab names for the current level, one list per target type. InstantiateAllGroundTargets
	/// fills them and DestroyAllGroundTargets empties them.
	/// </summary>
	public BetterList<string> turretsList = new BetterList<string>();
	public BetterList<string> groundEnemiesList = new BetterList<string>();
	public BetterList<string> podEnemiesList = new BetterList<string>();
	public BetterList<string> waterEnemiesList = new BetterList<string>();
	public BetterList<string> brainBugEnemiesList = new BetterList<string>();
	
	/// <summary>
	/// Every enemy created for the level, alive or not. Enemies stay here across restarts and are
	/// destroyed only in DestroyAllGroundTargets.
	/// </summary>
	private BetterList<BaseEnemy> theGroundObjectsPool = new BetterList<BaseEnemy>();
	
	/// <summary>
	/// Set when a boss is placed in the level. DecreaseEnemiesAlive raises the boss-destroyed event
	/// only while this is true.
	/// </summary>
	private bool bossGroundSpawnned;
	/// <summary>
	/// Tentacles still to die before the level-12 boss appears; TentacleDead counts it down.
	/// </summary>
	private int tentaclesDeadToAppearBoss;
	/// <summary>
	/// Total tentacles created, kept so RestartAllGroundTargets can restore the countdown.
	/// </summary>
	private int oldTentaclesDeadToAppearBoss;

	public System.Action E_EvntGroundManagerLoaded;
	public System.Action<int> E_EvntSentEnemyDead;
	public System.Action E_EvntGroundLevelBossDestroyed;
	public System.Action E_EvntGroundCinematicsBoss;
	public System.Action E_EvntEnableBossFightLevel8;
	public System.Action E_EvntActivateScroll;
	public System.Action E_EvntDeactivateScroll;
	public System.Action E_EvntFinalBossAppear;

	/// <summary>
	/// Enemies that are currently active and ticked by Update, kept in the order they were added;
	/// nothing here sorts them. Entries are found and removed by unique ID.
	/// </summary>
	private BetterList<BaseEnemy> theEnemiesAliveSorted;


	public BetterList<BaseEnemy> ReturnGroundTargetsList()
	{
		return theGroundObjectsPool;
	}

	public int ReturnPoolSize()
	{
		return totalEnemiesInPool;
	}

	/// <summary>
	/// Returns null rather than an empty list when no enemy is active, so callers must check for
	/// null.
	/// </summary>
	public BetterList<BaseEnemy> ReturnEnemiesSortedAlive()
	{
		if (theEnemiesAliveSorted.size >= 1)
		{
			return theEnemiesAliveSorted;
		}
		else
		{
			return null;
		}
	}


	void Awake ()
	{
        wavesGroundObj = new LoadGroundWavesBase();

        wavesGroundObj.InitWaveGroundStats("WaveListGround", delegate(bool success)
        {
            if (success)
            {
            }
        });
		theEnemiesAliveSorted = new BetterList<BaseEnemy>();
	}
	

	/// <summary>
	/// theLevelManager must be assigned before this object is enabled, because the tile events are
	/// subscribed here and removed again in OnDisable.
	/// </summary>
	void OnEnable()
	{
		theLevelManager.E_EvntLevelTileRemoved += DestroyEnemy;
		theLevelManager.E_EvntLevelTileSpawned += ActivateEnemy;
	}



	void OnDisable()
	{
		theLevelManager.E_EvntLevelTileRemoved -= DestroyEnemy;
		theLevelManager.E_EvntLevelTileSpawned -= ActivateEnemy;
	}



	void OnDestroy()
	{
        wavesGroundObj.waveGroundDataList.Clear();
        wavesGroundObj = null;		
		// This runs before the pool is set to null because DestroyAllGroundTargets reads the pool
		// to unhook and destroy each enemy.
		DestroyAllGroundTargets();
		theGroundObjectsPool = null;

		for (int i = turretsList.size - 1; i >= 0; i--)
		{
			turretsList[i] = null;
		}

		for (int i = groundEnemiesList.size - 1; i >= 0; i--)
		{
			groundEnemiesList[i] = null;
		}

		for (int i = podEnemiesList.size - 1; i >= 0; i--)
		{
			podEnemiesList[i] = null;
		}

		for (int i = waterEnemiesList.size - 1; i >= 0; i--)
		{
			waterEnemiesList[i] = null;
		}
	}

	/// <summary>
	/// Must run after the level's markers, paths and holes exist in the scene, since they are
	/// looked up by tag only here. The prefab lists are only ever appended to, so calling this
	/// again without DestroyAllGroundTargets in between keeps the earlier names and widens the
	/// random choice.
	/// </summary>
	public void InstantiateAllGroundTargets()
	{
		bossGroundSpawnned = false;
		
		groundPaths = GameObject.FindGameObjectsWithTag("GroundPaths");
		groundHoles = GameObject.FindGameObjectsWithTag("GroundHoles");
		gos = GameObject.FindGameObjectsWithTag("GroundEnemy");

		#region FILL ENEMIES LIST

		// Each type list takes the names for the level at index
		// RootGameManager.instance.currentLevelNumber.
		if (wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabTurretNames.size > 0)
		{
			for (int i = 0; i < wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabTurretNames.size; i++)
			{
				turretsList.Add(wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabTurretNames[i]);
			}
		}
		
		if (wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabGroundNames.size > 0)
		{
			for (int i = 0; i < wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabGroundNames.size; i++)
			{
				groundEnemiesList.Add(wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabGroundNames[i]);
			}
		}
		
		if (wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabWaterNames.size > 0)
		{
			for (int i = 0; i < wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabWaterNames.size; i++)
			{
				waterEnemiesList.Add(wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabWaterNames[i]);
			}
		}
		
		if (wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabAlienPodNames.size > 0)
		{
			for (int i = 0; i < wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabAlienPodNames.size; i++)
			{
				podEnemiesList.Add(wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabAlienPodNames[i]);
			}
		}
		
		if (wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabBrainBugNames.size > 0)
		{
			for (int i = 0; i < wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabBrainBugNames.size; i++)
			{
				brainBugEnemiesList.Add(wavesGroundObj.waveGroundDataList[RootGameManager.instance.currentLevelNumber].prefabBrainBugNames[i]);
			}
		}

		#endregion
		

		// Each enemy gets its own ID counting up from 1000: the first marker gets 1000 and the
		// third gets 1002. DecreaseEnemiesAlive and DestroyEnemy use this ID to find entries in
		// the alive list.
		int uniqueSuperID = 1000;
		if (gos != null)
		{
			for (var i = 0; i < gos.Length; i++)
			{
				ObjectMarker theMarker = gos[i].GetComponent<ObjectMarker>();
				GameObject targetObj = null;
				
				// A marker with its own prefab loads that prefab by name from
				// Resources/Prefabs/Enemies. Otherwise a name is picked at random from the list
				// for the marker's target type.
				if (theMarker.thePrefab != null)
				{
					targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + theMarker.thePrefab.name), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
				}
				else
				{
					int random = -1;
					switch (theMarker.thisTargetType)
					{
					case _GroundObjectTargets._enemy:
						if (groundEnemiesList.size > 0)
						{
							// Random.Range with int arguments excludes the upper bound, so with
							// three names the index is 0, 1 or 2.
							random = Random.Range(0, groundEnemiesList.size);
							targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + groundEnemiesList[random]), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
						}
						break;
						
					case _GroundObjectTargets._Turret:
						if (turretsList.size > 0)
						{
							random = Random.Range(0, turretsList.size);
							targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + turretsList[random]), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
						}
						break;

					case _GroundObjectTargets._Pods:
						if (podEnemiesList.size > 0)
						{
							random = Random.Range(0, podEnemiesList.size);
							targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + podEnemiesList[random]), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
						}
						break;
						
					case _GroundObjectTargets._enemyWater:
						if (waterEnemiesList.size > 0)
						{
							random = Random.Range(0, waterEnemiesList.size);
							targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + waterEnemiesList[random]), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
						}
						break;

					case _GroundObjectTargets._brainBug:
						if (brainBugEnemiesList.size > 0)
						{
							random = Random.Range(0, brainBugEnemiesList.size);
							targetObj = Instantiate(Resources.Load("Prefabs/Enemies/" + brainBugEnemiesList[random]), new Vector3(-3000, -3500, -3000), Quaternion.identity) as GameObject;
						}
						break;

					default:
						break;
					}
				}
				
				// The enemy is parented to its marker. The worm and brain bug bosses below are
				// unparented again.
				targetObj.transform.parent = theMarker.transform;

				BaseEnemy enemy = targetObj.GetComponent(typeof(BaseEnemy)) as BaseEnemy;

				if (theMarker.assignedPathWP != null)
				{
					enemy.AssignPath(theMarker.assignedPathWP);
				}
				
				// The wave ID is the marker's index in gos, and the marker stores the same index
				// as its objectID.
				enemy.SetTileID(theMarker.objectTileID);
				enemy.SetWaveID(i);
				enemy.SetUniqueID(uniqueSuperID);
				enemy.SetInitialPosition(theMarker.transform.position);
				enemy.SetInitialRotation(theMarker.transform.rotation);
				theMarker.objectID = i;

				#region TEST TO CHANGE THE IDLE POSE TO AVOID JUMPING IN THE SCORPION

				if (targetObj.GetComponent<AnimationObject>() != null)
				{
					targetObj.GetComponent<AnimationObject>().idTile = theMarker.objectTileID;
				}

				#endregion

				#region OBJECTS STATUS WITH CHECK EXCEPTIONS FOR BOSSES

				// Boss types have their cinematic and scroll events sent to this manager's relay
				// methods. DestroyAllGroundTargets removes the same handlers.
				if (targetObj.GetComponent<EnemyWorm>() != null)
				{
					targetObj.GetComponent<EnemyWorm>().E_EvntCinematicsBoss += ActivateCinematicBoss;
					targetObj.transform.parent = null;
				}
				else if (targetObj.GetComponent<EnemyBrainBugBoss>() != null)
				{
					targetObj.GetComponent<EnemyBrainBugBoss>().E_BrainBugDialogToEnterScene += ActivateCinematicBoss;
					targetObj.GetComponent<EnemyBrainBugBoss>().E_BrainBugOnScene += BossReadyToFight;
					targetObj.GetComponent<EnemyBrainBugBoss>().E_BrainBugWalkingBackwards += ActivateLevelScroll;
					targetObj.GetComponent<EnemyBrainBugBoss>().E_BrainBugFinishedWalkingBackwards += DeactivateLevelScroll;

					targetObj.transform.parent = null;
				}
				else if (targetObj.GetComponent<EnemyFinalTentacles>() != null)
				{
					// Both counters go up by one per tentacle, so with four tentacles the
					// countdown starts at 4 and the saved total is also 4.
					tentaclesDeadToAppearBoss ++;
					oldTentaclesDeadToAppearBoss ++;
					targetObj.GetComponent<EnemyFinalTentacles>().setDelegateTentacleDead(TentacleDead);
				}
				else if (targetObj.GetComponent<EnemyOctopus>() != null)
				{
					targetObj.GetComponent<EnemyOctopus>().E_OctopusDialogToEnterScene += ActivateCinematicBoss;
				}

				#endregion
				
				// Every enemy reports its death or removal through DecreaseEnemiesAlive.
				enemy.setDelegateEnemyDead(DecreaseEnemiesAlive);
				theGroundObjectsPool.Add(enemy);
				uniqueSuperID += 1;
			}
		}
		// The pool size is fixed here. The later loops bound their index by this value, not by the
		// list's current size.
		totalEnemiesInPool = theGroundObjectsPool.size;

		// Listeners hear that the pool is ready only after every marker has been processed.
		if (E_EvntGroundManagerLoaded != null)
		{
			E_EvntGroundManagerLoaded();
		}
	}
	
	
	
	/// <summary>
	/// Returns the index of the groundPaths entry nearest the target. It compares squared
	/// distances, which avoids square roots, and returns 0 when there are no paths.
	/// </summary>
	private int FindClosestPath(GameObject Target)
	{
		int theClosest = 0;
		float distance = Mathf.Infinity;
		for (int i = 0; i < groundPaths.Length; i++)
		{
			GameObject go = groundPaths[i];
			Vector3 diff = go.transform.position - Target.transform.position;
			float curDistance = diff.sqrMagnitude;
			if (curDistance < distance)
			{
				distance = curDistance;
				theClosest = i;
			}
		}	
		return theClosest;
	}
	
	
	
	/// <summary>
	/// Score is sent only when the player killed the enemy. The boss-destroyed event fires only for
	/// a boss while bossGroundSpawnned is set. The alive-list entry is dropped only once the enemy
	/// reports it is no longer alive.
	/// </summary>
	private void DecreaseEnemiesAlive(BaseEnemy theEnemy)
	{
		// if the enemy was killed by player
		if (theEnemy.GetWasKilled())
		{
			if (E_EvntSentEnemyDead != null)
			{
				E_EvntSentEnemyDead(theEnemy.scoreEnemy);
			}
		}

		if (bossGroundSpawnned && theEnemy.GetIsBoss())
		{
			if (E_EvntGroundLevelBossDestroyed != null)
			{
				E_EvntGroundLevelBossDestroyed();
			}
		}

		for (int i = 0; i < theEnemiesAliveSorted.size; i++)
		{
			if (theEnemy.GetUniqueID() == theEnemiesAliveSorted[i].GetUniqueID()
			    && !theEnemy.GetEnemyAlive())
			{
				theEnemiesAliveSorted.RemoveAt(i);
				break;
			}
		}

	}

	/// <summary>
	/// When the countdown reaches zero, the level-12 boss is spawned and the count is set to 99999
	/// so later deaths do not reach zero again. With three tentacles, the third death triggers the
	/// spawn.
	/// </summary>
	private void TentacleDead(EnemyFinalTentacles enemy)
	{
		tentaclesDeadToAppearBoss --;
		if (tentaclesDeadToAppearBoss == 0)
		{
			SpawnBossLevel12();
			tentaclesDeadToAppearBoss = 99999;
		}
	}
	
	
	
	/// <summary>
	/// Unhooks the handlers set in InstantiateAllGroundTargets before destroying each enemy. It
	/// then empties every list and resets the count and the tag lookups so
	/// InstantiateAllGroundTargets can run again.
	/// </summary>
	public void DestroyAllGroundTargets()
	{
		// Walks from the last index down, bounded by totalEnemiesInPool, and skips entries that
		// are already destroyed.
		for (int i = totalEnemiesInPool - 1; i > -1; i--)
		{
			BaseEnemy theEnemy = theGroundObjectsPool[i];
			if (theEnemy != null)
			{
				theEnemy.setDelegateEnemyDead(null);

				#region CHECK EXCEPTIONS FOR BOSS

				if (theEnemy.GetComponent<EnemyWorm>() != null)
				{
					theEnemy.GetComponent<EnemyWorm>().E_EvntCinematicsBoss -= ActivateCinematicBoss;
				}
				if (theEnemy.GetComponent<EnemyBrainBugBoss>() != null)
				{
					theEnemy.GetComponent<EnemyBrainBugBoss>().E_BrainBugDialogToEnterScene -= ActivateCinematicBoss;
					theEnemy.GetComponent<EnemyBrainBugBoss>().E_BrainBugOnScene -= BossReadyToFight;
					theEnemy.GetComponent<EnemyBrainBugBoss>().E_BrainBugWalkingBackwards -= ActivateLevelScroll;
					theEnemy.GetComponent<EnemyBrainBugBoss>().E_BrainBugFinishedWalkingBackwards -= DeactivateLevelScroll;
				}
				if (theEnemy.GetComponent<EnemyFinalTentacles>() != null)
				{
					theEnemy.GetComponent<EnemyFinalTentacles>().setDelegateTentacleDead(null);
				}
				if (theEnemy.GetComponent<EnemyOctopus>() != null)
				{
					theEnemy.GetComponent<EnemyOctopus>().E_OctopusDialogToEnterScene -= ActivateCinematicBoss;
				}
				
				#endregion

				Destroy(theEnemy.gameObject);
			}
		}
		theEnemiesAliveSorted.Clear();
		turretsList.Clear();
		groundEnemiesList.Clear();
		waterEnemiesList.Clear();
		podEnemiesList.Clear();
		brainBugEnemiesList.Clear();
		theGroundObjectsPool.Clear();
		totalEnemiesInPool = 0;
		gos = null;
		groundPaths = null;
		groundHoles = null;
	}
	
	
	/// <summary>
	/// Restores the tentacle countdown, clears the boss flag, resets every pooled enemy and empties
	/// the alive list. Enemies return to that list only when their tile spawns again through
	/// ActivateEnemy.
	/// </summary>
	public void RestartAllGroundTargets()
	{
		tentaclesDeadToAppearBoss = oldTentaclesDeadToAppearBoss;
		bossGroundSpawnned = false;

		for (int i = totalEnemiesInPool - 1; i > -1; i--)
		{
			theGroundObjectsPool[i].RestartEnemy();
		}
		theEnemiesAliveSorted.Clear();
	}
	

	/// <summary>
	/// Passes a boss's cinematic request on to the E_EvntGroundCinematicsBoss listeners.
	/// </summary>
	private void ActivateCinematicBoss()
	{
		if (E_EvntGroundCinematicsBoss != null)
		{
			E_EvntGroundCinematicsBoss();
		}
	}

    /// <summary>
    /// For every worm in the pool, gathers the paths and holes whose tile ID matches currentTileID,
    /// starts the worm at waypoint 0, places it and adds it to the alive list. Unlike the brain bug
    /// spawn, it does not stop at the first match.
    /// </summary>
    public void SpawnGroundBoss()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyWorm>() != null)
			{
				List<WaypointsManager> tilePaths = new List <WaypointsManager>();

				BetterList<GameObject> listHoles = new BetterList<GameObject>();

				for (int indx = 0; indx < groundPaths.Length; indx++)
				{
					if (groundPaths[indx].GetComponent<WaypointsManager>().tileID == currentTileID)
					{
						tilePaths.Add(groundPaths[indx].GetComponent<WaypointsManager>());
					}
				}

				for (int indx = 0; indx < groundHoles.Length; indx++)
				{
					if (groundHoles[indx].GetComponent<HoleID>().tileID == currentTileID)
					{
						listHoles.Add(groundHoles[indx]);
					}
				}

				// The worm's main path is groundPaths[0], not one of the tile-matched paths
				// collected above.
				WaypointsManager WM = groundPaths[0].GetComponent<WaypointsManager>();
				
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().AssignPath(WM, 9998);
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().SetInitialPosition(WM.GetWaypointByID(0).position);
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().SetInitialRotation(WM.GetWaypointByID(0).rotation);
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().listPaths = tilePaths;
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().listHoles = listHoles;
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().SetEnemyPosition();

				theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);

				bossGroundSpawnned = true;
			}
		}
	}

	/// <summary>
	/// This and the next two methods each pass one step on to every worm in the pool.
	/// </summary>
	public void ActivateInitSequence()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyWorm>() != null)
			{
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().CallFirstTween();
			}
		}
	}

	public void ActivateBossSequence()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyWorm>() != null)
			{
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().TriggerCinematicAction();
			}
		}
	}

	public void ActivateBossGround()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyWorm>() != null)
			{
				theGroundObjectsPool[i].GetComponent<EnemyWorm>().ChangeAI();
			}
		}
	}

	/// <summary>
	/// Places only the first brain bug boss found, on the first ground path at waypoint 0, and adds
	/// it to the alive list.
	/// </summary>
	public void SpawnGroundBrainBoss()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>() != null)
			{	
				WaypointsManager WM = groundPaths[0].GetComponent<WaypointsManager>();
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().AssignPath(WM, 9998);
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().SetInitialPosition(WM.GetWaypointByID(0).position);
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().SetInitialRotation(WM.GetWaypointByID(0).rotation);
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().SetEnemyPosition();

				theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);

				bossGroundSpawnned = true;
				break;
			}
		}
	}

	/// <summary>
	/// Only the first brain bug boss found is acted on, here and in ActivateBossFightFromGameplay.
	/// </summary>
	public void ActivateBrainBoss()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>() != null)
			{
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().ActivateBrainChilds();
				break;
			}
		}
	}

	/// <summary>
	/// Passes the brain bug's on-scene event on to the E_EvntEnableBossFightLevel8 listeners.
	/// </summary>
	private void BossReadyToFight()
	{
		if (E_EvntEnableBossFightLevel8 != null)
		{
			E_EvntEnableBossFightLevel8();
		}
	}

	public void ActivateBossFightFromGameplay()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>() != null)
			{
				theGroundObjectsPool[i].GetComponent<EnemyBrainBugBoss>().ActiveBossFight();
				break;
			}
		}
	}

	/// <summary>
	/// Activates the first octopus in the pool and adds it to the alive list. E_EvntFinalBossAppear
	/// is raised whether or not an octopus was found.
	/// </summary>
	private void SpawnBossLevel12()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyOctopus>() != null)
			{	
				theGroundObjectsPool[i].ActivateEnemy();
				bossGroundSpawnned = true;
				theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);
				break;
			}
		}

		if (E_EvntFinalBossAppear != null)
		{
			E_EvntFinalBossAppear();
		}
	}

	/// <summary>
	/// Calls ActivateBossAfterDialog on each octopus, casting the pool entry itself to
	/// EnemyOctopus.
	/// </summary>
	public void ActivateBossLevel12()
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetComponent<EnemyOctopus>() != null)
			{	
				EnemyOctopus octopus = theGroundObjectsPool[i] as EnemyOctopus;

				octopus.ActivateBossAfterDialog();
			}
		}
	}

	/// <summary>
	/// This and DeactivateLevelScroll turn the start and end of the brain bug's backward walk into
	/// scroll-on and scroll-off events.
	/// </summary>
	private void ActivateLevelScroll()
	{
		if (E_EvntActivateScroll != null)
		{
			E_EvntActivateScroll();
		}
	}

	private void DeactivateLevelScroll()
	{
		if (E_EvntDeactivateScroll != null)
		{
			E_EvntDeactivateScroll();
		}
	}


	/// <summary>
	/// Runs when the level manager removes a tile. Every non-boss enemy on that tile is removed and
	/// dropped from the alive list by unique ID, so bosses outlive the tile they were placed on.
	/// </summary>
	private void DestroyEnemy(int tileID)
	{
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (theGroundObjectsPool[i].GetTileID() == tileID
			    && !theGroundObjectsPool[i].GetIsBoss())
			{
				theGroundObjectsPool[i].RemoveDeadEnemy();

				for (int j = 0; j < theEnemiesAliveSorted.size; j++)
				{
					if (theGroundObjectsPool[i].GetUniqueID() == theEnemiesAliveSorted[j].GetUniqueID())
					{
						theEnemiesAliveSorted.RemoveAt(j);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs when a tile spawns. It records the tile as currentTileID and reads each enemy's marker
	/// from gos at the same index. While waves remain, every non-boss enemy on the tile is placed
	/// at its marker and added to the alive list.
	/// </summary>
	private void ActivateEnemy(int tileID)
	{
		currentTileID = tileID;
		for (int i = 0; i < totalEnemiesInPool; i++)
		{
			if (!RootGameManager.instance.NoMoreWaves)
			{
				if (theGroundObjectsPool[i].GetTileID() == tileID
				    && !theGroundObjectsPool[i].GetIsBoss()
				    && gos != null
				    && gos[i] != null)
				{
					ObjectMarker theMarker = gos[i].GetComponent<ObjectMarker>();

					theGroundObjectsPool[i].SetRotateToPlaceholderPoint(theMarker.rotateToMatchPoint);
					theGroundObjectsPool[i].SetInitialPosition(theMarker.transform.position);
					theGroundObjectsPool[i].SetInitialRotation(theMarker.transform.rotation);
					theGroundObjectsPool[i].SetEnemyPosition();
					theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);
				}
			}
			else
			{
				// Once NoMoreWaves is set, only three kinds respond. Broken enemies spawn just
				// their object and are not added to the alive list, so Update never ticks them.
				// Final tentacles and brain bugs are activated and added.
				if (theGroundObjectsPool[i] is IGroundBrokenEnemies 
				    && theGroundObjectsPool[i].GetTileID() == tileID
				    && !theGroundObjectsPool[i].GetIsBoss()
				    && gos != null
				    && gos[i] != null)
				{
					ObjectMarker theMarker = gos[i].GetComponent<ObjectMarker>();

					theGroundObjectsPool[i].SetRotateToPlaceholderPoint(theMarker.rotateToMatchPoint);
					theGroundObjectsPool[i].SetInitialPosition(theMarker.transform.position);
					theGroundObjectsPool[i].SetInitialRotation(theMarker.transform.rotation);
					(theGroundObjectsPool[i] as IGroundBrokenEnemies).SpawnOnlyObject();
				}

				if (theGroundObjectsPool[i] is IGroundFinalTentacles 
				    && theGroundObjectsPool[i].GetTileID() == tileID
				    && !theGroundObjectsPool[i].GetIsBoss()
				    && gos != null
				    && gos[i] != null)
				{
					ObjectMarker theMarker = gos[i].GetComponent<ObjectMarker>();
					
					theGroundObjectsPool[i].SetRotateToPlaceholderPoint(theMarker.rotateToMatchPoint);
					theGroundObjectsPool[i].SetInitialPosition(theMarker.transform.position);
					theGroundObjectsPool[i].SetInitialRotation(theMarker.transform.rotation);
					(theGroundObjectsPool[i] as IGroundFinalTentacles).ActiveObject();
					theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);
				}

				if (theGroundObjectsPool[i] is IGroundBrainBug 
				    && theGroundObjectsPool[i].GetTileID() == tileID
				    && !theGroundObjectsPool[i].GetIsBoss()
				    && gos != null
				    && gos[i] != null)
				{
					ObjectMarker theMarker = gos[i].GetComponent<ObjectMarker>();
					
					theGroundObjectsPool[i].SetRotateToPlaceholderPoint(theMarker.rotateToMatchPoint);
					theGroundObjectsPool[i].SetInitialPosition(theMarker.transform.position);
					theGroundObjectsPool[i].SetInitialRotation(theMarker.transform.rotation);
					(theGroundObjectsPool[i] as IGroundBrainBug).ActiveObject();
					theEnemiesAliveSorted.Add(theGroundObjectsPool[i]);
				}
			}
		}
	}
    
    
    #region PLACEHOLDER SPAWNING
    
    /// <summary>
    /// Ticks only the enemies in the alive list, in list order. Pooled enemies outside that list
    /// get no update from here.
    /// </summary>
    private void Update () 
	{
        for (var i = 0; i < theEnemiesAliveSorted.size; i++)
        {
            theEnemiesAliveSorted[i].UpdateEnemy();
        }
	}
    
    #endregion
}
