using UnityEngine;

public class EnemyBonus : BaseEnemy
{
	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;
	
	public Animation animationComponent;
	public AnimationClip flyAnimation;
	
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	
	public Renderer hitPartRenderer;
	
	private Movements movements;
	private Health healthEnemy;

	private bool hasBeenHit;
	
	private bool enemyIsActive;
	
	public float timeToDisableExplosion = 0.8f;

	public float flyAnimationSpeed = 1.0f;
	
	public Color colorhits = new Color(1f, 0f, 0f, 1f);
	public float hitTime = 0.1f;
	
	/// <summary>
	/// Property blocks set the colour per renderer without creating a material instance.
	/// </summary>
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
	
	public override void Awake()
	{
		//Set base values
		base.Awake ();
		
		//Movements & Health
		movements = GetComponent<Movements>();
		healthEnemy = GetComponent<Health>();
		
		//Movements delegates
		movements.EvntShootProcess += ShootProcess;
		// OnDestroy removes these same four handlers, so the two lists must stay in step.
		movements.EvntPathCompleted += PathCompleted;
		movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
		movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
	}
	
	public override void Start()
	{
		//Set base values
		base.Start ();
		
		//Set material blocks
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		
		//Set Delegate death on BaseEnemy
		healthEnemy.setDelegateNoHealth (EnemyIsDead);
	}
	
	//On destroy
	private void OnDestroy()
	{
		//Set null variables
		materialProperty = null;
		materialPropertyWhite = null;

		//Movements delegates
		movements.EvntShootProcess -= ShootProcess;
		movements.EvntPathCompleted -= PathCompleted;
		movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
		movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;

		//Set Delegate death on BaseEnemy
		healthEnemy.setDelegateNoHealth (null);

		muzzleFlash = null;
		healthEnemy = null;
	}
	
	public override void RestartEnemy()
	{
		//Restart values on base component
		base.RestartEnemy ();
		
		//Restart state
		enemyIsActive = false;
		// A pooled enemy must start unflashed, or its first hit after reuse would not flash.
		hasBeenHit = false;
		
		//Reset movements values
		movements.ResetValues ();

		//Set false is alive enemy
		isAlive = false;
		wasKilled = false;

		//Restart health
		if (healthEnemy != null)
			healthEnemy.RestoreHealth ();
	}
	
	public void EnemyIsDead()
	{
		EnableDeathEffect ();
		
		enemyIsActive = false;
		
		//Score & Enemy Dead
		EnemyDead ();
	}
	
	public void EnemyIsDeadOnCollisionWithPlayer()
	{
		// Clearing isAlive first stops UpdateEnemy from moving this enemy or checking it against
		// the player again.
		isAlive = false;
		enemyIsActive = false;
		
		EnableDeathEffect ();
		
		//Score & Enemy Dead
		EnemyDead ();
	}
	
	public override void RemoveDeadEnemy()
	{
		//Movement
		enemyIsActive = false;
		
		//Set state
		base.RemoveDeadEnemy ();
	}
	
	
	//Remove live from enemy
	private void RemoveHealth(int _valueHit)
	{
		//Remove Health
		if (healthEnemy != null)
		{
			healthEnemy.RemoveHealth (_valueHit);
		}
	}
	
	public override void EnableHitEffect (int _valueHit)
	{
		// Hits before the enemy is in view or after it is no longer alive change nothing.
		if (isAlive && enemyIsActive) 
		{
			//Remove health
			RemoveHealth (_valueHit);
			
		}
	}
	
