/*
 * Runs a stationary pod enemy that aims its turret at the player, fires on a timer and sheds four
 * tentacles as its health drops. SetEnemyPosition resets the pod and polls every 0.02 s until it
 * enters the camera view, and only then does ActivateThisGroundEnemy mark it alive. While alive
 * and active, UpdateEnemy fires when due, moves the hit box every other frame and turns the
 * turret. Bullet checks call EnableHitEffect, which removes health and tentacles. When health runs
 * out, Health calls EnemyIsDead through the delegate registered in Start, and the pod turns into
 * its broken body.
 */
using UnityEngine;

public class EnemyPodAngry : BaseEnemy, IGroundBrokenEnemies {
	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;
	public Transform turretGun;
	public GameObject bodyBroken;
	public GameObject tentacle1;
	public GameObject tentacle2;
	public GameObject tentacle3;
	public GameObject tentacle4;

	public Animation explosionTenctacleAnimation1;
	public Animation explosionTenctacleAnimation2;
	public Animation explosionTenctacleAnimation3;
	public Animation explosionTenctacleAnimation4;

	public Renderer hitPartRenderer;
	private Health healthEnemy;
	/// <summary>
	/// Time.time at which the next shot is allowed; 0 lets the first eligible frame fire at once.
	/// </summary>
	private float nextShot;
	/// <summary>
	/// Cleared in Start and set by the dialog event; while false, UpdateEnemy does nothing.
	/// </summary>
	public bool enemyIsActive;
	/// <summary>
	/// Number of tentacles removed, 0 to 4; each threshold check needs the exact previous count, so
	/// tentacles always go in order 1 to 4.
	/// </summary>
	private int totalPartsDestroyed;
	/// <summary>
	/// True while the hit tint is showing, so further hits within hitTime do not restart the tint
	/// timer.
	/// </summary>
	private bool hasBeenHit;
	public float timeToDisableExplosion = 0.8f;
	public Transform hitBox;
	public float fireRate = 1f;
	public float animationTentacleExplosionSpeed = 0.55f;
	public Color colorhits = new Color (1, 0.6f, 0, 1);
	public float hitTime = 0.1f;
	/// <summary>
	/// One block holds the hit tint and the other holds white to restore it; Start fills both under
	/// tagID.
	/// </summary>
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();
	private Quaternion rotateShootingPoint = Quaternion.identity;

	public override void Awake () {
		base.Awake ();
		healthEnemy = GetComponent<Health>();
	}

