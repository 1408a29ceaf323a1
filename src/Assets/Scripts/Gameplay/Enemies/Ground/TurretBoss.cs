using UnityEngine;

/// <summary>
/// Boss turret whose body takes no damage while shieldGO is active. The shield only turns off from
/// OneEnemyDestroyed, once every entry in childEnemies has reported its death.
/// </summary>
public class TurretBoss : BaseEnemy {
	/// <summary>
	/// Degrees per second, passed to Quaternion.RotateTowards scaled by Time.deltaTime.
	/// </summary>
	public float turretRotationSpeed = 50.0f;					// The rotation speed of the turret gun.
	
	public float animationExplosionSpeed = 0.55f;				// The speed of the explosion animation, which will appear when this enemy dies.
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;		// Determines the effect we spawn when this object dies.
	public float timeToDisableExplosion = 0.8f;					// Time until we disable the explosion effect.
	/// <summary>
	/// Seconds between shots, not shots per second, since nextShot = Time.time + fireRate.
	/// </summary>
	public float fireRate = 1.0f;								// The fire rate of the projectile from the weapon of the ground enemy.
	public ParticleSystem beingHitParticles;					// This enemy has field forces protection, so the bullet loose its power and is destroyed by force, with this particles.
	public ParticleSystem beingHitParticles2;					// The same with the field forces, the bullet is destroyed.

	public MuzzleFlash muzzleFlash1;							// The muzzle flash prefab of the left machine gun.
	public MuzzleFlash muzzleFlash2;							// The muzzle flash prefab of the right machine gun.

	public bool rotateTurretToPlayer = true;					// If this variable is enable, the ground enemy turret or gun will rotate wit the direction of the player position.
	
	public Transform turretTransformGun;						// The parent transform of the machine guns of the turret.
	public Transform shootingPointTransform1;					// The point of shooting of the bullets, left machine gun.
	public Transform shootingPointTransform2;					// The point of shooting of the bullets, right machine gun.
	public GameObject turretDestroyed;							// Only active when this enemy is dead, and show their destroyed state.
	public Animation explosionAnimation;						// The explosion animation when this enemy dies.

	public GameObject shieldGO;									// With this option activated, the turret could be impossible to shoot (being only childs enemies destructible) or posible to shoot, depends of the full destruction of this turret childs.

	public Color colorhits = new Color(1.0f, 0.596078431372549f, 0.0f, 1.0f);		// The color of the enemy when is hit by a bullet, with this is more sensitive on the render enemy.
	public TurretBossChilds[] childEnemies;						// This turret boss have several machine guns childs (4 childs) attached to turret body, this is the same used on the Havoc enemy, but this have a impossible hitboxes included on the enemy body.
	/// <summary>
	/// Seconds the hit colour stays before ResetHitColor restores white.
	/// </summary>
	public float hitTime = 0.1f;								// Time for the first hit effect.
	public Renderer hitPartRenderer;							// Renderer of the part of the enemy which will set the hit color.
	public Transform hitBox;									// The hitbox of the enemy.

	/// <summary>
	/// Filled with colorhits under tagID in Start, and applied to hitPartRenderer while the hit
	/// colour is showing.
	/// </summary>
	MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();		// The block of material to set to the enemy proyect.
	MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();	// The block of material to reset the hit color, set up to normal.
	bool hasBeenHit;											// True if the object has been hit.
	
	Health healthEnemy;											// The health script of this enemy.
	Quaternion rotate = Quaternion.identity;					// The variable to update the rotation of the turret.
	/// <summary>
	/// Zero lets the first shot fire on the first eligible update after activation.
	/// </summary>
	float nextShot;												// The variable to update the next time that the enemy can shoot.
	int totalChildsDestroyed;									// The total childs destroyed in the turret boss.
	/// <summary>
	/// Set from childEnemies.Length in Start. With an empty array OneEnemyDestroyed is never
	/// called, so the shield stays active.
	/// </summary>
	int totalChildsInList;										// The total childs needed to destroy in this boss for open the shield.

