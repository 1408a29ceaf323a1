/*
 * Drives one segment of a worm-like enemy: it takes damage, shows hit feedback, fires, plays death
 * explosions and is parked off-screen for reuse between waves. Start binds the Health component's
 * no-health callback to EnemyIsDead, scales health by difficulty and detaches hitBox so it can be
 * placed in world space apart from the body. A controller must call ActivateEnemy before Shoot,
 * because the bullet manager is only assigned there. The single E_EvntEnemyDead callback fires
 * both on death and each time the head crosses one of ten health thresholds. Dead segments are
 * moved to a far-away position rather than destroyed, and RestoreEnemyForNextWave resets them.
 */
using UnityEngine;

public class EnemyWormBody : MonoBehaviour {
	/// <summary>
	/// Stopped in Start, then moved to the hit point and replayed on each qualifying hit.
	/// </summary>
	public ParticleSystem beingHitParticleSystem;

	public GameObject explosionEffect1;
	/// <summary>
	/// Only whether explosionEffect2 and explosionEffect3 are both non-null is read: when they are,
	/// EnableExplosionEffect schedules the two delayed explosion groups.
	/// </summary>
	public GameObject explosionEffect2;
	public GameObject explosionEffect3;
 
	public AdjustShadowEnemies shadowEnemy;

	/// <summary>
	/// Origin handed to the bullet manager by Shoot.
	/// </summary>
	public Transform 	ShootingTurretPoint;
	public MuzzleFlash  muzzleFlash;
	public Transform 	renderMesh;

	/// <summary>
	/// Both points are handed to secondaryShoot by SecondaryAttack.
	/// </summary>
	public Transform 	shootingPoint1;
	public Transform 	shootingPoint2;
	public ParticleSystem shootSecondary1ParticleSystem;
	public ParticleSystem shootSecondary2ParticleSystem;
	/// <summary>
	/// Its material's _Color is tinted with colorhits on a head hit and set back to white by
	/// ResetHitColor.
	/// </summary>
	public Renderer 	meshRender;
	/// <summary>
	/// Only the head runs the health-threshold logic in EnableHitEffect; other segments just get a
	/// missile explosion or a metal spark effect.
	/// </summary>
	public bool 		isTheHead;
	/// <summary>
	/// Unparented in Start, so RecalculateColliderBounds and HideCollider set its world position
	/// directly.
	/// </summary>
	public Transform	hitBox;

	[HideInInspector]
	public PrimaryShoot 	secondaryShoot;
	/// <summary>
	/// Set only by ActivateEnemy; Shoot relies on it being assigned.
	/// </summary>
	BulletRootManager 	bulletManager;
	/// <summary>
	/// Both this and initialPosition are captured from the same localPosition in Start;
	/// ActivateEnemy restores this one, RestoreEnemyForNextWave the other.
	/// </summary>
	Vector3				initialPositionOnParent;
	Transform 			thisTR;
	Health 				healthEnemy;
	bool 				isAlive;
	Vector3				initialPosition;
	/// <summary>
	/// True only when the game's quality value is 1; gates the muzzle flash in Shoot.
	/// </summary>
	bool 				maxQualitySettings;
	/// <summary>
	/// Counts the health thresholds already crossed, from 0 up to 10; it selects the next threshold
	/// to test and is reset to 0 each wave.
	/// </summary>
	int					totalPartsDestroyed;
	/// <summary>
	/// Stops a new tint and timer from starting while the previous tint is still showing.
	/// </summary>
	bool				hasBeenHit;
	PlayerManager 		thePlayer;

	/// <summary>
	/// Passed to every explosion this segment spawns.
	/// </summary>
	public float timeToDisableExplosion =0.8f;
	public Color colorhits=new Color();
	/// <summary>
	/// Seconds the hit tint stays on before ResetHitColor runs.
	/// </summary>
	public float hitTime=0.08f;

	//EVENTS
	public delegate void EvntEnemyDead();
	/// <summary>
	/// Holds one subscriber; it is invoked on death and again for every destroyed part, so the
	/// subscriber receives both kinds of event.
	/// </summary>
	public EvntEnemyDead E_EvntEnemyDead;

	/// <summary>
	/// When true, hits only play the head effect and remove no health.
	/// </summary>
	public bool enableHitOnHead{set;get;}

