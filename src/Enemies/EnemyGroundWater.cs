/*
 * Runs a ground enemy that either follows an assigned waypoint path or stays in place and fires on
 * its own timer, with an optional turret that turns toward the player. SetEnemyPosition resets and
 * places the enemy, then polls the camera until it comes into view and marks it alive. After that,
 * UpdateEnemy moves it, repositions a separate hit box on every other frame, fires and turns the
 * turret. Bullet checks use flattened XZ distances and send hits to EnableHitEffect, and
 * EnemyIsDead is registered as the Health component's no-health callback. Dialog events from the
 * game manager switch enemyIsActive off and on.
 */
using UnityEngine;

public class EnemyGroundWater : BaseEnemy {

	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;
	public Transform turretGun;
	public bool rotateTurretToPlayer;
	public Renderer hitPartRenderer;
	public Renderer hitPartTurretRenderer;
	public Transform hitBox;

	/// <summary>
	/// Time.time of the last firing attempt. UpdateEnemy tries again only after fireRate seconds
	/// have passed since this value.
	/// </summary>
	private float nextShot;
	private Movements movements;
	private Health healthEnemy;
	/// <summary>
	/// UpdateEnemy does nothing while this is false. Within this class, only
	/// PauseEnemyOnDialogs(false) sets it to true.
	/// </summary>
	public bool enemyIsActive;
	/// <summary>
	/// Prevents overlapping hits from restarting the flash. It is cleared by ResetHitColor and by
	/// every reset path.
	/// </summary>
	private bool hasBeenHit;
	/// <summary>
	/// Yaw-only target rotation for the turret, written by CalculateTurretRotation.
	/// </summary>
	private Quaternion rotate;

	public _typeExplosion  explosionType=_typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion=0.8f;
	public float fireRate=1.0f;
	public float turretRotationSpeed=50.0f;
	public Color colorhits=new Color(1.0f,0.0f,0.0f,1.0f);
	public float hitTime=0.1f;
	/// <summary>
	/// Both blocks set the colour id tagID, one to the hit colour and one to white. Swapping them
	/// on the renderers tints the mesh without changing the shared materials.
	/// </summary>
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();

