/*
 * Implements a ground enemy that waits until its spawn point scrolls into view, then turns its
 * turret toward the player, fires at a fixed rate, and hurts the player on contact with a separate
 * hit box. SetEnemyPosition resets the enemy and starts polling; CalculatePositionToActivateEnemy
 * sets isAlive once the enemy is on screen, and UpdateEnemy then handles shooting, contact, hit
 * box placement and turret turning. Bullet checks call EnableHitEffect, which removes health and
 * flashes the body. The Health no-health callback runs EnemyIsDead, which plays the death effects
 * and moves the hit box far away.
 */
using UnityEngine;

public class EnemySandWorm : BaseEnemy {
	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
	public Transform ShootingPoint;
	public Transform turretGun;
	public GameObject headGO;
	public Renderer bodyRenderer;
	public Animation sandWormAnimation;
	public AnimationClip idleAttackAnim;
	public AnimationClip dieAnim;
	public GameObject colliderBody;
	public GameObject particleDust;
	/// <summary>
	/// Found in Awake; Start wires its no-health callback to EnemyIsDead.
	/// </summary>
	private Health healthEnemy;
	public bool enemyIsActive;
	public float fireRate = 2.5f;
	/// <summary>
	/// Time.time at which the next shot may be tried; reset to 0 so the first check after
	/// activation passes at once.
	/// </summary>
	private float nextShot;
	/// <summary>
	/// True while the hit colour is showing, so further hits within hitTime neither restart the
	/// timer nor replay the sound.
	/// </summary>
	private bool hasBeenHit;
	public float timeToDisableExplosion = 0.8f;
	public float idleAnimSpeed = 0.4f;
	public float dieAnimSpeed = 0.4f;
	public Transform hitBox;
	public Color colorhits;
	public float hitTime = 0.1f;
	/// <summary>
	/// Degrees per second for RotateTowards; at 55, a 90 degree turn takes about 1.6 s.
	/// </summary>
	private float turretRotationSpeed = 55f;
	/// <summary>
	/// Holds the hit colour; materialPropertyWhite restores white. Both are filled in Start under
	/// tagID.
	/// </summary>
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();
	/// <summary>
	/// Target turret rotation, recomputed by CalculateTurretRotation on each update.
	/// </summary>
	private Quaternion rotate;

	public override void Awake () {
		base.Awake ();
		healthEnemy = GetComponent<Health>();
	}

	public override void Start () {
		enemyIsActive = false;
		base.Start ();
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		if(healthEnemy != null){
			healthEnemy.setDelegateNoHealth(EnemyIsDead);}
		sandWormAnimation [idleAttackAnim.name].speed = idleAnimSpeed;
		sandWormAnimation [dieAnim.name].speed = dieAnimSpeed;
		// Detached so that moving the dust on death places it in world space, independent of the
		// worm's transform.
		particleDust.SetActive (false);
		particleDust.transform.parent = null;
		// Unsubscribed in OnDestroy.
		RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
	}

	private void OnDestroy () {
		// The manager may already be destroyed at this point, so it is checked before
		// unsubscribing.
		if(RootGameManager.instance != null){
			RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;}
		materialProperty = null;
		materialPropertyWhite = null;
		if(healthEnemy != null){
			healthEnemy.setDelegateNoHealth(null);}
		sandWormAnimation = null;
		headGO = null;
		turretGun = null;
		the3DCamera = null;
		healthEnemy = null;
	}
	
	public override void RestartEnemy () {
		base.RestartEnemy ();
		if(healthEnemy != null){
			healthEnemy.RestoreHealth ();}
		particleDust.SetActive (false);
		particleDust.transform.parent = null;
		hasBeenHit = false;
		wasKilled = false;
		// Stays inactive until the viewport polling started in SetEnemyPosition activates it.
		isAlive = false;
		nextShot = 0f;
	}

	private void EnableGroundParticles (Vector3 newPosition) {
		// Puts the dust 2.5 units lower in x than the worm, at ground height y = 0.
		particleDust.transform.position = new Vector3 (newPosition.x - 2.5f, 0, newPosition.z);
		// Shows the dust after 0.9 s, then ActiveParticles hides it 1.5 s later, 2.4 s after death
		// in all.
		TimerManager.StartTimer (0.9f, ActiveParticles);
	}

	private void ActiveParticles () {
		particleDust.SetActive (true);
		TimerManager.StartTimer (1.5f, DeactiveParticles);
	}

	private void DeactiveParticles () {
		particleDust.SetActive (false);
	}

	private void PauseEnemyOnDialogs (bool theValue) {
		enemyIsActive = !theValue;
	}
	