	public bool onlyHeadRemains{set;get;}

	public int currentWaypoint { set; get; }

	/// <summary>
	/// Set true in Start and false by EnemyChildIsDead and RestoreEnemyForNextWave; damage applies
	/// only while this and isAlive are both true.
	/// </summary>
	public bool enemyActive { set; get; }

	/// <summary>
	/// Assignment replaces any previous subscriber instead of adding to it.
	/// </summary>
	public void setDelegateDead (EvntEnemyDead newcallback)
	{
		E_EvntEnemyDead = newcallback;

	}

	public Vector3 GetEnemyPosition(){

		return thisTR.position;
	}

	public Transform GetEnemyTransform(){
		
		return thisTR;
	}
	

	//change alive enemy state
	public void SetAlive(bool newBool){
		isAlive=newBool;
	}

	//get alive enemy state
	public bool GetAlive(){
		return isAlive;
	}

	//CALLED FIRST
	void Awake(){
		// Cached in Awake so Start and later calls can use it.
		thisTR=transform;
		healthEnemy=GetComponent<Health> ();
		secondaryShoot=GetComponent<PrimaryShoot>();
	}

	void Start(){
		// Requires the RootGameManager instance to exist by the time Start runs.
		thePlayer = RootGameManager.instance.thePlayer;
		enemyActive = true;
		currentWaypoint = 0;

		if (RootGameManager.instance.qualityValue==1) {
			maxQualitySettings=true;
		}

		// Health is raised by a truncated share of itself: 100 becomes 120 on Normal and 135 on
		// Hard, while 7 on Normal gains (int)1.4 = 1 and becomes 8; any other mode leaves it
		// unchanged.
		if (healthEnemy!=null) {
			healthEnemy.setDelegateNoHealth (EnemyIsDead);

			int increaseHealthValue=0;
			switch(RootGameManager.instance.difficultyMode){
			case _DifficultyMode.Normal:
				increaseHealthValue =(int)(healthEnemy.GetHealth()*0.20f);
				healthEnemy.SetNewHealthValues(healthEnemy.GetHealth()+increaseHealthValue);
				break;
			case _DifficultyMode.Hard:
				increaseHealthValue =(int)(healthEnemy.GetHealth()*0.35f);
				healthEnemy.SetNewHealthValues(healthEnemy.GetHealth()+increaseHealthValue);
				break;
			}
		}

		// Stopped so the effects do not play when the segment spawns.
		if (beingHitParticleSystem!=null) {
			beingHitParticleSystem.Stop (true);
		}

		if (shootSecondary1ParticleSystem!=null) {
			shootSecondary1ParticleSystem.Stop (true);
		}

		if (shootSecondary2ParticleSystem!=null) {
			shootSecondary2ParticleSystem.Stop (true);
		}

		// Captured before hitBox is unparented.
		initialPosition=thisTR.localPosition;
		initialPositionOnParent=thisTR.localPosition;
		//move hitbox to remove it from parent transform
		hitBox.parent=null;
	}

	//CALLED AT THE END
	void OnDestroy(){
		// Clears the callback so Health no longer calls EnemyIsDead on this component after it is
		// destroyed.
		if (healthEnemy!=null) {
			healthEnemy.setDelegateNoHealth (null);
		}

		shootSecondary1ParticleSystem=null;
		shootSecondary2ParticleSystem=null;
		secondaryShoot = null;
		beingHitParticleSystem=null;
		ShootingTurretPoint=null;
		muzzleFlash=null;
		bulletManager=null;
		healthEnemy=null;
	}

	void RemoveHealth(int _valueHit){
		if (healthEnemy!=null) {
			healthEnemy.RemoveHealth (_valueHit);
		}
	}

	/// <summary>
	/// Bound as the Health no-health callback in Start; it plays the explosions, marks the segment
	/// dead and notifies the subscriber.
	/// </summary>
	public void EnemyIsDead(){
		EnableExplosionEffect ();
		isAlive = false;

		//check delegate
		if (E_EvntEnemyDead != null) {
			E_EvntEnemyDead ();
		}
	}

