/*
 * Pools, fires, moves and collision-tests the bullets of the player and of enemies, reusing
 * instances created up front instead of spawning them per shot. Awake loads the bullet definitions
 * and, on success, builds the player pools. InitBulletManager must then be called once the wave
 * and ground-enemy managers hold their enemies, because it sizes the enemy, boss and bomb pools
 * from those enemies' weapons. Enemies fire through ShootBullet, which stores the turret
 * Transform, extra speed and spread angle in fields that the pattern helpers read; the player
 * fires through StartShoot and StartShootMissile. Update then advances whatever is alive and tests
 * it by squared distance on the XZ plane, while death events keyed by uniqueID keep the alive
 * lists in step with the pools.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Decides, per bullet definition, which pool a bullet goes into, how many are pre-created for it
/// in InitBulletManager and which firing pattern StartShoot or ShootBullet runs. Definitions are
/// matched to enemy weapons by comparing this value with their bulletType, so a weapon type with no
/// matching definition gets no bullets.
/// </summary>
public enum _BulletTypes {
    _machineGun,
    _3wayBullet,
    _slideBullet,
    _player1_3wayBullet,
    _player1_rearBullet,
    _bossBomb,
    _circleBullet,
    _explosiveBullet,
    _missileBullet,
    _missileEnemy,
    _3wayBulletBoss,
    _enemyBoss1Bullet,
    _enemyBossBullet,
    _enemyBossBullet3Way,
    _bombWorm,
    _bombBrainBug,
    _bombBrainBug3way,
    _3wayBulletSpray,
    _3wayBulletTurret,
    _3wayBulletTurretSpray,
    _greenShip,
    _enemyBullet,
    _enemySemiBossBullet,
    _enemyMiteBullet,
    _enemyGroundBullet,
    _acidEnemy,
    _acidEnemy2,
    _3wayManta,
    _3wayPlayer,
    _3wayPlayer1,
    _stopMissiles,
    _slowDownBullets,
    _showerBulletHell
}

/// <summary>
/// Lives on the same GameObject as WaveManager and GroundEnemyManager, which Awake fetches with
/// GetComponent. Pools hold BulletObject wrappers whose GameObjects are parked at
/// bulletRootContainer's position until fired. Firing reuses a pooled entry that reports
/// isBulletReadyToShoot rather than instantiating a new one.
/// </summary>
public class BulletRootManager : MonoBehaviour
{
	//********************
	// variables
	//********************
    
    [HideInInspector]
	public PlayerManager thePlayer;
    /// <summary>
    /// Source of the wave enemies: InitBulletManager reads its pool to size enemy and boss bullets,
    /// and Update and CheckCollisionsWithEnemies read its alive and pooled enemies as hit targets.
    /// </summary>
    private WaveManager waveManager;
    private GroundEnemyManager groundEnemyManager;
	public GameObject bulletCasePrefab;
	public GameObject bulletRootContainer;
    /// <summary>
    /// True only when the game quality value is 1. It alone decides whether bulletCaseList exists,
    /// so every access to that list sits behind this flag.
    /// </summary>
    private bool maxQualitySettings = false;
    private Vector3 turret1Pos = Vector3.zero;
    private Vector3 turret2Pos = Vector3.zero;
    /// <summary>
    /// Scratch vector reused to avoid allocations: MachineGun writes offset muzzle positions into
    /// it, and CircleBullet uses it as the yaw increment added to the turret.
    /// </summary>
    private Vector3 finalBulletPosition = Vector3.zero;
    /// <summary>
    /// Mirrors the pause event. While it is true, Update moves nothing and tests no collisions, but
    /// the firing methods still work.
    /// </summary>
    private bool gameInPause = false;
    /// <summary>
    /// Square of detectionBulletRadius, computed once in Start (0.7 gives 0.49) and compared
    /// against squared distances in CheckCollisionBomb. Changing detectionBulletRadius after Start
    /// has no effect on it.
    /// </summary>
    private float sqrDetectionRadius;
    /// <summary>
    /// Gates the missile block of Update. Missiles launched while it is false are neither moved nor
    /// collision-tested until it turns true.
    /// </summary>
    private bool missileActive = false;
    /// <summary>
    /// Yaw step in degrees used by the spread patterns, overwritten by every ShootBullet call. The
    /// four-argument overload sets it to 0, which makes 3-way bursts leave in a single direction.
    /// </summary>
    private float angleForBullets = 0f;
    // var for the enemy set by the enemy manager
    private int idMachineGunDefinition;
    /// <summary>
    /// Indices into bulletDefinitionsList, found by InitPlayerBullets for the machine gun and the
    /// two 3-way player shots. Each stays 0 if no definition of its type is loaded.
    /// </summary>
    private int id3WayDefinition;
    private int id3Way1Definition;
    /// <summary>
    /// Next uniqueID for boss and bomb bullets. Both pools draw from this one counter, so ids stay
    /// distinct across them and BulletBossDead and BulletBombDead can each search by id.
    /// InitBulletManager, ClearBullets and RestartBullets reset it.
    /// </summary>
    private int uniqueidBulletBosses = 0;
    /// <summary>
    /// Number of missile BulletObjects created in InitPlayerBullets, and therefore the most
    /// missiles that can be in flight at once.
    /// </summary>
    public int Maxmissile = 1;
    // Used for machineGun bullet counter
    private int counterBullets = 0;
    /// <summary>
    /// Bullets already fired in the current MachineGun volley. It survives between calls, so a
    /// volley cut short by a busy slot resumes on the next trigger.
    /// </summary>
    private int cnt = 0;
    /// <summary>
    /// Position (0 to 2) in the current player 3-way burst. Like cnt, it persists when a burst is
    /// interrupted.
    /// </summary>
    private int cnt3Way = 0;
    /// <summary>
    /// Half-spread of the player 3-way burst in degrees: with 7.5, the three shots leave at +7.5,
    /// -7.5 and 0 relative to the starting yaw.
    /// </summary>
    public float angle3WayPlayer = 7.5f;
    /// <summary>
    /// Holds bulletDefinitionsList once the load started in Awake completes. Every pool reads
    /// damage, speed, lifetime and prefab names from it by index.
    /// </summary>
    private LoadBulletsBase bulletsDefinitions = new LoadBulletsBase();
    // Bullet Sprite Instances
    private BetterList<Transform> bulletSpritesPlayerList;
    /// <summary>
    /// Sprite Transforms, 120 per list, kept parallel to bulletObjList. The sprite at
    /// counterBullets goes to the bullet fired from that slot, which is how the machine gun and
    /// both 3-way shots share one BulletObject pool yet look different.
    /// </summary>
    private BetterList<Transform> bulletSpritesPlayer3WayList;
    private BetterList<Transform> bulletSpritesPlayer3Way1List;
    // Player Missile object list
	private BetterList<BulletObject> bulletObjList;
    /// <summary>
    /// Missile pool. Its entries have no death handler and sit in no alive list; Update and
    /// DeactiveMissile find live ones through GetBulletAlive.
    /// </summary>
    private BetterList<BulletObject> missileObjList;
    // Enemy bullet object list
    private BetterList<BulletObject> bulletObjEnemyList;
    /// <summary>
    /// Boss bullets, each subscribed to BulletBossDead and given a uniqueID. Fired ones are also
    /// added to bossesBulletsAliveList.
    /// </summary>
    private BetterList<BulletObject> bossesBulletsList;
    /// <summary>
    /// Bomb bullets from worms, brain bugs and mites, subscribed to BulletBombDead. Fired ones are
    /// added to bombsAndShipsAliveList, and the same list is searched for _greenShip shots.
    /// </summary>
    private BetterList<BulletObject> bombsBulletList;
    /// <summary>
    /// Ejected shell cases, created only under max quality. 45 are built, so shots from slots 45
    /// and above all reuse case 0.
    /// </summary>
    private BetterList<BulletCase> bulletCaseList;
    /// <summary>
    /// Alive lists are subsets of the pools that hold only fired bullets, so Update can move and
    /// test them without scanning whole pools. Entries leave through the death handlers, which
    /// remove by uniqueID, or in bulk through the reset methods.
    /// </summary>
    private BetterList<BulletObject> bulletsAliveList;
    private BetterList<BulletObject> bossesBulletsAliveList;
    private BetterList<BulletObject> bombsAndShipsAliveList;
    /// <summary>
    /// Shot counts at which SlideBullet switches sweep direction. InitBulletManager sets them from
    /// the slide pool size of 40 using integer division: 40/3 = 13, so section1 = 13 and section2 =
    /// 26.
    /// </summary>
    private int section1 = 0;
    private int section2 = 0;
    private int section1DoubleSlice = 0;
    private int section2DoubleSlice = 0;
    /// <summary>
    /// Extra speed handed to every enemy shot. ShootBullet overwrites it on each call, and the
    /// single-shot helpers then copy initialExtraSpeed back into it.
    /// </summary>
    private float bulletExtraSpeed = 0f;
    private float initialExtraSpeed = 0f;
    /// <summary>
    /// Shots fired in the current slide sweep. It is a single counter shared by every enemy using
    /// _slideBullet, and it is reset to 0 when a sweep ends or when the pools are initialised.
    /// </summary>
    private int totalBulletsFiredSlide = 0;
    private int totalBulletsFiredSlide2 = 0;
    /// <summary>
    /// Turret Transform of the current enemy shot, stored by ShootBullet and read by every pattern
    /// helper for origin and direction. The helpers rotate it in place, so the caller's Transform
    /// is left turned afterwards.
    /// </summary>
    private Transform turretTransform;
    private Transform turretTransform2;
    /// <summary>
    /// Radius used for player-bullet against bomb tests. Only the value at Start counts, since
    /// Start squares it.
    /// </summary>
    public float detectionBulletRadius = .7f;
    /// <summary>
    /// Set true at the start of every ShootBullet call. A helper sets it false when it fires its
    /// single shot, or when it finds the extra ready bullet that ends a burst; if the pool runs out
    /// first, it stays true.
    /// </summary>
    public bool isFiring { get; set; }

    //********************
    //public methods
    //********************
    public void SetExtraBulletSpeed(float extraSpeed) {
        // Both fields take the value so the single-shot helpers can restore this speed after a
        // shot. The next ShootBullet call replaces bulletExtraSpeed with its own argument.
        bulletExtraSpeed = extraSpeed;
        initialExtraSpeed = bulletExtraSpeed;
    }
    //********************
    private void Awake() {
        if (RootGameManager.instance.qualityValue == 1) {
            maxQualitySettings = true;
        }

        bulletObjList = new BetterList<BulletObject>();
        bulletObjEnemyList = new BetterList<BulletObject>();
        missileObjList = new BetterList<BulletObject>();
        bombsBulletList = new BetterList<BulletObject>();
        bossesBulletsList = new BetterList<BulletObject>();
        bulletsAliveList = new BetterList<BulletObject>();
        bossesBulletsAliveList = new BetterList<BulletObject>();
        bombsAndShipsAliveList = new BetterList<BulletObject>();
        bulletSpritesPlayerList = new BetterList<Transform>();
        bulletSpritesPlayer3WayList = new BetterList<Transform>();
        bulletSpritesPlayer3Way1List = new BetterList<Transform>();
        waveManager = GetComponent<WaveManager>();
        groundEnemyManager = GetComponent<GroundEnemyManager>();

        if (maxQualitySettings) {
			bulletCaseList = new BetterList<BulletCase>();
        }// player bullet cases

        // InitPlayerBullets runs from the callback and only when it reports success, so a failed
        // load leaves the player and missile pools empty.
        bulletsDefinitions.InitBulletsDefinition("BulletsList", (bool success) => {
            if (success) {
                InitPlayerBullets();
            }
        });
    }

    /// <summary>
    /// Squares the radius once, so per-frame collision tests can compare squared magnitudes without
    /// a square root.
    /// </summary>
    void Start() {
        sqrDetectionRadius = detectionBulletRadius * detectionBulletRadius;
    }

    /// <summary>
    /// Subscribes to the pause event. If the game manager instance is not there yet, nothing is
    /// subscribed and pausing will not reach this component.
    /// </summary>
    void OnEnable(){
		if (RootGameManager.instance != null) {
			RootGameManager.instance.E_EventGamePaused += SetGameInPause;
		}
    }
    
	/// <summary>
	/// Tears everything down: detaches the death handlers, destroys the GameObjects of every pool,
	/// sprite list and bullet case, and drops references. Awake does not run again when the
	/// component is re-enabled, so nothing rebuilds the lists nulled here.
	/// </summary>
	void OnDisable() {
		if (RootGameManager.instance != null) {
			RootGameManager.instance.E_EventGamePaused -= SetGameInPause;
		}

		// Handlers are detached before the lists are cleared, so no bullet keeps a delegate
		// pointing back at this component. The alive lists are subsets of the pools, so their
		// GameObjects are destroyed through the pool loops below instead.
		if (bulletsAliveList != null) {
			// unsuscribe delegates from all bullets of player
			for (int i = bulletsAliveList.size - 1; i >= 0; i--) {
				bulletsAliveList[i].EvntBulletDead -= BulletDead;
			}
			bulletsAliveList.Clear();
		}

		if (bossesBulletsAliveList != null) {
			// unsuscribe delegates from all bullets of enemies
			for (int i = bossesBulletsAliveList.size - 1; i >= 0; i--) {
				bossesBulletsAliveList[i].EvntBulletDead -= BulletBossDead;
			}
			bossesBulletsAliveList.Clear();
		}

		if (bombsAndShipsAliveList != null) {
			// unsuscribe delegates from all bullets of enemies
			for (int i = bombsAndShipsAliveList.size - 1; i >= 0; i--) {
				bombsAndShipsAliveList[i].EvntBulletDead -= BulletBombDead;
			}
			bombsAndShipsAliveList.Clear();
		}

		// Pools own their bullet GameObjects: each is destroyed if it still exists, and then the
		// list is cleared.
		if (bulletObjList != null) {
			for (int i = bulletObjList.size - 1; i >= 0; i--) {
				if(bulletObjList[i].ReturnBulletGO() != null) {
					Destroy(bulletObjList[i].ReturnBulletGO());
				}
			}
			bulletObjList.Clear();
		}

		if (missileObjList != null) {
			for (int i = missileObjList.size - 1; i >= 0; i--) {
				if(missileObjList[i].ReturnBulletGO() != null) {
					Destroy(missileObjList[i].ReturnBulletGO());
				}
			}
			missileObjList.Clear();
		}

		if (bossesBulletsList != null) {
			for (int i = bossesBulletsList.size - 1; i >= 0; i--) {
				if(bossesBulletsList[i].ReturnBulletGO() != null) {
					Destroy(bossesBulletsList[i].ReturnBulletGO());
				}
			}
			bossesBulletsList.Clear();
		}
        if(bulletObjEnemyList!=null){
            for (int i = bulletObjEnemyList.size - 1; i >= 0; i--){
                if (bulletObjEnemyList[i].ReturnBulletGO() != null) {
                    Destroy(bulletObjEnemyList[i].ReturnBulletGO());
                }
            }
            bulletObjEnemyList.Clear();
        }
		if (bombsBulletList != null) {
			for (int i = bombsBulletList.size - 1; i >= 0; i--) {
				if(bombsBulletList[i].ReturnBulletGO() != null) {
					Destroy(bombsBulletList[i].ReturnBulletGO());
				}
			}
			bombsBulletList.Clear();
		}

		// Guarded by the flag because bulletCaseList is only created under max quality.
		if (maxQualitySettings) {
			for (int i = bulletCaseList.size - 1; i >= 0; i--) {
				if (bulletCaseList[i].thisTransform != null) {
					Destroy (bulletCaseList[i].thisTransform.gameObject);
				}
			}
			bulletCaseList.Clear();
		}

		// Sprites are separate instances not owned by any BulletObject, so they need their own
		// destroy loops. These lists are not null-checked because Awake creates them
		// unconditionally.
		for (int i = bulletSpritesPlayerList.size -1; i >= 0; i--) {
				Destroy(bulletSpritesPlayerList[i].gameObject);
			}
		for (int i = bulletSpritesPlayer3WayList.size -1; i >= 0; i--) {
			Destroy(bulletSpritesPlayer3WayList[i].gameObject);
		}
		for (int i = bulletSpritesPlayer3Way1List.size -1; i >= 0; i--) {
			Destroy(bulletSpritesPlayer3Way1List[i].gameObject);
		}

		// Nulling these references lets them be collected. The sprite lists, bulletObjEnemyList,
		// bulletCaseList and the alive lists keep their emptied objects.
		missileObjList = null;
		bulletRootContainer = null;
		bulletObjList = null;
		bossesBulletsList = null;
		bombsBulletList = null;
		turretTransform = null;
		thePlayer = null;
		waveManager = null;
		groundEnemyManager = null;
		bulletsDefinitions = null;
     }

    /// <summary>
    /// Resets bullets between stages. The player pool is kept and its bullets are killed, while the
    /// boss, bomb and enemy pools are destroyed outright, so InitBulletManager must run again
    /// before enemies can fire. Missiles and bullet cases are left untouched.
    /// </summary>
    public void ClearBullets() {
        uniqueidBulletBosses = 0;
        if (bulletsAliveList != null) {
            // kill all bullets of player with their delegate unsuscribed meanwhile (the player pool is kept)
            for (int i = bulletsAliveList.size - 1; i >= 0; i--) {
                // The handler is detached around the kill, so any death event BulletDead raises
                // cannot remove entries from bulletsAliveList while this loop walks it.
                // Reattaching lets the pooled bullet report its death on later shots.
                bulletsAliveList[i].EvntBulletDead -= BulletDead;
                bulletsAliveList[i].BulletDead();
                bulletsAliveList[i].EvntBulletDead += BulletDead;
            }
            bulletsAliveList.Clear();
        }

        if (bossesBulletsAliveList != null) {
            // unsuscribe delegates from all bullets of enemies
            for (int i = bossesBulletsAliveList.size - 1; i >= 0; i--) {
                // Boss and bomb bullets are not killed here, only detached, because their
                // GameObjects are destroyed a few lines below.
                bossesBulletsAliveList[i].EvntBulletDead -= BulletBossDead;
            }
            bossesBulletsAliveList.Clear();
        }

        if (bombsAndShipsAliveList != null) {
            // unsuscribe delegates from all bullets of enemies
            for (int i = bombsAndShipsAliveList.size - 1; i >= 0; i--) {
                bombsAndShipsAliveList[i].EvntBulletDead -= BulletBombDead;
            }
            bombsAndShipsAliveList.Clear();
        }
        
        if (bossesBulletsList != null) {
            for (int i = bossesBulletsList.size - 1; i >= 0; i--) {
                if (bossesBulletsList[i].ReturnBulletGO() != null) {
                    Destroy(bossesBulletsList[i].ReturnBulletGO());
                }
            }
            bossesBulletsList.Clear();
        }
        
        if (bulletObjEnemyList != null) {
            for (int i = bulletObjEnemyList.size - 1; i >= 0; i--) {
                if (bulletObjEnemyList[i].ReturnBulletGO() != null) {
                    Destroy(bulletObjEnemyList[i].ReturnBulletGO());
                }
            }
            bulletObjEnemyList.Clear();
        }
        
        if (bombsBulletList != null) {
            for (int i = bombsBulletList.size - 1; i >= 0; i--) {
                if (bombsBulletList[i].ReturnBulletGO() != null) {
                    Destroy(bombsBulletList[i].ReturnBulletGO());
                }
            }
            bombsBulletList.Clear();
        }
    }

    /// <summary>
    /// A softer reset than ClearBullets: every pool is kept, so no re-initialisation is needed.
    /// Alive player, boss and bomb bullets are killed with their handlers detached around the kill,
    /// then reattached. Alive missiles are killed, and every player pool entry is killed whether
    /// fired or not. bulletObjEnemyList is not touched here; RemoveBulletsFromScreen handles it.
    /// </summary>
    public void RestartBullets() {
        uniqueidBulletBosses = 0;
        if (bulletsAliveList != null) {
            for (int i = bulletsAliveList.size - 1; i >= 0; i--) {
                bulletsAliveList[i].EvntBulletDead -= BulletDead;
                bulletsAliveList[i].BulletDead();
                bulletsAliveList[i].EvntBulletDead += BulletDead;
            }
            bulletsAliveList.Clear();
        }

        if (bossesBulletsAliveList != null) {
            for (int i = bossesBulletsAliveList.size - 1; i >= 0; i--) {
                bossesBulletsAliveList[i].EvntBulletDead -= BulletBossDead;
                bossesBulletsAliveList[i].BulletDead();
                bossesBulletsAliveList[i].EvntBulletDead += BulletBossDead;
            }
            bossesBulletsAliveList.Clear();
        }

        if (bombsAndShipsAliveList != null) {
            for (int i = bombsAndShipsAliveList.size - 1; i >= 0; i--) {
                bombsAndShipsAliveList[i].EvntBulletDead -= BulletBombDead;
                bombsAndShipsAliveList[i].BulletDead();
                bombsAndShipsAliveList[i].EvntBulletDead += BulletBombDead;
            }
            bombsAndShipsAliveList.Clear();
        }
        // Missiles are checked with GetBulletAlive first because no alive list tracks them.
        for (int i = 0, ni = missileObjList.size; i < ni; i++) {
            if(missileObjList[i].GetBulletAlive()) {
                missileObjList[i].BulletDead();
            }
        }
        // This pass covers the whole player pool, not just bulletsAliveList, and detaches no
        // handler. bulletsAliveList was already cleared above, so the handler's search finds
        // nothing to remove.
        for (int i = bulletObjList.size - 1; i >= 0; i--) {
            bulletObjList[i].BulletDead();
        }
    }
    /// <summary>
    /// Handler for the game manager's pause event; Update reads the flag each frame.
    /// </summary>
    private void SetGameInPause(bool theValue){
        gameInPause = theValue;
    }

    /// <summary>
    /// Appends maxbullets boss-style bullets to aList, each copying the stats of definition
    /// idBullet. Each gets the next uniqueID from uniqueidBulletBosses and subscribes the given
    /// death handler, which is how BulletBossDead or BulletBombDead later finds it. Example: with
    /// the counter at 10 and maxbullets 3, the ids are 10, 11 and 12, and the counter ends at 13. A
    /// maxbullets of 0 or less adds nothing.
    /// </summary>
    private void CreateBossesBullet(ref BetterList<BulletObject> aList, Action<int> action, int maxbullets, int idBullet) {
        for (int i = 0; i < maxbullets; i++){ // enemy bullets
			BulletObject newBullet = new BulletObject();		
            newBullet.damagePerHit = bulletsDefinitions.bulletDefinitionsList[idBullet].damage;
            newBullet.lifeTime = bulletsDefinitions.bulletDefinitionsList[idBullet].lifetime;
            newBullet.speed = bulletsDefinitions.bulletDefinitionsList[idBullet].speed;
            newBullet.spreadFactor = bulletsDefinitions.bulletDefinitionsList[idBullet].spreadFactor;
            newBullet.BulletType = bulletsDefinitions.bulletDefinitionsList[idBullet].bulletType;
            newBullet.healthBullet = bulletsDefinitions.bulletDefinitionsList[idBullet].healthBullet;
            newBullet.uniqueID = uniqueidBulletBosses;
            newBullet.EvntBulletDead += action;
            // The prefab is loaded by name from Resources under Prefabs/Bullets and parked at the
            // container's position. Unlike the bullet cases, it is not parented to the container.
            GameObject bulletGO = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/" + bulletsDefinitions.bulletDefinitionsList[idBullet].prefabName), bulletRootContainer.transform.position, Quaternion.identity);
            newBullet.InitBullet(bulletGO);
			aList.Add(newBullet);
            uniqueidBulletBosses++;
            bulletGO = null;
      	}
    }

    /// <summary>
    /// Init normal Bullet Pool
    /// </summary>
    public void InitBulletManager() {
        // helper vars
        uniqueidBulletBosses = 0;
        // The pool sizing below keeps, per prefab name, the largest count any single enemy needs
        // rather than the sum, so enemies sharing a prefab share one batch. The slide counters are
        // reset so a new stage starts a fresh sweep.
        totalBulletsFiredSlide = 0;
        totalBulletsFiredSlide2 = 0;
        // it calculates the maximum bullet size to be instantiated
        Dictionary<string, int> bulletsSummary = new Dictionary<string,int>();
        // check wave instance for enemyBullets
        for(int i = 1, ai = waveManager.ReturnEnemiesPool().size; i < ai; i++){
            int totalBullets = 0;
            for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
                // A definition counts for an enemy when its bulletType equals the enemy's primary
                // weapon type. Enemies without a primary weapon are skipped.
                if(waveManager.ReturnEnemiesPool()[i].primaryShoot!= null && bulletsDefinitions.bulletDefinitionsList[j].bulletType == waveManager.ReturnEnemiesPool()[i].primaryShoot.bulletType) {
                    switch(bulletsDefinitions.bulletDefinitionsList[j].bulletType) {

                        case _BulletTypes._3wayBullet:
                        case _BulletTypes._3wayBulletSpray:
                            // 3-way bursts need three bullets per shot plus headroom: 3 shots of 2
                            // per round gives 3 × 2 × 4 = 24 bullets.
                            totalBullets = waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound * 4; // extra bullets
                        break;
                        case _BulletTypes._slideBullet:
                            // Slide sweeps use a fixed 40, which also fixes the sweep breakpoints
                            // that SlideBullet uses.
                            totalBullets = 40;
                            section1 = totalBullets/3;
                            section2 = section1 + totalBullets/3;
                        break;
                        case _BulletTypes._circleBullet:
                            // A fixed 72. CircleBullet fires at most 34 per burst, so this holds
                            // two full bursts.
                            totalBullets = 72;
                        break;
                        case _BulletTypes._enemyBullet:
                            // Example: 5 shots of 2 per round gives 10 + 30 = 40.
                            totalBullets = (waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound) + 30; // this 30 is because is possible that Pool generates pool extra
                        break;
                        case _BulletTypes._enemySemiBossBullet:
                            totalBullets = (waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound) + 10; // this 10 is because is possible that Pool generates pool extra
                        break;
                        default:
                            totalBullets = 0;
                        break;                        
                    }

                    // A count of 0 means the type is not kept in the enemy pool. If two enemies
                    // need the same prefab, say 40 and 50, the entry ends at 50.
                    if(totalBullets!= 0) {
                        if (!bulletsSummary.ContainsKey(bulletsDefinitions.bulletDefinitionsList[j].prefabName)) {
                            bulletsSummary.Add(bulletsDefinitions.bulletDefinitionsList[j].prefabName, totalBullets);
                        }else if (totalBullets > bulletsSummary[bulletsDefinitions.bulletDefinitionsList[j].prefabName]){
                            bulletsSummary[bulletsDefinitions.bulletDefinitionsList[j].prefabName] = totalBullets;
                        }
                    }
                }
            }
        }

        // instantiate enemy bullets
        // this list is in charge of enemies
        foreach (KeyValuePair<string, int> item in bulletsSummary) {
            // For each needed prefab, every definition carrying that prefab name gets one bullet
            // per count, so n definitions sharing a prefab produce n × count bullets, each with
            // its own definition's stats. These bullets get no uniqueID or death handler; Update
            // finds live ones by scanning the pool.
            for (int i = 0; i < item.Value; i++) {
                for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
                    if (bulletsDefinitions.bulletDefinitionsList[j].prefabName.Equals(item.Key)) {
                        BulletObject newBullet = new BulletObject();
                        newBullet.damagePerHit = bulletsDefinitions.bulletDefinitionsList[j].damage;
                        newBullet.lifeTime = bulletsDefinitions.bulletDefinitionsList[j].lifetime;
                        newBullet.speed = bulletsDefinitions.bulletDefinitionsList[j].speed;
                        newBullet.spreadFactor = bulletsDefinitions.bulletDefinitionsList[j].spreadFactor;
                        newBullet.BulletType = bulletsDefinitions.bulletDefinitionsList[j].bulletType;
                        newBullet.healthBullet = bulletsDefinitions.bulletDefinitionsList[j].healthBullet;
                        GameObject bulletGO = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/" + item.Key), bulletRootContainer.transform.position, Quaternion.identity);
                        newBullet.InitBullet(bulletGO);
                        bulletObjEnemyList.Add(newBullet);
                        bulletGO = null;
                    }
                }
            }
        }

        // The dictionary is reused for ground enemies, and a second batch is instantiated for them
        // at the end. A prefab used by both wave and ground enemies therefore ends up with two
        // separate batches.
        bulletsSummary.Clear();

        // check all waves instanced for bossesBullets
        int totalBossesBullets= 0;
        // The first four wave enemies are scanned for boss-pool weapons. Unlike the summary above,
        // each match instantiates its bullets immediately, so two of these enemies with the same
        // weapon get two batches.
        for (int i = 0; i < 4;i++){
            // first for is in charge to get the instance
            // then I look for the bulletType in the bullets enum...
            for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
              
                // Same type match as above, but against the primary weapons of enemies 0 to 3.
                if (waveManager.ReturnEnemiesPool()[i].primaryShoot != null && bulletsDefinitions.bulletDefinitionsList[j].bulletType == waveManager.ReturnEnemiesPool()[i].primaryShoot.bulletType) {
                    switch(bulletsDefinitions.bulletDefinitionsList[j].bulletType) {
                        case _BulletTypes._3wayBulletBoss:
                            // Example: 4 shots of 2 per round gives 4 × 2 × 3 = 24 boss bullets.
                            totalBossesBullets = waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound * 3;;// for an 3way is * 3, fan is * 5
                            CreateBossesBullet(ref bossesBulletsList, BulletBossDead, totalBossesBullets, j);
                        break;   
                        case _BulletTypes._enemyBoss1Bullet:
                            totalBossesBullets = waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound;
                            CreateBossesBullet(ref bossesBulletsList, BulletBossDead, totalBossesBullets, j);
                        break;                       
                        case _BulletTypes._3wayManta:
                            // Manta 3-way and shower patterns take a fixed 200, regardless of the
                            // enemy's shot settings.
                            totalBossesBullets = 200;
                            CreateBossesBullet(ref bossesBulletsList, BulletBossDead, totalBossesBullets, j);
                        break;
                        case _BulletTypes._enemyMiteBullet:
                            // Mite shots go into the bomb pool with the bomb death handler, so
                            // GreenshipEnemyBullets fires them and Update tests them the way it
                            // tests bombs.
                            totalBossesBullets = (waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound) + 4;// can be extra requested
                            CreateBossesBullet(ref bombsBulletList, BulletBombDead, totalBossesBullets, j);
                        break;
                        case _BulletTypes._enemyBossBullet:
                            totalBossesBullets = (waveManager.ReturnEnemiesPool()[i].primaryShoot.totalShotsToFire * waveManager.ReturnEnemiesPool()[i].primaryShoot.shotsPerRound) + 4;// can be extra requested
                            CreateBossesBullet(ref bossesBulletsList, BulletBossDead, totalBossesBullets, j);
                        break;
                        case _BulletTypes._showerBulletHell:
                            totalBossesBullets = 200;
                            CreateBossesBullet(ref bossesBulletsList, BulletBossDead, totalBossesBullets, j);
                        break;
                        default:
                            totalBossesBullets = 0;
                        break;                        
                    }
                }
            }
        }
        // Ground targets are scanned against every definition j, and null entries are skipped.
        // Worms size bomb bullets from their child enemies and brain bugs from both of their
        // weapons. Any target's primary weapon also feeds the shared summary.
        totalBossesBullets = 0;
        for (int i = 0; i < groundEnemyManager.ReturnGroundTargetsList().size; i++) {
            
            if(groundEnemyManager.ReturnGroundTargetsList()[i]!= null){
                // is an enemy worm
                for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
                    // For a worm, counts six bullets per round for each child whose secondary
                    // weapon matches definition j, and creates them in the bomb pool. Example: two
                    // matching children with 3 per round give 3 × 6 + 3 × 6 = 36. When nothing
                    // matches, the call creates nothing.
                    if(groundEnemyManager.ReturnGroundTargetsList()[i].GetComponent<EnemyWorm>() != null){
                        EnemyWorm myWorm = groundEnemyManager.ReturnGroundTargetsList()[i] as EnemyWorm;
                        if(myWorm!= null){
                            for (int k = 0; k < myWorm.childEnemies.Count; k++) {
                                if (myWorm.childEnemies[k].secondaryShoot != null && bulletsDefinitions.bulletDefinitionsList[j].bulletType == myWorm.childEnemies[k].secondaryShoot.bulletType){
                                    totalBossesBullets += myWorm.childEnemies[k].secondaryShoot.shotsPerRound * 6;
                                }
                            }
                            CreateBossesBullet(ref bombsBulletList, BulletBombDead, totalBossesBullets, j);
                        }
                    }
                    // is an brainBug or brainBugFly
                    totalBossesBullets = 0;
                    // A brain bug gets two batches in the bomb pool: totalShots × per-round for
                    // its primary weapon, and the same product plus 4 for its secondary. Each
                    // batch is created only for the definition matching that weapon.
                    if (groundEnemyManager.ReturnGroundTargetsList()[i].GetComponent<EnemyBrainBugBoss>() != null){
                        EnemyBrainBugBoss myBrain = groundEnemyManager.ReturnGroundTargetsList()[i] as EnemyBrainBugBoss;
                        if(myBrain!=null){

                            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.bulletType){
                                totalBossesBullets = groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.totalShotsToFire * groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.shotsPerRound;
                            }
                            
                            CreateBossesBullet(ref bombsBulletList, BulletBombDead, totalBossesBullets, j);

                            totalBossesBullets = 0;
                            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == myBrain.secondaryShoot.bulletType){
                                totalBossesBullets = (myBrain.secondaryShoot.totalShotsToFire * myBrain.secondaryShoot.shotsPerRound) + 4;
                            }
                            
                            CreateBossesBullet(ref bombsBulletList, BulletBombDead, totalBossesBullets, j);
                        }
                    }
                    // Any ground target's primary weapon also sizes the enemy pool, with the same
                    // max-per-prefab rule as wave enemies: 3-way kinds take ×4 and single-bullet
                    // kinds take +10. Example: a turret firing 3 shots of 2 per round needs 24 of
                    // its 3-way prefab.
                    int totalBullets = 0;
                    // checks all enemies and weapon types
                    if (groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot != null && bulletsDefinitions.bulletDefinitionsList[j].bulletType == groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.bulletType) {
                        switch (bulletsDefinitions.bulletDefinitionsList[j].bulletType) {
                            case _BulletTypes._3wayBullet:
                            case _BulletTypes._3wayBulletTurret:
                            case _BulletTypes._3wayBulletTurretSpray:
                            case _BulletTypes._3wayBulletSpray:
                                totalBullets = groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.shotsPerRound * groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.totalShotsToFire * 4;
                                break;
                            case _BulletTypes._enemyBullet:
                            case _BulletTypes._enemyGroundBullet:
                            case _BulletTypes._acidEnemy:
                            case _BulletTypes._acidEnemy2:
                            case _BulletTypes._enemySemiBossBullet:
                                totalBullets = (groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.shotsPerRound * groundEnemyManager.ReturnGroundTargetsList()[i].primaryShoot.totalShotsToFire) + 10;
                                break;
                            default:
                                totalBullets = 0;
                                break;
                        }
                        if (totalBullets != 0) {
                            if (!bulletsSummary.ContainsKey(bulletsDefinitions.bulletDefinitionsList[j].prefabName)) {
                                bulletsSummary.Add(bulletsDefinitions.bulletDefinitionsList[j].prefabName, totalBullets);
                            } else if (totalBullets > bulletsSummary[bulletsDefinitions.bulletDefinitionsList[j].prefabName]) {
                                bulletsSummary[bulletsDefinitions.bulletDefinitionsList[j].prefabName] = totalBullets;
                            }
                        }
                    }// same type of bullets
                }//bulletList index
            }// null
            
        } //ground Enemy Manager

        // Same instantiation as for wave enemies, appended to bulletObjEnemyList, so after this
        // call the pool holds both batches.
        foreach (KeyValuePair<string, int> item in bulletsSummary) {
            for (int i = 0; i < item.Value; i++) {
                for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
                    if (bulletsDefinitions.bulletDefinitionsList[j].prefabName.Equals(item.Key)) {
                        BulletObject newBullet = new BulletObject();
                        newBullet.damagePerHit = bulletsDefinitions.bulletDefinitionsList[j].damage;
                        newBullet.lifeTime = bulletsDefinitions.bulletDefinitionsList[j].lifetime;
                        newBullet.speed = bulletsDefinitions.bulletDefinitionsList[j].speed;
                        newBullet.spreadFactor = bulletsDefinitions.bulletDefinitionsList[j].spreadFactor;
                        newBullet.BulletType = bulletsDefinitions.bulletDefinitionsList[j].bulletType;
                        newBullet.healthBullet = bulletsDefinitions.bulletDefinitionsList[j].healthBullet;
                        GameObject bulletGO = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/" + item.Key), bulletRootContainer.transform.position, Quaternion.identity);
                        newBullet.InitBullet(bulletGO);
                        bulletObjEnemyList.Add(newBullet);
                        bulletGO = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds the player side once definitions exist: 120 machine-gun bullets with ids 0 to 119,
    /// each paired with a sprite instance; 120 sprites for each 3-way player shot; Maxmissile
    /// missiles; and, under max quality, 45 bullet cases. The 3-way shots get no BulletObjects of
    /// their own; they fire from the machine-gun pool, with their own sprites and definition
    /// applied per shot.
    /// </summary>
    private void InitPlayerBullets() {
        int uniqueID = 0;
        int totalBullets = 120;
        for (int j = 0; j < bulletsDefinitions.bulletDefinitionsList.size; j++) {
            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == _BulletTypes._machineGun) {
                idMachineGunDefinition = j;
                // Machine-gun bullets receive only an id and the BulletDead handler here. Their
                // damage and other stats come from SetBulletProperties each time MachineGun or
                // Bullet3WayPlayer fires them.
                for (int i = 0; i < totalBullets; i++) {
                    BulletObject newBullet = new BulletObject();
                    newBullet.uniqueID = uniqueID; 
                    newBullet.EvntBulletDead += BulletDead;
                    // Each bullet's sprite instance sits at the same index in
                    // bulletSpritesPlayerList, which is the index MachineGun later hands to
                    // SetBulletProperties.
                    GameObject bulletGO = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/" + bulletsDefinitions.bulletDefinitionsList[j].prefabName), bulletRootContainer.transform.position, Quaternion.identity);
                    newBullet.InitBullet(bulletGO);
                    bulletObjList.Add(newBullet);
                    GameObject NewBulletSprite = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/BulletSpritePlayer"), bulletRootContainer.transform.position, Quaternion.identity);
                    bulletSpritesPlayerList.Add(NewBulletSprite.transform);
                    uniqueID++;
                }
            }
            // Only sprites are made for the 3-way shots. Their definition index is kept so
            // Bullet3WayPlayer can apply its stats to machine-gun slots at fire time.
            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == _BulletTypes._3wayPlayer) {
                // we min init 
                id3WayDefinition = j;
                for (int i = 0; i < totalBullets; i++) {
                    GameObject NewBulletSprite = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/BulletSpritePlayer3Way"), bulletRootContainer.transform.position, Quaternion.identity);
                    bulletSpritesPlayer3WayList.Add(NewBulletSprite.transform);
                }
            }
            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == _BulletTypes._3wayPlayer1) {
                // we min init 
                id3Way1Definition = j;
                for (int i = 0; i < totalBullets; i++) {
                    GameObject NewBulletSprite = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/BulletSpritePlayer3Way1"), bulletRootContainer.transform.position, Quaternion.identity);
                    bulletSpritesPlayer3Way1List.Add(NewBulletSprite.transform);
                }
            }
            if (bulletsDefinitions.bulletDefinitionsList[j].bulletType == _BulletTypes._missileBullet) {
                // we min init 
                for (int i = 0; i < Maxmissile; i++) {
                    // Missiles copy their stats here and continue the id counter, so when the
                    // machine-gun definition comes first and Maxmissile is 1, the missile gets id
                    // 120. They are not subscribed to any death handler.
                    BulletObject newBullet = new BulletObject();
                    newBullet.damagePerHit = bulletsDefinitions.bulletDefinitionsList[j].damage;
                    newBullet.lifeTime = bulletsDefinitions.bulletDefinitionsList[j].lifetime;
                    newBullet.speed = bulletsDefinitions.bulletDefinitionsList[j].speed;
                    newBullet.spreadFactor = bulletsDefinitions.bulletDefinitionsList[j].spreadFactor;
                    newBullet.BulletType = bulletsDefinitions.bulletDefinitionsList[j].bulletType;
                    newBullet.uniqueID = uniqueID;
                    GameObject bulletGO = (GameObject)Instantiate(Resources.Load("Prefabs/Bullets/" + bulletsDefinitions.bulletDefinitionsList[j].prefabName), bulletRootContainer.transform.position, Quaternion.identity);
                    newBullet.InitBullet(bulletGO);
                    missileObjList.Add(newBullet);
                    uniqueID++;
                }
            }
        }
        // Cases are parented to the container and prepared by their Start. MachineGun and
        // Bullet3WayPlayer reuse case counterBullets when it is below 45, and case 0 otherwise.
        if (maxQualitySettings) {
            // fill the bulletCases
            // bulletcases from player
            for (int i = 0; i < 45; i++) { // for the machineGun
                BulletCase newBulletCase = new BulletCase();
                GameObject bulletCaseGO = (GameObject)Instantiate(bulletCasePrefab, bulletRootContainer.transform.position, Quaternion.identity);
                bulletCaseGO.transform.parent = bulletRootContainer.transform;
                newBulletCase.Start(bulletCaseGO.transform);
                bulletCaseList.Add(newBulletCase);
            }

        }
    }
    /// <summary>
    /// Death handler for player bullets: removes the first alive entry whose uniqueID matches, then
    /// stops. An id that is not in the list is ignored, and the search is linear in the number of
    /// bullets in flight.
    /// </summary>
    private void BulletDead(int idbullet){
        for (int i = 0; i < bulletsAliveList.size; i++) {
            if(idbullet == bulletsAliveList[i].uniqueID){
                bulletsAliveList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Same removal for boss bullets. Their ids come from uniqueidBulletBosses, so they cannot
    /// collide with bomb ids created in the same initialisation.
    /// </summary>
    private void BulletBossDead(int idbullet){
        for (int i = 0; i < bossesBulletsAliveList.size; i++) {
            if(idbullet == bossesBulletsAliveList[i].uniqueID){
                bossesBulletsAliveList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Same removal for bomb and ship bullets.
    /// </summary>
    private void BulletBombDead(int idbullet){
        for (int i = 0; i < bombsAndShipsAliveList.size; i++) {
            if(idbullet == bombsAndShipsAliveList[i].uniqueID){
                bombsAndShipsAliveList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Turns on missile movement and collision in Update. Launching is separate, through
    /// StartShootMissile.
    /// </summary>
    public void ActiveMissile() {
        missileActive = true;
    }

    /// <summary>
    /// Stops missile updates and kills each missile still alive, since Update would otherwise stop
    /// moving them wherever they are.
    /// </summary>
    public void DeactiveMissile() {
        missileActive = false;
        for (int i = 0, ni = missileObjList.size; i < ni; i++) {
            if(missileObjList[i].GetBulletAlive()) {
                missileObjList[i].BulletDead();
            }
        }
    }
    
    /// <summary>
    /// Entry point for player fire. Returns true for the three player weapon types even when a busy
    /// slot meant nothing was fired, and returns false without firing for any other type.
    /// </summary>
    public bool StartShoot(Vector3 pos, Transform _rotation, float speed, int actualPower, _BulletTypes _typeOfBullet) {
        switch (_typeOfBullet) {
            case _BulletTypes._machineGun:
                MachineGun(actualPower, pos, _rotation, speed);
            return true;
            case _BulletTypes._3wayPlayer:
                Bullet3WayPlayer(pos, _rotation, speed, id3WayDefinition,ref bulletSpritesPlayer3WayList);
            return true;
            case _BulletTypes._3wayPlayer1:
                Bullet3WayPlayer(pos, _rotation, speed, id3Way1Definition, ref bulletSpritesPlayer3Way1List);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fires the first missile that reports ready and returns true. Returns false when every
    /// missile is in flight or the pool is empty. It does not check missileActive.
    /// </summary>
    public bool StartShootMissile(Vector3 pos, Quaternion _rotation, float speed) {
        for (int i = 0; i < missileObjList.size; i++) {
            BulletObject item = missileObjList[i]; // idle? shoot 
            if (item.isBulletReadyToShoot()) {
                item.ShootBullet(pos, _rotation, speed);
                return true;
            }
        }
        return false;
    }
    #region player bullets creation
    /// <summary>
    /// Fires one player volley from the shared ring, recursing once per bullet. Power 1 fires one
    /// bullet, 2 fires two, 3 fires three, and 4 or 5 fire four; other values fire nothing and
    /// leave the ring where it is. Each step needs the slot at counterBullets to be ready. A busy
    /// slot just advances the ring and ends the call, leaving cnt mid-volley.
    /// </summary>
    private void MachineGun(int _actualPower, Vector3 pos, Transform _rotation, float speed) {
        int toIterate = 0;
        // Readiness is checked only for the slot at counterBullets; the ring does not search ahead
        // for a free one.
        if (bulletObjList[counterBullets].isBulletReadyToShoot()) {
            switch (_actualPower) {
                case 1:
                    // Power 1 fires a single bullet straight from pos and advances one slot, with
                    // no cnt bookkeeping.
                    bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition],bulletSpritesPlayerList[counterBullets]);
                    bulletObjList[counterBullets].ShootBullet(pos, _rotation.rotation, speed);
                    bulletsAliveList.Add(bulletObjList[counterBullets]);
                    if (maxQualitySettings){
                        if (counterBullets< bulletCaseList.size){
                        BulletCase aCase = bulletCaseList[counterBullets];
                        aCase.LaunchBulletCase(pos, _rotation.rotation);
                    } else {
                        BulletCase aCase = bulletCaseList[0];
                        aCase.LaunchBulletCase(pos, _rotation.rotation);
                    }
                }
                counterBullets++;
                if (counterBullets >= bulletObjList.size) {
                    counterBullets = 0;
                }
                break;
                // Two bullets side by side, shifted 0.28 back in x and 0.18 either side in z.
                // Trace from counterBullets 10: slots 10 and 11 fire, then the third recursion
                // sees cnt = 2, resets it and moves to 13, so slot 12 is skipped. Shell cases
                // launch from pos itself, not from the offset position.
                case 2:
                    toIterate = 2;
                    if (cnt < toIterate) {
                        switch (cnt) {
                            case 0:
                            finalBulletPosition.x = pos.x - .28f;
                            finalBulletPosition.y = pos.y;
                            finalBulletPosition.z = pos.z + .18f;
                            bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                            bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                            bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 1:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z - .18f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition],bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            default:
                            break;
                        }
                        
                        if (maxQualitySettings){
                            if (counterBullets< bulletCaseList.size){
                                BulletCase aCase = bulletCaseList[counterBullets];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            } else {
                                BulletCase aCase = bulletCaseList[0];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            }
                        }
                        cnt++;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                        // The recursion fires the next bullet of the volley. It ends on the else
                        // branch once cnt reaches toIterate, or earlier on a busy slot.
                        MachineGun(_actualPower, pos, _rotation, speed);

                    } else {
                        // Volley complete: cnt resets and the ring advances one more slot, so each
                        // multi-bullet volley leaves one unused slot behind it.
                        cnt = 0;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                    }
                break;
                // Three bullets: one from pos itself and two at the same offsets as power 2.
                case 3:
                    toIterate = 3;
                    if (cnt < toIterate) {
                        switch (cnt) {
                            case 0:
                            bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                            bulletObjList[counterBullets].ShootBullet(pos, _rotation.rotation, speed);
                            bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 1:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z + .18f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 2:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z - .18f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            default:
                            break;
                        }
                        if (maxQualitySettings){
                            if (counterBullets< bulletCaseList.size){
                                BulletCase aCase = bulletCaseList[counterBullets];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            } else {
                                BulletCase aCase = bulletCaseList[0];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            }
                        }
                        cnt++;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                        MachineGun(_actualPower, pos, _rotation, speed);
                    } else {
                        cnt = 0;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                    }
                break;
                // Powers 4 and 5 share a four-bullet fan at z offsets +0.45, +0.18, -0.18 and
                // -0.45, each 0.28 back in x.
                case 4:
                case 5:
                    toIterate = 4;
                    if (cnt < toIterate) {
                        switch (cnt) {
                            case 0:
                            finalBulletPosition.x = pos.x - .28f;
                            finalBulletPosition.y = pos.y;
                            finalBulletPosition.z = pos.z + .45f;
                            bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                            bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                            bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 1:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z + .18f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 2:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z - .18f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            case 3:
                                finalBulletPosition.x = pos.x - .28f;
                                finalBulletPosition.y = pos.y;
                                finalBulletPosition.z = pos.z - .45f;
                                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idMachineGunDefinition], bulletSpritesPlayerList[counterBullets].transform);
                                bulletObjList[counterBullets].ShootBullet(finalBulletPosition, _rotation.rotation, speed);
                                bulletsAliveList.Add(bulletObjList[counterBullets]);
                            break;
                            default:
                            break;
                        }
                        if (maxQualitySettings){
                            if (counterBullets< bulletCaseList.size){
                                BulletCase aCase = bulletCaseList[counterBullets];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            } else {
                                BulletCase aCase = bulletCaseList[0];
                                aCase.LaunchBulletCase(pos, _rotation.rotation);
                            }
                        }
                        cnt++;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                        MachineGun(_actualPower, pos, _rotation, speed);
                    } else {
                        cnt = 0;
                        counterBullets++;
                        if (counterBullets >= bulletObjList.size) {
                            counterBullets = 0;
                        }
                    }
                break;
            }
        } else {
            // Busy slot: skip it. cnt is not reset, so with power 2 and cnt already at 2, the next
            // call fires nothing and only closes the volley.
            counterBullets++;
            if (counterBullets >= bulletObjList.size) {
                counterBullets = 0;
            }
        }
    }

    /// <summary>
    /// Fires a three-bullet player spread from the machine-gun pool by turning the caller's
    /// Transform in place: +angle3WayPlayer, then -2×, then +1×. With 7.5, the shots leave at +7.5,
    /// -7.5 and 0, and the Transform ends where it started. idDefinition and the sprite list decide
    /// which 3-way look the shots get. A busy slot makes the call do nothing, not even advance the
    /// ring, which leaves the Transform and cnt3Way mid-burst.
    /// </summary>
    private void Bullet3WayPlayer(Vector3 pos, Transform _rotation, float speed, int idDefinition, ref BetterList <Transform> _bulletSpritesList){
        if (bulletObjList[counterBullets].isBulletReadyToShoot()) {
            if (cnt3Way < 3) {
                switch (cnt3Way) {
                    case 0:
                        _rotation.localEulerAngles += new Vector3(0, angle3WayPlayer, 0);                    
                    break;
                    case 1:
                        _rotation.localEulerAngles -= new Vector3(0, angle3WayPlayer * 2, 0);
                    break;
                    case 2:
                        _rotation.localEulerAngles += new Vector3(0, angle3WayPlayer, 0);                    
                    break;
                    default:
                    break;
                }
                bulletObjList[counterBullets].SetBulletProperties(bulletsDefinitions.bulletDefinitionsList[idDefinition], _bulletSpritesList[counterBullets]);
                bulletObjList[counterBullets].ShootBullet(pos, _rotation.rotation, speed);
                bulletsAliveList.Add(bulletObjList[counterBullets]);
                if (maxQualitySettings){
                    if (counterBullets< bulletCaseList.size){
                        BulletCase aCase = bulletCaseList[counterBullets];
                        aCase.LaunchBulletCase(pos, _rotation.rotation);
                    } else {
                        BulletCase aCase = bulletCaseList[0];
                        aCase.LaunchBulletCase(pos, _rotation.rotation);
                    }
                }
                cnt3Way++;
                counterBullets++;
                if (counterBullets >= bulletObjList.size) {
                    counterBullets = 0;
                }
                Bullet3WayPlayer(pos, _rotation, speed, idDefinition, ref _bulletSpritesList);
            } else{
                // Burst done: reset and step past one extra slot, as MachineGun does.
                cnt3Way = 0;
                counterBullets++;
                if (counterBullets >= bulletObjList.size) {
                       counterBullets = 0;
                }
            }
        }
    }
    // player and enemy bursts section
    #region bursts bullets enemies
    private void Bullet3WayEnemy(_BulletTypes bulletType){
        // Fires one enemy 3-way burst. The first three ready bullets of the type leave at +angle,
        // -angle and 0 relative to the turret's current heading, as the turret turns +a, -2a, +a
        // between them. These bullets are not added to an alive list; Update reaches them by
        // scanning bulletObjEnemyList.
        int numberOfBullets = 0;
        for (int i = 0; i < bulletObjEnemyList.size; i++) {
            if (bulletObjEnemyList[i].BulletType == bulletType && bulletObjEnemyList[i].isBulletReadyToShoot()) {
                if (numberOfBullets < 3) {
                    switch (numberOfBullets) {
                        case 0:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        case 1:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles - new Vector3(0, angleForBullets * 2, 0);
                            break;
                        case 2:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        default:
                            break;
                    }

                    bulletObjEnemyList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                    numberOfBullets++;
                } else {
                    // Finding a fourth ready bullet is what clears isFiring. With only three
                    // ready, the burst still fires but isFiring stays true.
                    isFiring = false;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same burst as Bullet3WayEnemy, kept as a separate method for the turret type.
    /// </summary>
    private void Bullet3WayTurrets(_BulletTypes bulletType){
        int numberOfBullets = 0;
        for (int i = 0; i < bulletObjEnemyList.size; i++) {
            if (bulletObjEnemyList[i].BulletType == bulletType && bulletObjEnemyList[i].isBulletReadyToShoot()) {
                if (numberOfBullets < 3) {
                    switch (numberOfBullets) {
                        case 0:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        case 1:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles - new Vector3(0, angleForBullets * 2, 0);
                            break;
                        case 2:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        default:
                            break;
                    }

                    bulletObjEnemyList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                    numberOfBullets++;
                } else {
                    isFiring = false;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Same burst, drawn from the boss pool. Each shot is also added to bossesBulletsAliveList,
    /// which is where Update moves boss bullets and tests them against the player.
    /// </summary>
    private void Bullet3WayBoss(_BulletTypes bulletType){
        int numberOfBullets = 0;
        for (int i = 0; i < bossesBulletsList.size; i++) {
            if (bossesBulletsList[i].BulletType == bulletType && bossesBulletsList[i].isBulletReadyToShoot()) {
                if (numberOfBullets < 3) {
                    switch (numberOfBullets) {
                        case 0:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        case 1:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles - new Vector3(0, angleForBullets * 2, 0);
                            break;
                        case 2:
                            turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                            break;
                        default:
                            break;
                    }

                    bossesBulletsList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                    bossesBulletsAliveList.Add(bossesBulletsList[i]);
                    numberOfBullets++;
                } else {
                    isFiring = false;
                    return;
                }
            }
        }
    }
    #endregion bursts bullets enemies

	/// <summary>
	/// Fires the first ready bullet of the type from the boss pool and records it as alive. Unlike
	/// the other single-shot helpers, it leaves bulletExtraSpeed as it is, and ShootBullet ignores
	/// its result and returns true.
	/// </summary>
	private bool BulletEnemyBoss1Bullet(_BulletTypes bulletType) {
		for (int i = 0; i < bossesBulletsList.size; i++) {
			if (bossesBulletsList[i].BulletType == bulletType && bossesBulletsList[i].isBulletReadyToShoot()) {
                bossesBulletsList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                bossesBulletsAliveList.Add(bossesBulletsList[i]);
                isFiring = false;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fires up to 34 ready bullets, turning the turret by angleForBullets before each, so the yaw
	/// accumulates: with 10, the shots leave at +10, +20 … +340 from the turret's heading at call
	/// time. ShootBullet neither aims nor resets the turret for this type, so the ring starts
	/// wherever the turret already points, and the turret ends turned by 34 steps.
	/// </summary>
	private void CircleBullet(_BulletTypes bulletType) {
        int numberOfBullets = 0;
		for (int i = 0; i < bulletObjEnemyList.size; i++) {
			if (bulletObjEnemyList[i].BulletType == bulletType && bulletObjEnemyList[i].isBulletReadyToShoot()) {
					if (numberOfBullets < 34) {
                        finalBulletPosition.x = 0;
                        finalBulletPosition.y = angleForBullets;
                        finalBulletPosition.z = 0;
                        turretTransform.localEulerAngles = turretTransform.localEulerAngles + finalBulletPosition;
                        bulletObjEnemyList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
						numberOfBullets++;
					} else {
                        // As with the 3-way bursts, isFiring clears only when a 35th ready bullet
                        // exists.
                        isFiring = false;
						return;
					}
			}
		}
	}

    /// <summary>
    /// Initiate slide bullet pattern using turret coordinates
    /// </summary>
    private void SlideBullet(_BulletTypes bulletType) {
        // Fires a single bullet per call, so a sweep is spread over successive calls and counted
        // in totalBulletsFiredSlide. ShootBullet re-aims or resets the turret before each call, so
        // each shot is offset by one step from that heading. With angle 5 and sections 13 and 26,
        // shots 0 to 12 leave at +5, shots 13 to 25 at -8, and shots 26 to 53 at +5. The call
        // after shot 53 fires nothing, resets the counter and clears isFiring.
        for (int i = 0; i < bulletObjEnemyList.size; i++) {
            if (bulletObjEnemyList[i].BulletType == bulletType && bulletObjEnemyList[i].isBulletReadyToShoot()) {
                if (totalBulletsFiredSlide < 54) {
                    if (totalBulletsFiredSlide < section1) {
                        turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                    } else if (totalBulletsFiredSlide >= section1 && totalBulletsFiredSlide < section2) {
                        // The middle section swings the other way, by the angle plus 3 degrees.
                        turretTransform.localEulerAngles = turretTransform.localEulerAngles - new Vector3(0, angleForBullets + 3, 0);
                    } else if (totalBulletsFiredSlide >= section2) {
                        turretTransform.localEulerAngles = turretTransform.localEulerAngles + new Vector3(0, angleForBullets, 0);
                    }

                    bulletObjEnemyList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                    totalBulletsFiredSlide++;
                    return;
                } else {
                    isFiring = false;
                    totalBulletsFiredSlide = 0; // restore
                    return;
                }
            }
        }
    }

	/// <summary>
	/// Fires the first ready bomb of the type from the turret, restores the base extra speed, and
	/// records the bomb in bombsAndShipsAliveList. That lets Update move it, test it against the
	/// player and let player bullets hit it. Returns false when none is ready, and ShootBullet
	/// passes that on.
	/// </summary>
	private bool BombEnemyBullets(_BulletTypes bulletType) {
		for (int i = 0, aj = bombsBulletList.size; i < aj; i++) {
			if (bombsBulletList[i].BulletType == bulletType && bombsBulletList[i].isBulletReadyToShoot()) {
                bombsBulletList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                bulletExtraSpeed = initialExtraSpeed;
                isFiring = false;
				bombsAndShipsAliveList.Add(bombsBulletList[i]);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same logic as BombEnemyBullets over the same bomb pool, used for green ship and mite shots.
	/// </summary>
	private bool GreenshipEnemyBullets(_BulletTypes bulletType) {
		for (int i = 0, aj = bombsBulletList.size; i < aj; i++) {
			if (bombsBulletList[i].BulletType == bulletType && bombsBulletList[i].isBulletReadyToShoot()) {
                bombsBulletList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                bulletExtraSpeed = initialExtraSpeed;
                isFiring = false;
				bombsAndShipsAliveList.Add(bombsBulletList[i]);
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Fires the first ready enemy-pool bullet of the type. Nothing is added to an alive list,
    /// since Update scans bulletObjEnemyList directly.
    /// </summary>
    private bool NormalEnemyBullets(_BulletTypes bulletType) {
		for (int i = 0, ai = bulletObjEnemyList.size; i < ai; i++) {
            if (bulletObjEnemyList[i].BulletType == bulletType && bulletObjEnemyList[i].isBulletReadyToShoot()) {
                bulletObjEnemyList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                bulletExtraSpeed = initialExtraSpeed;
                isFiring = false;
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Boss-pool counterpart of NormalEnemyBullets that also records the shot in
	/// bossesBulletsAliveList.
	/// </summary>
	private bool NormalBossEnemyBullets(_BulletTypes bulletType) {
		for (int i = 0, ai = bossesBulletsList.size; i < ai; i++) {
            if (bossesBulletsList[i].BulletType == bulletType && bossesBulletsList[i].isBulletReadyToShoot()) {
                bossesBulletsList[i].ShootBullet(turretTransform.position, turretTransform.rotation, bulletExtraSpeed);
                bulletExtraSpeed = initialExtraSpeed;
                isFiring = false;
                bossesBulletsAliveList.Add(bossesBulletsList[i]);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shorthand with no spread angle. 3-way bursts then collapse to one direction, and circle
    /// bursts fire every bullet the same way.
    /// </summary>
    public bool ShootBullet(float extraSpeed,bool aimtarget, Transform turretPosBullet, _BulletTypes thisBulletType) {
        return ShootBullet(extraSpeed,aimtarget, 0f, turretPosBullet, thisBulletType);
    }
    /// <summary>
    /// Enemy fire entry point. Stores the extra speed, turret and spread angle in fields the
    /// helpers read, then dispatches by type; most types first aim the turret at the player or
    /// reset its local rotation. Burst and pattern types return true even if no bullet was free,
    /// single-shot types return whether one fired, and _missileEnemy fires nothing and returns
    /// false. thePlayer must be set whenever aimtarget is true.
    /// </summary>
    public bool ShootBullet(float extraSpeed,bool aimtarget, float angleBullets, Transform turretPosBullet, _BulletTypes thisBulletType) {
        isFiring = true;
        // Both branches amount to copying extraSpeed, so passing 0 clears any speed set by
        // SetExtraBulletSpeed for this shot.
        if (extraSpeed != 0) {
            bulletExtraSpeed = extraSpeed;
        }else {
            bulletExtraSpeed = 0;
        }
        // The Transform is kept by reference, so every helper turns the caller's actual turret.
        turretTransform =  turretPosBullet;
        if (angleBullets!= 0f) {
             angleForBullets = angleBullets;
        } else {
            angleForBullets = 0f;
        }
        switch (thisBulletType) {
            case _BulletTypes._3wayBulletBoss:
            // LookAt sets the world rotation towards the player, while the identity local rotation
            // points the turret along its parent's forward.
            if (aimtarget) {
                turretTransform.LookAt(thePlayer.transform);
            }else {
                turretTransform.localRotation = Quaternion.identity;
            }
            Bullet3WayBoss(thisBulletType);
            return true;
            case _BulletTypes._3wayManta:
                if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
                }else {
                    turretTransform.localRotation = Quaternion.identity;
                }
                Bullet3WayBoss(thisBulletType);
                return true;
            case _BulletTypes._3wayBulletTurret:
               if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
                }else {
                    turretTransform.localRotation = Quaternion.identity;
                }
                Bullet3WayTurrets(thisBulletType);
                return true;
            case _BulletTypes._3wayBullet:
                if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
                }else {
                    turretTransform.localRotation = Quaternion.identity;
                }
                Bullet3WayEnemy(thisBulletType);
                return true;
            case _BulletTypes._slideBullet:
                if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
                }else {
                    turretTransform.localRotation = Quaternion.identity;
                }
                SlideBullet(thisBulletType);
                return true;
            // No aim or reset here: circle bursts build on the turret's current rotation.
            case _BulletTypes._circleBullet:
                CircleBullet(thisBulletType);
                return true;
            case _BulletTypes._enemyBoss1Bullet:
			    if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
			    }else {
                    turretTransform.localRotation = Quaternion.identity;
			    }
			    BulletEnemyBoss1Bullet(thisBulletType);
			    return true;
		    // Shower and plain boss bullets share one single-shot path from the boss pool.
		    case _BulletTypes._showerBulletHell:
		    case _BulletTypes._enemyBossBullet:
                if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
                }else {
                    turretTransform.localRotation = Quaternion.identity;
                }
                if (NormalBossEnemyBullets(thisBulletType)) return true;
                break;
            // No pool holds enemy missiles, so this type fires nothing and returns false.
            case _BulletTypes._missileEnemy:
             break;
             case _BulletTypes._greenShip:
             case _BulletTypes._enemyMiteBullet:
			    if (aimtarget) {
                    turretTransform.LookAt(thePlayer.transform);
			    }else {
                    turretTransform.localRotation = Quaternion.identity;
			    }
                if (GreenshipEnemyBullets(thisBulletType)) return true;
             break;
             // Worm and brain bug bombs fire with whatever rotation the turret already has.
             case _BulletTypes._bombWorm:
             case _BulletTypes._bombBrainBug:
                if (BombEnemyBullets(thisBulletType)) return true;
                break;
            // Ground bullets skip aiming too and fire along the turret's current heading.
            case _BulletTypes._enemyGroundBullet:
                if (NormalEnemyBullets(thisBulletType)) return true;
            break;
            // Types without their own case, such as _enemyBullet, _3wayBulletSpray or _acidEnemy,
            // fire one bullet from the enemy pool.
            default:
            if (aimtarget) {
                turretTransform.LookAt(thePlayer.transform);
            }else {
                turretTransform.localRotation = Quaternion.identity;
            }
            if (NormalEnemyBullets(thisBulletType)) return true;
            break;
        }
        return false;
    }

    /// <summary>
    /// Kills every live enemy, boss and bomb bullet while keeping all pools, then empties the two
    /// enemy alive lists. Player bullets and missiles are untouched. The lists are cleared after
    /// the loops, so the clear supersedes any removal the death handlers make during the kills.
    /// </summary>
    public void RemoveBulletsFromScreen() {
        for (int i = 0, ai = bulletObjEnemyList.size; i < ai; i++) {
            if(bulletObjEnemyList[i].GetBulletAlive()) {
                bulletObjEnemyList[i].BulletDead();
            }
        }
        for (int i = 0, ai = bossesBulletsList.size; i < ai; i++) {
            if(bossesBulletsList[i].GetBulletAlive()) {
                bossesBulletsList[i].BulletDead();
            }
        }
        for (int i = 0; i < bombsBulletList.size; i++) {
            if(bombsBulletList[i].GetBulletAlive()) {
                bombsBulletList[i].BulletDead();
            }
        }
        // The plain enemy pool is found by scanning, so it has no alive list to clear.
        bombsAndShipsAliveList.Clear();
        bossesBulletsAliveList.Clear();
    }

    #endregion player bullets creation
    /// <summary>
    /// Per-frame pass while not paused, in this order: missiles, player bullets, bombs and ships,
    /// boss bullets, plain enemy bullets, then shell cases. Each moving bullet is updated before it
    /// is tested, so collisions use this frame's positions.
    /// </summary>
    void Update() {
        if (!gameInPause) {
            #region missile
            if (missileActive) {
                // The alive enemy lists are fetched once and passed by reference to each missile,
                // which steers with them, and then to the air and ground hit tests.
                BetterList<BaseEnemy> enemiesList = waveManager.ReturnEnemiesSortedAlive();
                BetterList<BaseEnemy> groundEnemiesList = groundEnemyManager.ReturnEnemiesSortedAlive();
                for (int j = 0, aj = missileObjList.size; j < aj; j++) {
                    if (missileObjList[j].GetBulletAlive()) {
                        missileObjList[j].UpdateBulletMissile(ref enemiesList, ref groundEnemiesList);
                    }
                }
                CheckForCollisionEnemies(missileObjList, ref enemiesList);
                // Missiles use the no-hitbox test against ground enemies, while player bullets
                // below use the hitbox test for both lists.
                CheckForCollisionEnemyGround(missileObjList, ref groundEnemiesList);
            }
            #endregion

            // general player bullets
            if (bulletsAliveList.size >= 1) {
                // The size is read on every pass, so the loop keeps working if entries are removed
                // while it runs.
                for (int i = 0; i < bulletsAliveList.size; i++) {
                    bulletsAliveList[i].UpdateBullet();
                }
                BetterList<BaseEnemy> enemiesList = waveManager.ReturnEnemiesSortedAlive();
                BetterList<BaseEnemy> groundEnemiesList = groundEnemyManager.ReturnEnemiesSortedAlive();
                CheckForCollisionEnemies(bulletsAliveList,ref enemiesList);
                CheckForCollisionEnemies(bulletsAliveList,ref groundEnemiesList);
            }
            // bombs and ships bullets alive
            if (bombsAndShipsAliveList.size >= 1) {
                // Each bomb or ship bullet is tested against the player and then against every
                // alive player bullet, which is how the player can shoot bombs down.
                for (int i = 0; i < bombsAndShipsAliveList.size; i++) {
                    BulletObject item = bombsAndShipsAliveList[i];
                    item.UpdateBullet();
                    CheckBombsCollisionAgainstPlayer(item);
                    CheckBulletCollisionWithBombsAndShips(bulletsAliveList, item);
                }
            }
            // boss bullets alive
            if (bossesBulletsAliveList.size >= 1) {
                for (int i = 0; i < bossesBulletsAliveList.size; i++) {
                    BulletObject item = bossesBulletsAliveList[i];
                    item.UpdateBullet();
                    CheckEnemiesBulletCollisionAgainstPlayer(item);
                }
            }

            // enemy bullets
            for (int i = 0, ai = bulletObjEnemyList.size; i < ai; i++) {
                if (bulletObjEnemyList[i].GetBulletAlive()) {
                    BulletObject item = bulletObjEnemyList[i];
                    item.UpdateBullet();
                    CheckEnemiesBulletCollisionAgainstPlayer(item);
                }
            }

            if (maxQualitySettings) {
                for (int i = 0, ai = bulletCaseList.size; i < ai; i++) {
                    BulletCase item = bulletCaseList[i]; // shooted to disable 
                    if (item.GetAlive()) {
                        item.UpdateBulletCase();
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks bullets and enemies with one pair of indices instead of nested loops. A live bullet is
    /// tested against enemy j: on a hit both indices advance, on a miss only j does, and the bullet
    /// advances when j wraps to 0. A missing bullet is thus tested only from where j stood to the
    /// end. Example with 3 enemies: bullet 0 misses enemies 0, 1 and 2, so j wraps; bullet 1 hits
    /// enemy 0, so bullet 2 starts at enemy 1.
    /// </summary>
    private void CheckForCollisionEnemies(BetterList<BulletObject> theListOfBullets, ref BetterList<BaseEnemy> aEnemiesList) {
        int i = 0;
        int j = 0;
        if (aEnemiesList != null) { // using a edited List
            do {
                BulletObject item = theListOfBullets[i];
                if (item != null) {
                    // Bullets already dying from a delayed hit are skipped without consuming an
                    // enemy.
                    if (!item.BulletIsDeadWithDelay()) {
                        BaseEnemy aEnemy = aEnemiesList[j];
                        if (aEnemy != null) {
                            if (CheckEnemy(aEnemy, item)) {
                                i++;
                                j++;
                                if (j >= aEnemiesList.size) {
                                    j = 0;
                                }
                            } else {
                                j++;
                                if (j >= aEnemiesList.size) {
                                    j = 0;
                                    i++;
                                }
                            }
                        } else {
                            break; // pressumibly it could end the loop if destroyed
                        }
                    } else {
                        i++;
                    }
                } else {
                    // A null bullet ends the whole pass, just as a null enemy does above.
                    break;
                }
            } while (i < theListOfBullets.size && theListOfBullets != null);
        }
    }
    /// <summary>
    /// Same paired walk as CheckForCollisionEnemies, but using the no-hitbox test in
    /// CheckEnemyGround.
    /// </summary>
    private void CheckForCollisionEnemyGround(BetterList<BulletObject> theListOfBullets, ref BetterList<BaseEnemy> aEnemiesList) {
        int i = 0;
        int j = 0;
        if (aEnemiesList != null) { // using a edited List
            do {
                BulletObject item = theListOfBullets[i];
                if (item != null) {
                    if (!item.BulletIsDeadWithDelay()) {
                        BaseEnemy aEnemy = aEnemiesList[j];
                        if (aEnemy != null) {
                            if (CheckEnemyGround(aEnemy, item)) {
                                i++;
                                j++;
                                if (j >= aEnemiesList.size) {
                                    j = 0;
                                }
                            } else {
                                j++;
                                if (j >= aEnemiesList.size) {
                                    j = 0;
                                    i++;
                                }
                            }
                        } else {
                            break; // pressumibly it could end the loop if destroyed
                        }
                    } else {
                        i++;
                    }
                } else {
                    break;
                }
            } while (i < theListOfBullets.size && theListOfBullets != null);
        }
    }
    /// <summary>
    /// Lets the enemy test the bullet position and apply the damage, then ends the bullet as the
    /// returned impact type asks: at once, delayed or briefly delayed, always at the bullet's own
    /// position. Any result other than None counts as a hit.
    /// </summary>
    private bool CheckEnemy(BaseEnemy aEnemy, BulletObject aBullet) {
        _BulletImpactType impactType = _BulletImpactType.None;

        // The enemy's result is an int cast straight to _BulletImpactType, so the two must agree
        // on numbering.
        impactType = (_BulletImpactType)aEnemy.CheckBulletCollision(aBullet.ReturnBulletPosition(), aBullet.damagePerHit, aBullet.BulletType);
        switch (impactType) {

            case _BulletImpactType.None:
            break;
            case _BulletImpactType._normal:
                aBullet.BulletDead(aBullet.ReturnBulletPosition());
            break;
            case _BulletImpactType._delayed:
                aBullet.BulletDeadDelayed(aBullet.ReturnBulletPosition());
            break;
            case _BulletImpactType._delayedShort:
                aBullet.BulletDeadDelayedShort(aBullet.ReturnBulletPosition());
            break;
        }
        if (impactType != _BulletImpactType.None) {
            return true;
        } 

        return false;
    }
    /// <summary>
    /// Same as CheckEnemy, but through the enemy's no-hitbox collision check.
    /// </summary>
    private bool CheckEnemyGround(BaseEnemy aEnemy, BulletObject aBullet) {
        _BulletImpactType impactType = _BulletImpactType.None;

        impactType = (_BulletImpactType)aEnemy.CheckBulletCollisionNohitBox(aBullet.ReturnBulletPosition(), aBullet.damagePerHit, aBullet.BulletType);
        switch (impactType) {

            case _BulletImpactType.None:
            break;
            case _BulletImpactType._normal:
                aBullet.BulletDead(aBullet.ReturnBulletPosition());
            break;
            case _BulletImpactType._delayed:
                aBullet.BulletDeadDelayed(aBullet.ReturnBulletPosition());
            break;
            case _BulletImpactType._delayedShort:
                aBullet.BulletDeadDelayedShort(aBullet.ReturnBulletPosition());
            break;
        }
        if (impactType != _BulletImpactType.None) {
            return true;
        } 

        return false;
    }
    /// <summary>
    /// Tests one bomb or ship bullet against each alive player bullet, and stops once the bomb is
    /// no longer alive. Null entries are skipped here rather than ending the pass.
    /// </summary>
    private void CheckBulletCollisionWithBombsAndShips(BetterList<BulletObject> theListOfPlayerBullets, BulletObject aBombBullet) {
        if (theListOfPlayerBullets != null && theListOfPlayerBullets.size >= 1 && aBombBullet.GetBulletAlive()) {
            int i = 0;
            do {
                BulletObject item = theListOfPlayerBullets[i];
                if (item != null) {
                    if (aBombBullet.GetBulletAlive()) {
                        CheckBulletPlayerAndBulletEnemy(aBombBullet, item);
                        i++;
                    } else {
                        i++;
                        break;
                    }
                } else {
                    i++;
                }
            } while (i < theListOfPlayerBullets.size && theListOfPlayerBullets != null);
        }
    }
    /// <summary>
    /// Uses the projected bomb test. On a hit, the enemy bullet takes the player bullet's damage
    /// through EnableHitEffect, and the player bullet dies at the enemy bullet's position. The
    /// caller ignores the result.
    /// </summary>
    private bool CheckBulletPlayerAndBulletEnemy(BulletObject aBulletEnemy, BulletObject aBullet) {
        if (CheckCollisionBomb(aBullet.ReturnBulletPosition(), aBulletEnemy.ReturnBulletPosition())) {
            aBulletEnemy.EnableHitEffect(aBullet.damagePerHit, aBullet.ReturnBulletPosition(),aBullet.BulletType);
            aBullet.BulletDead(aBulletEnemy.ReturnBulletPosition());
            return true;
        }
        return false;
    }

    /// <summary>
    /// Treats the player as a circle of radius 0.85 on the XZ plane, centred 0.35 below its x
    /// position. A bullet inside it triggers the player's hit effect and dies at the player's
    /// position. A dead player takes no hits.
    /// </summary>
    private void CheckEnemiesBulletCollisionAgainstPlayer(BulletObject theBullet) {
        if (!thePlayer.GetPlayerDead() && theBullet != null) {
            if (CheckCollisionDistanceBosses(theBullet.ReturnBulletPosition(), new Vector3(thePlayer.GetPlayerPosition().x - .35f, thePlayer.GetPlayerPosition().y, thePlayer.GetPlayerPosition().z),.85f)) {
                thePlayer.EnableHitEffect(theBullet);
                theBullet.BulletDead(thePlayer.GetPlayerPosition());
            }
        }
    }

    private void CheckEnemiesGroundBulletCollisionAgainstPlayer(BulletObject theBullet) {
        if (!thePlayer.GetPlayerDead() && theBullet != null) {
            if (CheckCollisionDistanceBosses(theBullet.ReturnBulletPosition(), new Vector3(theBullet.ReturnBulletPosition().x - (thePlayer.GetPlayerPosition().y - theBullet.ReturnBulletPosition().y) , thePlayer.GetPlayerPosition().y, thePlayer.GetPlayerPosition().z),.85f)) {
                thePlayer.EnableHitEffect(theBullet);
                theBullet.BulletDead(thePlayer.GetPlayerPosition());
            }
        }
    }
    /// <summary>
    /// Bombs use a wider 1.3 radius around the player, plus the height projection in
    /// CheckCollisionBombsWithRadius.
    /// </summary>
    private void CheckBombsCollisionAgainstPlayer(BulletObject theBullet) {
        if (!thePlayer.GetPlayerDead() && theBullet != null) {
            if (CheckCollisionBombsWithRadius(theBullet.ReturnBulletPosition(), thePlayer.GetPlayerPosition(),1.3f)) {
                thePlayer.EnableHitEffect(theBullet);
                theBullet.BulletDead(thePlayer.GetPlayerPosition());
            }
        }
    }

	/// <summary>
	/// Checks the collision in case the obj is an enemy
	/// </summary>
	/// <param name="objPositionToCheck">Object position to check.</param>
	/// <param name="radiusToCheck">Radius to check.</param>
    public void CheckCollisionsWithEnemies(Vector3 objPositionToCheck, float radiusToCheck, int damageDone) {
        // Area damage: every alive wave enemy and ground target whose position lies within
        // radiusToCheck on the XZ plane gets damageDone through EnableHitEffect. No hitbox or
        // bullet is involved, and each enemy is hit at most once per call.
        for (int i = 0; i < waveManager.ReturnEnemiesPool().size; i++) {
            if (waveManager.ReturnEnemiesPool()[i].GetEnemyAlive() && CheckCollisionDistanceBosses(objPositionToCheck, waveManager.ReturnEnemiesPool()[i].GetEnemyPosition(), radiusToCheck)) {
                waveManager.ReturnEnemiesPool()[i].EnableHitEffect(damageDone);
            }
        }
        for (int i = 0; i < groundEnemyManager.ReturnGroundTargetsList().size; i++) {
            if (groundEnemyManager.ReturnGroundTargetsList()[i].GetEnemyAlive() && CheckCollisionDistanceBosses(objPositionToCheck, groundEnemyManager.ReturnGroundTargetsList()[i].GetEnemyPosition(), radiusToCheck)) {
                groundEnemyManager.ReturnGroundTargetsList()[i].EnableHitEffect(damageDone);
            }
        }
    }

    /// <summary>
    /// Shifts the bullet's x by its height difference from the player before flattening, so height
    /// turns into an x offset. Example: with the player at y 0, a bullet at y 2 and x 5 becomes x
    /// 7; then y is dropped and the squared distance is compared with 1.3² = 1.69. The vectors are
    /// struct copies, so the caller's values are unchanged.
    /// </summary>
    private bool CheckCollisionBombsWithRadius(Vector3 bulletPos, Vector3 objPosition, float radius) {
        bulletPos.x = bulletPos.x - (thePlayer.GetPlayerPosition().y - bulletPos.y);
        objPosition.y = 0;    bulletPos.y = 0;
        Vector3 diff = bulletPos - objPosition;
        float sqrRadius = radius * radius;
        // factor to detect
        if (diff.sqrMagnitude < sqrRadius) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same height-to-x shift, applied here to the second argument, the enemy bullet, and compared
    /// with sqrDetectionRadius, which is 0.49 for the default radius.
    /// </summary>
    private bool CheckCollisionBomb(Vector3 bulletPos, Vector3 objPosition) {
        bulletPos.y = 0; // just in case
        objPosition.x = objPosition.x - (thePlayer.GetPlayerPosition().y - objPosition.y); // this is a projection because sprite is in 45 degrees
        objPosition.y = 0; // just in case
        Vector3 diff = bulletPos - objPosition;
        // factor to detect
        if (diff.sqrMagnitude < sqrDetectionRadius) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A plain circle test on the XZ plane: heights are ignored, and a point exactly on the radius
    /// does not count. Example: offsets of 0.6 in x and 0.6 in z give 0.72, inside a radius of 0.85
    /// (0.7225).
    /// </summary>
    private bool CheckCollisionDistanceBosses(Vector3 bulletPos, Vector3 objPosition, float radius) {
        Vector3 diff;
        float sqrRadius = radius * radius;
        bulletPos.y = 0; // just in case
        objPosition.y = 0; // just in case
        diff = bulletPos - objPosition;
        // factor to detect
        if (diff.sqrMagnitude < sqrRadius) {
            return true;
        }
        return false;
    }
}
