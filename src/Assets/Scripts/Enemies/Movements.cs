using UnityEngine;

public class Movements : MonoBehaviour
{
	public bool				   endOfPath			{ get; private set; }		// end of path
	public bool				   loopAnimationEffect	{ get; private set; }		// if rotating to left or to right, like a wobble effect
	public bool				   orientToPath			{ get; private set; }		// orientation is local or by path
	public int				   wayPointCount		{ get; private set; }		// total waypoints
	public WaypointsManager	   assignedPathWP		{ get; private set; }		// first waypoint
	public float			   initialSpeed			{ get; private set; }		// initial speed value
	public int				   currentWaypoint		{ get; private set; }		// actual waypoint
	public Vector3			   movementDirection	{ get; set; }				// direction

	public bool				   reversePath;									// invert the order of waypoints in multi-path manager
	public float			   rotationSpeed		= 3;						// rotation speed
	public float			   movementSpeed		= 3;						// movement speed
	public float			   waypointDistance		= 0.6f;						// distance must be from waypoint to be considered as arrived
	public bool				   loopInPath			= false;					// enemies will do a loop in his path
	public bool				   destroyEnemyAtEndPath = true;					// destroy the enemy when arrives to end path
	public bool				   loopRotateLeft;								// rotate to left?
	public float			   loopRotationSpeed	= 255;						// rotation speed
	public bool				   dontAllowRotationLoop;						// ignore waypoint effect loop
	private bool			   _pausedOnWaypoint;							// is paused?
	private bool			   _endPathLoop;								// the end of the loop
	
	private Quaternion		   _originalRotationValue = Quaternion.identity; // save the render mesh rotation
	
	// events
	public System.Action	   EvntChangeAnimationIdle;						// change animation to idle
	public System.Action	   EvntChangeAnimationWalk;						// change animation to walk
	public System.Action	   EvntShootProcess;							// enable shoot from waypoint
	public System.Action<bool> EvntModifyShootingAimValue;					// change shoot aim value
	public System.Action<bool> EvntPathCompleted;							// path completed, order assigned or destroy enemy?
	public System.Action	   EvntPathCompletedAndLoopAgain;				// path completed and goes again to first waypoint because is set as a continues loop path
	public System.Action	   EvntSecondaryShootFromPath;					// secondary shoot can be fired

	
	// ResetValues
	// restore to initial values. Used when spawn. 
	public void ResetValues()
    {
		_endPathLoop				= false;
		_pausedOnWaypoint			= false;
		endOfPath					= false;
		movementSpeed				= initialSpeed;
		loopAnimationEffect			= false;
		orientToPath				= false;
		currentWaypoint				= 0;
		movementDirection			= Vector3.zero;
    }
	
	private void Awake()
	{
		orientToPath				= false;
		endOfPath					= false;
		loopAnimationEffect			= false;
		currentWaypoint				= 0;
		initialSpeed				= movementSpeed;
		movementDirection			= Vector3.zero;
	}

    // SetloopAnimationEffect
    // set toggle to allowed rotation loop
    public void SetloopAnimationEffect(bool _value)
    {
		loopAnimationEffect = _value;
    }

    // SetMovementValues
    // values from parent class AmphibianFlyer when is instantiated/spawned
    public void SetMovementValues(WaypointsManager waypointsMngr, Quaternion originalRotation)
	{
		_endPathLoop				= false;
		currentWaypoint				= 0;
		assignedPathWP				= waypointsMngr;
		wayPointCount				= assignedPathWP.ReturnPathLength() - 1;
		_originalRotationValue		= originalRotation;
	}

    // UpdateMovements
    // called from parent class AmphibianFlyer FixedUpdate
    public void UpdateMovements(Vector3 _actualPosition, Transform _trToMove, Transform _renderMesh)
	{
		if (!_pausedOnWaypoint)
		{
			FollowWaypoints(_trToMove, _renderMesh);
			CheckDistance(_actualPosition);
		}
    }
    