	/// <summary>
	/// The destroyed body is hidden before Start, so a freshly spawned turret never shows its
	/// wreck.
	/// </summary>
	public override void Awake()
	{
		// Call the public class Awake.
		base.Awake ();

		// Cache the Health component since we'll be modifying its values.
		healthEnemy = GetComponent<Health>();
		// Disable the destroyed body of the enemy turret.
		turretDestroyed.SetActive ( false );
	}
	
	// Use this for initialization
	public override void Start () 
	{
		// Call the public class start.
		base.Start ();
		
		// Assign the color of the hits with the findID of the shader, to avoid mistakes.
		materialProperty.AddColor ( tagID, colorhits );
		// Also add the color white to the other material block, used to reset the color of the hits.
		materialPropertyWhite.AddColor ( tagID, Color.white );
		// Assign the function on the delegate of the health component.
		healthEnemy.setDelegateNoHealth ( ( EnemyIsDead ) );

		// Assign the speed of the animation of the enemy explosion, when it is dead.
		explosionAnimation["Take 001"].speed = animationExplosionSpeed;
		// Play the explosion animation of the enemy and stop it.
		explosionAnimation.Play ();
			
		// Assign the delegate to each of the childs.
		for ( int i = 0; i < childEnemies.Length; i ++ )
			childEnemies[i].setDelegateDead ( OneEnemyDestroyed );

		// Count the total childs for destroy until the shield can be disable, and could be destroyed the turret enemy boss.
		totalChildsInList = childEnemies.Length;
	}
	
	// When this enemy is destroyed.
	void OnDestroy ()
	{
		// For all the childs assign a null delegate.
		for ( int i = 0; i < childEnemies.Length; i ++ )
			childEnemies[i].setDelegateDead ( null );

		// Destroy all references.
		materialProperty = null;
		materialPropertyWhite = null;
		childEnemies = null;
		shieldGO = null;
		// This must run before healthEnemy is set to null a few lines below, or this call would
		// hit a null reference.
		healthEnemy.setDelegateNoHealth( null );
		hitPartRenderer = null;
		turretTransformGun = null;
		the3DCamera = null;
		healthEnemy = null;
		muzzleFlash2 = null;
	}

	// All the values and status for restart an enemy and be "alive" again.
	public override void RestartEnemy ()
	{
		// Call the public class.
		base.RestartEnemy ();

		// Set to 0 the total childs destroyed.
		totalChildsDestroyed = 0;
		// If we have a healthEnemy component attach to this script, restore the health.
		if ( healthEnemy != null )
			healthEnemy.RestoreHealth();

		// Move the hitbox outside of screen.
		hitBox.position = outsideScreen;
		// Set the hasBeenHit to false.
		hasBeenHit = false;
		// Disable the boolean to know when the enemy is alive.
		isAlive = false;
		// Set the timer to activate the shoot to 0, to be initialized.
		nextShot = 0;
		// Ensure that the shield is active.
		shieldGO.SetActive ( true );

		// For each of the childs restore their status.
		for ( int i = 0; i < childEnemies.Length; i ++ )
			childEnemies[i].RestoreEnemyForNextWave();
	}

	// If the turret enemy boss has no armor, delegate called from the health component of this enemy object.
	void EnemyIsDead ()
	{
		// Let the game know that this enemy was killed, to set correctly the score etc.
		wasKilled = true;
		// Send the score of the enemy, killed by player.
		DelegateSendScoreEnemyDead ();
		// Enable the death effect and play the explosion animation, also destroy the enemy.
		EnableDeathEffect ();
		// PlayMode.StopAll restarts the clip from a clean state even though Start already played
		// it once.
		PlayExplosionAnimation ();
		// Remove the enemy, set the global variables bool isAlive to true, and reset the states of the variables ( hit effects, etc )
		RemoveDeadEnemy ();
		
		// After 0.3 seconds, enable the hit effect of the destroyed turret enemy boss.
		TimerManager.StartTimer ( 0.3f, ( EnableHitEffectTurretDestroyed ), 2000 );
	}