	public override void Awake () {
		base.Awake ();
		movements=GetComponent<Movements> ();
		healthEnemy=GetComponent<Health> ();
	}
	public override void Start () {
		// Cleared before base.Start so the enemy stays idle until a dialog event switches it on.
		enemyIsActive=false;
		base.Start ();
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		healthEnemy.setDelegateNoHealth (EnemyIsDead);
		// Path enemies fire when Movements raises EvntShootProcess. OnDestroy removes this handler
		// and the dialog handler.
		movements.EvntShootProcess += ShootProcess;
		RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
	}
	void OnDestroy(){
		// The game manager can already be gone during teardown, so it is checked before
		// unsubscribing.
		if(RootGameManager.instance!=null){
			RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;
		}
		movements.EvntShootProcess -= ShootProcess;
		materialProperty=null;
		hitPartRenderer=null;
		hitPartTurretRenderer=null;
		healthEnemy.setDelegateNoHealth (null);
		muzzleFlash=null;
		turretGun=null;
		the3DCamera=null;
		healthEnemy=null;
	}
	/// <summary>
	/// Full reset. Unlike RestartEnemyForNextWave, this also clears enemyIsActive.
	/// </summary>
	public override void RestartEnemy(){
		base.RestartEnemy ();
		isAlive=false;
		wasKilled=false;
		enemyIsActive=false;
		hasBeenHit=false;
		MoveColliderOutside ();
		if(healthEnemy!=null){
			healthEnemy.RestoreHealth();
		}
	}
	/// <summary>
	/// Same as RestartEnemy but keeps enemyIsActive, so the current pause state carries into the
	/// next wave. SetEnemyPosition calls it.
	/// </summary>
	void RestartEnemyForNextWave(){
		base.RestartEnemy ();
		isAlive=false;
		wasKilled=false;
		hasBeenHit=false;
		MoveColliderOutside ();
		if(healthEnemy!=null){
			healthEnemy.RestoreHealth();
		}
	}
	/// <summary>
	/// Takes the enemy out of play without restoring health.
	/// </summary>
	public override void RemoveDeadEnemy(){
		base.RemoveDeadEnemy ();
		isAlive=false;
		hasBeenHit=false;
		MoveColliderOutside ();
	}
	void PauseEnemyOnDialogs(bool theValue){
		enemyIsActive=!theValue;
	}
	/// <summary>
	/// Plays the explosion and sound, then runs the base death handling. The hit box is moved off
	/// screen 0.1 s later through a timer rather than immediately.
	/// </summary>
	void EnemyIsDead () {
		EnableDeathEffect ();
		EnemyDead ();
		isAlive=false;
		TimerManager.StartTimer (0.1f, MoveColliderOutside);
	}
	void MoveColliderOutside(){
		hitBox.position=outsideScreen;
	}
	void RemoveHealth(int _valueHit){
		if(healthEnemy!=null){
			healthEnemy.RemoveHealth(_valueHit);
		}
	}
	/// <summary>
	/// Damage only counts while isAlive, so hits before activation or after death are ignored.
	/// </summary>
	public override void EnableHitEffect (int _valueHit) {
		if(isAlive==true){
			RemoveHealth (_valueHit);
		}
	}
	/// <summary>
	/// Health is read after the damage is removed. A lethal hit only plays the hit sound. A
	/// non-lethal missile hit also spawns an explosion. The first hit in a flash window tints both
	/// renderers and schedules ResetHitColor after hitTime seconds.
	/// </summary>
	public override void EnableHitEffect (int _valueHit, Vector3 hitPoint,_BulletTypes bulletType) {
		if(isAlive==true){
			RemoveHealth(_valueHit);
			if(healthEnemy.GetHealth () <= 0){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
			}else{
				if(bulletType==_BulletTypes._missileBullet){
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					if(movements.assignedPathWP!=null){
						// The explosion gets the next waypoint's position when a path is assigned,
						// and the enemy's own position otherwise.
						ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position,movements.initialSpeed,false);
					}else{
						ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion, tr.position, tr.position,movements.initialSpeed,false);
					}
				}
				if(hasBeenHit==false){
					hasBeenHit=true;
					hitPartRenderer.SetPropertyBlock (materialProperty);
					hitPartTurretRenderer.SetPropertyBlock (materialProperty);
					TimerManager.StartTimer (hitTime, ResetHitColor, new object[0]);
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
				}
			}
		}
	}
	void ResetHitColor(TimerCallBackData callback){
		hasBeenHit=false;
		hitPartRenderer.SetPropertyBlock (materialPropertyWhite);
		hitPartTurretRenderer.SetPropertyBlock (materialPropertyWhite);
	}
	void EnableDeathEffect () {
		if(movements.assignedPathWP!=null){
			ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position,movements.initialSpeed,false);
		}else{
			ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion, tr.position, tr.position,movements.initialSpeed,false);
		}
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}
	public override void UpdateEnemy(){
		if(gameInPause==false && enemyIsActive==true && isAlive==true){
			if(movements.assignedPathWP!=null && movements.endOfPath==false){
				// Movement stops once Movements reports the end of the path.
				movements.UpdateMovements(tr.position, tr, renderMesh);
			}
			// The hit box is recalculated on even frames only. On odd frames it keeps its last
			// position.
			int frameSlot=Time.frameCount % 2;
			if(frameSlot==0){
				Vector3 viewportPos=the3DCamera.WorldToViewportPoint(tr.position);
				RecalculateColliderBounds(ref viewportPos);
			}
			// Only path-less enemies fire from this timer. nextShot is reset even when the enemy
			// is outside the band. For example, with fireRate 1 and the enemy at viewport y 0.1,
			// it skips the shot and waits another full second.
			if(movements.assignedPathWP==null){
				float elapsed=Time.time - nextShot;
				if(elapsed>=fireRate){
					Vector3 shotViewportPos=the3DCamera.WorldToViewportPoint(tr.position);
					nextShot=Time.time;
					if(shotViewportPos.y>0.25f && shotViewportPos.y<0.95f){
						ShootProcess();
					}
				}
			}
			if(rotateTurretToPlayer==true){
				CalculateTurretRotation();
				// RotateTowards caps the turn at turretRotationSpeed degrees per second. With 50
				// and a 0.02 s frame, that is 1 degree per frame.
				turretGun.rotation=Quaternion.RotateTowards(turretGun.rotation, rotate, turretRotationSpeed * Time.deltaTime);
			}
		}
	}
	public override void ShootProcess(){
		if(primaryShoot.CanShoot()){
			primaryShoot.ShootProcess();
		}
	}
	public override void HandleE_EvntPrimaryShootFired(){
		if(maxQualitySettings==true && muzzleFlash!=null){
			muzzleFlash.ActiveMuzzleFlash ();
		}
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot3);
	}
	void CalculateTurretRotation(){
		Vector3 toPlayer=thePlayer.transform.position - turretGun.position;
		// Zeroing y keeps the target rotation horizontal, so the turret only yaws.
		toPlayer.y=0.0f;
		rotate=Quaternion.LookRotation(toPlayer);
	}
	void ActivateThisGroundEnemy(){
		// Activates only from the dead state. Setting isAlive lets UpdateEnemy and damage take
		// effect.
		if(isAlive==false){
			wasKilled=false;
			isAlive=true;
			hasBeenHit=false;
		}
	}
	/// <summary>
	/// The reset runs first because it also moves the hit box off screen. Bullets are set one unit
	/// faster than movement speed. A path enemy starts on waypoint 0 facing waypoint 1, or waypoint
	/// 0 if there is only one. A path-less enemy returns to initialPosition facing the player
	/// horizontally.
	/// </summary>
	public override void SetEnemyPosition(){
		RestartEnemyForNextWave ();
		base.SetEnemyPosition ();
		movements.ResetValues ();
		primaryShoot.SetShootValues(ShootingPoint, movements.movementSpeed + 1.0f);
		if(movements.assignedPathWP!=null){
			tr.position=movements.assignedPathWP.GetWaypointByID(0).position;
			int waypointIndex=0;
			if(movements.wayPointCount>1){
				waypointIndex=1;
			}
			Vector3 direction=movements.assignedPathWP.GetWaypointByID(waypointIndex).position - tr.position;
			tr.rotation=Quaternion.LookRotation(direction);
			waypointIndex=0;
			movements.movementDirection=tr.position - movements.assignedPathWP.GetWaypointByID(waypointIndex).position;
		}else{
			tr.position=initialPosition;
			Vector3 toPlayer=thePlayer.transform.position - tr.position;
			toPlayer.y=0.0f;
			tr.rotation=Quaternion.LookRotation(toPlayer);
		}
		// Detached so the hit box can be placed freely in world space by
		// RecalculateColliderBounds.
		hitBox.parent=null;
		// Polls every 0.01 s until the enemy enters the view.
		InvokeRepeating ("CalculatePositionToActivateEnemy", 0.01f, 0.01f);
	}
	/// <summary>
	/// Forwards with the current waveID and sets the path's movement values.
	/// </summary>
	public override void AssignPath(WaypointsManager newPath){
		AssignPath(newPath, waveID);
		movements.SetMovementValues(newPath, renderMesh.localRotation);
	}
	public override void AssignPath(WaypointsManager newPath, int waveValue){
		base.AssignPath(newPath, waveValue);
		movements.SetMovementValues(newPath, renderMesh.localRotation);
	}
	/// <summary>
	/// Deliberately empty. Activation comes from the viewport polling instead.
	/// </summary>
	public override void ActivateEnemy(){
	}
	void CalculatePositionToActivateEnemy(){
		// A viewport y below 1 means the enemy has crossed the top edge of the screen. It is then
		// activated and polling stops.
		if(the3DCamera.WorldToViewportPoint(tr.position).y<1.0f){
			ActivateThisGroundEnemy();
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}
	/// <summary>
	/// Height is ignored and squared XZ distances are compared, which avoids a square root. For
	/// example, a bullet at (1,5,2) against a hit box at (0,0,0) gives 1+4=5, which hits if
	/// sqrDetectionRadius is above 5. Returns 1 on a hit and 0 otherwise.
	/// </summary>
	public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType){
		bulletPos.y=0.0f;
		Vector3 hitBoxFlat=new Vector3(hitBox.position.x, 0.0f, hitBox.position.z);
		Vector3 offset=bulletPos - hitBoxFlat;
		if(offset.sqrMagnitude<sqrDetectionRadius){
			EnableHitEffect(hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Same test, but against the enemy's own position instead of the hit box.
	/// </summary>
	public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType){
		bulletPos.y=0.0f;
		Vector3 enemyFlat=new Vector3(tr.position.x, 0.0f, tr.position.z);
		Vector3 offset=bulletPos - enemyFlat;
		if(offset.sqrMagnitude<sqrDetectionRadius){
			EnableHitEffect(hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Shifts the hit box in X by the player-enemy height difference times a factor that grows with
	/// X distance. It shifts in Z by an amount set by the viewport x band. For example, distanceX
	/// 10 gives factor 0.6, and a height gap of 5 gives x minus 3. A viewport x of 0.7 adds 0.6 to
	/// z. Outside these bands the hit box keeps its previous position.
	/// </summary>
	void RecalculateColliderBounds(ref Vector3 thePos){
		float distanceX=tr.position.x - thePlayer.GetPlayerPosition().x;
		float factor=0.0f;
		if(distanceX<=9.5f){
			factor=0.4f;
		}else if(distanceX<=10.5f){
			factor=0.6f;
		}else if(distanceX<=11.5f){
			factor=0.7f;
		}else if(distanceX<=12.5f){
			factor=0.8f;
		}else if(distanceX<=14.5f){
			factor=0.9f;
		}else if(distanceX<=16.5f){
			factor=0.9f;
		}else if(distanceX<=22.5f){
			factor=0.95f;
		}else if(distanceX<=25.5f){
			factor=1.0f;
		}else{
			factor=1.1f;
		}
		float hitBoxX=tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * factor;
		if(thePos.x>0.0f && thePos.x<0.3f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z - (thePos.x + 0.3f));
		}else if(thePos.x>0.3f && thePos.x<0.5f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z - thePos.x);
		}else if(thePos.x>0.502f && thePos.x<0.61f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z);
		}else if(thePos.x>0.61f && thePos.x<0.81f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z + (thePos.x - 0.1f));
		}else if(thePos.x>0.81f && thePos.x<0.91f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z + (thePos.x - 0.25f));
		}else if(thePos.x>0.91f){
			hitBox.position=new Vector3(hitBoxX, 0.0f, tr.position.z + (thePos.x - 0.35f));
		}
	}
}
