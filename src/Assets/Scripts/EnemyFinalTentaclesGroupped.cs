/*
 * Runs one turret of the tentacle boss, inert until the parent calls ActivateEnemy with a bullet
 * manager. Awake records the original parent and local position so RestoreEnemyForNextWave can put
 * it back. Start precomputes the squared hit radius and flash colours, hides the destroyed turret,
 * detaches hitBox and connects Health to EnemyIsDead. While alive, Update turns the gun and
 * shooting points toward the player and moves the hitBox. On death it reparents under the
 * "battleship" object, explodes, notifies the parent, and swaps to the destroyed turret with its
 * hitBox parked far away.
 */
using UnityEngine;

public class EnemyFinalTentaclesGroupped : MonoBehaviour,IGroundEnemy{
	public delegate void EvntEnemyDead();
	public EvntEnemyDead E_EvntEnemyDead;
	
	public GameObject turretDestroyed;
	public Transform turretTransformGun;
	public Animation explosionAnimation;
	public Transform ShootingTurretPoint;
	public MuzzleFlash muzzleFlash;
	public MuzzleFlash muzzleFlash2;
	public MuzzleFlash muzzleFlash3;
	public Transform ShootingPoint2;
	public Transform ShootingPoint3;
	
	public float detectionBulletRadius=0.7f;
	public _typeExplosion explosionType=_typeExplosion.ParticlesAcid;
	public float timeToDisableExplosion=0.8f;
	public float turretRotationSpeed=50;
	public float animationExplosionSpeed=0.55f;
	
	public Color colorhits=new Color (1f,0.6f,0,1f);
	public float hitTime=0.1f;
	public Transform renderMesh;
	public Renderer hitPartRenderer;
	public Transform hitBox; 
	
	/// <summary>
	/// Target for the gun and the destroyed turret, with y flattened so they only yaw; the three
	/// shooting-point targets keep the pitch toward the player.
	/// </summary>
	private Quaternion rotate=Quaternion.identity;
	private Quaternion rotateShootingPoint1=Quaternion.identity;
	private Quaternion rotateShootingPoint2=Quaternion.identity;
	private Quaternion rotateShootingPoint3=Quaternion.identity;
	private BulletRootManager bulletManager;
	private Transform thisTR;
	private Health healthEnemy;
	
	/// <summary>
	/// Squared so it compares directly with sqrMagnitude; a detectionBulletRadius of 0.7 gives
	/// 0.49.
	/// </summary>
	private float sqrDetectionRadius;
	private bool isAlive;
	/// <summary>
	/// Set only when qualityValue is 1; muzzle flashes play only then.
	/// </summary>
	private bool maxQualitySettings;
	private GameObject battleshipParentGO;
	private Transform parentTR;
	private Vector3 initialPositionOnParent;
	private int tagID;
	
	private MaterialPropertyBlock materialProperty=new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite=new MaterialPropertyBlock();
	private bool hasBeenHit;
	private Camera the3DCamera;
	
	/// <summary>
	/// Replaces any earlier handler; the parent sets it in Start and clears it in OnDestroy.
	/// </summary>
	public void setDelegateDead(EvntEnemyDead newcallback){
		E_EvntEnemyDead=newcallback;
	}
	
	public Vector3 GetEnemyPosition(){
		return thisTR.position;
	}
	public Transform GetEnemyTransform(){
		return thisTR;
	}
	public void SetAlive(bool newBool){
		isAlive=newBool;
	}
	
	public bool GetAlive(){
		return isAlive;
	}
	
	public float GetSqrDetectionRadius(){
		return sqrDetectionRadius;
	}
	
	public bool GetIsAlive(){
		return isAlive;
	}
	
	public Vector3 GetPosition (){
		return thisTR.position;
	}
	
	void Awake () {
		thisTR=transform;
		// Captured in Awake, before EnemyIsDead can reparent this object.
		parentTR=thisTR.parent;
		initialPositionOnParent=thisTR.localPosition;
		healthEnemy=GetComponent<Health>();
	}
	