	/// <summary>
	/// isAlive is cleared first so UpdateEnemy and the single-argument EnableHitEffect ignore this
	/// enemy from here on.
	/// </summary>
	public override void RemoveDeadEnemy ()
	{
		isAlive = false;
		// Disable the object, with this the enemy will be removed with effect of being destroyed and a explosion.
		renderMesh.gameObject.SetActive ( false );
		// Also the destroyed turret boss will be appear with this effect.
		turretDestroyed.SetActive ( true );
		
		// Call the class function to restart part of variables and determine the new needed variables for the next setup of values.
		SetDeadEnemy ();

		// Restart the enemy turret boss variables.
		hasBeenHit = false;
	}
	
	// The child turret.
	void OneEnemyDestroyed ()
	{
		// After the shield opens, totalChildsDestroyed is set to 99999, so this test fails and
		// later child deaths neither play the sound nor count again.
		if ( totalChildsDestroyed < totalChildsInList ) {
			// Play the sound of dead the enemy turret child.
			SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyDead );
			// Set to true the boolean for know that the child is killed, for send the score of it killed.
			wasKilled = true;
			// Sum one child destroyed to the total number of destroyed childs.
			totalChildsDestroyed ++;
			// Associate the boolean to false, the child already was killed.
			wasKilled = false;
		}
		
