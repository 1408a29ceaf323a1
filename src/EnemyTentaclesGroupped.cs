/*
 * Runs one turret piece attached to the tentacle parent. While alive, it turns its gun toward the
 * player every frame and moves its hitBox from the viewport every other frame. It fires only when
 * the parent calls Shoot, which in turn needs the bulletManager passed to ActivateEnemy first.
 * When its Health empties, it plays an explosion, notifies the parent through E_EvntEnemyDead,
 * swaps to the destroyed model and parks its hitBox far away. The parent resets it with
 * RestoreEnemyForNextWave, or with ActivateBrokenEnemy for a piece that starts already destroyed.
 */
using UnityEngine;

public class EnemyTentaclesGroupped : MonoBehaviour, IGroundEnemy {

	public GameObject turretDestroyed;

	public Transform turretTransformGun;
	public Transform ShootingTurretPoint;
	public MuzzleFlash muzzleFlash;
	public MuzzleFlash muzzleFlash2;
	public MuzzleFlash muzzleFlash3;
	public Transform ShootingPoint2;
	public Transform ShootingPoint3;
	public Transform renderMesh;
	public Renderer hitPartRenderer;
	public Transform hitBox;

	/// <summary>
	/// Left null until ActivateEnemy runs; Shoot depends on it being set.
	/// </summary>
	private BulletRootManager bulletManager;
	private Transform thisTR;
	private Health healthEnemy;
	private bool isAlive;
	/// <summary>
	/// True only when the quality value is exactly 1; it gates the muzzle flashes.
	/// </summary>
	private bool maxQualitySettings;
	private int tagID;

	//IMPOSIBEL TO CONFIGURE 
	public delegate void EvntEnemyDead();
	/// <summary>
	/// Set by the parent to its OneEnemyDestroyed and cleared again when the parent is destroyed.
	/// </summary>
	public EvntEnemyDead E_EvntEnemyDead;
	//IMPOSIBEL TO CONFIGURE 

	//Configurable in the INSPECTOR
	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
	public float timeToDisableExplosion = 0.8f;
	public float turretRotationSpeed = 50f;
	public Color colorhits = new Color(1f,0.6f,0f, 1);
	public float hitTime = 0.1f;
	//Configurable in the INSPECTOR

	private bool hasBeenHit;
	private Quaternion rotate = Quaternion.identity;
	private Quaternion rotateShootingPoint1 = Quaternion.identity;
	private Quaternion rotateShootingPoint2 = Quaternion.identity;
	private Quaternion rotateShootingPoint3 = Quaternion.identity;
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();
	private Camera the3DCamera;

	public void setDelegateDead(EvntEnemyDead newcallback){
		
		E_EvntEnemyDead = newcallback;
	}

	public Vector3 GetEnemyPosition(){
		return thisTR.position;
	}

	public Transform GetEnemyTransform(){
		return thisTR;
	}

	public void SetAlive(bool newBool){
		isAlive = newBool;
	}

	public bool GetAlive(){
		return isAlive;
	}

	public bool GetIsAlive(){
		return isAlive;
	}

	public Vector3 GetPosition(){
		return thisTR.position;
	}

	void Awake(){
		thisTR = transform;
		healthEnemy = GetComponent<Health>();
	}
	void Start () {

		tagID = Shader.PropertyToID ("_Color");
	
		the3DCamera = Camera.main;
		materialProperty.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);

		turretDestroyed.SetActive (false);
		
		if (RootGameManager.instance.qualityValue == 1f) {
			maxQualitySettings = true;
		} 

		healthEnemy.setDelegateNoHealth (EnemyIsDead);

