/*
 * Runs one member of an enemy group. It stores its starting local pose, becomes active once
 * ActivateEnemy marks it alive and polling finds it inside the camera view, then takes damage with
 * a short colour flash. On death it spawns an explosion, calls the single registered dead callback
 * and moves itself far off screen. RestoreEnemyForNextWave puts back the stored position,
 * rotations and health so the object can be reused. Shoot relies on the bullet manager passed to
 * ActivateEnemy, so activation must come first.
 */
using UnityEngine;

public class EnemyGroupped : MonoBehaviour {

	public _typeExplosion  explosionType=_typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion=0.8f;

	public Transform ShootingTurretPoint;
	public MuzzleFlash muzzleFlash;
	public Transform renderMesh;

	private BulletRootManager bulletManager;
	
	public Renderer hitPartRenderer;
	public Color colorhits=new Color(1.0f,0.0f,0.0f,1.0f);
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();

	/// <summary>
	/// Both this and initialPosition capture localPosition in Start. Wave reset restores
	/// initialPosition, and ActivateEnemy restores this one.
	/// </summary>
	private Vector3 initialPositionOnParent;
	private Transform thisTR;
	public delegate void EvntEnemyDead();
	/// <summary>
	/// Holds one callback. setDelegateDead replaces it rather than adding to it.
	/// </summary>
	public EvntEnemyDead E_EvntEnemyDead;

	public float hitTime=0.1f;

	private Health healthEnemy;
	private bool isAlive;
	public Vector3 offsetPosition;
	private bool hasBeenHit=false;

	private Vector3 initialPosition;

	private Quaternion originalRotationLoop=Quaternion.identity;
	private Quaternion originalRotationValue=Quaternion.identity;
	Camera the3DCamera;
	private bool maxQualitySettings = false;
	bool enemyIsActive=false;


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
	public void setDelegateDead(EvntEnemyDead newcallback){
		E_EvntEnemyDead=newcallback;
	}
	void Awake () {
		thisTR=transform;
		healthEnemy=GetComponent<Health> ();
		// Captured in Awake, before any animation runs, so wave reset can restore the original
		// pose.
		originalRotationValue=thisTR.localRotation;
		if(renderMesh!=null){
			originalRotationLoop=renderMesh.localRotation;
		}
	}
	int tagID;

	void Start () {
		the3DCamera=Camera.main;
		tagID = Shader.PropertyToID ("_Color");
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		// A quality value of exactly 1.0 enables muzzle flashes.
		if(RootGameManager.instance.qualityValue == 1.0f){
			maxQualitySettings = true;
		}
		healthEnemy.setDelegateNoHealth (EnemyIsDead);

		initialPosition=thisTR.localPosition;
		initialPositionOnParent=thisTR.localPosition;

	}
	void OnDestroy(){
		materialProperty=null;
		materialPropertyWhite=null;
		healthEnemy.setDelegateNoHealth (null);
		ShootingTurretPoint=null;
		muzzleFlash=null;
		bulletManager=null;
		healthEnemy=null;
	}
	public void LoopAnimationMovement(){
		// Spins 255 degrees per second around world Z, which is about 4.25 degrees per frame at 60
		// fps.
		renderMesh.Rotate(new Vector3(0f,0f,1f) *255* Time.deltaTime, Space.World);
	}
	public void LoopAnimationBack(){
		// With t = deltaTime × 5 (0.1 at 0.02 s), each frame closes about 10% of the remaining
		// angle.
		renderMesh.localRotation = Quaternion.Lerp (renderMesh.localRotation, originalRotationLoop, Time.deltaTime * 5.0f);
		}
	void RemoveHealth(int _valueHit){
		if(healthEnemy!=null){
			healthEnemy.RemoveHealth(_valueHit);
		}
	}
	/// <summary>
	/// Both death methods do the same thing. The callback runs before the flags clear and the
	/// off-screen move happens.
	/// </summary>
	public void EnemyIsDead () {

		EnableDeathEffect ();

		if(E_EvntEnemyDead!=null){
			E_EvntEnemyDead();
		}
		enemyIsActive = false;
		isAlive = false;
		RemoveDeadEnemyFromScreen ();
	}
	public void EnemyIsDeadOnCollision () {
		
		EnableDeathEffect ();

		if(E_EvntEnemyDead!=null){
			E_EvntEnemyDead();
		}
		enemyIsActive = false;

		isAlive = false;
		RemoveDeadEnemyFromScreen ();
	}
	void RemoveDeadEnemyFromScreen(){
		isAlive = false;
		enemyIsActive = false;
		// The far-off position takes the enemy out of view and away from position-based checks.
		thisTR.position=new Vector3(-3000.0f,-3000.0f,-3000.0f);
	}
	/// <summary>
	/// Leaves isAlive false, so the enemy stays inert until ActivateEnemy is called.
	/// </summary>
	public void RestoreEnemyForNextWave(){

		isAlive=false;
		hasBeenHit=false;
		enemyIsActive=false;


		if(renderMesh!=null){
			renderMesh.localRotation=originalRotationLoop;
		}
		
		if(healthEnemy!=null){
			healthEnemy.RestoreHealth();
		}
		thisTR.localPosition=initialPosition;
		thisTR.localRotation=originalRotationValue;
	}
	public void ActivateEnemy(BulletRootManager bulletMngr){
		thisTR.localPosition=initialPositionOnParent;
		bulletManager=bulletMngr;
		isAlive = true;
		// Polls every 0.02 s until the enemy is inside the view.
		InvokeRepeating ("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}
	public void Shoot (_BulletTypes _bulletType) {
		
		bulletManager.ShootBullet(4,true,ShootingTurretPoint,_bulletType);
		
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
		if (maxQualitySettings == true) {
			muzzleFlash.ActiveMuzzleFlash ();
		}
		
	}
	void CalculatePositionToActivateEnemy(){

		Vector3 cameraPos;
		
		cameraPos = the3DCamera.WorldToViewportPoint(thisTR.position);
		// Inside the view means viewport y below 0.99 and x between 0 and 0.99.
		if(cameraPos.y<0.99f && cameraPos.x>0.0f && cameraPos.x<0.99f){
			
			enemyIsActive=true;
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}

	public void EnableHitEffect (int _valueHit, Vector3 posBullet) {
		// Needs both flags: isAlive from ActivateEnemy and enemyIsActive from the polling.
		if(isAlive==true && enemyIsActive==true){
				RemoveHealth (_valueHit);
		}

	}
	public void EnableHitEffect (int _valueHit, Vector3 hitPoint,_BulletTypes bulletType) {
		// Health is read after the damage. A non-lethal missile hit spawns an explosion, and the
		// first hit in a flash window tints the renderer for hitTime seconds.
		if(isAlive==true && enemyIsActive==true){
			RemoveHealth(_valueHit);
			if(healthEnemy.GetHealth () <= 0){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
			}else{
				if(bulletType==_BulletTypes._missileBullet){
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
				ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion, thisTR.position, Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,true);
				}
			if(hasBeenHit==false){
					hasBeenHit=true;
					hitPartRenderer.SetPropertyBlock (materialProperty);
				TimerManager.StartTimer (hitTime, ResetHitColor);
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				}
			}
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
		}
	}
	void ResetHitColor(){
		hitPartRenderer.SetPropertyBlock (materialPropertyWhite);
		hasBeenHit=false;
	}
	void EnableDeathEffect () {
		
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position,Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,true);

		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
		
	}
}
