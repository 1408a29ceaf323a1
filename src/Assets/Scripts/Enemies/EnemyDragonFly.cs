/*
 * Runs a flying enemy with a body and two wings, each with its own Health, which must be destroyed
 * in order: wing hits cost wing health, while the body loses health only after both wings are
 * gone. Bullets find their target in CheckBulletCollision, which checks each part's hitpoint
 * objects and sends the hit to the matching EnableHitEffect method. Those methods play sounds,
 * flash tints and run explosions. When a Health reaches zero, its delegate runs the matching
 * PartDestroyed method, which drives explosion effects and removal through TimerManager callbacks.
 * Path events from Movements, plus ActivateEnemy and RestartEnemy, reset every part through
 * RestoreEnemyForNextWave.
 */
using UnityEngine;
using System;

public class EnemyDragonFly : BaseEnemy {

	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;
	public GameObject body, bodyPart1, bodyPart2, bodyTail;
	public Health healthBody;
	public Health healthPartWings1;
	public Health healthPartWings2;
	public ParticleSystem hitEffectBody; 
	public GameObject colliderWings1;
	public GameObject colliderWings2;
	public GameObject colliderBody;
	public ParticleSystem explosionEffectWings1; 
	public ParticleSystem explosionEffectWings2; 
	public Animation explosionAnimation;
	public Transform turretGun;
	public bool rotateTurretToPlayer;

	/// <summary>
	/// explosionType and timeToDisableExplosion are passed to every ExplosionsManager call in this
	/// class, both for missile hits and for the body's death.
	/// </summary>
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion = 0.8f;
	public float animationSpeed = 0.85f;
	public float turretRotationSpeed = 50.0f;
	public int megaBeamDamage = 1;
	/// <summary>
	/// Tint put into the hit property blocks in Start. The renderers show it for hitTime seconds
	/// before the white block is restored.
	/// </summary>
	public Color colorhits;
	public float hitTime = 0.1f;
	/// <summary>
	/// Picks which effect DisableTheExplosionEffect stops: 1 is the first wing, 2 the second, and 0
	/// (the body) or -1 does nothing.
	/// </summary>
	private int partDestroyed = -1;
	
	/// <summary>
	/// Objects whose world positions CheckBulletCollision tests against bullets, one array per
	/// part.
	/// </summary>
	public GameObject[] hitpointsBody;
	public GameObject[] hitpointsWing1;
	public GameObject[] hitpointsWing2;
	
	/// <summary>
	/// One tint block per part, plus a white block that clears the tint by restoring plain white.
	/// </summary>
	MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	MaterialPropertyBlock materialProperty1 = new MaterialPropertyBlock();
	MaterialPropertyBlock materialProperty2 = new MaterialPropertyBlock();
	MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
	Movements movements;
	/// <summary>
	/// Counts wings that have been hidden. The body loses health only once this reaches 2.
	/// </summary>
	int totalPartsDestroyed;
	/// <summary>
	/// Shared by body and wings, so only one hit flash runs at a time: a wing hit during a body
	/// flash shows no tint.
	/// </summary>
	bool hasBeenHit;
	
	/// <summary>
	/// Subscribes to the Movements events here and unsubscribes in OnDestroy, so the Movements
	/// component must be on the same object.
	/// </summary>
	public override void Awake(){
		
		base.Awake();
		movements = GetComponent<Movements>();
		
		movements.EvntShootProcess += ShootProcess;
		movements.EvntPathCompleted += PathCompleted;
		movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
		
		movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
	}
	
	// Use this for initialization
	public override void Start () {	
		
		base.Start();
		
		// tagID is the shader property for the tint. Blocks are set up once and reused on every
		// hit.
		materialProperty.AddColor(tagID, colorhits);
		materialProperty1.AddColor(tagID, colorhits);
		materialProperty2.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);
		
		// Plays the explosion clip at animationSpeed, so at 0.85 it runs slightly slower than
		// authored. The object stays hidden until PlayExplosionAnimation.
		explosionAnimation["Take 001"].speed = animationSpeed;
		explosionAnimation.gameObject.SetActive(false);
		
		// Each Health calls its delegate when it runs out, which starts that part's destruction.
		healthBody.setDelegateNoHealth(PartDestroyedBody);
		healthPartWings1.setDelegateNoHealth(PartDestroyed1);
		healthPartWings2.setDelegateNoHealth(PartDestroyed2);
		