	public override void EnableHitEffect (int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
	{
		if (isAlive && enemyIsActive) 
		{
			//Remove healt
			RemoveHealth (_valueHit);
			
			// Health is read after the hit was applied, so a killing hit gets the hit sound only,
			// with no missile explosion and no flash.
			if (healthEnemy.GetHealth () <= 0) 
			{
				//Sound
				SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic1);
			}
			else
			{
				if (bulletType == _BulletTypes._missileBullet)
				{
					//Sound
					SoundManager.instance.PlaySound (SoundsGame.instance.soundExplosionPlayerMissile);
					
					//Enable explosion
					ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID (movements.currentWaypoint - 1).position, movements.initialSpeed * 2.0f, true);
				}
				
				// Only one red flash runs per hitTime window; ResetHitColor clears the flag, so
				// hits landing inside the window only remove health.
				if (!hasBeenHit)
				{
					hasBeenHit = true;
					
					//Set hit effect
					hitPartRenderer.SetPropertyBlock(materialProperty);
					
					//Enable timer
					TimerManager.StartTimer (hitTime, ResetHitColor);
					
					//Sound
					SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic1);
				}
			}
		}
	}
	
	//Reset color effects
	private void ResetHitColor()
	{
		hasBeenHit = false;
		
		//Restore no hit effect
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
	}
	
	//Death Effect
	private void EnableDeathEffect()
	{
		// The explosion is aimed using the previous waypoint and moves at twice the enemy's
		// initial speed.
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID (movements.currentWaypoint - 1).position, movements.initialSpeed * 2.0f, true);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
	}
	
	//Shoot process
	public override void ShootProcess()
	{
		//Shoot
		if (primaryShoot.CanShoot())
		{
			//Set shooting point and pos
			primaryShoot.SetShootValues(ShootingPoint, null, movements.movementSpeed);
			
			//Set shooting
			primaryShoot.ShootProcess ();
		}
	}
	
	//Handle shoot activity
	public override void HandleE_EvntPrimaryShootFired ()
	{
		//Show muzzleflash effect
		if (maxQualitySettings && muzzleFlash != null) 
		{
			muzzleFlash.ActiveMuzzleFlash();
		}
		
		//Sound
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyShoot1);
	}
	
	//Update
	public override void UpdateEnemy ()
	{
		//Update enemy if is active and not in pause
		if (!gameInPause && isAlive) 
		{
			//Movements
			movements.UpdateMovements (tr.position, tr, renderMesh);
			
			//Check collider with player
			if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), tr.position, 1f))
			{
				thePlayer.EnableHitEffect(damageOnCollision);
				EnemyIsDeadOnCollisionWithPlayer();
			}
		}
	}
	
	//Check bullet collision
	public override int CheckBulletCollision (Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
	{
		// This is a square test on x and z with height ignored: a bullet 0.5 off on both axes hits
		// when detectionBulletRadius is 0.6. It returns 1 when the bullet hit and 0 otherwise.
		if (enemyIsActive) 
		{
			//Check only between x and z to optimize
			if (Mathf.Abs (tr.position.x - bulletPos.x) < detectionBulletRadius) 
			{
				if (Mathf.Abs (tr.position.z - bulletPos.z) < detectionBulletRadius) 
				{
					EnableHitEffect (hitValue, bulletPos, bulletType);
					
					return 1;
				}
			}
		}
		
		return 0;
	}
	
	//Path completed
	public override void PathCompleted (bool destroyAtendpath)
	{
		//Base
		base.PathCompleted (destroyAtendpath);
	}
	
	//Activate enemy
	public override void ActivateEnemy()
	{
		//Restart values
		RestartEnemy ();
		
		//Initialization
		base.ActivateEnemy ();
		
		//Reset movements values tocheck next oath when generate pool objects
		movements.ResetValues ();
		
		//Set enemy position
		tr.position = movements.assignedPathWP.GetWaypointByID (0).position;
		
		//Init position
		int wayPoint = 0;
		// The enemy faces the second waypoint when the path has one.
		if (movements.wayPointCount > 1)
		{
			wayPoint = 1;
		}
		
		//Set rotation
		Vector3 lookDir = movements.assignedPathWP.GetWaypointByID (wayPoint).position - tr.position;
		Quaternion rotDir = Quaternion.LookRotation(lookDir);
		
		//Set init rotation
		tr.rotation = rotDir;
		
		//Set direction
		wayPoint = 0;
		movements.movementDirection = tr.position - movements.assignedPathWP.GetWaypointByID (wayPoint).position;
		
		//Check if enemy is in camera to activate it
		InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}
	
	//Assign path to movement component
	public override void AssignPath(WaypointsManager newPath)
	{
		// This reuses the current waveID.
		AssignPath (newPath, waveID);
	}
	
	public override void AssignPath(WaypointsManager newPath, int waveValue)
	{
		//Set ID Wave
		base.AssignPath (newPath, waveValue);
		
		//Assign path for movements
		movements.SetMovementValues(newPath, renderMesh.localRotation);
	}
	
	//Calculate is camera view the enemy position is inside
	private void CalculatePositionToActivateEnemy()
	{
		Vector3 screenPos = the3DCamera.WorldToViewportPoint(tr.position);
		// Bullets and hits are ignored until the enemy is this far inside the viewport. There is
		// no lower bound on y, so an enemy entering from the top activates once y drops below
		// 0.975; for example, viewport (0.5, 0.98) stays inactive.
		if(screenPos.y < 0.975f && screenPos.x > 0.0f && screenPos.x < 0.99f)
		{
			enemyIsActive = true;
			
			// Polling runs every 0.02 s until the first in-view check passes, then stops for the
			// rest of this activation.
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}
}
