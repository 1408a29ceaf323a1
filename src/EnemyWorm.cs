/*
 * Runs a segmented worm boss whose first entry in childEnemies is the head, moving it between
 * rising from a ground hole to shoot at the player and flying a randomly chosen waypoint path with
 * every living part following. ChangeAI chooses the next state from the hole and flight counters
 * and is reached again when a hole attack's shots are all fired (HideWorm sinks the worm first) or
 * when a part reaches the end of its path. Most transitions are chained through TimerManager
 * delays and tween finish callbacks, so wormAI, _enableShooting, isAlive and the shared
 * movementSpeed decide what UpdateEnemy and the bullet checks do in each frame. Start must run
 * before SetEnemyPosition, because it caches the part count that every loop uses, and
 * SetEnemyPosition records the formation offsets that later resets restore.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyWorm : BaseEnemy
{
	/// <summary>
	/// Current behaviour state; UpdateEnemy, ChangeAI, HideWorm, ShootMainWeaponProcess and both
	/// bullet checks branch on it.
	/// </summary>
	[HideInInspector]
	public AIWORM wormAI
	{
		get
		{
			return _wormAI;
		}
		set
		{
			_wormAI=value;
		}
	}
	private AIWORM _wormAI;
	
	public AIWORM GetWormAI()
	{
		return wormAI;
	}
	
	public delegate void EvntCinematicsBoss();         
   	/// <summary>
   	/// Raised by FinishCinematic at the end of the cinematic timer chain; the null check there lets
   	/// it run with no subscribers.
   	/// </summary>
   	public event EvntCinematicsBoss E_EvntCinematicsBoss; 
	public 					TweenPosition 				tweenPosition;
	public float 				rotationSpeed = 3.0f;
	public float				movementSpeed = 1.5f;
public GameObject				particleDust;
	/// <summary>
	/// Parts reported dead through OneEnemyDestroyed; once every part is dead it is set to 99999 so
	/// the equality checks there cannot match again.
	/// </summary>
	private int					_totalEnemiesDead;
	/// <summary>
	/// Part count cached in Start; the loops use it rather than childEnemies.Count, except in the
	/// two bullet checks.
	/// </summary>
	private int					_totalInList;
	/// <summary>
	/// Length of the assigned path; parts become active at waypoint 3 and are hidden again at
	/// wayPointCount-2.
	/// </summary>
	private int					wayPointCount;
	private WaypointsManager	assignedPathWP;

	public List<EnemyWormBody> 	childEnemies = new List<EnemyWormBody>();

//Specific values
	[HideInInspector]
	public List<WaypointsManager> listPaths = new List<WaypointsManager>();
	[HideInInspector]
	public BetterList<GameObject> listHoles = new BetterList<GameObject>();
	private bool 				_enableShooting;
	/// <summary>
	/// Counts hole attacks since the last reset; ChangeAI compares it with maxTimesFromHole.
	/// </summary>
	private int 				totalTimesFromHole;
	/// <summary>
	/// Counts flights since the last reset; ChangeAI compares it with maxTimesFlyingAround.
	/// </summary>
	private int 				totalTimesFlying;
	private int 				selectedPath;	
	public int 					maxTimesFromHole = 3;
	public int 					maxTimesFlyingAround = 2;
	/// <summary>
	/// Set once only the head is left, so the speed bonus in OneEnemyDestroyed is applied only
	/// once.
	/// </summary>
	private bool 				justHead;
	/// <summary>
	/// While false, ChangeAI is in the opening phase that only sends the worm out of holes.
	/// </summary>
	private bool 				firstTimeAttacking;
	/// <summary>
	/// Local offset of each part, indexed like childEnemies and filled in SetEnemyPosition; the
	/// reset loops read it to put parts back into formation.
	/// </summary>
	private List<Vector3> 		positionsWorm = new List<Vector3>();		
	private float 				initialSpeed;	

//Cinematic variables
	public GameObject 			greenShipForCinematics;
	public TweenPosition 		greenShipTween;
	/// <summary>
	/// Taken in Start after the ship is moved to its fixed start point; RestartEnemy returns the
	/// ship here.
	/// </summary>
	private Vector3 			greenShipInitPosition=Vector3.zero;

	public AudioClip 			soundAlphaLeaderScream;
	
	public override void Awake()
	{
		base.Awake();
		// Keeps UpdateEnemy idle until a state is chosen.
		wormAI=AIWORM.None;
	}
	
	/// <summary>
	/// Order matters: the ship and the dust are detached from the worm so later world positions set
	/// on them are not moved along with the boss.
	/// </summary>
	public override void Start()
	{
		base.Start();
	
		isABoss=true;	//used to detect the boss on client
		// When the primary weapon finishes a sequence, the worm sinks back into its hole.
		primaryShoot.E_EvntPrimaryShootCompleted+=HandleAllShotsFiredFromPrimaryShoot;


		SoundManager.instance.LoadSound(soundAlphaLeaderScream,0.8f,false);

		greenShipForCinematics.transform.parent=null;
		greenShipForCinematics.transform.position=new Vector3(-19,4,-5);
		greenShipForCinematics.SetActive(false);
		// Read after the move above, so it holds the fixed world position rather than the prefab
		// position.
		greenShipInitPosition=greenShipForCinematics.transform.position;
		
		_totalInList=childEnemies.Count;
		initialSpeed=movementSpeed;

		particleDust.SetActive(false);
		particleDust.transform.parent=null;
		// The death callback is registered only on the head part.
		childEnemies[0].setDelegateDead(OneEnemyDestroyed);
	}
	
	void OnDestroy()
	{
		primaryShoot.E_EvntPrimaryShootCompleted-=HandleAllShotsFiredFromPrimaryShoot;
		primaryShoot=null;
		// Cleared before the list is emptied, because index 0 is gone after Clear.
		childEnemies[0].setDelegateDead(null);
		childEnemies.Clear();
		
		SoundManager.instance.RemoveSound(soundAlphaLeaderScream);
		
		childEnemies.Clear();
		childEnemies=null;
	}

    /// <summary>
    /// This is diferent for each enemy, here we should restart the primary weapon also
    /// </summary>
    public override void RestartEnemy()
	{
		// Cleared before the base restart so the new wave starts with the mega bomb unused.
		megaBombWasUsed=false;
		base.RestartEnemy();
        RestoreEnemyForNextWave();
		
        gameInPause=false;
        movementSpeed=initialSpeed;
	
		greenShipForCinematics.transform.eulerAngles=new Vector3(0,90,0);
		greenShipForCinematics.transform.position=greenShipInitPosition;
		greenShipForCinematics.SetActive(false);

		particleDust.SetActive(false);
		particleDust.transform.parent=null;

        // Replaces any finish callback left from the last wave, such as ChangeAI or
        // EnableShooting, with a no-op so a running tween cannot restart the state machine.
        EventDelegate.Set(tweenPosition.onFinished, EmptyDelegate);
	}
	
	/// <summary>
	/// Puts the root at waypoint 0 facing waypoint 1, or waypoint 0 when the path has only one
	/// waypoint, then activates every part with the primary weapon's bullet manager and records its
	/// local offset before hiding everything but the head.
	/// </summary>
	public override void SetEnemyPosition()
	{
			if(assignedPathWP!=null)
			{
	           tr.position=assignedPathWP.GetWaypointByID(0).position;
	           int wpValue=0;
	           if(wayPointCount>1)
	           {
	        	   wpValue=1;
	           }
	           Vector3 targetPostion = assignedPathWP.GetWaypointByID(wpValue).position- tr.position;
	           Quaternion rotate2 = Quaternion.LookRotation(targetPostion);
	           tr.rotation=rotate2;
	           wpValue=0;
            }
	  		
	  		for (int i=0;i<_totalInList;i++)
			{
				childEnemies[i].ActivateEnemy(primaryShoot.bulletManager);
				positionsWorm.Add(childEnemies[i].GetEnemyTransform().localPosition);
	  		}
	  		HideAllPartsExceptHead(true);
	  		HideHeadShadow(true);
		
			wasKilled=false;
	}
	
	
	/// <summary>
	/// Same placement as SetEnemyPosition, but only living parts are moved back to their recorded
	/// offset, made inactive and set back to waypoint 0; dead parts are left as they are.
	/// </summary>
	private void SetAndActivateGroundEnemyWithPath()
	{
			if(assignedPathWP!=null)
			{
	           tr.position=assignedPathWP.GetWaypointByID(0).position;
	           int wpValue=0;
	           if(wayPointCount>1)
	           {
	        	   wpValue=1;
	           }
	           Vector3 targetPostion = assignedPathWP.GetWaypointByID(wpValue).position- tr.position;
	           Quaternion rotate2 = Quaternion.LookRotation(targetPostion);
	           tr.rotation=rotate2;
	           wpValue=0;
            }
		
	        wasKilled=false;
	  		for (int i=0;i<_totalInList;i++)
			{
				if(childEnemies[i].GetAlive())
				{
					childEnemies[i].enemyActive=false;
					childEnemies[i].GetEnemyTransform().localPosition=positionsWorm[i];
					childEnemies[i].enableHitOnHead=false;
					childEnemies[i].currentWaypoint=0;
					childEnemies[i].GetEnemyTransform().localRotation=Quaternion.identity;
				}
	  		}
		
	}
	
	/// <summary>
	/// Compares squared distances, which keeps the same order without square roots. Example: holes
	/// at 3, 5 and 4 units give 9, 25 and 16, so index 1 is returned. Ties keep the earlier index,
	/// and 0 is returned when no hole is farther than zero.
	/// </summary>
	private int FindFarthestHole(GameObject target) 
	{
		int farthestHole=0;
		float maxdistance = 0;
		for (int i = 0; i < listHoles.size; i++)
		{
			GameObject go = listHoles[i];
			Vector3 heading = (go.transform.position -  target.transform.position);
			float distance = heading.sqrMagnitude;			
			if (distance > maxdistance)
			{
			    maxdistance = distance;
				farthestHole=i;
			}
		}	
		return farthestHole;
    }

	/// <summary>
	/// Brings the cinematic ship in to x -8 at the player's height.
	/// </summary>
	public void CallFirstTween()
	{		
			greenShipForCinematics.SetActive(true);
			greenShipTween.from=greenShipForCinematics.transform.position;
			greenShipTween.to=new Vector3(-8,thePlayer.GetPlayerPosition().y,-3);
			greenShipTween.ResetToBeginning();
			greenShipTween.PlayForward();
	}
	
	public void EmptyDelegate()
	{
	}
		
	/// <summary>
	/// Cinematic: the worm is placed in the hole farthest from the player, and the ship flies
	/// there. The head starts rising at 0.65 s and the ship explodes at 0.8 + 0.65 = 1.45 s.
	/// FinishCinematic runs 1 s after that, at 2.45 s.
	/// </summary>
	public void TriggerCinematicAction()
	{		
		_enableShooting=false;
		int farthestHoleID=FindFarthestHole(thePlayer.gameObject); 
		
        for (int i=0;i<_totalInList;i++)
		{						
			if(childEnemies[i].GetAlive())
			{
				childEnemies[i].GetEnemyTransform().localPosition=positionsWorm[i];			
			}
			childEnemies[i].enableHitOnHead=false;
			childEnemies[i].enemyActive=false;
			childEnemies[i].currentWaypoint=0;
			childEnemies[i].GetEnemyTransform().localRotation=Quaternion.identity;
  		}
        HideAllPartsExceptHead(true);
        HideHeadShadow(true);

			tr.position=listHoles[farthestHoleID].transform.position;
			Vector3 targetPostion = thePlayer.transform.position- tr.position;
			// Zeroing y keeps the rotation to a turn around the vertical axis, so the head does
			// not tilt toward the player.
			targetPostion.y=0;
			Quaternion rotate2 = Quaternion.LookRotation(targetPostion);
			tr.rotation=rotate2;
			
		Vector3 targetPostion2 = listHoles[farthestHoleID].transform.position- greenShipForCinematics.transform.position;
		targetPostion2.y=0;
		greenShipForCinematics.transform.rotation=Quaternion.LookRotation(targetPostion2);
		greenShipTween.from=greenShipForCinematics.transform.position;
		// The ship is flown to the hole at ground level, y 0.
		greenShipTween.to=new Vector3(listHoles[farthestHoleID].transform.position.x,0,listHoles[farthestHoleID].transform.position.z);
		greenShipTween.ResetToBeginning();
		greenShipTween.PlayForward();
		
		TimerManager.StartTimer(0.8f,KillGreenShip);
        TimerManager.StartTimer(0.65f,AppearWormHead);
	}
	
	private void KillGreenShip()
	{
		TimerManager.StartTimer(0.65f,EnableExplosionGreenShip);
	}
	
	/// <summary>
	/// Raises the worm to y 0 with no tween delay (plus the 0.12 s wait in
	/// SetTweenPositionForHole), then HideWormOnScene runs; the scream plays 0.5 s in.
	/// </summary>
	private void AppearWormHead()
	{
        TimerManager.StartTimer(0.5f,PlaySoundDeathAlphaLeader);
		tweenPosition.delay=0;
		SetTweenPositionForHole(0,HideWormOnScene);
		// Worked out again from the player's current position to place the dust.
		int farthestHoleID=FindFarthestHole(thePlayer.gameObject);
		EnableGroundParticles(listHoles[farthestHoleID].transform.position);
	}
	
	/// <summary>
	/// The sink to y -4 starts after the tween's 2.5 s delay, and DisableShooting is timed for the
	/// same moment.
	/// </summary>
	private void HideWormOnScene()
	{
        HideHeadShadow(true);
		tweenPosition.delay=2.5f;
		TimerManager.StartTimer(2.5f,DisableShooting);
        SetTweenPositionForHole(-4,EmptyDelegate);
	}
	
    private void PlaySoundDeathAlphaLeader()
    {
        SoundManager.instance.PlaySound(soundAlphaLeaderScream);
    }
    
    private void EnableExplosionGreenShip()
    {
        SoundManager.instance.PlaySound(SoundsGame.instance.soundDeadPlayer);
       	ExplosionsManager.instance.EnableExplosion(_typeExplosion.ExplosionSpritesNoText,0.8f,tr.position,Vector3.zero,0.5f,false);

        greenShipForCinematics.SetActive(false);
        // One second after the explosion the cinematic-finished event is raised.
        TimerManager.StartTimer(1f,FinishCinematic);
    }

       
    private void FinishCinematic()
    {
        if(E_EvntCinematicsBoss != null)
   		{
   			E_EvntCinematicsBoss();
   		}
    }

    //this must be called to begin movement start
	private void GetRandomHole()
	{
		_enableShooting=false;
		wormAI=AIWORM.ShootingFromHole;
		int holeID=UnityEngine.Random.Range(0,listHoles.size);
        for (int i=0;i<_totalInList;i++)
		{
			childEnemies[i].enableHitOnHead=false;
			childEnemies[i].enemyActive=false;
			childEnemies[i].currentWaypoint=0;
			childEnemies[i].GetEnemyTransform().localRotation=Quaternion.identity;
  		}
		
		childEnemies[0].enemyActive=true;
		childEnemies[0].transform.localPosition=Vector3.zero;
		childEnemies[0].enableHitOnHead=true;
        HideAllPartsExceptHead(true);
        HideHeadShadow(true);
		tr.position=listHoles[holeID].transform.position;
		
		Vector3 targetPostion = thePlayer.transform.position- tr.position;
        targetPostion.y=0;
		Quaternion rotate2 = Quaternion.LookRotation(targetPostion);
		tr.rotation=rotate2;
    	tweenPosition.delay=0.1f;
        SetTweenPositionForHole(0,EnableShooting);
		EnableGroundParticles(listHoles[holeID].transform.position);						
		childEnemies[0].RecalculateColliderBounds();
    }
	
	/// <summary>
	/// Acts only in the hole state, so a weapon completion during flight does not sink the worm.
	/// Shooting is disabled at 0.8 s, before the sink tween ends (1 s delay plus 0.12 s), and
	/// ChangeAI runs when it finishes.
	/// </summary>
	void HideWorm()
	{
		if(wormAI==AIWORM.ShootingFromHole)
		{
            tweenPosition.delay=1;
			TimerManager.StartTimer(0.8f,DisableShooting);
            SetTweenPositionForHole(-4,ChangeAI);
            HideHeadShadow(true);
		}
	}

    /// <summary>
    /// Target y and callback travel through the timer data in that order; DelayedTweenPosition
    /// reads them back as index 0 and index 1.
    /// </summary>
    private void SetTweenPositionForHole(float newPositionY,EventDelegate.Callback mycallback)
    {
        TimerManager.StartTimer(0.12f,DelayedTweenPosition,newPositionY,mycallback);
    }
    private void DelayedTweenPosition(TimerCallBackData data)
    {
        var newPositionY=(float)data.dataCallback[0];
        var mycallback=(EventDelegate.Callback)data.dataCallback[1];

        // Set replaces the previous finish callback, so only the callback passed here runs when
        // this tween ends.
        EventDelegate.Set(tweenPosition.onFinished, mycallback);
        tweenPosition.from=tr.position;
        // Only the height changes; x and z stay where the root is now.
        tweenPosition.to=new Vector3(tr.position.x,newPositionY,tr.position.z);
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();
    }
	
	//called to set path and fly around for sample
	private void SetNewPath()
	{
		EventDelegate.Set(tweenPosition.onFinished, EmptyDelegate);
        HideAllPartsExceptHead(false);
		int pathid=UnityEngine.Random.Range(0,listPaths.Count);
		selectedPath=pathid;
		AssignPath(listPaths[pathid]);
		SetAndActivateGroundEnemyWithPath();
		HideShadows(true);
    	TimerManager.StartTimer(0.4f,SetAIFlying);
	}
	
	private void SetAIFlying()
	{
        // With endOfPath false, UpdateEnemy starts moving the parts.
        endOfPath=false;
		_enableShooting=false;
		wormAI=AIWORM.FlyingAround;
		EnableGroundParticles(listPaths[selectedPath].transform.position);
	}

    /// <summary>
    /// The path is stored before the base call, and its length is read afterwards for the waypoint
    /// checks.
    /// </summary>
    public override void AssignPath(WaypointsManager newPath)
    {        
        assignedPathWP=newPath;
        AssignPath(newPath,waveID);
        wayPointCount=assignedPathWP.ReturnPathLength();               
    }
    
    public override void AssignPath(WaypointsManager newPath, int waveValue)
	{		
        base.AssignPath(newPath, waveValue);        
	}
	
	//called to change AI
	public void ChangeAI()
	{
		wormAI=AIWORM.None;
		if(childEnemies[0].GetAlive())
		{
            //at start get from hole when the wave begins
    		if((firstTimeAttacking==false) && (totalTimesFromHole<maxTimesFromHole))
    		{
    			totalTimesFromHole++;
    			GetRandomHole();
    			return;
    		}
    		if((firstTimeAttacking==false) && (totalTimesFromHole>=maxTimesFromHole))
    		{
    			firstTimeAttacking=true;
    			totalTimesFromHole=0;
    			totalTimesFlying++;
    			SetNewPath();
    			return;
    		}
    
    		// Integer Range excludes 4, so the roll is 1, 2 or 3.
    		int randomValue=UnityEngine.Random.Range(1,4);
    		if(randomValue==1)
    		{
    			totalTimesFlying++;
    			if(totalTimesFlying>maxTimesFlyingAround)
    			{
    				totalTimesFlying=0;
    				GetRandomHole();
    			}else
    			{
    				SetNewPath();
    			}
    			return;
    		}
    		if(randomValue==2)
    		{
    			totalTimesFromHole++;
    			if(totalTimesFromHole>maxTimesFromHole)
    			{
    				totalTimesFromHole=0;
    				SetNewPath();
    			}else
    			{
    				GetRandomHole();
    			}
    			return;
    		}
    		if(randomValue==3)
    		{
    			ChangeAI();
    			return;			
    		}
		}
	}
		
	
	/// <summary>
	/// Dust is placed on the ground 0.7 to the left of the point, is shown 0.4 s later and is
	/// hidden at 1.5 s.
	/// </summary>
	private void EnableGroundParticles(Vector3 newPosition)
	{
		particleDust.transform.position=new Vector3(newPosition.x-0.7f,0,newPosition.z);
		TimerManager.StartTimer(0.4f,ActiveParticles);
		TimerManager.StartTimer(1.5f,DeactiveParticles);
	}
	
	private void ActiveParticles()
	{
		particleDust.SetActive(true);
	}
	
	private void DeactiveParticles()
	{
		particleDust.SetActive(false);
	}

    

    /// <summary>
    /// Method called to hit enemy
    /// </summary>
    /// <param name="_valueHit">value of damage</param>
	public override void EnableHitEffect(int _valueHit)
	{
		if(wormAI==AIWORM.FlyingAround)
		{
			if((childEnemies[0].currentWaypoint>3) && (childEnemies[0].currentWaypoint<wayPointCount-2))
			{
				megaBombWasUsed=true;
				childEnemies[0].EnableHitEffectMegaExplosion(_valueHit);
			}
		}
	}
	
	/// <summary>
	/// CheckBulletCollision passes hits straight to the parts, so this override does nothing here.
	/// </summary>
	public override void EnableHitEffect(int _valueHit,Vector3 hitPoint,_BulletTypes bulletType)
	{
		
	}

	private void HideAllPartsExceptHead(bool _hide)
	{
  		// Starts at 1 so the head is never hidden here.
  		for (int i=1;i<_totalInList;i++)
		{
            childEnemies[i].ActivePart(!_hide);
		}	
	}
    private void HideHeadShadow(bool _hide)
    {
        childEnemies[0].shadowEnemy.DisableShadow(_hide);
    }
	private void HideShadows(bool _hide)
	{
  		for (int i=0;i<_totalInList;i++)
		{
            childEnemies[i].shadowEnemy.DisableShadow(_hide);
		}
	}
	
	
	
	/// <summary>
	/// Per-frame step, skipped while paused. When flying, secondary fire is checked against the
	/// head's waypoint. Each living part then steers along the path, and its collider bounds are
	/// refreshed on the exposed stretch. When in a hole, the head turns toward the player on the
	/// ground plane at up to 120 degrees per second.
	/// </summary>
	public override void UpdateEnemy()
	{					
			if(!gameInPause)
			{
				switch(wormAI)
				{
					case AIWORM.FlyingAround:
						if(childEnemies[0].GetAlive())
						{
							if(endOfPath==false)
							{
								CheckSecondaryFire();
							}
							for (int i=0;i<_totalInList;i++)
							{
								if( (endOfPath==false) && childEnemies[i].GetAlive())
								{
									CheckDistanceGroup(childEnemies[i],childEnemies[i].GetEnemyTransform());
									FollowWaypointsGroup(childEnemies[i],childEnemies[i].GetEnemyTransform());
									if((childEnemies[i].currentWaypoint>=3) && (childEnemies[i].currentWaypoint<wayPointCount-2))
									{
										childEnemies[i].RecalculateColliderBounds();
									}
								}	
	                              
								// Contact damage is tested for each part even after the path ends;
								// enemyActive limits it to parts that are shown.
								if((CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(),childEnemies[i].GetEnemyPosition(),1.0f)) && childEnemies[i].enemyActive)
								{
									thePlayer.EnableHitEffect(damageOnCollision);
								}						
							}
						}	
						break;
						
						
						case AIWORM.ShootingFromHole:
						if(childEnemies[0].GetAlive())
						{
							if( (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(),childEnemies[0].GetEnemyPosition(),1.0f))&& (childEnemies[0].GetAlive()) )
							{
								thePlayer.EnableHitEffect(damageOnCollision);
							}
							Vector3 targetPostion = thePlayer.transform.position- childEnemies[0].GetEnemyTransform().position;
							targetPostion.y=0;
				            rotate = Quaternion.LookRotation(targetPostion);
							childEnemies[0].GetEnemyTransform().rotation = Quaternion.RotateTowards (childEnemies[0].GetEnemyTransform().rotation, rotate, (120)* Time.deltaTime);
						}
						break;
						
						case AIWORM.CinematicIntro:
						break;
						
						case AIWORM.None:
						break;
				}
			}
	}
	
	public override void PathCompleted(bool destroyAtendpath)
	{
		base.PathCompleted(destroyAtendpath);
	}
	
	private void RestoreFromPausedWP()
	{
	}
	
	/// <summary>
	/// Half-size of the box around a waypoint that counts as reached, on each axis.
	/// </summary>
	private float waypointDistance=0.5f; 
	/// <summary>
	/// Starts true so nothing moves until SetAIFlying clears it.
	/// </summary>
	private bool endOfPath=true;
			

	/// <summary>
	/// A waypoint is reached when the part is within 0.5 of it on x, y and z. Example: part (1.3,
	/// 0, 2) and waypoint (1, 0, 2.4) differ by 0.3 and -0.4, so it counts. The waypoint's flags
	/// are applied, and then the part moves on to its next waypoint.
	/// </summary>
	private void CheckDistanceGroup(EnemyWormBody childEnemy,Transform transformToMove)
	{
		if((transformToMove.position.x-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.x)>-waypointDistance)
		{
			if((transformToMove.position.x-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.x)<waypointDistance)
			{
				if((transformToMove.position.y-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.y)>-waypointDistance)
				{
					if((transformToMove.position.y-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.y)<waypointDistance)
					{
						if((transformToMove.position.z-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.z)>-waypointDistance)
						{
							if((transformToMove.position.z-assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position.z)<waypointDistance)
							{
								if(assignedPathWP.ReturnChangeSpeedToFast(childEnemy.currentWaypoint))
								{
									// movementSpeed is shared by all parts and changes each time
									// any part reaches a flagged waypoint, so an increase of 0.5
									// passed by 5 parts adds 2.5 in total.
									movementSpeed+=assignedPathWP.ReturnGetNewSpeed(childEnemy.currentWaypoint);			
								}
								
								if(assignedPathWP.ReturnChangeSpeedToSlow(childEnemy.currentWaypoint))
								{
									movementSpeed-=assignedPathWP.ReturnGetNewSpeed(childEnemy.currentWaypoint);
									if(movementSpeed<=0)
									{
									    // A slowdown that would stop the worm or reverse it leaves
									    // it at 0.2.
									    movementSpeed=0.2f;
									}
								}
								
								if(assignedPathWP.ReturnPausedWP(childEnemy.currentWaypoint))
								{
									if(childEnemies[0].currentWaypoint==childEnemy.currentWaypoint)
									{
										TimerManager.StartTimer(assignedPathWP.ReturnPausedTime(childEnemy.currentWaypoint),RestoreFromPausedWP);
									}
								}
								
								// The fire flag is read at the head's waypoint, whichever part
								// reached its own.
								if(assignedPathWP.ReturnCanFire(childEnemies[0].currentWaypoint))
								{
									EnableShootingFromPath();
								}
								
								childEnemy.currentWaypoint++;
								//when half way enemy is enabled
								if(childEnemy.currentWaypoint==3)
								{
									// Parts become hittable and show their shadow from waypoint 3
									// on.
									childEnemy.enemyActive=true;
									isAlive=true;
									childEnemy.shadowEnemy.DisableShadow(false);

								}

								//when endpath-2 the enemy is hided
								if(childEnemy.currentWaypoint==wayPointCount-2)
								{
                                    // Two waypoints before the end, the part goes back
                                    // underground: no shadow, no collider and dust at that point.
                                    childEnemy.shadowEnemy.DisableShadow(true);

									childEnemy.enemyActive=false;
									childEnemy.HideCollider();
 									EnableGroundParticles(assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position);
								}
								
								if(childEnemy.currentWaypoint>=wayPointCount)
								{
									// The first part to finish ends the path; UpdateEnemy stops
									// moving the parts once this is set. Example: with 8
									// waypoints, index 8 is clamped back to 7.
									endOfPath=true;
									childEnemy.currentWaypoint=wayPointCount-1;
									if(childEnemy.currentWaypoint<0)
									{
									        childEnemy.currentWaypoint=0;
					                }
		 
									wormAI=AIWORM.None;
									// wormAI stays None for 0.2 s, then the next state is chosen.
									TimerManager.StartTimer(0.2f,ChangeAI);
								}
								
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Also reused by the hole state to turn the head toward the player.
	/// </summary>
	private Quaternion rotate = Quaternion.identity;
	/// <summary>
	/// Moves the part along its own facing by speed times frame time (1.5 × 0.02 = 0.03 units),
	/// then turns it part of the way toward the waypoint. Parts therefore curve onto the path, and
	/// a higher rotationSpeed gives tighter turns.
	/// </summary>
	private void FollowWaypointsGroup(EnemyWormBody childEnemy,Transform transformToMove)
	{
	    	Vector3 forward = transformToMove.TransformDirection(Vector3.forward);
	        forward *= movementSpeed;
	        forward *= Time.deltaTime;
	        transformToMove.position+=forward;
	        Quaternion rotateToWaypoint = Quaternion.identity;	
			rotateToWaypoint = Quaternion.LookRotation (assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).position - transformToMove.position, assignedPathWP.GetWaypointByID(childEnemy.currentWaypoint).transform.up);		
			transformToMove.rotation = Quaternion.Lerp(transformToMove.rotation,rotateToWaypoint,Time.deltaTime * rotationSpeed);  
	}

	
	/// <summary>
	/// Used as the finish callback of a hole rise; it also marks the worm alive for the bullet
	/// checks. The _enableShooting guard stops a running weapon sequence from being started again.
	/// </summary>
	private void EnableShooting()
	{
		if(!_enableShooting)
		{
			isAlive=true;
			_enableShooting=true;
			ShootMainWeaponProcess();
		}
	}
	
	/// <summary>
	/// Path version; it leaves isAlive alone, since CheckDistanceGroup sets it once a part becomes
	/// active.
	/// </summary>
	private void EnableShootingFromPath()
	{
		if(_enableShooting==false)
		{
			_enableShooting=true;
			ShootMainWeaponProcess();
		}
	}
	
	/// <summary>
	/// isAlive false makes the flying bullet check ignore the worm. The dust is played again where
	/// it was last placed.
	/// </summary>
	private void DisableShooting()
	{
		EnableGroundParticles(particleDust.transform.position);
		isAlive=false;
		_enableShooting=false;
		childEnemies[0].HideCollider();
	}
		
			
	/// <summary>
	/// Nothing is fired while the primary weapon cannot shoot. The two numeric arguments differ by
	/// state: flying passes 3 and the current speed, while the hole state passes speed + 2.5 and
	/// 0.8.
	/// </summary>
	private void ShootMainWeaponProcess()
    {
        if(primaryShoot.CanShoot()==false)return;

        if(wormAI==AIWORM.FlyingAround)
        {
            primaryShoot.SetShootValues(childEnemies[0].ShootingTurretPoint,null,3,movementSpeed);
        }else
        {
            primaryShoot.SetShootValues(childEnemies[0].ShootingTurretPoint,null,movementSpeed+2.5f,0.8f);
        }
        primaryShoot.ShootProcess();
    }
    
    
    public override void HandleE_EvntPrimaryShootFired()
    {
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
	}
	
    private void HandleAllShotsFiredFromPrimaryShoot()
    {
    	HideWorm();
    }
    
    
    
	
	/// <summary>
	/// Runs before the parts advance in UpdateEnemy, and it uses the same box test as
	/// CheckDistanceGroup. So the head's waypoint moves on in the same frame the flag is found, and
	/// each flagged waypoint triggers once.
	/// </summary>
	private void CheckSecondaryFire()
	{
		if((childEnemies[0].GetEnemyTransform().position.x-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.x)>-waypointDistance)
		{
			if((childEnemies[0].GetEnemyTransform().position.x-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.x)<waypointDistance)
			{
				if((childEnemies[0].GetEnemyTransform().position.y-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.y)>-waypointDistance)
				{
					if((childEnemies[0].GetEnemyTransform().position.y-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.y)<waypointDistance)
					{
						if((childEnemies[0].GetEnemyTransform().position.z-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.z)>-waypointDistance)
						{
							if((childEnemies[0].GetEnemyTransform().position.z-assignedPathWP.GetWaypointByID(childEnemies[0].currentWaypoint).position.z)<waypointDistance)
							{
								if(assignedPathWP.ReturnSecondaryCanFire(childEnemies[0].currentWaypoint))
								{
									EnableSecondaryShootingFromPath();
								}
							}
						}
					}
				}
			}
		}
	}
	
	
	private void EnableSecondaryShootingFromPath()
	{
		for (int i=0;i<_totalInList;i++)
		{
			childEnemies[i].SecondaryAttack();
		}
	}

    /// <summary>
    /// Method used to check bullet collision with this enemy, returns hit if an on effect has been triggered, so the bullet killed must be killed
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos,int hitValue,_BulletTypes bulletType)
    {
    	bulletPos.y=0; 
    	if(GetWormAI()==AIWORM.FlyingAround)
        {
        	if(isAlive)
	        {	
		        for(int i=0,total=childEnemies.Count;i<total;i++)
		        {
					if( childEnemies[i].GetAlive() && childEnemies[i].enemyActive)
			        {
						Vector3 newPosition = new Vector3(  childEnemies[i].hitBox.position.x, 0, childEnemies[i].hitBox.position.z ); 
						if (Vector3.SqrMagnitude(bulletPos - newPosition) < sqrDetectionRadius)
				        {
							childEnemies[i].EnableHitEffect(hitValue,bulletPos,bulletType);
				            return 1;
				        }
			        }
		        }
	        }
        }else
        {
        	bulletPos.y=0; 
			if( childEnemies[0].GetAlive() && childEnemies[0].enemyActive)
	        {
				Vector3 newPosition = new Vector3(  childEnemies[0].hitBox.position.x, 0, childEnemies[0].hitBox.position.z ); 
				if (Vector3.SqrMagnitude(bulletPos - newPosition) < sqrDetectionRadius)
		        {
					childEnemies[0].EnableHitEffect(hitValue,bulletPos,bulletType);
		            return 1;
		        }
	        }
        } 
        return 0;
    }    
    
/// <summary>
/// Same test as CheckBulletCollision, but it measures from each part's position instead of its hit
/// box.
/// </summary>
public override int CheckBulletCollisionNohitBox(Vector3 bulletPos,int hitValue,_BulletTypes bulletType)
    {
    	bulletPos.y=0; 
    	if(GetWormAI()==AIWORM.FlyingAround)
        {
        	if(isAlive)
	        {	
		        for(int i=0,total=childEnemies.Count;i<total;i++)
		        {
					if( childEnemies[i].GetAlive() && childEnemies[i].enemyActive)
			        {
						Vector3 newPosition = new Vector3(  childEnemies[i].GetEnemyPosition().x, 0, childEnemies[i].GetEnemyPosition().z ); 
						if (Vector3.SqrMagnitude(bulletPos - newPosition) < sqrDetectionRadius)
				        {
							childEnemies[i].EnableHitEffect(hitValue,bulletPos,bulletType);
				            return 1;
				        }
			        }
		        }
	        }
        }else
        {
        	bulletPos.y=0; 
			if( childEnemies[0].GetAlive() && childEnemies[0].enemyActive)
	        {
				Vector3 newPosition = new Vector3(  childEnemies[0].GetEnemyPosition().x, 0, childEnemies[0].GetEnemyPosition().z ); 
				if (Vector3.SqrMagnitude(bulletPos - newPosition) < sqrDetectionRadius)
		        {
					childEnemies[0].EnableHitEffect(hitValue,bulletPos,bulletType);
		            return 1;
		        }
	        }
        } 
        return 0;
    }    
      
	
	
		
	/// <summary>
	/// Called when anyone of the enemy childs has been destroyed
	/// </summary>
	private void OneEnemyDestroyed()
	{
		wasKilled=true;
		_totalEnemiesDead++;
		if((_totalEnemiesDead==_totalInList-1) && (!justHead))
		{
			justHead=true;
			childEnemies[0].onlyHeadRemains=true;
			movementSpeed+=1.5f;
		}
			if(_totalInList-_totalEnemiesDead>0)
			{
			childEnemies[((_totalInList)-_totalEnemiesDead)].EnemyChildIsDead();
			}
		wasKilled=false;
		if(_totalEnemiesDead==_totalInList)
		{
			_totalEnemiesDead=99999;
            SetDeadEnemy();
			TimerManager.StartTimer(2.5f,SendResultsBossKilled);
		}
	}
	
	
    /// <summary>
    /// This method restores the enemy in their tr initial position and restore the needed array
    /// </summary>
    private void RestoreEnemyForNextWave()
    {
        wasKilled=false;
        justHead=false;
        movementSpeed=initialSpeed;
        _totalEnemiesDead=0;
        wormAI=AIWORM.None;
        _enableShooting=false;
        totalTimesFromHole=0;
        totalTimesFlying=0;
        selectedPath=0;
        childEnemies[0].onlyHeadRemains=false;
        childEnemies[0].enableHitOnHead=false;
        justHead=false;
        firstTimeAttacking=false;
        for (int i=0;i<_totalInList;i++)
		{
            childEnemies[i].RestoreEnemyForNextWave();
  		}
    }

    private void SendResultsBossKilled()
    {
        DelegateSendScoreEnemyDead();
    }
    
    
    
}