		// If all childs have been destroyed.
		if ( totalChildsDestroyed == totalChildsInList ) {
			// Assign to a big number the total of childs destroyed.
			totalChildsDestroyed = 99999;
			// Destroy the shield of the turret ground enemy and so the turret will be able to be destroyed after a while.
			shieldGO.SetActive ( false );
		}
	}

	// Call the extra hitpoints when a child hit the shield of a mother turret boss.
	void EnableHitEffectTurretDestroyed ( TimerCallBackData data )
	{
		// Convert the incoming value to integer.
		int _value = ( int ) data.dataCallback [ 0 ];
		
		// Active the hit effect of the child for give extra score points.
		for ( int i = 0; i < childEnemies.Length; i ++ )
			childEnemies [ i ].EnableHitEffect ( _value, Vector3.zero, _BulletTypes._machineGun );
		
		// Move the hitbox outside of screen.
		hitBox.position = outsideScreen;
	}

	// When receive harm.
	void RemoveHealth ( int _valueHit )
	{
		// Extract the hitpoints of the enemy.
		if ( healthEnemy != null )
			healthEnemy.RemoveHealth ( _valueHit );
	}
	
	// The most basic function of hit for the enemy.
	public override void EnableHitEffect ( int _valueHit )
	{
		// If the enemy is active.
		if ( isAlive ) {
			// If the shield is inactive.
			if ( isAlive && !shieldGO.activeSelf ) {
				// Remove the hitpoints of the enemy.
				RemoveHealth ( _valueHit );
			} else if ( isAlive && shieldGO.activeSelf ) {
				// With the shield activated and this is a basic function, send the hit to the childs.
				// Optimization of > variables.
				for ( int i = 0, max = childEnemies.Length; i < max; i ++ ) {
					// If the child is active.
					if ( childEnemies[i].GetAlive () )
						// Active the hit effect of the child, removing their hitpoints.
						childEnemies [ i ].EnableHitEffect ( _valueHit );
				}
			}
		}
	}

	// The same function, but with more parameters ( where is the hit and type of bullet used ).
	public override void EnableHitEffect ( int _valueHit, Vector3 hitPoint, _BulletTypes bulletType )
	{
		// If the shield is inactive, so we can hit and remove the hitpoints of the enemy.
		if ( !shieldGO.activeSelf ) {
			// Remove the hitpoints.
			RemoveHealth ( _valueHit );
			
			// If the enemy has been destroyed, play the particles, sound, etc.
			if ( healthEnemy.GetHealth () <= 0 ) {
				// Play the sound of dead.
				SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitMetallic );
			} else {
				// Play the sound of hit and the particles of the effect of hit.
				if ( bulletType == _BulletTypes._missileBullet ) {
					// This only runs while the shield is down and the body still has health. The
					// shielded case is handled in the else branch below.
					SoundManager.instance.PlaySound ( SoundsGame.instance.soundExplosionPlayerMissile );
					ExplosionsManager.instance.EnableExplosion ( explosionType, timeToDisableExplosion, new Vector3 ( tr.position.x - 1.2f, tr.position.y + 1.2f, tr.position.z ), tr.position, 0.3f, false );
				}
				
				// Hit colors.
				if ( !hasBeenHit ) {
					// Assign the color of the hit elements.
					hasBeenHit = true;
					// hasBeenHit lets only one colour timer be pending at a time. Hits during
					// hitTime keep the hit colour but do not restart the timer or replay the hit
					// sound.
					hitPartRenderer.SetPropertyBlock ( materialProperty );
					// After some seconds, restore the original color.
					TimerManager.StartTimer ( hitTime, ( ResetHitColor ) );
					
					// Play sound of the enemy being hit.
					SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitMetallic );
				}
			}
		} else {
			// Active the particle effect of hit with the field forces.
			beingHitParticles.Play ();
			// Both field-force particle systems play on every shielded hit, whatever the bullet
			// type.
			beingHitParticles2.Play ();
			
			// Play sound of the enemy being hit where the field forces work and more shooting energy is needed.
			SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitFieldForce );
			
			// Active the particles for the missile bullet.
			if ( bulletType == _BulletTypes._missileBullet ) {
				// Play the sound of a big rocket dig.
				SoundManager.instance.PlaySound ( SoundsGame.instance.soundExplosionPlayerMissile );
				
				// Make a small hole on the surface with the hit.
				ExplosionsManager.instance.EnableExplosion ( explosionType, timeToDisableExplosion, new Vector3 ( tr.position.x - 1.2f, tr.position.y + 1.2f, tr.position.z ), tr.position, 0.3f, false );
			} else {
				// Play sound of the enemy being hit where the field forces work and more shooting energy is needed.
				SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitFieldForce );
			}
		}
	}
	
	// Reset the hited colors.
	void ResetHitColor ()
	{
		// Set to false the hit state.
		hasBeenHit = false;
		
		// Reset the material color of the hit parts.
		hitPartRenderer.SetPropertyBlock ( materialPropertyWhite );
	}

	// Fx of when this enemy is destroyed.
	void EnableDeathEffect ()
	{
		// Active the explosion prefab.
		ExplosionsManager.instance.EnableExplosion ( explosionType, timeToDisableExplosion, new Vector3 ( tr.position.x - 1.2f, tr.position.y + 1.2f, tr.position.z ), tr.position, 0.3f, false );
		// Play sound of the enemy being killed.
		SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyDead );
	}
	
	// All the FX functions, animations to be played.
	void PlayExplosionAnimation ()
	{
		explosionAnimation.Play ( PlayMode.StopAll );
	}
	
	// Find the desired angle of the guns.
	void CalculateTurretRotation ()
	{
		// Find the desired angle between the gun and the player position.
		Vector3 turretTrans = thePlayer.transform.position - turretTransformGun.position;
		// Flattening y keeps the turret to a yaw-only rotation toward the player.
		turretTrans.y = 0;
		// Calculate the angles.
		rotate = Quaternion.LookRotation ( turretTrans );
	}

	// When the enemy have the primary shoot of the enemy fired.
	public override void HandleE_EvntPrimaryShootFired ()
	{
		// If the enemy bullet emitter and the enemy muzzle flash's has been added.
		if ( muzzleFlash1 != null && muzzleFlash2 != null ) {
			// Active the muzzle flashes of the two machine guns.
			muzzleFlash1.ActiveMuzzleFlash ();
			muzzleFlash2.ActiveMuzzleFlash ();
		}

		// Play the shot sound.
		SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyMachineGun );
	}
	
	// The logic of this enemy.
	public override void UpdateEnemy ()
	{
		// If this enemy is active.
		if ( isAlive && !gameInPause ) {
			// Update the rotation of the turret or gun of this enemy.
			CalculateTurretRotation ();

			// Update the hitbox of the enemy.
			RecalculateColliderBounds ();
			
			// If the time is right.
			if ( Time.time >= nextShot ) {
				// Calculate the new time.
				nextShot = Time.time + fireRate;
				
				// In viewport coordinates y runs from 0 at the bottom of the screen to 1 at the
				// top.
				Vector3 theScreenPos = the3DCamera.WorldToViewportPoint ( tr.position );
				// Shots only fire while the turret sits between 25% and 98.5% of the viewport
				// height. nextShot still advances when it is outside that band, so the firing
				// rhythm keeps running off screen without building up a backlog.
				if ( theScreenPos.y > 0.25f && theScreenPos.y < 0.985f ) {
					// Set the instances for the shooting of the bullets for the enemy.
					primaryShoot.SetShootValues ( shootingPointTransform1, shootingPointTransform2, 0.0f );
					// Process the chain of actions for the shooting of the enemy bullets.
					primaryShoot.ShootProcess ();
				}
			}

			// Update the turret rotation.
			if ( rotateTurretToPlayer ) {
				// RotateTowards caps the turn at turretRotationSpeed degrees per second. At 50 and
				// a 0.02 s frame, that is at most 1 degree per frame toward the player.
				turretTransformGun.rotation = Quaternion.RotateTowards( turretTransformGun.rotation, rotate, turretRotationSpeed * Time.deltaTime );
			}
		}
	}

	// Enable all the variables, funcions and behaviours associated to an active enemy in the game.
	void ActivateThisGroundEnemy ()
	{
		// Add an extra assurance.
		if ( !isAlive ) {
			// Set to true the activation of the object.
			wasKilled = false;
			// Setting isAlive inside the guard means a second activation call does not reactivate
			// the children.
			isAlive = true;
			
			// Active the childs.
			for ( int i = 0; i < childEnemies.Length; i ++ )
				childEnemies [i].ActivateEnemy ();
		}
	}

	// The position of this enemy in the scenario.
	public override void SetEnemyPosition ()
	{
		// Disable the object for restart all their variables.
		RestartEnemy ();
		
		// Set the time for the first shoot to zero.
		nextShot = 0;
		
		// Move this object to the enemy initial position.
		tr.position = initialPosition;
		
		// Disable the hit particles used for the field forces of the turret body.
		beingHitParticles.Stop ();
		beingHitParticles2.Stop ();
		// This undoes the wrecked look left by RemoveDeadEnemy or SpawnOnlyObject before the
		// turret comes back into play.
		turretDestroyed.SetActive ( false );
		renderMesh.gameObject.SetActive ( true );
		
		// Call the checker of appear on the screen.
		InvokeRepeating ( "CalculatePositionToActivateEnemy", 0.02f, 0.01f );
	}

	// This is used only when a boss is spawned, then the turret boss is only a object.
	public void SpawnOnlyObject ()
	{
		// Assign the position of the enemy.
		tr.position = initialPosition;
		// Assign to false, the enemy is not active.
		isAlive = false;
		// Show the destroyed state of the turret.
		turretDestroyed.SetActive ( true );
		// No activation check is started here, so the turret stays inert scenery with isAlive
		// false and never shoots or takes hits through UpdateEnemy.
		renderMesh.gameObject.SetActive ( false );
	}

	// Used when the enemy needs to be active and we need to calculate when the enemy is on the screen position from the player.
	void CalculatePositionToActivateEnemy ()
	{
		// Calculate the position of the enemy on the screen.
		if ( the3DCamera.WorldToViewportPoint ( tr.position ).y < 1.05f ) {
			// Active the enemy on the game.
			ActivateThisGroundEnemy ();
			// Stop this routine.
			CancelInvoke ( "CalculatePositionToActivateEnemy" );
		}
	}

	// Class used, parent, below.
	public override void ActivateEnemy ()
	{
	}

	// Determine if the enemy hit box is being collide with with some bullet.
	public override int CheckBulletCollision ( Vector3 bulletPos, int hitValue, _BulletTypes bulletType )
	{
		// Set the same height for the bullet and the hitbox.
		bulletPos.y = 0;
		
		// Check all turret childs for collide with the bullet.
		for ( int i = 0, max = childEnemies.Length; i < max; i ++ ) {
			// If the child is alive.
			if ( childEnemies [ i ].GetAlive () ) {
				// Optimization of > variables.
				Vector3 childPos = new Vector3 ( childEnemies [ i ].hitBox.position.x, 0, childEnemies [ i ].hitBox.position.z );
				Vector3 tempVector = bulletPos - childPos;
				// Squared lengths are compared, so sqrDetectionRadius must hold the radius
				// squared. Children are tested before the body and the first hit returns, so a
				// bullet over both a child and the body only damages the child.
				if ( tempVector.sqrMagnitude < sqrDetectionRadius ) {
					// Active the hit effect of the child.
					childEnemies [ i ].EnableHitEffect ( hitValue, bulletPos, bulletType );
					
					// Return 1 is the child of this turret has been hit by the bullet.
					return 1;
				}
			}
		}
		
		// Calculate the distance beetween the bullet and this object collision, only one of them mesh like ( when shield is off ).
		Vector3 bodyPos = new Vector3 ( hitBox.position.x, 0, hitBox.position.z );
		// The body is tested even while the shield is up. In that case EnableHitEffect only plays
		// the field-force particles and sounds and deals no damage.
		Vector3 tempVector2 = bulletPos - bodyPos;
		
		// If the bullet is inside the enemy collision.
		if ( tempVector2.sqrMagnitude < sqrDetectionRadius ) {
			// Active the hit effect.
			EnableHitEffect ( hitValue, bulletPos, bulletType );
			
			// Return 1 if the main body of this turret has been hit.
			return 1;
		}
		
		// Return 0 if the bullet doesn't hit anything.
		return 0;
	}
	
	// Determine if the enemy hit box is being collide with with some bullet.
	public override int CheckBulletCollisionNohitBox ( Vector3 bulletPos, int hitValue, _BulletTypes bulletType )
	{
		// Set the same height for the bullet and the hitbox.
		bulletPos.y = 0;

		// Calculate the distance between the bullet and the enemy collision.
		Vector3 enemyPos = new Vector3 ( tr.position.x, 0, tr.position.z );
		// This variant measures from tr.position rather than hitBox, so the parallax offset from
		// RecalculateColliderBounds is not applied here.
		Vector3 tempVector = bulletPos - enemyPos;

		// If the bullet is inside the enemy collision.
		if ( tempVector.sqrMagnitude < sqrDetectionRadius ) {
			// Active the hit effect.
			EnableHitEffect ( hitValue, bulletPos, bulletType );
			
			// Return 1 if the object has been hit.
			return 1;
		}
		
		// Return 0 if the bullet doesn't hit anything.
		return 0;
	}

	// When the camera rotates, the enemy hitbox position and angle also need to rotate.
	void RecalculateColliderBounds ()
	{
		// Calculate the x distance of the enemy from the player.
		float distance = renderMesh.transform.position.x - thePlayer.GetPlayerPosition ().x;
		// The distance with the parallaxing effect when the camera moves.
		float parallax = 0.0f;
		
		// Calculate the parallax collision of the machine gun with two machine guns.
		if ( distance <= 11.5f ) {
			// The band is chosen from the signed x distance to the player, so an enemy left of the
			// player always falls into the 0.8 band. For example, mesh at (10, 0), player at (0,
			// 5): distance 10 gives parallax 0.8, so the hitbox x becomes 10 - (5 - 0) * 0.8 = 6.
			parallax = 0.8f;
		} else if ( distance <= 16.5f ) {
			parallax = 0.9f;
		} else if ( distance <= 22.5f ) {
			parallax = 1.0f;
		} else if ( distance <= 25.5f ) {
			parallax = 1.1f;
		} else {
			parallax = 1.2f;
		}
		
		// Assign the new position to the collision.
		hitBox.position = new Vector3 ( renderMesh.transform.position.x - ( thePlayer.GetPlayerPosition ().y - renderMesh.transform.position.y ) * parallax, 0.0f, renderMesh.transform.position.z );
	}
}