	/// <summary>
	/// Runs as Health's no-health callback. Score, explosion and head hiding come first, then the
	/// die animation, the dust and base dead state. The hit box is moved off last, so later contact
	/// and bullet checks miss it.
	/// </summary>
	private void EnemyIsDead () {
		wasKilled = true;
		DelegateSendScoreEnemyDead ();
		EnableDeathEffect ();
		sandWormAnimation.CrossFade (dieAnim.name, 0.3f);
		EnableGroundParticles (tr.position);
		SetDeadEnemy ();
		hitBox.position = new Vector3 (-3000, -3000, -2000);	
		isAlive = false;
	}

	/// <summary>
	/// Removes the worm without score or explosion, but still plays the die animation and clears
	/// the hit box.
	/// </summary>
	public override void RemoveDeadEnemy () {
		isAlive = false;
		sandWormAnimation.CrossFade (dieAnim.name, 0.3f);
		base.RemoveDeadEnemy ();
		hitBox.position = new Vector3 (-3000, -3000, -2000);	
	}

	private void RemoveHealth (int _valueHit) {
		if(healthEnemy != null){
			healthEnemy.RemoveHealth (_valueHit);}
	}

	public override void EnableHitEffect (int _valueHit) {
		if(isAlive){
			RemoveHealth (_valueHit);
		}
	}

