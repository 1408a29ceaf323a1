/*
 * Drives the player ship: movement through PlayerControls, automatic firing on cooldowns, power-up
 * pickup, damage, death, respawn and game over, and it reports each change through its Action
 * events. Awake caches components and subscribes to pause. Start builds PlayerControls and wires
 * the joystick buttons. SetMainCameraForPlayer must run before any shot, because it fetches the
 * bullet manager and chooses between a kinematic and a physics body. Update runs the ship logic
 * for kinematic bodies and FixedUpdate runs it for physics bodies, so only one of them acts in a
 * given mode. Effects that end later (hit flash, shield, fire-rate power-ups, respawn) are
 * scheduled as TimerManager callbacks, and the flags isDead, isLevelIntro, gameInPause and
 * weAreHit gate firing and damage.
 */
using UnityEngine;
using System;

public class PlayerManager : MonoBehaviour {
	/// <summary>
	/// Seconds the hit effect lasts; weAreHit blocks further damage for that long. Acid hits use
	/// 4.1 times this, so 0.15 gives 0.615 s.
	/// </summary>
	public float hitTime = 0.15f;
	public float decreaseSpeedSlowFirePowerup = 0.15f;
	/// <summary>
	/// rapidFire subtracts this from fireRateMachineGun, so 0.2 becomes 0.1 seconds between shots.
	/// </summary>
	public float increaseSpeedFastFirePowerup = 0.1f;
	/// <summary>
	/// Health added by the restoreHealth bonus through Health.AddHealthLimitedTo100.
	/// </summary>
	public int healthRestorePowerup = 20;
	/// <summary>
	/// Seconds between automatic machine-gun shots in non-iCade modes; power-ups change it at
	/// runtime.
	/// </summary>
	public float fireRateMachineGun = 0.2f;
	public float fireRateMissile = 1.2f;
	/// <summary>
	/// Seconds between shots fired with the iCade fire button.
	/// </summary>
	public float fireRateMachineGunWithJoystick = 0.15f;
	public float animationSpeed = 0.85f;
	public Transform TurretGun;
	public MuzzleFlash muzzleFlash1;
	public MuzzleFlash muzzleFlash2;
	public MuzzleFlash muzzleFlash3;
	public MuzzleFlash muzzleFlash4;
	public MuzzleFlash muzzleFlash5;
	/// <summary>
	/// Passed unchanged to PlayerControls.InitControls.
	/// </summary>
	public Vector2 LeftRightRotationLimit;
	public ParticleSystem beingHitParticleSystem;
	public ParticleSystem shieldParticleSystem;
	public ParticleSystem deathParticleSystem;
	public ParticleSystem acidParticleSystem;
	public ParticleSystem acidSubParticleSystem;
	public Transform childMesh;
	public Animation explosionAnimation;
	public ExplosionEffect explosionDeadEffect;
	//player veariables
	private GameObject _go;
	private Transform tr;
	private Rigidbody rb;
	private BulletRootManager bulletManager;
	private Health health;
	//transformation vectors
	private Vector3 initPosition;
	//others
	private int currentSecondaryWeaponPower = 0;
	/// <summary>
	/// Acts as a flag: 1 lets ShootMissile fire and 0 blocks it.
	/// </summary>
	private int currentMissilePower = 0;
	private _BulletTypes typeOfWeapon = _BulletTypes._machineGun;
	/// <summary>
	/// Machine-gun level, from 1 up to maxPrimaryWeaponPower; it also picks which muzzle flashes
	/// play.
	/// </summary>
	private int currentWeaponPower = 1;
	private int maxPrimaryWeaponPower = 4;
	private int maxSecondaryWeaponPower = 2;
	//state
	private bool isDead = false;
	/// <summary>
	/// True from a hit until DisableHitEffect runs, and from death until respawn; while true,
	/// damage is ignored.
	/// </summary>
	private bool weAreHit = false;
	/// <summary>
	/// Starts true, which blocks firing, damage and mega bombs until DeActivateIntroDelayed clears
	/// it.
	/// </summary>
	private bool isLevelIntro = true;
	private bool shieldIsActive = false;
	private bool gameInPause = false;
	/// <summary>
	/// Muzzle flashes play only when this is true, which happens when qualityValue is 1.
	/// </summary>
	private bool maxQualitySettings = false;
	//time related
	private float nextShot;
	private float nextShotMissile;
	/// <summary>
	/// Copies of the inspector fire rates, taken in Start, so that RestoreShootingSpeed can undo
	/// power-ups.
	/// </summary>
	private float initialfireRate;
	private float initialFireRateJoystick;
	/// <summary>
	/// Set false by a joystick mega bomb, which blocks the next one until SetMegaBombEffectFinished
	/// is called.
	/// </summary>
	private bool megaBombEffectFinished = true;
	//player events
	public Action<float, bool> E_EvntPlayerDamaged;
	public Action E_EvntPlayerIsDead;
	public Action E_EvntPlayerGameOver;
	public Action E_EvntPlayerAddedBomb;
	public Action<BonusType> E_EvntPlayerGotPowerUp;
	public Action E_EvntPlayerPowerUpDoubleScoreDisabled;
	public Action E_EvntPlayerUsedSpecialAttack;
	public Action E_EvntPlayerHasMissiles, E_EvntPlayerHasNOMissiles;
	//playable model controls
	private PlayerControls playerControls;
	//INSPECTOR GETTERS
	public int lives{get; private set;}
	public int megaBombs{get; private set;}
	//PUBLIC GETTERS FOR OTHER CLASSES
	public GameObject GetPlayerGameobject(){return _go;}
	public Vector3 GetPlayerPosition(){return tr.position;}
	public void SetPlayerPosition(Vector3 newPosition){tr.position = newPosition;}
	public bool GetPlayerDead(){return isDead;}
	public int GetCurrentWeaponPower(){return currentWeaponPower;}
	public int GetCurrentSecondaryWeaponPower(){return currentSecondaryWeaponPower;}
	public _BulletTypes GetCurrentWeapon(){return typeOfWeapon;}
	public void SetMegaBombEffectFinished(){megaBombEffectFinished = true;}
	void Awake()
	{
		_go = gameObject;
		tr = transform;
		// Caches the legacy rigidbody component property.
		rb = rigidbody;
		lives = 2;//initial lives to distribute on start
		megaBombs = 1;//initial megabombs to distribute on start
		// Unsubscribed again in OnDestroy.
		RootGameManager.instance.E_EventGamePaused += SetGameInPause;
		health = GetComponent<Health>();
	}
	// Use this for initialization
	void Start ()
	{
		initialfireRate = fireRateMachineGun;
		initialFireRateJoystick = fireRateMachineGunWithJoystick;
		// Stays non-kinematic until SetMainCameraForPlayer sets the final mode.
		rb.isKinematic = false;
		playerControls = new PlayerControls();
		playerControls.InitControls(tr, rb, childMesh, LeftRightRotationLimit);
		playerControls.E_EvntPlayerFireButton += ShootJoystick;
		playerControls.E_EvntPlayerMegaBombButton += UseMegaBombWithJoystick;
		if(RootGameManager.instance._controls == ControlType.iCade){
			playerControls.InitIcadeControls();
		}
		deathParticleSystem.Stop();
		shieldParticleSystem.Stop();
		beingHitParticleSystem.Stop();
		acidParticleSystem.Stop();
		acidSubParticleSystem.Stop();
		// Sets the playback speed of the explosion clip before the object is hidden.
		explosionAnimation["Take 001"].speed = animationSpeed;
		explosionAnimation.gameObject.SetActive(false);
	}
	void OnDestroy()
	{
		// Both RootGameManager checks avoid dereferencing a manager that is already gone at
		// teardown.
		if(RootGameManager.instance!=null){
			RootGameManager.instance.E_EventGamePaused -= SetGameInPause;
		}
		TurretGun = null;
		muzzleFlash1 = null;
		muzzleFlash2 = null;
		muzzleFlash3 = null;
		muzzleFlash4 = null;
		muzzleFlash5 = null;
		if(RootGameManager.instance != null && RootGameManager.instance._controls == ControlType.iCade)
			playerControls.StopIcadeControls();
		playerControls.E_EvntPlayerFireButton -= ShootJoystick;
		playerControls.E_EvntPlayerMegaBombButton -= UseMegaBombWithJoystick;
		playerControls = null;
		beingHitParticleSystem = null;
		shieldParticleSystem = null;
		deathParticleSystem = null;
		childMesh = null;
		bulletManager = null;
		health = null;
		tr = null;
		rb = null;
	}
	void SetGameInPause(bool theValue){
		gameInPause = theValue;
	}
	public void SetMainCameraForPlayer(GameObject cameraGO){
		// Shoot and ShootMissile use bulletManager, so firing is only possible after this call.
		bulletManager = RootGameManager.instance.bulletManagerGlobal;
		playerControls.SetCamera(cameraGO.GetComponent<Camera>());
		// Only GravityBased uses a physics body; every other mode is kinematic, which decides
		// whether Update or FixedUpdate runs the ship logic.
		switch(RootGameManager.instance._controls){
		case ControlType.GravityBased:
			rb.isKinematic = false;
			break;
		default: rb.isKinematic = true;
			break;
		}
		if(RootGameManager.instance.qualityValue == 1)
			maxQualitySettings = true;
		deathParticleSystem.Stop();
		shieldParticleSystem.Stop();
		beingHitParticleSystem.Stop();
		acidParticleSystem.Stop();
		acidSubParticleSystem.Stop();
	}
	public void ActivateIntro(){
		// Velocity is only written on a physics body, here and in the other resets.
		if(!rb.isKinematic)
		rb.velocity = Vector3.zero;
		playerControls.SetShipDirection(enumShipDirection.None);
		playerControls.SetInMovement(false);
		isLevelIntro = true;
	}
	public void ResetRotation(){
		tr.localRotation = Quaternion.identity;
	}
	public void DeActivateIntro(){
		// The intro ends 0.1 s later, through a timer callback.
		TimerManager.StartTimer(0.1f, DeActivateIntroDelayed);
	}
	void DeActivateIntroDelayed(){
		if(!rb.isKinematic)
		rb.velocity = Vector3.zero;
		playerControls.SetShipDirection(enumShipDirection.None);
		playerControls.SetInMovement(false);
		// Clears the isDead that RestartLevel sets, so the ship can act again.
		isDead = false;
		isLevelIntro = false;
	}
	public void SetInitialPosition(Vector3 iniPosition){
		if(!rb.isKinematic)
		rb.velocity = Vector3.zero;
		initPosition = iniPosition;
		playerControls.SetLastTouch(initPosition);
	}
	public void RestartLevel(){
		DisableAllPowers();
		// Parks the ship far away and leaves isDead true until DeActivateIntro runs.
		tr.position = new Vector3(-4500f, -3000f, -3500f);
		childMesh.localPosition = Vector3.zero;
		childMesh.localRotation = Quaternion.identity;
		megaBombEffectFinished = true;
		shieldIsActive = false;
		shieldParticleSystem.Stop();
		beingHitParticleSystem.Stop();
		acidParticleSystem.Stop();
		acidSubParticleSystem.Stop();
		playerControls.SetShipDirection(enumShipDirection.None);
		currentWeaponPower = 1;
		currentMissilePower = 0;
		currentSecondaryWeaponPower = 0;
		typeOfWeapon = _BulletTypes._machineGun;
		isLevelIntro = true;
		playerControls.SetInMovement(false);
		playerControls.SetFingerID(-1);
		// Resets lives and bombs to their start values, as Awake does.
		lives = 2;//initial lives to distribute on start
		megaBombs = 1;//initial megabombs to distribute on start
		health.RestoreHealth();
		isDead = true;
		weAreHit = false;
		if(!rb.isKinematic)
		rb.velocity = Vector3.zero;
		explosionAnimation.gameObject.SetActive(false);
		explosionAnimation.Stop();
	}
	public void RestartHealthOnNewLevel(){
		health.RestoreHealth();
	}
	void IncreaseShootingSpeed(float _value){
		// The joystick rate is set to a fixed 0.05 rather than reduced. rapidFire calls
		// RestoreShootingSpeed first, so repeated pickups do not stack.
		fireRateMachineGun -= _value;
		fireRateMachineGunWithJoystick = 0.05f;
	}
	void DecreaseShootingSpeed(float _value){
		// slowFire has no restore before it, so each pickup adds again: two pickups take 0.2 to
		// 0.5 until DisablePowerBullets restores the rates.
		fireRateMachineGun += _value;
		fireRateMachineGunWithJoystick += _value;
	}
	void RestoreShootingSpeed(){
		fireRateMachineGun = initialfireRate;
		fireRateMachineGunWithJoystick = initialFireRateJoystick;
	}
	void ActivateMuzzleFlash(){
		// Flashes by machine-gun level: 1 uses flash 1, 2 uses flashes 2 and 3, 3 uses flashes 1
		// to 3, 4 uses flashes 4 and 5. Both 3-way types use flash 1.
		if(maxQualitySettings){
			if(typeOfWeapon == _BulletTypes._machineGun){
				switch(currentWeaponPower){
					case 1:
						muzzleFlash1.ActiveMuzzleFlash();
						break;
					case 2:
						muzzleFlash2.ActiveMuzzleFlash();
						muzzleFlash3.ActiveMuzzleFlash();
						break;
					case 3:
						muzzleFlash1.ActiveMuzzleFlash();
						muzzleFlash2.ActiveMuzzleFlash();
						muzzleFlash3.ActiveMuzzleFlash();
						break;
					case 4:
						muzzleFlash4.ActiveMuzzleFlash();
						muzzleFlash5.ActiveMuzzleFlash();
						break;
					default: break;
				}
			}else if(typeOfWeapon == _BulletTypes._3wayPlayer || typeOfWeapon == _BulletTypes._3wayPlayer1){
				muzzleFlash1.ActiveMuzzleFlash();
			}
		}
	}
	public void ShootJoystick(){
		if(!isDead){
			if(!isLevelIntro){
				if(!gameInPause){
					float rangeTimeToFire = Time.time - nextShot;
					// Only iCade fires through the button; other modes fire automatically in the
					// ship logic.
					if(RootGameManager.instance._controls == ControlType.iCade){
						if(rangeTimeToFire >= fireRateMachineGunWithJoystick){
							nextShot = Time.time;
							Shoot();
						}
					}
				}
			}
		}
	}
	public void Shoot(){
		// A physics body moving right faster than 1.5 fires at speed 2.5; slower or kinematic
		// ships fire at 2.
		float bulletSpeed = 2.5f;
		if(!rb.isKinematic){
			if(rb.velocity.x > 1.5f){
				bulletSpeed = 2.5f;
			}else{
				bulletSpeed = 2f;
			}
		}else{
			bulletSpeed = 2f;
		}
		if(typeOfWeapon == _BulletTypes._machineGun){
			// Sound and flash play only when StartShoot returns true.
			if(bulletManager.StartShoot(TurretGun.position, TurretGun, bulletSpeed, currentWeaponPower, typeOfWeapon)){
				ActivateMuzzleFlash();
				SoundManager.instance.PlaySound(SoundsGame.instance.soundPlayerFire);
			}
		}else if(typeOfWeapon == _BulletTypes._3wayPlayer || typeOfWeapon == _BulletTypes._3wayPlayer1){
			// 3-way shots pass the secondary level instead of the machine-gun level.
			if(bulletManager.StartShoot(TurretGun.position, TurretGun, bulletSpeed, currentSecondaryWeaponPower, typeOfWeapon)){
				ActivateMuzzleFlash();
				SoundManager.instance.PlaySound(SoundsGame.instance.soundPlayerFire3Way);
			}
		}
	}
	public void ShootMissile(){
		// Missiles fire only after a weapon has been maxed, which sets currentMissilePower to 1.
		if(currentMissilePower >= 1){
			if(bulletManager.StartShootMissile(TurretGun.position, TurretGun.rotation, 1f)){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundPlayerMissile);
			}
		}
	}
	void Update()
	{
		ShipLogicForRestOfControls();
	}
	void FixedUpdate()
	{
		ShipLogicForKinematicControls();
	}
	void ShipLogicForKinematicControls()
	{
		//KINEMATIC CONTROLS LOGIC
		if(!rb.isKinematic){
			if(!isDead){
				if(!isLevelIntro){
					if(!gameInPause){
						//update player movement
						playerControls.UpdateMovements(initPosition);
						playerControls.UpdateMovementRigidBody();
						//time to fire control
						float rangeTimeToFire = Time.time - nextShot;
						// Auto-fire: a shot whenever at least fireRateMachineGun seconds have
						// passed since the last one.
						if(RootGameManager.instance._controls != ControlType.iCade){
							if(rangeTimeToFire >= fireRateMachineGun){
								nextShot = Time.time;
								Shoot();
							}
						}
						// A missile cooldown is tried every 1.2 s; if currentMissilePower is 0,
						// the attempt fires nothing but still resets the timer.
						rangeTimeToFire = Time.time - nextShotMissile;
						if(rangeTimeToFire >= fireRateMissile){
							nextShotMissile = Time.time;
							ShootMissile();
						}
					}
				}
			}
			//inertia control when give up control of the player
			if(!playerControls.GetIsInMovement()){
				if(!isDead){
					rb.velocity = Vector3.Lerp(rb.velocity, Vector3.zero, (2.35f*Time.fixedDeltaTime));
				}
			}
			//rotation inertia control for when we give up direction of the player
			if(!isDead){
				// Eases the mesh tilt back to level when no direction is held.
				if(playerControls.GetShipDirection() == enumShipDirection.None){
					childMesh.localRotation = Quaternion.Lerp(childMesh.localRotation, Quaternion.identity, 7f*Time.deltaTime);
				}
			}
		}
	}
	void ShipLogicForRestOfControls()
	{
		//KINEMATIC/TOUCH/TILT/ICADE CONTROLS LOGIC
		if(rb.isKinematic){
			if(!isDead){
				if(!isLevelIntro){
					if(!gameInPause){
						//update player movement
						playerControls.UpdateMovements(initPosition);
						//time to fire control
						float rangeTimeToFire = Time.time - nextShot;
						if(RootGameManager.instance._controls != ControlType.iCade){
							if(rangeTimeToFire >= fireRateMachineGun){
								nextShot = Time.time;
								Shoot();
							}
						}
						rangeTimeToFire = Time.time - nextShotMissile;
						if(rangeTimeToFire >= fireRateMissile){
							nextShotMissile = Time.time;
							ShootMissile();
						}
					}
				}
			}
			//rotation inertia control for when we give up direction of the player
			if(!isDead){
				if(playerControls.GetShipDirection() == enumShipDirection.None){
					childMesh.localRotation = Quaternion.Lerp(childMesh.localRotation, Quaternion.identity, 7f*Time.deltaTime);
				}
			}
		}
	}
	void OnTriggerEnter(Collider other) {
		// Any collider that is not a bonus item deals 20 damage; a bonus that is no longer alive
		// is ignored.
		ItemBonus itemBonus = other.GetComponent<ItemBonus>();
		if(itemBonus != null){
			if(itemBonus.GetIsAlive()){
				SetPowerUp(itemBonus);
			}
		}else{
			//we need to inform the player that has been hit
			EnableHitEffect(20);
		}
	}
	void SetPowerUp(ItemBonus it){
		//item management condition, and assignment of the powers
		it.RemoveItemFromScreen();
		//play audio
		SoundManager.instance.PlaySound(SoundsGame.instance.soundPickUpObject);
		switch(it.GetBonusType()){
			case BonusType.extraLife:
				lives++;
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
			break;
			// The shield ends after the bonus's own timer.
			case BonusType.addShield:
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
				shieldParticleSystem.Play();
				shieldIsActive = true;
				TimerManager.StartTimer(it.GetTimerBonus(), DisablePowerShield);
			break;
			// Forces the machine gun and raises its level by one. A pickup at level 4 grants
			// missiles instead. The event reports changeWeapon, not increaseWeapon.
			case BonusType.increaseWeapon:
				typeOfWeapon = _BulletTypes._machineGun;
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(BonusType.changeWeapon);
				if(currentWeaponPower < maxPrimaryWeaponPower){
					currentWeaponPower++;
					// Raising the level below the maximum removes missiles that were earned
					// earlier.
					if(currentMissilePower == 1){
						currentMissilePower = 0;
						if(E_EvntPlayerHasNOMissiles != null)
							E_EvntPlayerHasNOMissiles();
					}
				}else{
					currentWeaponPower = maxPrimaryWeaponPower;
					currentMissilePower = 1;
					if(E_EvntPlayerHasMissiles != null)
						E_EvntPlayerHasMissiles();
				}
			break;
			case BonusType.changeWeapon:
				// The level goes 0 to 1 for _3wayPlayer and 1 to 2 for _3wayPlayer1; a pickup at
				// level 2 grants missiles.
				if(currentSecondaryWeaponPower < maxSecondaryWeaponPower){
					currentSecondaryWeaponPower++;
					if(E_EvntPlayerGotPowerUp != null)
						E_EvntPlayerGotPowerUp.Invoke(BonusType.changeWeapon);
					typeOfWeapon = (currentSecondaryWeaponPower>1) ? _BulletTypes._3wayPlayer1 : _BulletTypes._3wayPlayer;
					// Only the first step into the 3-way weapon removes missiles.
					if(currentSecondaryWeaponPower == 1){
						if(currentMissilePower == 1){
							currentMissilePower = 0;
							if(E_EvntPlayerHasNOMissiles != null)
								E_EvntPlayerHasNOMissiles();
						}
					}
				}else{
					currentSecondaryWeaponPower = maxSecondaryWeaponPower;
					typeOfWeapon = _BulletTypes._3wayPlayer1;
					if(E_EvntPlayerGotPowerUp != null)
						E_EvntPlayerGotPowerUp.Invoke(BonusType.changeWeapon);
					currentMissilePower = 1;
					if(E_EvntPlayerHasMissiles != null)
						E_EvntPlayerHasMissiles();
				}
			break;
			case BonusType.megaBomb:
				megaBombs++;
				if(E_EvntPlayerAddedBomb != null)
					E_EvntPlayerAddedBomb();
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
			break;
			case BonusType.rapidFire:
				// Restores the rates first, so a second rapidFire does not lower the rate further.
				RestoreShootingSpeed();
				IncreaseShootingSpeed(increaseSpeedFastFirePowerup);
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
				TimerManager.StartTimer(it.GetTimerBonus(), DisablePowerBullets);
			break;
			case BonusType.slowFire:
				DecreaseShootingSpeed(decreaseSpeedSlowFirePowerup);
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
				TimerManager.StartTimer(it.GetTimerBonus(), DisablePowerBullets);
			break;
			case BonusType.restoreHealth:
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
				// The damage event is reused with its flag true to report healing.
				health.AddHealthLimitedTo100(healthRestorePowerup);
				if(E_EvntPlayerDamaged != null)
					E_EvntPlayerDamaged(healthRestorePowerup, true);
			break;
			// Only the end is scheduled here; listeners of E_EvntPlayerGotPowerUp handle the
			// start.
			case BonusType.doubleScore:
				if(E_EvntPlayerGotPowerUp != null)
					E_EvntPlayerGotPowerUp.Invoke(it.GetBonusType());
				TimerManager.StartTimer(it.GetTimerBonus(), DisableDoubleScore);
			break;
		}
	}
	/// <summary>
	/// Decrements, then clamps: with 0 bombs the count goes to -1 and back to 0 with no effect.
	/// Unlike the joystick path, neither megaBombEffectFinished nor pause is checked.
	/// </summary>
	public void UseSpecialAttack(){
		if(!isLevelIntro){
			megaBombs--;
			if(megaBombs < 0){
				megaBombs = 0;
			}else{
				//enable special effect
				megaBombEffectFinished = false;
				SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
				if(E_EvntPlayerUsedSpecialAttack != null)
					E_EvntPlayerUsedSpecialAttack();
				// E_EvntPlayerAddedBomb also fires on use, which signals a changed bomb count.
				if(E_EvntPlayerAddedBomb != null)
					E_EvntPlayerAddedBomb();
			}
		}
	}
	public void UseMegaBombWithJoystick(){
		if(!isLevelIntro){
			if(megaBombEffectFinished){
				if(!gameInPause){
					megaBombs--;
					if(megaBombs < 0){
						megaBombs = 0;
					}else{
						//enable special effect
						megaBombEffectFinished = false;
						SoundManager.instance.PlaySound(SoundsGame.instance.soundMegaBombPlayer);
						if(E_EvntPlayerUsedSpecialAttack != null)
							E_EvntPlayerUsedSpecialAttack();
						if(E_EvntPlayerAddedBomb != null)
							E_EvntPlayerAddedBomb();
					}
				}
			}
		}
	}
	/// <summary>
	/// Ends the immunity window opened by a hit.
	/// </summary>
	void DisableHitEffect(){
		weAreHit = false;
		acidParticleSystem.Stop();
		acidSubParticleSystem.Stop();
		beingHitParticleSystem.Stop();
	}
	/// <summary>
	/// Damage is ignored while dead, in the immunity window, shielded or in the intro.
	/// </summary>
	public void EnableHitEffect(BulletObject bullet){
		if(!isDead){
			if(!weAreHit){
				if(!shieldIsActive){
					if(!isLevelIntro){
						//remove player health
						if(!weAreHit){
							health.RemoveHealth(bullet.damagePerHit);
							if(E_EvntPlayerDamaged != null)
								E_EvntPlayerDamaged(bullet.damagePerHit, false);
						}
						// On death, weAreHit stays true to block further hits, pending power-up
						// timers are stopped, a life is removed and the respawn sequence is
						// scheduled.
						if(health.GetHealth() <= 0){
							weAreHit = true;
							//audio play
							SoundManager.instance.PlaySound(SoundsGame.instance.soundDeadPlayer);
							//i need to destroy timers that i need if the player is dead
							TimerManager.StopTimer(DisableAllPowers);
							TimerManager.StopTimer(DisablePowerBullets);
							TimerManager.StopTimer(DisablePowerShield);
							//destroy all powers from the player, the player loses the shield
							DisableAllPowers();
							isDead = true;
							lives--;
							PlayExplosionOnDead();
							//if the player still has energy, the will restore to the line limit, not to the center
							initPosition = tr.position;
							playerControls.SetLastTouch(initPosition);
						}else{
							if(!weAreHit){
								weAreHit = true;
								//active hit effect
								if(bullet.BulletType == _BulletTypes._acidEnemy){
									acidParticleSystem.Play();
									acidSubParticleSystem.Play();
									TimerManager.StartTimer(hitTime*4.1f, DisableHitEffect);
								}else if(bullet.BulletType == _BulletTypes._greenShip){
									beingHitParticleSystem.Play();
									TimerManager.StartTimer(hitTime, DisableHitEffect);
								}else{
									beingHitParticleSystem.Play();
									TimerManager.StartTimer(hitTime, DisableHitEffect);
								}
								//audio play
								SoundManager.instance.PlaySound(SoundsGame.instance.soundPlayerHit);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Used for trigger collisions; it follows the same rules with the generic hit effect only.
	/// </summary>
	public void EnableHitEffect(int _value){
		if(!isDead){
			if(!weAreHit){
				if(!shieldIsActive){
					if(!isLevelIntro){
						//remove player health
						if(!weAreHit){
							health.RemoveHealth(_value);
							if(E_EvntPlayerDamaged != null)
								E_EvntPlayerDamaged(_value, false);
						}
						if(health.GetHealth() <= 0){
							weAreHit = true;
							//audio play
							SoundManager.instance.PlaySound(SoundsGame.instance.soundDeadPlayer);
							//i need to destroy timers that i need if the player is dead
							TimerManager.StopTimer(DisableAllPowers);
							TimerManager.StopTimer(DisablePowerBullets);
							TimerManager.StopTimer(DisablePowerShield);
							//destroy all powers from the player, the player loses the shield
							DisableAllPowers();
							isDead = true;
							lives--;
							PlayExplosionOnDead();
							//if the player still has energy, the will restore to the line limit, not to the center
							initPosition = tr.position;
							playerControls.SetLastTouch(initPosition);
						}else{
							if(!weAreHit){
								weAreHit = true;
								//active hit effect
								beingHitParticleSystem.Play();
								TimerManager.StartTimer(hitTime, DisableHitEffect);
								//audio play
								SoundManager.instance.PlaySound(SoundsGame.instance.soundPlayerHit);
							}
						}
					}
				}
			}
		}
	}
	void PlayExplosionOnDead(){
		// Hides the mesh by moving it far away. The shield starts at 1.5 s and respawn happens at
		// 2 s, so the shield, which lasts 2 s, ends 1.5 s after respawn.
		childMesh.localPosition = new Vector3(-3000f, -3000f, -3000f);
		explosionDeadEffect.EnableDeathEffect(1f, tr.position, tr.position, 3f, false);
		deathParticleSystem.Play();
		// The method name is given as a string.
		Invoke("PlayExplosionParts", 0.1f);
		TimerManager.StartTimer(2f, RestorePlayerAfterDeath);
		TimerManager.StartTimer(1.5f, ActiveShieldAfterDeath);
	}
	void PlayExplosionParts(){
		explosionAnimation.gameObject.SetActive(true);
		explosionAnimation.Play();
	}
	void RestorePlayerAfterDeath(){
		// lives was already decremented: starting from 2, the first death leaves 1 and respawns,
		// and the second leaves 0 and ends the game.
		if(lives > 0){
			playerControls.SetInMovement(false);
			playerControls.SetShipDirection(enumShipDirection.None);
			playerControls.SetFingerID(-1);
			weAreHit = false;
			currentWeaponPower = 1;
			currentMissilePower = 0;
			currentSecondaryWeaponPower = 0;
			typeOfWeapon = _BulletTypes._machineGun;
			childMesh.localPosition = Vector3.zero;
			health.RestoreHealth();
			tr.position = initPosition;
			tr.localRotation = Quaternion.identity;
			// Zero lets the next cooldown check pass at once.
			nextShot = 0;
			nextShotMissile = 0;
			RestoreShootingSpeed();
			isDead = false;
			if(E_EvntPlayerIsDead != null)
				E_EvntPlayerIsDead();
			explosionAnimation.gameObject.SetActive(false);
			explosionAnimation.Stop();
		}else{
			// Game over leaves the ship dead and parked off-screen; the shield timer scheduled at
			// death still runs.
			isDead = true;
			tr.position = new Vector3(-3000f, -3000f, -4000f);
			if(E_EvntPlayerGameOver != null)
				E_EvntPlayerGameOver();
		}
	}
	public void ActiveShieldAfterDeath(){
		shieldParticleSystem.Play();
		shieldIsActive = true;
		TimerManager.StartTimer(2f, DisablePowerShield);
	}
	/// <summary>
	/// No timer is started here; the shield stays until DeactiveShieldPowerOnCutScenes or another
	/// DisablePowerShield call.
	/// </summary>
	public void ActiveShieldAfterDialogs(){
		shieldParticleSystem.Play();
		shieldIsActive = true;
	}
	public void DeactiveShieldPowerOnCutScenes(){
		TimerManager.StartTimer(1.5f, DisablePowerShield);
	}
	void DisablePowerShield(){
		// OnDestroy nulls this field, so the check covers a call that arrives after that.
		if(shieldParticleSystem != null)
			shieldParticleSystem.Stop();
		shieldIsActive = false;
	}
	void DisablePowerBullets(){
		RestoreShootingSpeed();
	}
	void DisableDoubleScore(){
		if(E_EvntPlayerPowerUpDoubleScoreDisabled != null)
			E_EvntPlayerPowerUpDoubleScoreDisabled();
	}
	/// <summary>
	/// Clears the shield and the fire-rate changes; weapon levels are left unchanged.
	/// </summary>
	void DisableAllPowers(){
		if(shieldParticleSystem != null)
			shieldParticleSystem.Stop();
		shieldIsActive = false;
		RestoreShootingSpeed();
	}
}