    // CheckDistance
    // check wayppoints and actual position 
    private void CheckDistance(Vector3 _actualPosition)
    {
        if (_actualPosition.x - assignedPathWP.GetWaypointByID(currentWaypoint).position.x > -waypointDistance)
        {
            if (_actualPosition.x - assignedPathWP.GetWaypointByID(currentWaypoint).position.x < waypointDistance)
            {
                if (_actualPosition.z - assignedPathWP.GetWaypointByID(currentWaypoint).position.z > -waypointDistance)
                {
                    if (_actualPosition.z - assignedPathWP.GetWaypointByID(currentWaypoint).position.z < waypointDistance)
                    {
                        // enemy can be faster in next waypoint
                        if (assignedPathWP.ReturnChangeSpeedToFast(currentWaypoint))
                        {
                            movementSpeed += assignedPathWP.ReturnGetNewSpeed(currentWaypoint);
                        }
                        // enemy can be slower in next waypoint
                        if (assignedPathWP.ReturnChangeSpeedToSlow(currentWaypoint))
                        {
                            movementSpeed -= assignedPathWP.ReturnGetNewSpeed(currentWaypoint);
                            if (movementSpeed <= 0)
                            {
                                // is better a little speed than nothing to avoid locks
                                movementSpeed = 0.2f; 
                            }
                        }
                        // enemy can be paused in a waypoint
                        if (assignedPathWP.ReturnPausedWP(currentWaypoint))
                        {
                            ChangeAnimationToIdle();
                            _pausedOnWaypoint = true;
                            TimerManager.StartTimer(assignedPathWP.ReturnPausedTime(currentWaypoint), RestoreFromPausedWP);
                        }
                        // modify the movement direction towards the player if should be...
                        ModifyShootingAimValues(assignedPathWP.ReturModifyAimTarget(currentWaypoint));
                        // enable secondary shoot ?
                        if (assignedPathWP.ReturnSecondaryCanFire(currentWaypoint))
                        {
                            EnableSecondaryShootingFromPath();
                        }
                        // enable shoot ?
                        if (assignedPathWP.ReturnCanFire(currentWaypoint))
                        {
                            ShootProcess();
                        }
                        // enemy can orient to directoion of waypoint
                        if (assignedPathWP.ReturnOrientToPath(currentWaypoint))
                        {
                            orientToPath = true;
                        }
                        else
                        {
                            orientToPath = false;
                        }

                        // can rotate towards his shooting direction?
                        if (assignedPathWP.ReturnLoopAnimation(currentWaypoint) && !dontAllowRotationLoop)
                        {
                            loopAnimationEffect = true;
                        }
                        else
                        {
                            loopAnimationEffect = false;
                        }
                        // go to next waypoint
                        if (loopInPath)
						{
							// go further o back depending on the path direction
							if (_endPathLoop)
							{
								currentWaypoint--;
                            }
							else
                            {
								currentWaypoint++;
                            }
                            // it was the end opath and is reversePath, restart a new loop
                            if (currentWaypoint < 0  && _endPathLoop)
                            {
                                currentWaypoint = 0;
                                _endPathLoop = false;
								if (EvntPathCompletedAndLoopAgain != null)
								{
									EvntPathCompletedAndLoopAgain();
								}
                            }
                            // end of path
                            if (currentWaypoint > wayPointCount && !_endPathLoop && !reversePath)
                            {
                                currentWaypoint = 0;
                                _endPathLoop = false;
								if (EvntPathCompletedAndLoopAgain != null)
								{
									EvntPathCompletedAndLoopAgain();
								}
                            }
                            // end of path and is not reverse loop
                            else if (currentWaypoint > wayPointCount && !_endPathLoop && reversePath)
                            {
                                _endPathLoop = true;
                                currentWaypoint = wayPointCount;
								if (EvntPathCompletedAndLoopAgain != null)
								{
									EvntPathCompletedAndLoopAgain();
								}
                            }
                        }
						else 
						{
							// just to next waypoint
							currentWaypoint++;
							// end of path
							if (currentWaypoint > wayPointCount)
							{
								PathCompleted();
							}
						}
						// calculate movement direction to the next waypoint
						if (!orientToPath)
						{
							movementDirection = assignedPathWP.GetWaypointByID(currentWaypoint).position - _actualPosition;
						}
                    }
                }
            }
        }
    }