	void Start () {
		sqrDetectionRadius = detectionBulletRadius*detectionBulletRadius;
		tagID=Shader.PropertyToID("_Color");
		the3DCamera=Camera.main;
		materialProperty.AddColor(tagID,colorhits);
		materialPropertyWhite.AddColor(tagID,Color.white);
		if (explosionAnimation!=null){
			// Clip "Take 001" must exist on explosionAnimation for its speed to be set.
			explosionAnimation["Take 001"].speed=animationExplosionSpeed;
			explosionAnimation.gameObject.SetActive(false);
		}
		turretDestroyed.SetActive(false);
		if (RootGameManager.instance.qualityValue==1){
			maxQualitySettings=true;
		}
		healthEnemy.setDelegateNoHealth(EnemyIsDead);
		// An object named "battleship" must exist when this starts, because EnemyIsDead reparents
		// onto its transform.
		battleshipParentGO=GameObject.Find("battleship");
		// Detached so RecalculateColliderBounds can place the hitBox in world space regardless of
		// the turret's parent.
		hitBox.parent=null;
	}
	
	void OnDestroy(){
		materialProperty=null;
		materialPropertyWhite=null;
		hitPartRenderer=null;
		ShootingTurretPoint=null;
		muzzleFlash=null;
		muzzleFlash2=null;
		muzzleFlash3=null;
		bulletManager=null;
		healthEnemy=null;
	}
	
	private void RemoveHealth(int _valueHit){
		if (healthEnemy!=null){
			healthEnemy.RemoveHealth (_valueHit);
		}
	}
	
	
	void EnemyIsDead(){
		// Reparented first so the wreck no longer follows the body, then the effect and the
		// parent's callback run while isAlive is still true.
		thisTR.parent=battleshipParentGO.transform;
		EnableDeathEffect();
		if (E_EvntEnemyDead!=null){
			E_EvntEnemyDead();
		}
		
		RemoveDeadEnemy();
		
	}
	
	void RemoveDeadEnemy (){
		isAlive=false;
		renderMesh.gameObject.SetActive(false);
		turretDestroyed.SetActive (true);
		// Parked far away so no bullet is ever within range of it until the next activation.
		hitBox.position=new Vector3(-3000,-2000,-2000);
	}
	
	/// <summary>
	/// Reattaches to the original parent at the original local position, but leaves isAlive false
	/// until ActivateEnemy is called.
	/// </summary>
	public void RestoreEnemyForNextWave(){
		hasBeenHit=false;
		if (healthEnemy!=null){
			healthEnemy.RestoreHealth();
		}
		turretDestroyed.SetActive(false);
		renderMesh.gameObject.SetActive(true);
		thisTR.parent=parentTR;
		thisTR.localPosition=initialPositionOnParent;
	}
	
	public void ActivateEnemy(BulletRootManager bulletMngr){
		bulletManager=bulletMngr;
		isAlive=true;
	}
	
	/// <summary>
	/// ShootingTurretPoint and muzzleFlash are required; points 2 and 3 and their flashes are
	/// optional. Each shot fired plays its own sound.
	/// </summary>
	public void Shoot(_BulletTypes _bulletType){
		bulletManager.ShootBullet(RootGameManager.instance.defaultSpeedForStaticObjects,false,ShootingTurretPoint,_bulletType);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
		if (ShootingPoint2!=null){
			bulletManager.ShootBullet(RootGameManager.instance.defaultSpeedForStaticObjects,false,ShootingPoint2,_bulletType);
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
		}
		if (ShootingPoint3!=null){
			bulletManager.ShootBullet(RootGameManager.instance.defaultSpeedForStaticObjects,false,ShootingPoint3,_bulletType);
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
		}
		if (maxQualitySettings){
			muzzleFlash.ActiveMuzzleFlash();
			if (muzzleFlash2!=null){
				muzzleFlash2.ActiveMuzzleFlash();
			}
			if (muzzleFlash3!=null){
				muzzleFlash3.ActiveMuzzleFlash();
			}
		}
	}
	
