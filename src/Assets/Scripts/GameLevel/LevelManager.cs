/*
 * Scrolls a level built from prefab tiles. Each tile is instantiated once, parked far off-screen
 * and reused by moving it into place beside the tile in view. After LoadInitLevel's data load
 * succeeds, LoadLevel resets state, fills theLevel with start tiles first and then normal tiles,
 * and puts the first start tile at the origin. On each unpaused frame, Update shifts active tiles
 * left, parks tiles that have left the view, and chains the next tile once the current one has
 * scrolled far enough. The next tile comes from a forced successor, a random pick or an armed
 * spawn request. A spawn request eases scrolling to a stop over the requested tile; in the rotate
 * variant, RotateTile then turns that tile a full circle and ResumeScrollMovement restarts
 * scrolling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class LevelManager : MonoBehaviour 
{
	/// <summary>
	/// Start tiles sit at indices 0 to section1Length-1 and normal tiles follow from
	/// section1Length. A tile's sectionNumber minus one, and a nonzero nextSection minus one, are
	/// both used as indices into this list.
	/// </summary>
	BetterList<Level> theLevel = new BetterList<Level>();

	private const int LEVELNONE = 0;
	private const int LEVELSTART = 1;
	private const int LEVELMIDDLE = 2;
	/// <summary>
	/// Holds LEVELSTART or LEVELMIDDLE while tiles are picked. ChangeSection can store any other
	/// int, and then ReturnSectionNumber yields -1.
	/// </summary>
	int currentStateOfLevel = LEVELSTART;

	LoadLevelBase levelsGame = null;

	bool gameInPause = false;
	bool levelIsActive = false;

	int section1Length = 0;
	int section2Length = 0;
	bool firstSection = false;
	/// <summary>
	/// Index in theLevel of the tile being chained from; the next tile is placed against its right
	/// edge.
	/// </summary>
	int sectionActive = 0;
	Vector3 finalTilePositionVec;
	Vector3 outsideScreenVec;

	/// <summary>
	/// Armed when a requested tile is placed, or by StopLevelOnCenterTile. Update's stop checks
	/// require it and clear it when they start a stop.
	/// </summary>
	bool stopScrollOnTile = false;
	/// <summary>
	/// Set once a stop has begun. It blocks chaining until ResumeScrollMovement or a restart clears
	/// it.
	/// </summary>
	bool stopScroll = false;
	bool spawnTileNumber = false;
	/// <summary>
	/// Index of the tile a spawn request will place, or -1 for none.
	/// </summary>
	int tileNumberToBeSpawnned = -1;

	bool spawnTileNumberAndRotate = false;
	/// <summary>
	/// Set when the tile before the requested one has a forced successor. That successor is placed
	/// first, and the stop checks stay off while this is set.
	/// </summary>
	bool nextTileToRotateWasNotAvailable = false;

	/// <summary>
	/// Used by the static GetActualTile; every Awake overwrites it, so the last awakened manager
	/// wins.
	/// </summary>
	static LevelManager levelManager;

	public System.Action<int> E_EvntLevelTileSpawned;
	public System.Action<int> E_EvntLevelTileRemoved;
	public System.Action E_EvntLevelLoaded;
	public System.Action E_EvntLevelSlowDownStopped;
	public System.Action E_EvntLevelFullyStopped;
	public System.Action E_EvntLevelFullyStoppedWithRotation;

	public float levelScrollSpeed = 1.0f;
	public bool stopOnBoss { get; private set; }
	public bool bossIsGroundBased { get; private set; }
	/// <summary>
	/// Seconds for an eased change to a nonzero speed; a stop to zero takes one second instead.
	/// </summary>
	float stoppingTime = 15.0f;
	float initialScrollSpeed = 1.0f;
	/// <summary>
	/// Overwritten in every Update iteration with a per-level value before it is read.
	/// </summary>
	float percentageForRemoveTilePiece = 0.765f;


	public float GetInitialSpeed()
	{
		return initialScrollSpeed;
	}


	public BetterList<Level> ReturnLevelTilesList()
	{
		return theLevel;
	}


	public void SetLevelActive()
	{
		levelIsActive = true;
	}


	public bool GetSpawnSpecificLevelTile()
	{
		return spawnTileNumber;
	}


	void Awake()
	{
		levelManager = this;
		// Keeps the inspector speed so that LoadLevel, RestartLevel and ResumeScrollMovement can
		// return to it.
		initialScrollSpeed = levelScrollSpeed;
	}


	void Start () 
	{
		outsideScreenVec.x = 4000.0f;
		outsideScreenVec.y = -3000.0f;
		outsideScreenVec.z = -3000.0f;

		
		currentStateOfLevel = LEVELSTART;

		// levelsGame is created here, so LoadInitLevel must not run before Start.
		levelsGame = new LoadLevelBase();
	}


	void OnEnable()
	{
		// Subscribes only if the root manager already exists when this component is enabled.
		if(RootGameManager.instance != null)
		{
			RootGameManager.instance.E_EventGamePaused += SetGameInPause;
		}
	}


	void OnDisable()
	{
		if(RootGameManager.instance != null)
		{
			RootGameManager.instance.E_EventGamePaused -= SetGameInPause;
		}
	}


	void OnDestroy()
	{
		levelsGame.levelData.Clear();
		levelsGame = null;

		ClearAllLevel();
		theLevel.Clear();
		theLevel = null;
	}


	void SetGameInPause(bool theValue)
	{
		gameInPause = theValue;
	}


	public void LoadInitLevel()
	{
		// LoadLevel runs only when the callback reports success; otherwise no tiles are created.
		levelsGame.InitStats("LevelsList", delegate(bool success) {
			if(success)
				LoadLevel();
		});
	}


	void LoadLevel()
	{
		stopScroll = false;
		stopScrollOnTile = false;
		// levelIsActive stays false, so nothing scrolls until SetLevelActive is called.
		levelIsActive = false;
		spawnTileNumber = false;

		section1Length = 0;
		section2Length = 0;
		firstSection = false;
		sectionActive = 0;
		tileNumberToBeSpawnned = -1;
		oldTileNumberToBeSpawnned = -1;
		levelScrollSpeed = initialScrollSpeed;
		currentStateOfLevel = LEVELSTART;

		LoadAllPrefabsForCurrentLevel(RootGameManager.instance.currentLevelNumber);
	}


	void LoadAllPrefabsForCurrentLevel(int levelnum)
	{
		LevelData thislevel = levelsGame.levelData[levelnum];
		Level levelTile;

		//Load All Begining Section Of the Level
		for(int i = 0; i < thislevel.tileStartLevel.size; i++)
		{
			// Every tile is created once here at the parking spot and reused for the rest of the
			// level.
			levelTile = new Level();
			levelTile.theGo = (GameObject)Instantiate(Resources.Load("Prefabs/LevelTiles/"+thislevel.tileStartLevel[i].prefabTileSectionName), outsideScreenVec, Quaternion.identity);
			levelTile.theId = LEVELSTART;
			levelTile.meshSizeX = thislevel.tileSize;
			levelTile.sectionNumber = thislevel.tileStartLevel[i].sectionNumber;
			levelTile.nextSection = thislevel.tileStartLevel[i].nextSection;
			levelTile.notAllowedSection = thislevel.tileStartLevel[i].notAllowedSection;
			// Tiles are appended, so the index layout assumes theLevel was empty before this call.
			theLevel.Add(levelTile);
		}

		for(int i = 0; i < thislevel.tileNormalLevel.size; i++)
		{
			levelTile = new Level();
			levelTile.theGo = (GameObject)Instantiate(Resources.Load("Prefabs/LevelTiles/"+thislevel.tileNormalLevel[i].prefabTileSectionName), outsideScreenVec, Quaternion.identity);
			levelTile.theId = LEVELMIDDLE;
			levelTile.meshSizeX = thislevel.tileSize;
			levelTile.sectionNumber = thislevel.tileNormalLevel[i].sectionNumber;
			levelTile.nextSection = thislevel.tileNormalLevel[i].nextSection;
			levelTile.notAllowedSection = thislevel.tileNormalLevel[i].notAllowedSection;
			theLevel.Add(levelTile);
		}

		section1Length = thislevel.tileStartLevel.size;
		section2Length = thislevel.tileNormalLevel.size;

		stopOnBoss = thislevel.stopLevelOnBoss;
		bossIsGroundBased = thislevel.bossIsGroundedBased;

		// The data value is 1-based, so 0 becomes -1, meaning no tile can be requested. The
		// converted value is kept for RestartLevel.
		tileNumberToBeSpawnned = thislevel.tileNumberToBeSpawnned - 1;
		oldTileNumberToBeSpawnned = tileNumberToBeSpawnned;

		// The first start tile begins at the origin. Its animations start through whichever of the
		// two animation components it carries.
		theLevel[0].theGo.transform.position = Vector3.zero;
		theLevel[0].isActive = true;
        if (theLevel[0].theGo.GetComponent<AnimationCars>() != null)
        {
            theLevel[0].theGo.GetComponent<AnimationCars>().ActivateAnimations(1);
        }
        else if (theLevel[0].theGo.GetComponent<AnimationCarsAndAliens>() != null)
        {
            theLevel[0].theGo.GetComponent<AnimationCarsAndAliens>().ActivateAnimations(1);
        }

		if(E_EvntLevelLoaded != null)
			E_EvntLevelLoaded();
	}


	public void RestartLevel()
	{
		stopScroll = false;
		stopScrollOnTile = false;
		spawnTileNumberAndRotate = false;
		spawnTileNumber = false;
		levelIsActive = false;

		sectionActive = 0;
		firstSection = false;

		// Restores the requested-tile index that ResumeScrollMovement cleared, so a spawn request
		// can be made again.
		tileNumberToBeSpawnned = oldTileNumberToBeSpawnned;

		levelScrollSpeed = initialScrollSpeed;
		currentStateOfLevel = LEVELSTART;

		rotationleft = 360.0f;

		// Parks every tile and undoes any rotation RotateTile left, then shows the first start
		// tile again.
		for(int i = 0; i < theLevel.size; i++)
		{
			theLevel[i].isActive = false;
			theLevel[i].theGo.transform.position = outsideScreenVec;
			theLevel[i].theGo.transform.rotation = Quaternion.identity;
		}

		theLevel[0].theGo.transform.position = Vector3.zero;
		theLevel[0].isActive = true;
        if (theLevel[0].theGo.GetComponent<AnimationCars>() != null)
        {
            theLevel[0].theGo.GetComponent<AnimationCars>().ActivateAnimations(1);
        }
        else if (theLevel[0].theGo.GetComponent<AnimationCarsAndAliens>() != null)
        {
            theLevel[0].theGo.GetComponent<AnimationCarsAndAliens>().ActivateAnimations(1);
        }
	}


	public static GameObject GetActualTile()
	{
		return levelManager.theLevel[levelManager.sectionActive].theGo;
	}


	/// <summary>
	/// Slows the level speed towards the given value.
	/// </summary>
	private IEnumerator SlowAndStopLevel(float _value)
	{
		// t runs from 0 to 1 at rate per second: 1 second for a stop to zero, stoppingTime seconds
		// otherwise. Each frame lerps from the already changed speed, so the speed closes in
		// faster than SmoothStep alone would give. At t ≥ 1 the factor is 1, so the speed ends
		// exactly on the target.
		float t = 0.0f;
		float rate = 0.0f;

		if(_value == 0.0f)
		{
			rate = 1.0f;
		}else
		{
			rate = 1.0f / stoppingTime;
		}

		while(t < 1.0f)
		{
			t += Time.deltaTime * rate;
			levelScrollSpeed = Mathf.Lerp(levelScrollSpeed, _value, Mathf.SmoothStep(0.0f, 1.0f, t));
			
			yield return 0;
		}

		if(_value == 0.0f)
		{
			// Turning levelIsActive off ends Update's scrolling and lets RotateTile run; the event
			// that fires tells whether a rotation is pending.
			levelIsActive = false;

			if(spawnTileNumberAndRotate)
			{
				if(E_EvntLevelFullyStoppedWithRotation != null)
					E_EvntLevelFullyStoppedWithRotation();
			}else
			{
				if(E_EvntLevelFullyStopped != null)
					E_EvntLevelFullyStopped();
			}

		}
		else
		{
			if(E_EvntLevelSlowDownStopped != null)
				E_EvntLevelSlowDownStopped();
		}
	}


	/// <summary>
	/// Sets the new level speed.
	/// </summary>
	public void SetLevelNewSpeed(float _value)
	{
		// Each call starts its own coroutine, and the stop events fire when it finishes.
		StartCoroutine(SlowAndStopLevel(_value));
	}


	public void StopLevelOnCenterTile()
	{
		stopScrollOnTile = true;
	}


	public void ClearAllLevel()
	{
		// Destroys tile objects from the last index down, then empties the list and resets the
		// placement vector.
		for(int i = theLevel.size - 1; i > -1; i--)
		{
			Destroy(theLevel[i].theGo);
		}

		theLevel.Clear();

		finalTilePositionVec.x = 0.0f;
		finalTilePositionVec.y = 0.0f;
		finalTilePositionVec.z = 0.0f;
	}


	/// <summary>
	/// Changes the section type of level.
	/// </summary>
	/// <param name="sectionNumber">Section number.</param>
	public void ChangeSection(int sectionNumber)
	{
		currentStateOfLevel = sectionNumber;

		// Toggles rather than sets. The first call arms the jump to the first normal tile, and a
		// second call made before that tile is picked disarms it.
		firstSection = (firstSection == false) ? true : false;
	}


	public void SpawnSpecificLevelTile()
	{
		// Does nothing when no tile number is set, for example after a resume has consumed it.
		if(tileNumberToBeSpawnned != -1)
			spawnTileNumber = true;
	}


	public void SpawnSpecificTileAndRotateCamera()
	{
		if(tileNumberToBeSpawnned != -1)
			spawnTileNumberAndRotate = true;
	}


	int ReturnSectionNumber()
	{
		// Returns an index into theLevel for the next tile. It returns -1 from the default case or
		// from a tile whose sectionNumber is 0.
		int randNum = -1;

		switch(currentStateOfLevel)
		{
		case LEVELSTART:

			// A nonzero nextSection forces the successor. Otherwise a start tile is drawn at
			// random and redrawn once if it matches the current one, so a repeat is still
			// possible.
			if(theLevel[sectionActive].nextSection == 0)
			{
				randNum = Random.Range(0, section1Length);

				if(sectionActive == (theLevel[randNum].sectionNumber - 1))
				{
					randNum = Random.Range(0, section1Length);
				}

				return theLevel[randNum].sectionNumber - 1;
			}else
			{
				return theLevel[sectionActive].nextSection - 1;
			}

		case LEVELMIDDLE:

			if(firstSection)
			{
				// Consumes the flag set by ChangeSection, so the middle part always opens with the
				// first normal tile.
				firstSection = false;

				//return initial level tile
				return theLevel[section1Length].sectionNumber - 1;

			}

			if(theLevel[sectionActive].nextSection != 0)
			{
				return theLevel[sectionActive].nextSection - 1;
			}

			// The random value is an offset from the first normal tile, hence the added
			// section1Length.
			randNum = GetRandomSectionNumber();
			
			return theLevel[randNum + section1Length].sectionNumber - 1;

		default:
			break;
		}

		return -1;

	}


	/// <summary>
	/// Draws normal-tile offsets in 0 to section2Length-1 until ReturnValidSection accepts one.
	/// </summary>
	int GetRandomSectionNumber()
	{
		int result = 0;

		do
		{
			result = Random.Range(0, section2Length);

			if(ReturnValidSection(sectionActive, result))
			{
				return result;
			}
			

		}while(!ReturnValidSection(sectionActive, result));

		return 0;
	}


	/// <summary>
	/// Accepts a candidate only if, for each entry in the current tile's notAllowedSection, it
	/// differs from both the current tile and that entry. Example: with list {3,5} and current
	/// sectionNumber 5, candidate 3 fails one entry (counter 1 of 2) and is rejected, while
	/// candidate 6 passes both. An empty list gives counter = max = 0, so any candidate passes,
	/// even the current tile.
	/// </summary>
	bool ReturnValidSection(int section, int randNum)
	{
		int counter = 0;
		int max = theLevel[section].notAllowedSection.Count;

		for(int i = 0, j = theLevel[section].notAllowedSection.Count; i < j; i++)
		{

			if(theLevel[section].sectionNumber - 1 != theLevel[randNum + section1Length].sectionNumber - 1
				&& theLevel[randNum + section1Length].sectionNumber - 1 != theLevel[section].notAllowedSection[i] - 1)
			{
				counter++;
			}
		}

		if(counter == max)
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Degrees still to turn and the turn rate in degrees per second; a full turn takes 360 / 9 =
	/// 40 seconds.
	/// </summary>
	float rotationleft = 360.0f;
	float rotationspeed = 9.0f;
	void RotateTile()
	{
		// Runs only after a rotate request, once SlowAndStopLevel has made the level inactive.
		if(spawnTileNumberAndRotate)
		{
			if(!levelIsActive)
			{
				if(theLevel[sectionActive].isActive)
				{
					float currentRotation = rotationspeed * Time.deltaTime;

					// The step that crosses zero overshoots. The next frame rotates by the
					// negative remainder, so the total is exactly 360 degrees before scrolling
					// resumes.
					if(rotationleft > 0.0f)
					{
						rotationleft -= currentRotation;
					}else
					{
						currentRotation = rotationleft;
						rotationleft = 0.0f;
						ResumeScrollMovement();
					}

					// Turns the tile about a vertical axis through the point (9.8, 0, 0).
					theLevel[sectionActive].theGo.transform.RotateAround(new Vector3(9.8f, 0.0f, 0.0f), Vector3.up, currentRotation);
				}
			}
		}
	}


	public void ResumeScrollMovement()
	{
		// Clears every stop and request flag and eases the speed back over stoppingTime seconds.
		// The requested index becomes -1, so a new request needs a restart or reload.
		spawnTileNumber = false;
		stopScrollOnTile = false;
		spawnTileNumberAndRotate = false;
		stopScroll = false;
		levelIsActive = true;
		SetLevelNewSpeed(initialScrollSpeed);
		tileNumberToBeSpawnned = -1;
		rotationleft = 360.0f;
	}

	int oldTileNumberToBeSpawnned = -1;

	void Update()
	{
		// Rotation is driven even while the level is inactive, which is when it has work to do.
		if(!gameInPause)
		{
			RotateTile();
		}

		if(!(levelIsActive && !gameInPause))
			return;

		for(int i = 0; i < theLevel.size; i++)
		{
			if(theLevel[i].isActive)
			{
				// Active tiles move left by the speed times the fixed timestep on each frame.
				theLevel[i].theGo.transform.Translate(-levelScrollSpeed * Time.fixedDeltaTime, 0.0f, 0.0f);
			}

			// Once a tile is requested, scrolling eases to zero when that tile's x falls inside a
			// band given as fractions of its width.
			if(tileNumberToBeSpawnned != -1)
			{
    			if(RootGameManager.instance.currentLevelNumber == 11)
				{
					if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x <= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.29f 
						&& sectionActive == i)
					{
						if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x >= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.26f
							&& spawnTileNumber == true
							&& nextTileToRotateWasNotAvailable == false
							&& stopScrollOnTile == true)
						{
							stopScroll = true;
							stopScrollOnTile = false;
							StartCoroutine(SlowAndStopLevel(0.0f));
						}

					}
				}	
				else
				{

					// For a rotate request, the only bound is x ≤ 0.23 of the width, and the loop
					// index is not compared.
					if(nextTileToRotateWasNotAvailable == false && spawnTileNumberAndRotate == true)
					{
						if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x <= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.23f 
							 			&& stopScrollOnTile == true)
						{
							stopScroll = true;
							stopScrollOnTile = false;
							StartCoroutine(SlowAndStopLevel(0.0f));
						}	
					}

					// Plain spawn band: with meshSizeX 20, the stop starts when x is between 3.8
					// and 4.4.
					if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x <= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.22f 
						&& sectionActive == i)
					{
						if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x >= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.19f
							&& spawnTileNumber == true
							&& nextTileToRotateWasNotAvailable == false
							&& stopScrollOnTile == true)
						{
							stopScroll = true;
							stopScrollOnTile = false;
							StartCoroutine(SlowAndStopLevel(0.0f));
						}
					}

					if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x <= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.23f 
						&& sectionActive == i)
					{
						if(theLevel[tileNumberToBeSpawnned].theGo.transform.position.x >= theLevel[tileNumberToBeSpawnned].meshSizeX * 0.2f
							&& spawnTileNumberAndRotate == true
							&& nextTileToRotateWasNotAvailable == false
							&& stopScrollOnTile == true)
						{
							stopScroll = true;
							stopScrollOnTile = false;
							StartCoroutine(SlowAndStopLevel(0.0f));
						}
					}

				}
			}

			//y logica que hago para remover cada seccion.
			if(RootGameManager.instance.currentLevelNumber == 1 || RootGameManager.instance.currentLevelNumber == 2)
			{
				// Levels 1 and 2 keep a tile until x reaches -0.86 of its width; other levels use
				// -0.77.
				percentageForRemoveTilePiece = 0.86f;
			}
			else
			{
				percentageForRemoveTilePiece = 0.77f;
			}

			// Example: meshSizeX 20 on level 3 parks the tile once x ≤ -15.4 and reports its
			// sectionNumber.
			if(theLevel[i].theGo.transform.position.x <= -(theLevel[i].meshSizeX * percentageForRemoveTilePiece))
			{
				theLevel[i].isActive = false;
				theLevel[i].theGo.transform.position = outsideScreenVec;

				if(E_EvntLevelTileRemoved != null)
					E_EvntLevelTileRemoved(theLevel[i].sectionNumber);
			}



			// Chains the next tile when the active tile's x reaches 0.12 of its width (2.4 for
			// width 20). Chaining is skipped while a stop is in progress and once the requested
			// tile itself is active.
			if(theLevel[sectionActive].theGo.transform.position.x <= theLevel[sectionActive].meshSizeX * 0.12f 
				&& sectionActive == i && !stopScroll && tileNumberToBeSpawnned != sectionActive)
			{
				int oldSectionActive = sectionActive;


				// With a request pending, the current tile's forced successor is placed first and
				// the stop checks stay off. Otherwise the requested tile is placed.
				if(spawnTileNumber == true || spawnTileNumberAndRotate == true)
				{
					if(theLevel[oldSectionActive].nextSection != 0)
					{
						nextTileToRotateWasNotAvailable = true;
						sectionActive = theLevel[oldSectionActive].nextSection - 1;
					}else
					{
						sectionActive = tileNumberToBeSpawnned;
						nextTileToRotateWasNotAvailable = false;
					}
				}else
				{
					sectionActive = ReturnSectionNumber();
				}

				if(sectionActive != -1)
				{
					// The new tile starts at the old tile's x plus its width, so it touches the
					// old tile's right edge.
					finalTilePositionVec.x = theLevel[oldSectionActive].theGo.transform.position.x + theLevel[oldSectionActive].meshSizeX;
					finalTilePositionVec.y = 0.0f;
					finalTilePositionVec.z = 0.0f;

					theLevel[sectionActive].theGo.transform.position = finalTilePositionVec;
					theLevel[sectionActive].isActive = true;

					if(E_EvntLevelTileSpawned != null)
						E_EvntLevelTileSpawned(theLevel[sectionActive].sectionNumber);

					// Arms the stop checks for the tile just placed.
					if(spawnTileNumber == true)
						stopScrollOnTile = true;
					if(spawnTileNumberAndRotate == true)
						stopScrollOnTile = true;

				}else
				{
					// A -1 choice falls back to the first start tile or, in the middle part, to
					// the tile at section1Length + 1.
					switch(currentStateOfLevel)
					{
					case LEVELSTART:

						sectionActive = 0;

						finalTilePositionVec.x = theLevel[oldSectionActive].theGo.transform.position.x + theLevel[oldSectionActive].meshSizeX;
						finalTilePositionVec.y = 0.0f;
						finalTilePositionVec.z = 0.0f;

						theLevel[0].theGo.transform.position = finalTilePositionVec;
						theLevel[0].isActive = true;

						if(E_EvntLevelTileSpawned != null)
							E_EvntLevelTileSpawned(theLevel[sectionActive].sectionNumber);

						break;

					case LEVELMIDDLE:

						sectionActive = section1Length + 1;

						finalTilePositionVec.x = theLevel[oldSectionActive].theGo.transform.position.x + theLevel[oldSectionActive].meshSizeX;
						finalTilePositionVec.y = 0.0f;
						finalTilePositionVec.z = 0.0f;

						theLevel[section1Length + 1].theGo.transform.position = finalTilePositionVec;
						theLevel[section1Length + 1].isActive = true;

						if(E_EvntLevelTileSpawned != null)
							E_EvntLevelTileSpawned(theLevel[sectionActive].sectionNumber);
						break;

					default:
						break;
					}
				}

			}
		}
	}




}