	/// <summary>
	/// If the hit drops health to zero, only a sound plays here. Otherwise a missile adds an
	/// explosion, and the body flashes unless it is already flashing.
	/// </summary>
	public override void EnableHitEffect (int _valueHit, Vector3 pos, _BulletTypes bulletType) {
		if(isAlive){
			if(healthEnemy != null){
				RemoveHealth (_valueHit);
			}
			if(healthEnemy.GetHealth () <= 0){
				SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
			}else{
				if(bulletType == _BulletTypes._missileBullet){
					SoundManager.instance.PlaySound (SoundsGame.instance.soundExplosionPlayerMissile);
					Vector3 fxPos;
					// The effect sits 0.4 left of and 0.8 below the body collider;
					// EnableDeathEffect uses the same offset.
					fxPos.x = colliderBody.transform.position.x - 0.4f;
					fxPos.y = colliderBody.transform.position.y - 0.8f;
					fxPos.z = colliderBody.transform.position.z;
					ExplosionsManager.instance.EnableExplosion (explosionType, timeToDisableExplosion, 
					                                            fxPos, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
				}
				if(!hasBeenHit){
					hasBeenHit = true;
					headGO.renderer.SetPropertyBlock (materialProperty);
					bodyRenderer.SetPropertyBlock (materialProperty);
					TimerManager.StartTimer (hitTime, ResetHitColorBody);
					SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
				}
			}
		}
	}

	private void ResetHitColorBody () {
		hasBeenHit = false;
		headGO.renderer.SetPropertyBlock (materialPropertyWhite);
		bodyRenderer.SetPropertyBlock (materialPropertyWhite);
	}

	private void EnableDeathEffect () {
		Vector3 fxPos;
		fxPos.x = colliderBody.transform.position.x - 0.4f;
		fxPos.y = colliderBody.transform.position.y - 0.8f;
		fxPos.z = colliderBody.transform.position.z;
		ExplosionsManager.instance.EnableExplosion (explosionType, timeToDisableExplosion, 
		                                            fxPos, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
		// The head stays hidden until SetEnemyPosition turns it back on.
		headGO.SetActive (false);
	}

	private void ShootingPodProcess () {
		// Shot values are set whenever the weapon can shoot, but a shot is fired only while alive.
		if(primaryShoot.CanShoot ()){
			primaryShoot.SetShootValues (ShootingPoint, null, RootGameManager.instance.defaultSpeedForStaticObjects);
			if(isAlive){
				primaryShoot.ShootProcess ();
			}
		}
	}

	public override void HandleE_EvntPrimaryShootFired () {
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyShoot1);
	}

	public override void UpdateEnemy () {
		if(!gameInPause && isAlive){
			// With fireRate 2.5, a try at t = 10 sets the next try to 12.5 even when the viewport
			// band below blocks the shot.
			if(Time.time >= nextShot){
				nextShot = Time.time + fireRate;
				Vector3 tempV3 = the3DCamera.WorldToViewportPoint (tr.position);
				// Fires only while the worm is between 25% and 97.5% of the viewport height.
				if(tempV3.y > 0.25f && tempV3.y < 0.975f){
					ShootingPodProcess ();
				}
			}
			if(CheckCollisionWithPlayer (thePlayer.GetPlayerPosition (), hitBox.position, 1f)){
				thePlayer.EnableHitEffect (damageOnCollision);
			}
			// The hit box is rebuilt only on even frame counts.
			int t = Time.frameCount % 2;
			if(t == 0){
				Vector3 tempPos = the3DCamera.WorldToViewportPoint (tr.position);
				RecalculateColliderBounds (ref tempPos);
			}
			CalculateTurretRotation ();
			// The turn is capped per frame; at 60 fps and 55 degrees per second, that is about
			// 0.92 degrees.
			turretGun.rotation = Quaternion.RotateTowards (turretGun.rotation, rotate, turretRotationSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Compares bullet and hit box on the XZ plane by squared distance and returns 1 on a hit, 0
	/// otherwise.
	/// </summary>
	public override int CheckBulletCollision (Vector3 bulletPos, int hitValue, _BulletTypes bulletType) {
		bulletPos.y = 0.0f;
		Vector3 theDiff;
		Vector3 enemyPos = new Vector3 (hitBox.position.x, 0f, hitBox.position.z);
		theDiff = (bulletPos - enemyPos);
		if(theDiff.sqrMagnitude < sqrDetectionRadius){
			EnableHitEffect (hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Same test, but against the worm's own position instead of the hit box.
	/// </summary>
	public override int CheckBulletCollisionNohitBox (Vector3 bulletPos, int hitValue, _BulletTypes bulletType) {
		bulletPos.y = 0.0f;
		Vector3 theDiff;
		Vector3 enemyPos = new Vector3 (tr.position.x, 0f, tr.position.z);
		theDiff = (bulletPos - enemyPos);
		if(theDiff.sqrMagnitude < sqrDetectionRadius){
			EnableHitEffect (hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}
	
	private void ActivateThisGroundEnemy () {
		if(!isAlive){
			wasKilled = false;
			isAlive = true;
			// Snaps the turret to face the player, including height; later updates turn it toward
			// the flattened direction.
			turretGun.rotation = Quaternion.LookRotation (thePlayer.transform.position - turretGun.position);
		}
	}
	
	public override void SetEnemyPosition () {
		// State is reset before the base positioning and before the worm is placed and faced
		// toward the player.
		RestartEnemy ();
		base.SetEnemyPosition ();
		tr.position = initialPosition;
		Vector3 tempV3 = thePlayer.transform.position - turretGun.position;
		tempV3.y = 0;
		Quaternion tempQ = Quaternion.LookRotation (tempV3);
		turretGun.rotation = tempQ;
		headGO.SetActive (true);
		headGO.renderer.SetPropertyBlock (materialPropertyWhite);
		bodyRenderer.SetPropertyBlock (materialPropertyWhite);
		sandWormAnimation.Play (idleAttackAnim.name);
		if(rotateToPlaceHolderPoint){
			tr.localRotation = initialRotation;}
		// Polls every 0.02 s until CalculatePositionToActivateEnemy sees the worm on screen.
		InvokeRepeating ("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}
	
	public override void ActivateEnemy () {
	}
	
	private void CalculatePositionToActivateEnemy () {
		// A viewport y below 0.98 means the worm has come in past the top edge.
		if(the3DCamera.WorldToViewportPoint (tr.position).y < 0.98f){
			ActivateThisGroundEnemy ();
			CancelInvoke ("CalculatePositionToActivateEnemy");
		}
	}
	
	private void CalculateTurretRotation () {
		Vector3 tempPos = thePlayer.transform.position - turretGun.position;
		tempPos.y = 0;
		rotate = Quaternion.LookRotation (tempPos);
	}

	private void RecalculateColliderBounds (ref Vector3 thePos) {
		float dist = tr.position.x - thePlayer.GetPlayerPosition ().x;
		float PCForce = 0;
		// PCForce grows with the x gap to the player; for example, a gap of 14 gives 0.9 and a gap
		// of 30 gives 1.2.
		if(dist <= 11.5f){
			PCForce = 0.8f;
		}else if(dist <= 16.5f){
			PCForce = 0.9f;
		}else if(dist <= 22.5f){
			PCForce = 1f;
		}else if(dist <= 25.5f){
			PCForce = 1.1f;
		}else{
			PCForce = 1.2f;
		}
		// The hit box x shifts by the height gap to the player times PCForce, and its y matches
		// the player. Its z offset depends on the worm's viewport x band. For example, at viewport
		// x 0.4, player y 5, worm y 0 and PCForce 0.9, the box sits at x = tr.x - 4.5 and z = tr.z
		// - 0.4. Values at or below 0 and exactly on a band edge leave the box where it was.
		if(thePos.x > 0 && thePos.x < 0.3f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, (tr.position.z - (thePos.x + 0.3f)));
		}else if(thePos.x > 0.3f && thePos.x < 0.5f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, tr.position.z - thePos.x);
		}else if(thePos.x > 0.502f && thePos.x < 0.61f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, tr.position.z);
		}else if(thePos.x > 0.61f && thePos.x < 0.81f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, tr.position.z + (thePos.x - 0.1f));
		}else if(thePos.x > 0.81f && thePos.x < 0.91f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, tr.position.z + (thePos.x - 0.25f));
		}else if(thePos.x > 0.91f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               thePlayer.GetPlayerPosition ().y, tr.position.z + (thePos.x - 0.3f));
		}
	}
}