	//child is the circular mecha part only, just for certain type of enemies
	public void EnemyChildIsDead(){
		// Because enemyActive is cleared right after, only the first call plays the explosion;
		// later calls still mark the segment dead and schedule the park.
		if (enemyActive) {
			EnableExplosionForChild ();
		}
		enemyActive = false;
		//set this child inactive to stop his alive behaviour
		isAlive = false;
		// The 0.1 s delay lets the explosion spawn at the current position before the segment is
		// moved away.
		TimerManager.StartTimer (0.1f, RemoveDeadChildFromScreen);
	}

	//remove from screen until enemy requests it again
	void RemoveDeadChildFromScreen(){
		// The object stays enabled but sits far outside the play area.
		thisTR.position=new Vector3(-3000f,-3000f,-3000f);
		//disable also collider
		HideCollider();
	}

	//remove from screen until enemy requests it again
	public void RemoveDeadEnemyFromScreen(){
		isAlive = false;
		thisTR.position=new Vector3(-3000f,-3000f,-3000f);
		//disable also collider
		HideCollider();
	}

	/// <summary>
	/// Ignored while the segment is not alive, so parked dead segments keep their current active
	/// state.
	/// </summary>
	public void ActivePart(bool _showPart){
		if (isAlive) {
			thisTR.gameObject.SetActive (_showPart);
		}
	}

	/// <summary>
	/// Health is restored and then scaled again by difficulty; enemyActive stays false, so hits
	/// remove no health until it is set true again.
	/// </summary>
	public void RestoreEnemyForNextWave(){
		currentWaypoint = 0;
		hasBeenHit = false;
		enemyActive = false;
		enableHitOnHead=false;
		ResetHitColor ();
		
		if (healthEnemy!=null) {
			healthEnemy.RestoreHealth();

			int increaseHealthValue=0;
			switch(RootGameManager.instance.difficultyMode){
			case _DifficultyMode.Normal:
				increaseHealthValue =(int)(healthEnemy.GetHealth()*0.20f);
				healthEnemy.SetNewHealthValues(healthEnemy.GetHealth()+increaseHealthValue);
				break;
			case _DifficultyMode.Hard:
				increaseHealthValue =(int)(healthEnemy.GetHealth()*0.35f);
				healthEnemy.SetNewHealthValues(healthEnemy.GetHealth()+increaseHealthValue);
				break;
			}
		}

		//disable also collider
		HideCollider();
		totalPartsDestroyed = 0; 
		// The localPosition assignment that follows puts the segment back at its captured offset
		// from the parent.
		thisTR.position=new Vector3(-3000f,-3000f,-3000f);
		//restore its local position
		thisTR.localPosition=initialPosition;
	}

	/// <summary>
	/// Must precede Shoot, since it supplies the bullet manager, and it is the call that marks the
	/// segment alive here.
	/// </summary>
	public void ActivateEnemy(BulletRootManager bulletMngr){
		currentWaypoint = 0;
		//restore its local position
		thisTR.localPosition = initialPositionOnParent;
		bulletManager = bulletMngr;
		isAlive = true;
	}

	public void Shoot(_BulletTypes _bulletType){
		bulletManager.ShootBullet (2, true, ShootingTurretPoint, _bulletType);
		// The muzzle flash plays only at the top quality setting.
		if (maxQualitySettings) {
			muzzleFlash.ActiveMuzzleFlash ();
		}
	}