	public override void Start () {
		enemyIsActive = false;
		base.Start ();
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		// Health invokes EnemyIsDead when it runs out; within this class, death is triggered only
		// through this delegate.
		if(healthEnemy != null){
			healthEnemy.setDelegateNoHealth(EnemyIsDead);}
		// The four animations are handled as a set: if the first is assigned, all four are
		// expected to be assigned.
		if(explosionTenctacleAnimation1 != null){
			explosionTenctacleAnimation1["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation1.gameObject.SetActive(false);
			explosionTenctacleAnimation2["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation2.gameObject.SetActive(false);
			explosionTenctacleAnimation3["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation3.gameObject.SetActive(false);
			explosionTenctacleAnimation4["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation4.gameObject.SetActive(false);}
		if(bodyBroken != null){
			bodyBroken.SetActive(false);}
		// OnDestroy removes this subscription.
		RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
	}

	private void OnDestroy () {
		// The manager is only dereferenced while it still exists, which avoids a null reference
		// during teardown.
		if(RootGameManager.instance != null){
			RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;}
		materialProperty = null;
		materialPropertyWhite = null;
		healthEnemy.setDelegateNoHealth(null);
		explosionTenctacleAnimation1 = null;
		explosionTenctacleAnimation2 = null;
		explosionTenctacleAnimation3 = null;
		explosionTenctacleAnimation4 = null;
		muzzleFlash = null;
		bodyBroken = null;
		tentacle1 = null;
		tentacle2 = null;
		tentacle3 = null;
		tentacle4 = null;
		turretGun = null;
		the3DCamera = null;
		healthEnemy = null;
	}

	/// <summary>
	/// Leaves isAlive false, so the pod stays inert until ActivateThisGroundEnemy runs; nextShot at
	/// 0 makes the first shot after activation immediate.
	/// </summary>
	public override void RestartEnemy () {
		base.RestartEnemy ();
		hasBeenHit = false;
		if(healthEnemy != null){
			healthEnemy.RestoreHealth ();}
		wasKilled = false;
		isAlive = false;
		nextShot = 0f;
		totalPartsDestroyed = 0;
	}

	private void PauseEnemyOnDialogs (bool theValue) {
		enemyIsActive = !theValue;
	}
	
	/// <summary>
	/// Marks the kill, reports the score, spawns the explosion and broken body, then hides the live
	/// mesh.
	/// </summary>
	private void EnemyIsDead () {
		wasKilled = true;
		DelegateSendScoreEnemyDead ();
		EnableDeathEffect ();
		RemoveDeadEnemy ();
	}

	public override void RemoveDeadEnemy () {
		isAlive = false;
		renderMesh.gameObject.SetActive (false);
		if(bodyBroken != null){
			bodyBroken.SetActive (true);}
		SetDeadEnemy ();
		// Parks the hit box far away so that hit-box bullet checks cannot match a dead pod; it is
		// only moved again while the pod is alive.
		hitBox.position = new Vector3 (-3000, -2000, -1500);
	}

	private void RemoveHealth (int _valueHit) {
		if(healthEnemy != null){
			healthEnemy.RemoveHealth (_valueHit);}
	}

	/// <summary>
	/// The threshold checks are independent ifs, so one large hit can remove several tentacles.
	/// With max 100 and health 100, a hit of 50 gives 0.5: the count goes 0 to 1, then 1 to 2, and
	/// tentacles 1 and 2 both go.
	/// </summary>
	public override void EnableHitEffect (int _valueHit) {
		if(isAlive){
			RemoveHealth (_valueHit);
			float percent = (float)healthEnemy.GetHealth () / (float)healthEnemy.GetMaxHealth ();
			if(percent < 0.8f && totalPartsDestroyed == 0){
				totalPartsDestroyed += 1;
				tentacle1.SetActive (false);
				PlayExplosionAnimation (1);
			}
			if(percent < 0.6f && totalPartsDestroyed == 1){
				totalPartsDestroyed += 1;
				tentacle2.SetActive (false);
				PlayExplosionAnimation (2);
			}
			if(percent < 0.4f && totalPartsDestroyed == 2){
				totalPartsDestroyed += 1;
				tentacle3.SetActive (false);
				PlayExplosionAnimation (3);
			}
			if(percent < 0.2f && totalPartsDestroyed == 3){
				totalPartsDestroyed += 1;
				tentacle4.SetActive (false);
				PlayExplosionAnimation (4);
			}
		}
	}

	/// <summary>
	/// Because of the else-if chain, a hit removes at most one tentacle. Going from 100 to 50
	/// removes only tentacle 1; the next hit removes tentacle 2 if the fraction is still below 0.6.
	/// </summary>
	public override void EnableHitEffect (int _valueHit, Vector3 pos, _BulletTypes bulletType) {
		if(isAlive && healthEnemy != null){
			RemoveHealth (_valueHit);
			float percent = (float)healthEnemy.GetHealth () / (float)healthEnemy.GetMaxHealth ();
			if(percent < 0.8f && totalPartsDestroyed == 0){
				totalPartsDestroyed += 1;
				tentacle1.SetActive (false);
				PlayExplosionAnimation (1);
			}else if(percent < 0.6f && totalPartsDestroyed == 1){
				totalPartsDestroyed += 1;
				tentacle2.SetActive (false);
				PlayExplosionAnimation (2);
			}else if(percent < 0.4f && totalPartsDestroyed == 2){
				totalPartsDestroyed += 1;
				tentacle3.SetActive (false);
				PlayExplosionAnimation (3);
			}else if(percent < 0.2f && totalPartsDestroyed == 3){
				totalPartsDestroyed += 1;
				tentacle4.SetActive (false);
				PlayExplosionAnimation (4);
			}
			// At zero health only the hit sound plays here, because the death effects come through
			// the Health delegate.
			if(healthEnemy.GetHealth () <= 0){
				SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
			}else{
				// Missile hits also spawn an explosion 1.4 units above the pod.
				if(bulletType == _BulletTypes._missileBullet){
					SoundManager.instance.PlaySound (SoundsGame.instance.soundExplosionPlayerMissile);
					ExplosionsManager.instance.EnableExplosion (explosionType, timeToDisableExplosion, new Vector3 (tr.position.x, tr.position.y + 1.4f, tr.position.z), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
				}
				// Tints the hit part once per hitTime window; ResetHitColor sets it back to white.
				if(!hasBeenHit){
					hasBeenHit = true;
					hitPartRenderer.SetPropertyBlock (materialProperty);
					TimerManager.StartTimer (hitTime, ResetHitColor);
				}
				SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
			}
		}
	}

	private void ResetHitColor () {
		hasBeenHit = false;
		hitPartRenderer.SetPropertyBlock (materialPropertyWhite);
	}

	private void EnableDeathEffect () {
		ExplosionsManager.instance.EnableExplosion (explosionType, timeToDisableExplosion, 
		                                            new Vector3 (tr.position.x, tr.position.y + 1.4f, tr.position.z), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
		bodyBroken.SetActive (true);
	}

	/// <summary>
	/// Piece numbers 1 to 4 match the tentacle fields; any other value does nothing.
	/// </summary>
	private void PlayExplosionAnimation (int piece) {
		switch(piece){
			case 1:
				explosionTenctacleAnimation1.gameObject.SetActive (true);
				explosionTenctacleAnimation1.Play ();
			break;
			case 2:
				explosionTenctacleAnimation2.gameObject.SetActive (true);
				explosionTenctacleAnimation2.Play ();
			break;
			case 3:
				explosionTenctacleAnimation3.gameObject.SetActive (true);
				explosionTenctacleAnimation3.Play ();
			break;
			case 4:
				explosionTenctacleAnimation4.gameObject.SetActive (true);
				explosionTenctacleAnimation4.Play ();
			break;
		}
	}

	private void ShootingPodProcess () {
		// Shoot values are set whenever CanShoot passes, but a shot is only made while the pod is
		// alive.
		if(primaryShoot.CanShoot ()){
			primaryShoot.SetShootValues (ShootingPoint, null, RootGameManager.instance.defaultSpeedForStaticObjects);
			if(isAlive){
				primaryShoot.ShootProcess ();
			}
		}
	}

	public override void HandleE_EvntPrimaryShootFired () {
		// The muzzle flash appears only at maximum quality, while the sound always plays.
		if(maxQualitySettings && muzzleFlash != null){
			muzzleFlash.ActiveMuzzleFlash ();}
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyShoot1);
	}

	public override void UpdateEnemy () {
		if(!gameInPause && enemyIsActive && isAlive){
			// With fireRate 1 and Time.time 10, nextShot becomes 11. The timer advances even when
			// the pod is outside the view band, so a skipped slot waits a full fireRate.
			if(Time.time >= nextShot){
				nextShot = Time.time + fireRate;
				Vector3 tempV3 = the3DCamera.WorldToViewportPoint (tr.position);
				// Fires only while the pod sits between 25% and 95% of the viewport height.
				if(tempV3.y > 0.25f && tempV3.y < 0.95f){
					ShootingPodProcess ();
				}
			}
			// Moves the hit box on even frames only, which halves the cost of the viewport
			// projection.
			int t = Time.frameCount % 2;
			if(t == 0){
				Vector3 tempPos = the3DCamera.WorldToViewportPoint (tr.position);
				RecalculateColliderBounds (ref tempPos);
			}
			Vector3 temp = thePlayer.transform.position - ShootingPoint.position;
			temp.y = Mathf.Clamp (temp.y, 0, 45f);
			rotateShootingPoint = Quaternion.LookRotation (temp);
			// Turns the turret to face the player every active frame.
			turretGun.rotation = Quaternion.LookRotation (thePlayer.transform.position - turretGun.position);
		}
	}

	/// <summary>
	/// Ignores height and compares the squared XZ distance from the hit box with
	/// sqrDetectionRadius, so a radius of 2 means a value of 4. Returns 1 on a hit and 0 otherwise.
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
	/// Same test as CheckBulletCollision, but measured from the pod's own position instead of the
	/// hit box.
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

	/// <summary>
	/// Shifts the hit box along X by (player Y − pod Y) × PCForce and along Z according to the
	/// viewport X. With dist 10, PCForce is 0.7, so player Y 5 and pod Y 0 put the box at pod X −
	/// 3.5; a viewport X of 0.7 adds 0.6 to Z.
	/// </summary>
	private void RecalculateColliderBounds (ref Vector3 thePos) {
		float dist = tr.position.x - thePlayer.GetPlayerPosition ().x;
		float PCForce = 0;
		// dist is signed, so a pod behind the player on X also falls into the first band.
		if(dist <= 8.5f){
			PCForce = 0.5f;
		}else if(dist <= 11.5f){
			PCForce = 0.7f;
		}else if(dist <= 16.5f){
			PCForce = 0.8f;
		}else if(dist <= 22.5f){
			PCForce = 0.9f;
		}else if(dist <= 25.5f){
			PCForce = 1f;
		}else{
			PCForce = 1.1f;
		}
		if(thePos.x > 0 && thePos.x < 0.3f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, (tr.position.z - (thePos.x + 0.3f)));
		}else if(thePos.x > 0.3f && thePos.x < 0.5f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, tr.position.z - thePos.x);
		}else if(thePos.x > 0.502f && thePos.x < 0.61f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, tr.position.z);
		}else if(thePos.x > 0.61f && thePos.x < 0.81f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, tr.position.z + (thePos.x - 0.1f));
		}else if(thePos.x > 0.81f && thePos.x < 0.91f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, tr.position.z + (thePos.x - 0.25f));
		}else if(thePos.x > 0.91f){
			hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition ().y - tr.position.y) * PCForce, 
			                               0, tr.position.z + (thePos.x - 0.3f));
		}
	}

	/// <summary>
	/// Does nothing if the pod is already alive, so repeated calls cannot reset it in mid-fight. It
	/// restores health, tentacles and hidden, stopped animations, then aims the turret.
	/// </summary>
	private void ActivateThisGroundEnemy () {
		if(!isAlive){
			if(healthEnemy != null){
				healthEnemy.RestoreHealth ();}
			wasKilled = false;
			hasBeenHit = false;
			isAlive = true;
			if(bodyBroken != null){
				bodyBroken.SetActive (false);}
			tentacle1.SetActive (true);
			tentacle2.SetActive (true);
			tentacle3.SetActive (true);
			tentacle4.SetActive (true);
			if(explosionTenctacleAnimation1 != null){
				explosionTenctacleAnimation1.gameObject.SetActive (false);
				explosionTenctacleAnimation1.Stop ();
				explosionTenctacleAnimation2.gameObject.SetActive (false);
				explosionTenctacleAnimation2.Stop ();
				explosionTenctacleAnimation3.gameObject.SetActive (false);
				explosionTenctacleAnimation3.Stop ();
				explosionTenctacleAnimation4.gameObject.SetActive (false);
				explosionTenctacleAnimation4.Stop ();}
			turretGun.rotation = Quaternion.LookRotation (thePlayer.transform.position - turretGun.position);
		}
	}
	
	public override void SetEnemyPosition () {
		// RestartEnemy runs before the base call, and the polling below is what later brings the
		// pod alive.
		RestartEnemy ();
		base.SetEnemyPosition ();
		nextShot = 0f;
		tr.position = initialPosition;
		tr.rotation = Quaternion.identity;
		bodyBroken.SetActive (false);
		renderMesh.gameObject.SetActive (true);
		InvokeRepeating ("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}

	/// <summary>
	/// Places only the wrecked pod: it is not alive, and nothing here schedules its activation.
	/// </summary>
	public void SpawnOnlyObject () {
		tr.position = initialPosition;
		isAlive = false;
		bodyBroken.SetActive (true);
		renderMesh.gameObject.SetActive (false);
		tentacle1.SetActive (false);
		tentacle2.SetActive (false);
		tentacle3.SetActive (false);
		tentacle4.SetActive (false);
	}

	/// <summary>
	/// Activation is handled by CalculatePositionToActivateEnemy polling instead.
	/// </summary>
	public override void ActivateEnemy () {
	}

	private void CalculatePositionToActivateEnemy () {
		// Once the pod is below 95% of the viewport height, it is activated and the polling stops.
		if(the3DCamera.WorldToViewportPoint (tr.position).y < 0.95f){
			ActivateThisGroundEnemy ();
			CancelInvoke ("CalculatePositionToActivateEnemy");
		}
	}
}