	// FollowWaypoints
	// move enemy
    private void FollowWaypoints(Transform tr, Transform renderMesh)
	{
		// orient to waypoint is choosen?
		if (orientToPath)
		{
			Vector3 translation = tr.TransformDirection(Vector3.forward);
			translation *= movementSpeed;
			translation *= Time.deltaTime;
			tr.position += translation;

			Quaternion rotateTo = Quaternion.identity;
			rotateTo = Quaternion.LookRotation(assignedPathWP.GetWaypointByID(currentWaypoint).position - tr.position, assignedPathWP.GetWaypointByID(currentWaypoint).transform.up);
			tr.rotation = Quaternion.Lerp(tr.rotation, rotateTo, Time.deltaTime * rotationSpeed);
		}
		else 
		{
			Quaternion	rotateTo = Quaternion.identity;

			// calculate forward direction to last waypointm but use the last direction to rotate so we can make diagonals
			rotateTo = Quaternion.LookRotation(tr.forward, assignedPathWP.GetWaypointByID(currentWaypoint).transform.up);
			// rotating way
			tr.rotation = Quaternion.Lerp(tr.rotation, rotateTo, Time.deltaTime * rotationSpeed);
			
			// there is where the waypoints are working : on any case he goes in his direction to the waypoints
			tr.position += movementDirection * movementSpeed * 0.5f * Time.deltaTime * 0.5f;
		}
		
		// loop rotation wobble effect
		if (loopAnimationEffect && renderMesh != null)
		{
			if (loopRotateLeft)
			{
				renderMesh.Rotate(new Vector3(0, 0, -1) * (Time.deltaTime * loopRotationSpeed), Space.Self);
			}
			else 
			{
				renderMesh.Rotate(new Vector3(0, 0, 1) * (Time.deltaTime * loopRotationSpeed), Space.Self);
			}
		}
		// restore to original rotation if loopAnimationEffect is disabled
		else if (renderMesh != null) 
		{
            renderMesh.localRotation = Quaternion.Lerp(renderMesh.localRotation, _originalRotationValue, Time.deltaTime * rotationSpeed);
		}
		
	}
	
	private void EnableSecondaryShootingFromPath()
    {
		if (EvntSecondaryShootFromPath != null)
		{
			EvntSecondaryShootFromPath();
		}
    }
	
	// tell to parent class that we can shoot
	private void ShootProcess()
    {
		if (EvntShootProcess != null)
		{
			EvntShootProcess();
		}
    }
	
	// sometimes we need modify the direction towards player than is calculated at EnemyShoot.cs...
	private void ModifyShootingAimValues(bool _value)
    {
		if (EvntModifyShootingAimValue != null)
		{
			EvntModifyShootingAimValue(_value);
		}
    }
	
	// change animation to idle
	private void ChangeAnimationToIdle()
    {
		if (EvntChangeAnimationIdle != null)
		{
			EvntChangeAnimationIdle();
		}
	}
	
	// change animation to walk
	private void ChangeAnimationToWalk()
    {
		if (EvntChangeAnimationWalk != null)
		{
			EvntChangeAnimationWalk();
		}
	}
	
	// the path is completed
	private void PathCompleted()
	{
		endOfPath = true;
		if (EvntPathCompleted != null)
		{
			// destroy or assign a new path?
			EvntPathCompleted(destroyEnemyAtEndPath);
		}
    }
	
	// restore if wp has a pause
	private void RestoreFromPausedWP()
	{
		_pausedOnWaypoint = false;
		ChangeAnimationToWalk();
	}
}