	public void SecondaryAttack(){
		// Skipped when there is no PrimaryShoot component or the segment is dead.
		if (secondaryShoot!=null && isAlive) {
			secondaryShoot.SetShootValues(shootingPoint1,shootingPoint2,0f);

			if (shootSecondary1ParticleSystem!=null) {
				shootSecondary1ParticleSystem.Play(true);	
			}

			if (shootSecondary2ParticleSystem!=null) {
				shootSecondary2ParticleSystem.Play(true);	
			}

			//shoots
			secondaryShoot.ShootProcess();
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot3);
		}
	}

	/// <summary>
	/// Also runs as a timer callback after hitTime; hasBeenHit is cleared only when a renderer
	/// exists.
	/// </summary>
	void ResetHitColor(){
		if (meshRender!=null) {
			hasBeenHit=false;
			meshRender.material.SetColor("_Color",Color.white);
		}
	}

	/// <summary>
	/// The effect sits 1.25 left of and 2 above the segment, at the hit's depth; no health is
	/// removed.
	/// </summary>
	public void EnableHitEffectOnHead(Vector3 hitPoint){
		if (isAlive) {
			if (beingHitParticleSystem!=null) {
				Vector3 temp;
				temp.x=thisTR.position.x-1.25f;
				temp.y=thisTR.position.y+2f;
				temp.z=hitPoint.z;
				beingHitParticleSystem.transform.position=temp;
				beingHitParticleSystem.Play(true);	
			}
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
		}
	}

	/// <summary>
	/// A head-only hit mode short-circuits everything; otherwise damage is applied first and then
	/// the head or body feedback chosen.
	/// </summary>
	public void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType){
		if (enableHitOnHead) {
			EnableHitEffectOnHead(hitPoint);
			return;
		}

		if (isAlive && enemyActive) {
			//remove health
			RemoveHealth(_valueHit);
			if (isTheHead) {
				//calculate percentage health
				float percentage=(float)healthEnemy.GetHealth()/(float)healthEnemy.GetMaxHealth();

				//when health goes low remove children
				if (percentage<0.9f && totalPartsDestroyed==0) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.8f && totalPartsDestroyed==1) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.7f && totalPartsDestroyed==2) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.6f && totalPartsDestroyed==3) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.5f && totalPartsDestroyed==4) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.4f && totalPartsDestroyed==5) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.3f && totalPartsDestroyed==6) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.2f && totalPartsDestroyed==7) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.1f && totalPartsDestroyed==8) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}
				if (percentage<0.05f && totalPartsDestroyed==9) {totalPartsDestroyed++;
					//check delegate
					if (E_EvntEnemyDead != null) {
						E_EvntEnemyDead ();
					}}

				//check if enemy is dead to play other sounds instead of hitting
				if (healthEnemy.GetHealth() <= 0) {
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				} else {
					if (bulletType == _BulletTypes._missileBullet) {
						SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
						ExplosionsManager.instance.EnableExplosion(_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position,Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
					}

					//enable flicker only if come from normal shoot
					if(meshRender!=null && !hasBeenHit){
						hasBeenHit=true;
						//hit effect
						meshRender.material.SetColor("_Color",colorhits);
						TimerManager.StartTimer(hitTime,ResetHitColor);

					}
				}

			} else {
				if (bulletType == _BulletTypes._missileBullet) {
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					ExplosionsManager.instance.EnableExplosion(_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position,Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
				} 
				//only if the child lost when it faces the player
				else if (beingHitParticleSystem != null) {
					Vector3 temp;
					temp.x=thisTR.position.x;
					temp.y=thisTR.position.y+1.2f;
					temp.z=hitPoint.z;
					beingHitParticleSystem.transform.position=temp;
					beingHitParticleSystem.Play(true);
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
				}
			}
		}
	}

	//special attack when all parts are destroyed
	public void EnableHitEffectMegaExplosion(int _valueHit){
		// Health is predicted after the hit and parts are destroyed from that value before the
		// damage is applied.
		if (isAlive && enemyActive) {
			//remove health
			int remaningHealth=healthEnemy.GetHealth();
			remaningHealth-=_valueHit;
			//calculate percentage health
			float percentage=(float)remaningHealth/(float)healthEnemy.GetMaxHealth();
			//check to destroy part directly to see more boss effect destroy variety
			CheckPartsToDestroy(totalPartsDestroyed,percentage);

			RemoveHealth(_valueHit);

			if (beingHitParticleSystem!=null) {
				Vector3 temp;
				temp.x=thisTR.position.x;
				temp.y=thisTR.position.y+1.2f;
				temp.z=thisTR.position.z;
				beingHitParticleSystem.transform.position=temp;
				beingHitParticleSystem.Play(true);	
			}
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
		}
	}

	/// <summary>
	/// The case starts at the next unfired threshold and checks all lower ones in order; it uses
	/// the count passed in, not the field PartDestroyed raises, so each threshold is tested at most
	/// once per call and the count tops out at 10.
	/// </summary>
	void CheckPartsToDestroy(int partsDestroyed, float percentageHealth){
		//when health goes low remove children
		switch(partsDestroyed){
		case 0:
			if (percentageHealth<0.9f) {PartDestroyed();}
			if (percentageHealth<0.8f) {PartDestroyed();}
			if (percentageHealth<0.7f) {PartDestroyed();}
			if (percentageHealth<0.6f) {PartDestroyed();}
			if (percentageHealth<0.5f) {PartDestroyed();}
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 1:
			if (percentageHealth<0.8f) {PartDestroyed();}
			if (percentageHealth<0.7f) {PartDestroyed();}
			if (percentageHealth<0.6f) {PartDestroyed();}
			if (percentageHealth<0.5f) {PartDestroyed();}
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 2:
			if (percentageHealth<0.7f) {PartDestroyed();}
			if (percentageHealth<0.6f) {PartDestroyed();}
			if (percentageHealth<0.5f) {PartDestroyed();}
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 3:
			if (percentageHealth<0.6f) {PartDestroyed();}
			if (percentageHealth<0.5f) {PartDestroyed();}
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 4:
			if (percentageHealth<0.5f) {PartDestroyed();}
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 5:
			if (percentageHealth<0.4f) {PartDestroyed();}
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 6:
			if (percentageHealth<0.3f) {PartDestroyed();}
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 7:
			if (percentageHealth<0.2f) {PartDestroyed();}
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 8:
			if (percentageHealth<0.1f) {PartDestroyed();}
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		case 9:
			if (percentageHealth<0.05f){PartDestroyed();}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Every crossed threshold raises the count and sends one event to the subscriber.
	/// </summary>
	void PartDestroyed(){
		totalPartsDestroyed++;
		//check delegate
		if (E_EvntEnemyDead != null) {
			E_EvntEnemyDead ();
		}
	}

	void EnableExplosionForChild(){
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ParticlesAcid,timeToDisableExplosion,thisTR.position,Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}

	/// <summary>
	/// The acid particles and boss sound play at once; the two explosion groups follow at 0.2 s and
	/// 0.4 s when both effect objects are set.
	/// </summary>
	void EnableExplosionEffect(){
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ParticlesAcid,timeToDisableExplosion,thisTR.position,Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);

		if (explosionEffect2 != null && explosionEffect3 != null) {
			TimerManager.StartTimer(0.2f, EnableFirstGroupExplosion);
			TimerManager.StartTimer(0.4f, EnableSecondGroupExplosion);	
		}
	}

	void EnableFirstGroupExplosion(){
		// Six explosions in two rows, 1.5 apart in x, around the segment's position at the time
		// the timer fires.
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(1.5f, 0f, 1f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(0f, 0f, 0f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(-1.5f, 0f, 1f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(1.5f, 0f, 0f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(0f, 0f, 0f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(-1.5f, 0f, 0f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
	}

	void EnableSecondGroupExplosion(){
		// Six more explosions further back in z; 0.3 s later, about 0.7 s after death, the segment
		// is moved off-screen.
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(1.5f, 0f, -1.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(0f, 0f, -1.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(-1.5f, 0f, -1.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(1.5f, 0f, -2.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(0f, 0f, -2.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		ExplosionsManager.instance.EnableExplosion (_typeExplosion.ExplosionSpritesNoText,timeToDisableExplosion,thisTR.position+new Vector3(-1.5f, 0f, -2.6f),Vector3.zero,RootGameManager.instance.defaultSpeedForStaticObjects,false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);

		//remove to pause screen because some objects are out of the pause screen
		TimerManager.StartTimer(0.3f, RemoveDeadEnemyFromScreen);
	}

	public void RecalculateColliderBounds(){
		// A negative distance, with the segment left of the player, falls into the first tier.
		float distance = thisTR.position.x - thePlayer.GetPlayerPosition().x;
		//configure different values depending on distance
		float offsetX=0;
		//use same grid distance of the laser
		if (distance<=8.5f) {
			offsetX=0.25f;
		}else if(distance<=11.5f){
			offsetX=0.35f;
		}else if(distance<=16.5f){
			offsetX=0.4f;
		}else if(distance<=22.5f){
			offsetX=0.5f;
		}else if(distance<=25.5f){
			offsetX=0.6f;
		}else{
			offsetX=0.7f;
		}

		//get center Transform
		hitBox.position=new Vector3(thisTR.position.x-((thePlayer.GetPlayerPosition().y-thisTR.position.y)*offsetX),
									thePlayer.GetPlayerPosition().y,
									thisTR.position.z);
	}

	/// <summary>
	/// Parks only the hitbox; the segment itself keeps its position.
	/// </summary>
	public void HideCollider(){
		//hide in extreme position
		hitBox.position=new Vector3(-3000f,-2000f,-2000f);
	}
}