	public void EnableHitEffect (int _valueHit,Vector3 hitPoint,_BulletTypes bulletType){
		if (isAlive){
			RemoveHealth(_valueHit);
			if (healthEnemy.GetHealth ()<=0){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
			}else{
				if (bulletType==_BulletTypes._missileBullet){
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					Vector3 expPos=thisTR.position;
					// Explosion is raised one unit above the turret.
					expPos.y++;
					ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion,expPos,thisTR.position,1);
				}
				if (!hasBeenHit){
					hasBeenHit=true;
					hitPartRenderer.SetPropertyBlock(materialProperty);
					TimerManager.StartTimer(hitTime,ResetHitColor);
				}
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
			}
		}
	}
	
	void ResetHitColor(){
		hasBeenHit=false;
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
	}
	
	private void EnableDeathEffect(){
		Vector3 expPos=thisTR.position;
		expPos.y++;
		ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion,expPos,thisTR.position,1);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}
	
	private void PlayExplosionAnimation(){
		if (explosionAnimation!=null){
			explosionAnimation.gameObject.SetActive(true);
			explosionAnimation.Play ();
			Invoke ("DisableAnimation",2);
		}
	}
	
	void DisableAnimation(){
		explosionAnimation.Stop ();
		explosionAnimation.gameObject.SetActive(false);
	}
	
	#region main


	void Update (){
		if (isAlive){
			CalculateTurretRotation();
			Vector3 viewPos=the3DCamera.WorldToViewportPoint(thisTR.position);
			RecalculateColliderBounds(ref viewPos);
			// RotateTowards caps turning at turretRotationSpeed degrees per second; 50 at 60
			// frames per second is about 0.83 degrees per frame.
			turretTransformGun.rotation=Quaternion.RotateTowards(turretTransformGun.rotation,rotate,turretRotationSpeed*Time.deltaTime);
			turretDestroyed.transform.rotation=Quaternion.RotateTowards(turretDestroyed.transform.rotation,rotate,turretRotationSpeed*Time.deltaTime);
			if (ShootingTurretPoint!=null){
				ShootingTurretPoint.rotation=Quaternion.RotateTowards(ShootingTurretPoint.rotation,rotateShootingPoint1,turretRotationSpeed*Time.deltaTime);
			}
			
			if (ShootingPoint2!=null){
				ShootingPoint2.rotation=Quaternion.RotateTowards(ShootingPoint2.rotation,rotateShootingPoint2,turretRotationSpeed*Time.deltaTime);
			}
			
			if (ShootingPoint3!=null){
				ShootingPoint3.rotation=Quaternion.RotateTowards(ShootingPoint3.rotation,rotateShootingPoint3,turretRotationSpeed*Time.deltaTime);
			}
			
		}
	}
	
	void CalculateTurretRotation(){
		Vector3 relativePos=RootGameManager.instance.thePlayer.GetPlayerPosition()-turretTransformGun.position;
		// The full vector is used so shooting points can aim up or down at the player before y is
		// zeroed for the gun.
		rotateShootingPoint1=Quaternion.LookRotation(relativePos);
		rotateShootingPoint2=Quaternion.LookRotation(relativePos);
		rotateShootingPoint3=Quaternion.LookRotation(relativePos);
		relativePos.y=0;
		rotate=Quaternion.LookRotation(relativePos);
	}
	
	/// <summary>
	/// Uses a coarser distance table than the body and always puts the hitBox at y 0. Example:
	/// distance 20 gives 0.9; viewport x 0.7 gives z + 0.6.
	/// </summary>
	void RecalculateColliderBounds(ref Vector3 thePos){
		float distance=thisTR.position.x-RootGameManager.instance.thePlayer.GetPlayerPosition().x;
		float offsetValue=0;
		if (distance<=8.5f){
			offsetValue=0.5f;
		}else if (distance<=11.5f){
			offsetValue=0.7f;
		}else if (distance<=16.5f){
			offsetValue=0.8f;
		}else if (distance<=22.5f){
			offsetValue=0.9f;
		}else if (distance<=25.5f){
			offsetValue=1;
		}else {
			offsetValue=1.1f;
		}
		if (thePos.x>0 && thePos.x<0.3f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z-(thePos.x+0.3f));
		}else if (thePos.x>0.3f && thePos.x<0.5f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z-(thePos.x));
		}else if (thePos.x>0.502f && thePos.x<0.61f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z+0);
		}else if (thePos.x>0.61f && thePos.x<0.81f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z+(thePos.x-0.1f));
		}else if (thePos.x>0.81f && thePos.x<0.91f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z+(thePos.x-0.25f));
		}else if (thePos.x>0.91f){
			hitBox.position=new Vector3(thisTR.position.x-(((RootGameManager.instance.thePlayer.GetPlayerPosition().y-thisTR.position.y))*offsetValue),0,thisTR.position.z+(thePos.x-0.3f));
		}
	}
	#endregion
}
