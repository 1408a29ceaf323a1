/*
 * A boss enemy that follows a waypoint path through its Movements component, fires through
 * primaryShoot, and switches to scripted rotating barrages when the path raises the
 * secondary-shoot event. Awake subscribes to the Movements events and OnDestroy removes the same
 * five handlers. Start registers EnemyIsDead as the Health no-health callback. ActivateEnemy
 * places the boss on waypoint 0 and polls until it is below 0.98 of viewport height; only then are
 * path shots, secondary attacks and hits accepted. On death the mesh is moved far away, explosions
 * play, and the enemy is removed 1.5 s later.
 */
using UnityEngine;

public class EnemyMite : BaseEnemy {
	//VARIABLES
	//---------
	public Transform ShootingPoint;
	public Renderer hitPartRenderer;
	public ParticleSystem shootEffectPS;
	public GameObject shootEffectGO;
	public Animation explosionAnimation;
	private Movements movements;
	private Health healthEnemy;
	/// <summary>
	/// Lets only one hit flash run at a time; ResetHitColor clears it when the flash timer ends.
	/// </summary>
	private bool hasBeenHit = false;
	/// <summary>
	/// Stays false until CalculatePositionToActivateEnemy sees the boss on screen; it gates
	/// ShootProcess, SecondaryShoot and damage.
	/// </summary>
	private bool enemyIsActive = false;
	private bool usingSecondaryShoot = false;
	/// <summary>
	/// While true, UpdateEnemy skips movement so the boss holds position. It is set only by the
	/// swing sequence and cleared by either end callback.
	/// </summary>
	private bool isAttacking = false;
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion  = 0.8f;
	public Color colorhits = new Color(1.0f, 0f, 0f, 1f);
	public float hitTime = 0.1f;
	public float animationSpeed = 0.85f;
	private MaterialPropertyBlock materialProperty  = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite  = new MaterialPropertyBlock();
	/// <summary>
	/// Flips after every secondary attack, so attacks alternate between the double full spin and
	/// the sweep sequence.
	/// </summary>
	private bool firstSecondaryAttackWithFullRotation = true;
	private bool repeatAttackSecondAttack = true; //El segundo disparo del segundo ataque se repite
	//BASE METHODS
	//------------
	public override void Awake(){
		base.Awake ();
		movements = GetComponent<Movements>();
		healthEnemy = GetComponent<Health>();
		// Each subscription here has a matching removal in OnDestroy, so both lists must be
		// changed together.
		movements.EvntShootProcess += ShootProcess;
		movements.EvntPathCompleted += PathCompleted;
        movements.EvntModifyShootingAimValue += ModifiyAimToTargetCallback;
        movements.EvntPathCompletedAndLoopAgain += PathCompletedAndLoopAgain;
        movements.EvntSecondaryShootFromPath += SecondaryShoot;
	}
	
	
	public override void Start (){
		
		shootEffectPS.Stop();
		base.Start ();
		isABoss = true;
		// The clip speed is scaled, so 0.85 plays it at 85% of its authored speed. The explosion
		// object then stays hidden until death.
		explosionAnimation[ "Take 001" ].speed = animationSpeed;
		NGUITools.SetActive( explosionAnimation.gameObject, false );
		// Red is the hit flash colour and white is the block that restores the part after the
		// flash.
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);
		healthEnemy.setDelegateNoHealth(EnemyIsDead);
	}
	
	
	private void OnDestroy(){
		
		explosionAnimation = null;
		materialProperty = null;
		materialPropertyWhite = null;
		
		movements.EvntShootProcess -= ShootProcess;
		movements.EvntPathCompleted -= PathCompleted;
        movements.EvntModifyShootingAimValue -= ModifiyAimToTargetCallback;
        movements.EvntPathCompletedAndLoopAgain -= PathCompletedAndLoopAgain;
        movements.EvntSecondaryShootFromPath -= SecondaryShoot;
		movements = null;
		healthEnemy.setDelegateNoHealth(null);
		healthEnemy = null;
	}
	
	#region GENERAL METHODS
		
		public override void RestartEnemy(){
			base.RestartEnemy ();
			renderMesh.localPosition = Vector3.zero;
			firstSecondaryAttackWithFullRotation = true;
			usingSecondaryShoot = false;
			repeatAttackSecondAttack = true;
			
			// Shooting parameters go back to 7 shots per round at the initial rate. isAlive and
			// enemyIsActive are left false, so nothing fires or takes damage until the enemy is
			// activated again.
			primaryShoot.SetShootValues(ShootingPoint, movements.movementSpeed);
			primaryShoot.RestoreInitialFireRate();
			primaryShoot.shotsPerRound = 7;
			shootEffectPS.Stop();
			
			enemyIsActive = false;
			hasBeenHit = false;
			movements.ResetValues ();
			
			isAlive = false;
			wasKilled = false;
			if( healthEnemy != null ){
				healthEnemy.RestoreHealth ();
			}
		}
		
		/// <summary>
		/// Raised by Movements. Aimed rounds fire 7 shots at the initial rate; unaimed rounds fire
		/// 12 shots and keep the current fire interval.
		/// </summary>
		private void ModifiyAimToTargetCallback( bool _valueModifier ){
			primaryShoot.aimToTarget = _valueModifier;
			if( !_valueModifier ){
				primaryShoot.shotsPerRound = 12;
			}else{
				primaryShoot.RestoreInitialFireRate();
				primaryShoot.shotsPerRound = 7;
			}
		}
		
		private void PlayExplosionAnimation(){
            NGUITools.SetActive(explosionAnimation.gameObject, true);
			explosionAnimation.Play();
			TimerManager.StartTimer( 1.5f, RemoveThisDeadEnemy );
		}
		
		
		private void RemoveThisDeadEnemy(){
			EnemyDead ();
		}
		
		public void EnemyIsDead(){
			EnableDeathEffect();
			// The mesh is moved out of view rather than disabled, so it vanishes while the object
			// lives on for the explosion and the 1.5 s removal timer.
			renderMesh.localPosition = new Vector3( -3000f, -3500f, -3000f );
			enemyIsActive = false;
			isAlive = false;
			PlayExplosionAnimation();
		}
		
		public override void RemoveDeadEnemy(){
			enemyIsActive = false;
			base.RemoveDeadEnemy ();
		}
		
		private void RemoveHealth( int _valueHit ){
			if( healthEnemy != null ){
				healthEnemy.RemoveHealth( _valueHit );
			}
		}
		
		public override void EnableHitEffect( int _valueHit ){
			// This overload ignores damage until the path has passed its first waypoint
			// (currentWaypoint >= 1).
			if( isAlive && enemyIsActive && movements.currentWaypoint >= 1 ){
				RemoveHealth( _valueHit );
			}
		}
		
		public override void EnableHitEffect( int _valueHit, Vector3 hitPoint, _BulletTypes bulletType ){
			if( isAlive && enemyIsActive  ){
				RemoveHealth( _valueHit );
				
				// Health is read after the damage is applied. A killing hit only plays the organic
				// sound, because EnemyIsDead handles the explosions.
				if( healthEnemy.GetHealth() <= 0 ){
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				}else{
					if( bulletType == _BulletTypes._missileBullet ){
						SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionPlayerMissile );
						// A missile hit spawns an explosion at the boss that travels toward the
						// waypoint returned for currentWaypoint - 1, at twice the initial speed.
						ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID( movements.currentWaypoint - 1).position, movements.initialSpeed * 2f, true );
					}
					
					// Tints the part red and restores white after hitTime (0.1 s by default).
					// hasBeenHit stops a second timer from starting during the flash.
					if( hitPartRenderer != null && !hasBeenHit ){
						hasBeenHit = true;
						hitPartRenderer.SetPropertyBlock( materialProperty );
						TimerManager.StartTimer( hitTime, ResetHitColor );
						SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
					}
				}
			}
		}
		
		private void EnableDeathEffect(){
			// Three explosions go off at x offsets +2.5, 0 and -2.5 around the boss, with the boss
			// explosion sound played twice.
			ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position + new Vector3(2.5f,0,0), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false );
			SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionEnemyBoss );
            
            ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
            ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position + new Vector3(- 2.5f, 0, 0), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false );
            
            SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionEnemyBoss );
		}
		
		private void ResetHitColor(){
			hasBeenHit = false;
			hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
		}
	#endregion
	
	#region SHOOT MANAGEMENT EVENTS
		
		public override void ShootProcess(){
			if( enemyIsActive ){
				primaryShoot.ShootProcess();
			}
		}
		
		public override void HandleE_EvntPrimaryShootFired(){
			// The muzzle particles play only at max quality; the shot sound always plays.
			if( maxQualitySettings ){
				shootEffectPS.Play();
			}
			SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyShoot2 );
		}
		#region SECONDARY SHOOT
			
			private void SecondaryShoot(){
				if( enemyIsActive ){
					usingSecondaryShoot = true;
					
					// First variant: two 360° spins of 2 s each while firing 52 shots 0.08 s
					// apart, which is about 4.16 s of fire over about 4 s of spin.
					// EndSecondaryAttackCallback then restores 7 shots.
					if( firstSecondaryAttackWithFullRotation ){
						LeanTween.rotateAroundLocal( tr.gameObject, Vector3.up, 360, 2f ).setRepeat(2).setOnComplete( EndSecondaryAttackCallback);
						primaryShoot.fireInterval = 0.08f;
						primaryShoot.shotsPerRound = 52;
						primaryShoot.ShootProcess();
					}else{
						// Second variant: a 60° turn over 1.6 s with 8 shots 0.15 s apart,
						// followed by the swing in SecondRotationSecondaryAttackCallback.
						LeanTween.rotateAroundLocal( tr.gameObject, Vector3.up, 60, 1.6f ).setOnComplete( SecondRotationSecondaryAttackCallback );
						primaryShoot.fireInterval = 0.15f;
						primaryShoot.shotsPerRound = 8;
						primaryShoot.ShootProcess();
					}
					firstSecondaryAttackWithFullRotation = !firstSecondaryAttackWithFullRotation;
				}
			}
			
			private void SecondRotationSecondaryAttackCallback( ){
				// With the flag true, the boss swings -120° over 2.1 s with 13 shots.
				// RepeatSecondaryAttack then flips the flag to false, and 0.1 s later
				// FirstAttackRepeatCallback fires 12 more shots. EndSecondaryAttackRepeatCallback
				// finally sets the flag back to true.
				if( repeatAttackSecondAttack ){
					isAttacking = true;
					LeanTween.rotateAroundLocal( tr.gameObject, Vector3.up, -120, 2.1f ).setOnComplete( RepeatSecondaryAttack );
					primaryShoot.fireInterval = 0.15f;
					primaryShoot.shotsPerRound = 13;
					primaryShoot.ShootProcess();
				}else{
					LeanTween.rotateAroundLocal( tr.gameObject, Vector3.up, -120, 2.1f ).setOnComplete( EndSecondaryAttackRepeatCallback );
					primaryShoot.fireInterval = 0.15f;
					primaryShoot.shotsPerRound = 13;
					primaryShoot.ShootProcess();
				}
			}
			
			private void RepeatSecondaryAttack(){
				repeatAttackSecondAttack = !repeatAttackSecondAttack;
				TimerManager.StartTimer( 0.1f,  FirstAttackRepeatCallback );
				
			}
			
			private void FirstAttackRepeatCallback(){
				// rotateY tweens toward a Y angle of -10 rather than rotating by 10 degrees.
				LeanTween.rotateY( tr.gameObject,-10, 2.1f ).setOnComplete( EndSecondaryAttackRepeatCallback );
				primaryShoot.fireInterval = 0.15f;
				primaryShoot.shotsPerRound = 12;
				primaryShoot.ShootProcess();
			}
			
			private void EndSecondaryAttackRepeatCallback(){
				primaryShoot.RestoreInitialFireRate();
				primaryShoot.shotsPerRound = 7;
				isAttacking = false;
				repeatAttackSecondAttack = true;
			}
			
			private void EndSecondaryAttackCallback(){
				primaryShoot.RestoreInitialFireRate();
				primaryShoot.shotsPerRound = 7;
				isAttacking = false;
			}
		#endregion
	#endregion
	
	#region CHECKERS AND WAYPOINTS SECTION
		
		public override void UpdateEnemy (){
			// Movement pauses during attacks, but the 1.5-radius collision check with the player
			// still runs every update while the boss is alive.
			if( !gameInPause && isAlive ){
				if( !isAttacking ){
					movements.UpdateMovements( tr.position, tr, renderMesh );
				}
				
				if( CheckCollisionWithPlayer( thePlayer.GetPlayerPosition(), tr.position, 1.5f ) ){
					thePlayer.EnableHitEffect( damageOnCollision );
				}
			}
		}
		
		public override int CheckBulletCollision( Vector3 bulletPos, int hitValue, _BulletTypes bulletType ){
			// Both positions are flattened to y = 0, so the test uses horizontal distance only.
			// Comparing squared length with sqrDetectionRadius avoids a square root. The method
			// returns 1 on a hit and 0 on a miss.
			bulletPos.y = 0f;
			
			Vector3 dist;
			Vector3 tempPosition = new Vector3( tr.position.x, 0f, tr.position.z );
			dist =  bulletPos - tempPosition;
			if( dist.sqrMagnitude < sqrDetectionRadius ){
				EnableHitEffect( hitValue, bulletPos, bulletType );
				return 1;
			}
			return 0;
		}
		
		public override void PathCompleted ( bool destroyAtendpath ){
			base.PathCompleted ( destroyAtendpath );
		}
		
		
		private void PathCompletedAndLoopAgain(){
			// Reaching the end of a looping path stops the primary shooting.
			primaryShoot.DisableShoot();
		}

		public override void ActivateEnemy(){
			// RestartEnemy runs before the base activation, so state is reset first and then the
			// shooting values are reapplied.
			RestartEnemy();
			base.ActivateEnemy();
			
			renderMesh.localPosition = Vector3.zero;
			primaryShoot.SetShootValues(ShootingPoint, movements.movementSpeed);
			primaryShoot.shotsPerRound = 7;
			
			tr.position = this.movements.assignedPathWP.GetWaypointByID (0).position;
			
			int newPosID = 0;
			// The boss faces waypoint 1 when the path has more than one waypoint.
			// movementDirection is then set from that waypoint back toward the start position.
			if (this.movements.wayPointCount > 1) {
				newPosID = 1;
			}
			
			Vector3 direction = this.movements.assignedPathWP.GetWaypointByID (newPosID).position - tr.position;
			Quaternion rotation = Quaternion.LookRotation (direction);
			tr.rotation = rotation;
			
			
			movements.ResetValues ();
			this.movements.movementDirection = tr.position - this.movements.assignedPathWP.GetWaypointByID (newPosID).position;
			
			newPosID = 0;
			
			// Polls every 0.02 s until the on-screen check succeeds.
			InvokeRepeating ("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
		}
		
		public override void AssignPath( WaypointsManager newPath ){
			// The two-argument overload already sets movement values from the path, and they are
			// set once more after it returns.
			AssignPath( newPath, waveID );
			movements.SetMovementValues( newPath, renderMesh.localRotation );
		}
		
		public override void AssignPath( WaypointsManager newPath, int waveValue ){
			base.AssignPath ( newPath, waveValue );
			movements.SetMovementValues( newPath, renderMesh.localRotation );
		}
		
		private void CalculatePositionToActivateEnemy(){
			// Viewport y below 0.98 means the boss has come below the top edge of the screen.
			// Cancelling the invoke makes this activation happen once per ActivateEnemy call.
			if( the3DCamera.WorldToViewportPoint( tr.position ).y < 0.98f ){
				enemyIsActive = true;
				CancelInvoke ("CalculatePositionToActivateEnemy");
			}
		}
		#endregion
}