		DisableAllHitEffects();
		DisableAllBodyEffects();
		partDestroyed = -1;
		totalPartsDestroyed = 0;
	}
	
	/// <summary>
	/// Unsubscribes events and clears the Health delegates so no callback reaches this destroyed
	/// enemy.
	/// </summary>
	void OnDestroy(){
		
		materialProperty = null;
		materialProperty1 = null;
		materialProperty2 = null;
		materialPropertyWhite = null;
		movements.EvntShootProcess -= ShootProcess;
		movements.EvntPathCompleted -= PathCompleted;
		movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
		
		movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;
		healthBody.setDelegateNoHealth(null);
		healthPartWings1.setDelegateNoHealth(null);
		healthPartWings2.setDelegateNoHealth(null);
		muzzleFlash = null;
		colliderWings1 = null;
		colliderWings2 = null;
		colliderBody = null;
		body = null;
		bodyPart1 = null;
		bodyPart2 = null;
		healthBody = null;
		healthPartWings1 = null;
		healthPartWings2 = null;
		hitEffectBody = null;
		explosionEffectWings1 = null;
		explosionEffectWings2 = null;
		explosionAnimation = null;
		turretGun = null;
	}
	
	public override void RestartEnemy(){
		
		base.RestartEnemy();
		RestoreEnemyForNextWave();
	}
	
	/// <summary>
	/// Timer target for PlayExplosionAnimation, giving the death animation 1.5 seconds before
	/// EnemyDead.
	/// </summary>
	void RemoveThisDeadEnemy(){
		EnemyDead();
	}
	
	/// <summary>
	/// Refills all three Health components so a pooled enemy comes back at full health.
	/// </summary>
	public override void RemoveDeadEnemy(){
		
		base.RemoveDeadEnemy();
		
		healthBody.RestoreHealth();
		healthPartWings1.RestoreHealth();
		healthPartWings2.RestoreHealth();
	}
	
	/// <summary>
	/// Brings back every part: wings shown, colliders on, health refilled, counters cleared. It is
	/// called on activation, restart and path completion.
	/// </summary>
	void RestoreEnemyForNextWave(){
		
		isAlive = false;
		hasBeenHit = false;
		
		wasKilled = false;

		// Sets partDestroyed to 0, 1 and 2 in turn so each wing explosion effect is stopped and
		// put back under its wing collider.
		for(int i = 0; i < 3; i++){
			partDestroyed = i;
			DisableTheExplosionEffect();
		}
		
		turretGun.gameObject.SetActive(true);
		movements.ResetValues();
		
		healthBody.RestoreHealth();
		healthPartWings1.RestoreHealth();
		healthPartWings2.RestoreHealth();
		
		partDestroyed = -1;
		totalPartsDestroyed = 0;
		bodyPart1.SetActive(true);
		bodyPart2.SetActive(true);
		colliderWings1.SetActive(true);
		colliderWings2.SetActive(true);
		
		// Undoes the far-away offset that PartDestroyedBody puts on the render mesh.
		renderMesh.localPosition = new Vector3(0, -0.2f, 0);
	}
	
	/// <summary>
	/// Runs when body health runs out. It hides the mesh by moving it far off, disables the turret
	/// and shooting, and starts the boss explosion and animation.
	/// </summary>
	void PartDestroyedBody(){
		isAlive = false;
		shadowEnemiesScript.DisableShadow(true);
		renderMesh.localPosition = new Vector3(-3000, -4500, -4500);
		turretGun.gameObject.SetActive(false);
		partDestroyed = 0;
		EnableExplosionEffectForBody();
		PlayExplosionAnimation();
		primaryShoot.DisableShoot();
		// With partDestroyed at 0 this callback does nothing for the body, unless a wing timer has
		// changed partDestroyed by then.
		TimerManager.StartTimer(1.3f, DisableTheExplosionEffect);
	}
	
	void PlayExplosionAnimation(){
		explosionAnimation.gameObject.SetActive(true);
		explosionAnimation.Play();
		TimerManager.StartTimer(1.5f, RemoveThisDeadEnemy);
	}
	
	/// <summary>
	/// The collider is turned off at once, so UpdateEnemy and CheckBulletCollision skip this wing.
	/// The mesh hides 0.25 s later and the effect stops at 1.2 s. The timer passes the part index 1
	/// as callback data.
	/// </summary>
	void PartDestroyed1(){
		partDestroyed = 1;
		EnableExplosionEffectForWing1();
		colliderWings1.SetActive(false);
		TimerManager.StartTimer(0.25f, RemoveDestroyedWing1);
		TimerManager.StartTimer(1.2f, DisableTheExplosionEffectOfPart, 1);
	}

	void PartDestroyed2(){
		partDestroyed = 2;
		EnableExplosionEffectForWing2();
		colliderWings2.SetActive(false);
		TimerManager.StartTimer(0.25f, RemoveDestroyedWing2);
		TimerManager.StartTimer(1.2f, DisableTheExplosionEffectOfPart, 2);
	}

	/// <summary>
	/// Counting happens here, after the delay, so the body stays without health damage for 0.25 s
	/// after the second wing dies.
	/// </summary>
	void RemoveDestroyedWing1(){
		bodyPart1.SetActive(false);
		totalPartsDestroyed += 1;
	}

	void RemoveDestroyedWing2(){
		bodyPart2.SetActive(false);
		totalPartsDestroyed += 1;
	}

	/// <summary>
	/// Timer target that clears the hit flash and frees hasBeenHit for the next hit.
	/// </summary>
	void ResetHitColorBody(){
		hasBeenHit = false;
		body.renderer.SetPropertyBlock(materialPropertyWhite);
		bodyTail.renderer.SetPropertyBlock(materialPropertyWhite);
	}

	void ResetHitColorWing1(){
		hasBeenHit = false;
		bodyPart1.renderer.SetPropertyBlock(materialPropertyWhite);
	}

	void ResetHitColorWing2(){
		hasBeenHit = false;
		bodyPart2.renderer.SetPropertyBlock(materialPropertyWhite);
	}

	/// <summary>
	/// While a wing remains, body hits only play a particle burst and a sound and take no health.
	/// Once both wings are gone, body hits cost health, and missiles also spawn an explosion aimed
	/// at the next waypoint.
	/// </summary>
	public void EnableHitEffectBody(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType){

		if(isAlive){
			
			if(totalPartsDestroyed >= 2){
				healthBody.RemoveHealth(_valueHit);
				if(healthBody.GetHealth() <= 0){
					SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
				}else{
					if(bulletType == _BulletTypes._missileBullet){
						SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionPlayerMissile );
						ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false );
					}
				    if(!hasBeenHit){
						
						hasBeenHit = true;
				    	body.renderer.SetPropertyBlock(materialProperty);
						bodyTail.renderer.SetPropertyBlock(materialProperty);
						TimerManager.StartTimer(hitTime, ResetHitColorBody);
						SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic1 );
				    }
				}
				
			}else{

				// Puts the burst at the hit's x and z but 0.2 above the body collider's height.
				// Bullet positions arrive with y set to 0.
				Vector3 thePoint = new Vector3(theHitPoint.x, colliderBody.transform.position.y + 0.2f, theHitPoint.z);
				hitEffectBody.transform.position = thePoint;
				hitEffectBody.Play(true);
				
				if(bulletType == _BulletTypes._missileBullet){
					SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionPlayerMissile );
					ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false );
				}else{
					SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
				}
			}
		}
	}

	public void EnableHitEffectPart1(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType){

		// Ignores hits once this wing's collider is off, so a dead wing takes no further damage.
		if(isAlive && colliderWings1.activeSelf){
			healthPartWings1.RemoveHealth(_valueHit);
			if(healthPartWings1.GetHealth() <= 0){
				SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
			}else{
				if(bulletType == _BulletTypes._missileBullet){
					SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionPlayerMissile );
					ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false );
				}
			    if(!hasBeenHit){
				    hasBeenHit = true;
				    bodyPart1.renderer.SetPropertyBlock(materialProperty1);
					TimerManager.StartTimer(hitTime, ResetHitColorWing1);
					SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
			    }
			}
		}
	}

	public void EnableHitEffectPart2(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType){

		if(isAlive && colliderWings2.activeSelf){
			healthPartWings2.RemoveHealth(_valueHit);
			if(healthPartWings2.GetHealth() <= 0){
				SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
			}else{
				if(bulletType == _BulletTypes._missileBullet){
					SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionPlayerMissile );
					ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false );
				}
			    if(!hasBeenHit){
				    hasBeenHit = true;
				    bodyPart2.renderer.SetPropertyBlock(materialProperty2);
					TimerManager.StartTimer(hitTime, ResetHitColorWing2);
					SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyHitOrganic2 );
			    }
			}
		}
	}

	/// <summary>
	/// Applies one hit value to all three parts as a machine gun hit at the origin. Wings go first,
	/// but a wing that dies here counts only after its 0.25 s timer, so the body is not damaged by
	/// the same call.
	/// </summary>
	public override void EnableHitEffect(int _valueHit){

		EnableHitEffectPart1(_valueHit, Vector3.zero, _BulletTypes._machineGun);
		EnableHitEffectPart2(_valueHit, Vector3.zero, _BulletTypes._machineGun);
		EnableHitEffectBody(_valueHit, Vector3.zero, _BulletTypes._machineGun);
	}

	void DisableAllHitEffects(){
		hitEffectBody.Stop(true);
	}

	void DisableAllBodyEffects(){
		explosionEffectWings1.Stop(true);
		explosionEffectWings2.Stop(true);
	}

	void EnableExplosionEffectForWing1(){
		explosionEffectWings1.Play(true);
		// Unparented so the explosion stays where it is while the wing mesh is hidden.
		explosionEffectWings1.transform.parent = null;
	}

	void EnableExplosionEffectForWing2(){
		explosionEffectWings2.Play(true);
		explosionEffectWings2.transform.parent = null;
	}

	void EnableExplosionEffectForBody(){
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false );
		SoundManager.instance.PlaySound( SoundsGame.instance.soundExplosionEnemyBoss );
	}

	/// <summary>
	/// Reads the part index passed when the timer was started, then runs the shared stop routine.
	/// </summary>
	void DisableTheExplosionEffectOfPart(TimerCallBackData data){
		partDestroyed = (int)data.dataCallback[0];
		DisableTheExplosionEffect();
	}

	void DisableTheExplosionEffect(){

		switch(partDestroyed){
			case 0:
				//DON'T DO NOTHING
			break;
			case 1:
				explosionEffectWings1.Stop(true);
				// Reparents to the wing collider at zero offset, ready for the next destruction.
				explosionEffectWings1.transform.parent = colliderWings1.transform;
				explosionEffectWings1.transform.localPosition = Vector3.zero;
			break;
			case 2:
				explosionEffectWings2.Stop(true);
				explosionEffectWings2.transform.parent = colliderWings2.transform;
				explosionEffectWings2.transform.localPosition = Vector3.zero;
			break;
		}
	}
	
	// Update is called once per frame
	public override void UpdateEnemy(){
		
		base.UpdateEnemy();
		
		if(!gameInPause && isAlive){
			
			movements.UpdateMovements(tr.position, tr, renderMesh);
			
			// Each part is tested separately with radius 1.3, so the body and both wings can each
			// damage the player in the same frame.
			if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderBody.transform.position, 1.3f)){
				thePlayer.EnableHitEffect(damageOnCollision);
			}
			
			if(colliderWings1.activeSelf){
				if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderWings1.transform.position, 1.3f)){
					thePlayer.EnableHitEffect(damageOnCollision);
				}
			}
			
			if(colliderWings2.activeSelf){
				if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderWings2.transform.position, 1.3f)){
					thePlayer.EnableHitEffect(damageOnCollision);
				}
			}
			
			// Flattening y keeps the turret to yaw only. RotateTowards caps the turn, so at 50
			// degrees per second with a 0.02 s frame it turns at most 1 degree.
			if(rotateTurretToPlayer){
				Vector3 direction = thePlayer.transform.position - turretGun.position;
				direction.y = 0;
		        var rotation = Quaternion.LookRotation(direction);
		        turretGun.rotation = Quaternion.RotateTowards(turretGun.rotation, rotation, turretRotationSpeed * Time.deltaTime);
			}
		}
	}
	
	/// <summary>
	/// Shoots the process.
	/// </summary>
	
	public override void ShootProcess(){
		
		// Shots start at ShootingPoint and take the current movement speed, passed on to the
		// shooter.
		primaryShoot.SetShootValues(ShootingPoint, null, movements.movementSpeed); 
		primaryShoot.ShootProcess();  
	}
	
	public override void HandleE_EvntPrimaryShootFired(){
		
		// The flash shows only at max quality settings, but the sound plays every time.
		if(maxQualitySettings && muzzleFlash != null){
			muzzleFlash.ActiveMuzzleFlash();
		}
		
		SoundManager.instance.PlaySound( SoundsGame.instance.soundEnemyShoot1 );
	}
	
	/// <summary>
	/// Checks the bullet collision with the enemy
	/// </summary>
	/// <returns>The bullet collision.</returns>
	/// <param name="bulletPos">Bullet position.</param>
	
	public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType){
		
		// Tests the body first, then each wing whose collider is on. The first hitpoint within
		// sqrDetectionRadius gets the hit and the method returns 3, and returns 0 if nothing
		// matches.
		if(isAlive){
			// Compared on the flat plane only, so the height of the bullet is dropped.
			bulletPos.y = 0;
			
			for(int i = 0; i < hitpointsBody.Length; i++){

				// Moves each hitpoint's x by the height gap between player and hitpoint. For
				// example, player y 10 and hitpoint y 4 move x back by 6.
				Vector3 spritePos = new Vector3(hitpointsBody[i].transform.position.x - 
				                                (thePlayer.GetPlayerPosition().y - hitpointsBody[i].transform.position.y),
				                                0,
				                                hitpointsBody[i].transform.position.z);
				
				Vector3 distance = bulletPos - spritePos;
				
				if(distance.sqrMagnitude < sqrDetectionRadius){
					
					EnableHitEffectBody(hitValue, bulletPos, bulletType);
					return 3;
				}
			}

			if(colliderWings1.activeSelf){

				for(int i = 0; i < hitpointsWing1.Length; i++){
					
					Vector3 spritePos = new Vector3(hitpointsWing1[i].transform.position.x - 
					                                (thePlayer.GetPlayerPosition().y - hitpointsWing1[i].transform.position.y),
					                                0,
					                                hitpointsWing1[i].transform.position.z);
					
					Vector3 distance = bulletPos - spritePos;
					
					if(distance.sqrMagnitude < sqrDetectionRadius){
						
						EnableHitEffectPart1(hitValue, bulletPos, bulletType);
						return 3;
					}
				}
			}

			if(colliderWings2.activeSelf){
				for(int i = 0; i < hitpointsWing2.Length; i++){
					
					Vector3 spritePos = new Vector3(hitpointsWing2[i].transform.position.x - 
					                                (thePlayer.GetPlayerPosition().y - hitpointsWing2[i].transform.position.y),
					                                0,
					                                hitpointsWing2[i].transform.position.z);
					
					Vector3 distance = bulletPos - spritePos;
					
					if(distance.sqrMagnitude < sqrDetectionRadius){
						
						EnableHitEffectPart2(hitValue, bulletPos, bulletType);
						return 3;
					}
				}
			}
		}
		
		return 0;
	}
	
	// Path passed event
	public override void PathCompleted(bool destroyAtendpath){
		// After the base handling, resets the parts so the pooled enemy is whole for its next use.
		base.PathCompleted(destroyAtendpath);
		RestoreEnemyForNextWave();
	}
	
	public override void ActivateEnemy(){

		// Resets the parts before base activation, so the base runs on a restored enemy.
		RestoreEnemyForNextWave();
		
		base.ActivateEnemy();

		// Starts at the first waypoint and faces the second when the path has more than one.
		tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
		int currentWP = 0;
		
		if(movements.wayPointCount > 1){
			currentWP = 1;
		}
		
		Vector3 newDir = movements.assignedPathWP.GetWaypointByID(currentWP).position - tr.position;
		Quaternion newRot = Quaternion.LookRotation(newDir);
		tr.rotation = newRot;
		
		currentWP = 0;
		movements.ResetValues();
		// Taken just after tr was put on waypoint 0, so this is the offset from the start
		// waypoint, unless the base or ResetValues moved the transform.
		movements.movementDirection = tr.position - movements.assignedPathWP.GetWaypointByID(currentWP).position;
	}
	
	public override void AssignPath(WaypointsManager newPath){
		// The single-argument overload uses the enemy's current waveID.
		AssignPath(newPath, waveID);
	}
	
	public override void AssignPath(WaypointsManager newPath, int waveValue){
		
		base.AssignPath(newPath, waveValue);
		// Movements gets the path and the mesh's local rotation after the base has stored the
		// path.
		movements.SetMovementValues(newPath, renderMesh.localRotation);
	}
}