		// The hitBox is detached so its world position can be set directly. It starts parked far
		// outside the play area, where the parent's distance checks cannot reach it.
		hitBox.parent = null;
		hitBox.position = new Vector3 (-3000, -2000, -2000);
	}

	void OnDestroy(){
		healthEnemy.setDelegateNoHealth (null);

		materialProperty = null;
		materialPropertyWhite = null;
		ShootingTurretPoint = null;
		muzzleFlash = null;
		muzzleFlash2 = null;
		muzzleFlash3 = null;
		bulletManager = null;
		healthEnemy = null;
	}

	void RemoveHealth(int _valueHit){
		if (healthEnemy != null) {
			healthEnemy.RemoveHealth(_valueHit);
		}
	}

	
	/// <summary>
	/// Order matters here: the parent is notified while this piece is still marked alive, and only
	/// then does RemoveDeadEnemy swap the models and park the hitBox.
	/// </summary>
	void EnemyIsDead(){
		
		EnableDeathEffect ();

		if (E_EvntEnemyDead != null) {
				E_EvntEnemyDead ();
		}

			RemoveDeadEnemy ();
	}

	void RemoveDeadEnemy ()
	{
		isAlive = false;
		renderMesh.gameObject.SetActive (false);
		turretDestroyed.SetActive (true);
		hitBox.position = new Vector3 (-3000, -2000, -2000);
	}

	/// <summary>
	/// Resets the piece but leaves it inactive. The parent has to call ActivateEnemy before it
	/// shoots or takes damage again.
	/// </summary>
	public void RestoreEnemyForNextWave(){

		hasBeenHit = false;
		isAlive = false; 

		if (healthEnemy != null) {
			healthEnemy.RestoreHealth ();
		}
		hitBox.position = new Vector3 (-3000, -2000, -2000);
		turretDestroyed.SetActive (false);
		renderMesh.gameObject.SetActive (true);
	}

	public void ActivateEnemy(BulletRootManager bulletMngr){
		bulletManager = bulletMngr;
		isAlive = true;
	}

	/// <summary>
	/// Shows the destroyed model from the start, so this piece never becomes hittable until it is
	/// restored.
	/// </summary>
	public void ActivateBrokenEnemy(){
		hasBeenHit = false;
		isAlive = false;
		turretDestroyed.SetActive (true);
		renderMesh.gameObject.SetActive (false);
	}

	/// <summary>
	/// Always fires from ShootingTurretPoint, and also from points 2 and 3 when they are set. On
	/// max quality, muzzleFlash must be set, while flashes 2 and 3 are optional.
	/// </summary>
	public void Shoot(_BulletTypes _bulletType){

		bulletManager.ShootBullet (RootGameManager.instance.defaultSpeedForStaticObjects, false, ShootingTurretPoint, _bulletType);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyMachineGun);

		if (ShootingPoint2 != null) {
			bulletManager.ShootBullet (RootGameManager.instance.defaultSpeedForStaticObjects, false, ShootingPoint2, _bulletType);
			SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyMachineGun);
		}

		if (ShootingPoint3 != null) {
			bulletManager.ShootBullet (RootGameManager.instance.defaultSpeedForStaticObjects, false, ShootingPoint3, _bulletType);
			SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyMachineGun);
		}

		if (maxQualitySettings) {
			muzzleFlash.ActiveMuzzleFlash();
			
			if(muzzleFlash2 != null){
				muzzleFlash2.ActiveMuzzleFlash();
			}

			if(muzzleFlash3 != null){
				muzzleFlash3.ActiveMuzzleFlash();
			}
		}
	}

	/// <summary>
	/// Once health reaches zero, only the metallic sound plays here, and the missile explosion and
	/// colour flash are skipped.
	/// </summary>
	public void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType){
		
		if (isAlive) {

			RemoveHealth (_valueHit);

			if(healthEnemy.GetHealth() <= 0){

				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
				return;
			}
			
			if(bulletType == _BulletTypes._missileBullet){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
				ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, thisTR.position, 1f, false);
			}

			if (!hasBeenHit) {
				hasBeenHit = true;
				hitPartRenderer.SetPropertyBlock (materialProperty);
				TimerManager.StartTimer (hitTime, ResetHitColor);
			}

			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
		}
	}

	private void ResetHitColor(){
		hasBeenHit = false;
		hitPartRenderer.SetPropertyBlock (materialPropertyWhite);
	}

	private void EnableDeathEffect(){
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, thisTR.position, 1f, false);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
	}

	/// <summary>
	/// RotateTowards limits each turn to turretRotationSpeed times deltaTime degrees. For example,
	/// 50 degrees per second at 0.02 seconds per frame turns at most 1 degree that frame.
	/// </summary>
	void Update () {

		if (isAlive) {

			CalculateTurretRotation ();

			int frame = Time.frameCount % 2;

			if (frame == 0) {
				Vector3 tempPostion = the3DCamera.WorldToViewportPoint (thisTR.position);

				RecalculateColliderBounds (ref tempPostion);
			}

			turretTransformGun.rotation = Quaternion.RotateTowards (turretTransformGun.rotation, rotate, turretRotationSpeed * Time.deltaTime);
			turretDestroyed.transform.rotation = Quaternion.RotateTowards (turretDestroyed.transform.rotation, rotate, turretRotationSpeed * Time.deltaTime);

			if (ShootingTurretPoint != null) {
				ShootingTurretPoint.rotation = Quaternion.RotateTowards (ShootingTurretPoint.rotation, rotateShootingPoint1, turretRotationSpeed * Time.deltaTime);
			}

			if(ShootingPoint2 != null){
				ShootingPoint2.rotation = Quaternion.RotateTowards (ShootingPoint2.rotation, rotateShootingPoint2, turretRotationSpeed * Time.deltaTime);
			}

			if(ShootingPoint3 != null){
				ShootingPoint3.rotation = Quaternion.RotateTowards (ShootingPoint3.rotation, rotateShootingPoint3, turretRotationSpeed * Time.deltaTime);
			}
		}
	}

	/// <summary>
	/// The shooting points aim along the full direction, pitch included. The gun and destroyed
	/// model use the flattened direction, so they only turn around the vertical axis.
	/// </summary>
	void CalculateTurretRotation(){

		Vector3 targetPoint = RootGameManager.instance.thePlayer.transform.position - turretTransformGun.position;
        rotateShootingPoint1 = Quaternion.LookRotation(targetPoint);
		rotateShootingPoint2 = Quaternion.LookRotation(targetPoint);
		rotateShootingPoint3 = Quaternion.LookRotation(targetPoint);
		targetPoint.y = 0;
		rotate = Quaternion.LookRotation(targetPoint);
	}

	/// <summary>
	/// Uses a coarser distance table than the parent, and the hitBox y is fixed at 0. Example: at a
	/// distance of 20 the factor is 0.9, and a viewport x of 0.7 places z at the turret z plus 0.6.
	/// Viewport x at or below 0, or inside the gaps between ranges, leaves hitBox unchanged.
	/// </summary>
	void RecalculateColliderBounds(ref Vector3 thePos){
		
		float distance = thisTR.position.x - RootGameManager.instance.thePlayer.GetPlayerPosition().x;

		float multiplyValue = 0;

		if(distance <= 8.5f){
			multiplyValue = 0.5f;
		}
		else if(distance <= 11.5f){
			multiplyValue = 0.7f;
		}
		else if(distance <= 16.5f){
			multiplyValue = 0.8f;
		}
		else if(distance <= 22.5f){
			multiplyValue = 0.9f;
		}
		else if(distance <= 25.5f){
			multiplyValue = 1f;
		}
		else{
			multiplyValue = 1.1f;
		}

		if(thePos.x > 0 && thePos.x < 0.3f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z - (thePos.x + 0.3f));
		}
		else if(thePos.x > 0.3f && thePos.x < 0.5f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z - thePos.x);
		}
		else if(thePos.x > 0.502f && thePos.x < 0.61f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z);
		}
		else if(thePos.x > 0.61f && thePos.x < 0.81f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z + (thePos.x - 0.1f));
		}
		else if(thePos.x > 0.81f && thePos.x < 0.91f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z + (thePos.x - 0.25f));
		}
		else if(thePos.x > 0.91f){
			hitBox.position = new Vector3(thisTR.position.x - (RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyValue, 0, thisTR.position.z + (thePos.x - 0.35f));
		}
	}
}
