using UnityEngine;

/// <summary>
/// Stationary semi-boss with one Health. Its four tentacles drop off at 80, 60, 40 and 20 percent
/// health. It starts being updated once the camera brings it into view, and it fires only while
/// inside a vertical band of the viewport.
/// </summary>
public class EnemyAngryPodSemiBoss : BaseEnemy
{
	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;

	//Pod Parts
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

	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;

	public Renderer hitPartRenderer;
	public Transform hitBox;

	public Animation explosionAnimation;

	private Health healthEnemy;

	private float nextShot;

	public bool enemyIsActive;

	public float timeToDisableExplosion = 0.8f;

	public float fireRate = 1.0f;

	public float animationTentacleExplosionSpeed = 0.55f;

	public Color colorhits = new Color(1f, 0.6f, 0f, 1f);
	public float hitTime = 0.1f;

	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();

	private Quaternion rotateShootingPoint = Quaternion.identity;

	private int totalPartsDestroyed;

	private bool hasBeenHit;

	public override void Awake()
	{
		//Set base values
		base.Awake ();

		//Health
		healthEnemy = GetComponent<Health> ();
	}

	public override void Start()
	{
		//Set initial state
		enemyIsActive = false;

		//Set base values
		base.Start ();
		
		//Set material blocks
		materialProperty.AddColor (tagID, colorhits);
		materialPropertyWhite.AddColor (tagID, Color.white);
		
		//Set Delegate death on BaseEnemy
		
		if (healthEnemy != null)
			healthEnemy.setDelegateNoHealth (EnemyIsDead);

		//Set speed and hide all tentacle explosion animations
		if (explosionTenctacleAnimation1 != null)
		{
			explosionTenctacleAnimation1["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation1.gameObject.SetActive(false);
			
			explosionTenctacleAnimation2["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation2.gameObject.SetActive(false);
			
			explosionTenctacleAnimation3["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation3.gameObject.SetActive(false);
			
			explosionTenctacleAnimation4["Take 001"].speed = animationTentacleExplosionSpeed;
			explosionTenctacleAnimation4.gameObject.SetActive(false);
		}

		//Disable pod destroyed
		if (bodyBroken != null)
			bodyBroken.SetActive (false);

		//Set explosion speed and hide it
		explosionAnimation ["Take 001"].speed = animationTentacleExplosionSpeed;
		explosionAnimation.gameObject.SetActive (false);

		//Disable enemy if dialog is in session
		RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
	}

	private void OnDestroy()
	{
		//Disable enemy if dialog is in session
		if (RootGameManager.instance != null)
			RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;

		//Set null variables
		materialProperty = null;
		materialPropertyWhite = null;
		
		//Set Delegate death on BaseEnemy
		if (healthEnemy != null)
			healthEnemy.setDelegateNoHealth (null);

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

	public override void RestartEnemy()
	{
		//Restart values on base component
		base.RestartEnemy ();

		//Restart health
		if (healthEnemy != null)
			healthEnemy.RestoreHealth ();

		//Restart state
		RestoreEnemyForNextWave ();
		// Keeps the pod inactive until CalculatePositionToActivateEnemy sees it on screen.
		isAlive = false;

		nextShot = 0;
	}

	//Pause enemy on dialogs
	private void PauseEnemyOnDialogs (bool theValue)
	{
		//Disable/enable main thread process
		enemyIsActive = !theValue;

	}

	//Enemy dead
	private void EnemyIsDead()
	{
		//Score
		wasKilled = true;
		
		// Score is sent before the pod is removed.
		DelegateSendScoreEnemyDead();
		
		//Explosion and broken body
		EnableDeathEffect ();
		
		//Return the enemy to the pool
		RemoveDeadEnemy ();
	}

	public override void RemoveDeadEnemy()
	{
		//Set state
		isAlive = false;

		//Disable renderer
		renderMesh.gameObject.SetActive (false);

		//Enable pod broken model
		if (bodyBroken != null)
			bodyBroken.SetActive (true);

		//Start animation explosion
		explosionAnimation.gameObject.SetActive (true);
		explosionAnimation.Play ();

		//Disable enemy
		SetDeadEnemy ();

		// Parks the hit box far away. CheckBulletCollision does not test isAlive, so this is what
		// stops it matching bullets.
		hitBox.position = new Vector3 (-3000, -3000, -2000);
	}
	
	private void RestoreEnemyForNextWave()
	{
		//Move the pod outside the camera view
		hitBox.position = new Vector3 (-3000, -3000, -2000);
		isAlive = false;

		hasBeenHit = false;

		//Parts destroyed is 0
		totalPartsDestroyed = 0;

		//Health restore
		healthEnemy.RestoreHealth ();
	}

	//Remove live from enemy
	private void RemoveHealth(int _valueHit)
	{
		if (healthEnemy != null)
		{
			//Remove Health
			healthEnemy.RemoveHealth (_valueHit);

		}
	}

	/// <summary>
	/// This overload only removes health. No tentacle, colour or sound effects play.
	/// </summary>
	public override void EnableHitEffect (int _valueHit)
	{
		if (isAlive) 
		{
			//Remove healt
			RemoveHealth (_valueHit);
			
		}
	}

	public override void EnableHitEffect (int _valueHit, Vector3 pos, _BulletTypes bulletType)
	{
		if (isAlive) 
		{
			//Remove healt
			if (healthEnemy != null) 
			{
				//Remove healt
				RemoveHealth (_valueHit);
				
				//Hit effect
				float currentHealth = (float)healthEnemy.GetHealth ();
				float maxHealth = (float)healthEnemy.GetMaxHealth ();
				// If max health is zero, percent is infinite or NaN, every threshold test fails,
				// and no tentacle drops.
				float percent = currentHealth / maxHealth;
				
				//Enable explosion animations

				if (percent < 0.80f && totalPartsDestroyed == 0) 
				{
					totalPartsDestroyed = 1;
					tentacle1.SetActive(false);
					
					PlayExplosionAnimation(pos, 1);
					
				} else if (percent < 0.60f && totalPartsDestroyed == 1) 
				{
					totalPartsDestroyed = 2;
					tentacle2.SetActive(false);
					
					PlayExplosionAnimation(pos, 2);
					
				} else if (percent < 0.40f && totalPartsDestroyed == 2) 
				{
					totalPartsDestroyed = 3;
					tentacle3.SetActive(false);
					
					PlayExplosionAnimation(pos, 3);
					
				} else if (percent < 0.20f && totalPartsDestroyed == 3) 
				{
					totalPartsDestroyed = 4;
					tentacle4.SetActive(false);
					
					PlayExplosionAnimation(pos, 4);
				}

				if (healthEnemy.GetHealth () <= 0) 
				{
					//Sound
					SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
				}
				else
				{
					if (bulletType == _BulletTypes._missileBullet)
					{
						//Sound
						SoundManager.instance.PlaySound (SoundsGame.instance.soundExplosionPlayerMissile);
						
						//Enable explosion
						ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y + 2.4f, tr.position.z), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
					}
					
					if (!hasBeenHit)
					{
						hasBeenHit = true;
						
						//Set hit effect
						hitPartRenderer.SetPropertyBlock(materialProperty);
						
						//Enable timer
						TimerManager.StartTimer (hitTime, ResetHitColor);
						
						//Sound
						SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyHitOrganic2);
					}
				}
			}
		}
	}

	//Reset color effects
	private void ResetHitColor()
	{
		hasBeenHit = false;
		
		//Restore no hit effect
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
	}

	//Death Effect
	private void EnableDeathEffect()
	{
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y + 2.4f, tr.position.z), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundExplosionEnemyBoss);

		//Activate body broken
		if (bodyBroken != null)
			bodyBroken.SetActive (true);
	}

	//Play the framgent animation of the pod semiboss
	private void PlayExplosionAnimation(Vector3 pos, int piece)
	{
		switch (piece) 
		{
		case 1:
			explosionTenctacleAnimation1.transform.position = pos;
			explosionTenctacleAnimation1.gameObject.SetActive(true);
			explosionTenctacleAnimation1.Play();
			break;
			
		case 2:
			explosionTenctacleAnimation2.transform.position = pos;
			explosionTenctacleAnimation2.gameObject.SetActive(true);
			explosionTenctacleAnimation2.Play();
			break;
			
		case 3:
			explosionTenctacleAnimation3.transform.position = pos;
			explosionTenctacleAnimation3.gameObject.SetActive(true);
			explosionTenctacleAnimation3.Play();
			break;
			
		case 4:
			explosionTenctacleAnimation4.transform.position = pos;
			explosionTenctacleAnimation4.gameObject.SetActive(true);
			explosionTenctacleAnimation4.Play();
			break;
			
		default:
			break;
		}
	}
	
	//Shoot process
	private void ShootingPodProcess()
	{
		//Shoot
		if (primaryShoot.CanShoot())
		{
			//Set shooting point and pos
			primaryShoot.SetShootValues(ShootingPoint, null, RootGameManager.instance.defaultSpeedForStaticObjects);
			
			//Set shooting
			if (isAlive)
				primaryShoot.ShootProcess ();
		}
	}

	//Handle shoot activity
	public override void HandleE_EvntPrimaryShootFired ()
	{
		//Show muzzleflash effect
		if (maxQualitySettings && muzzleFlash != null) 
		{
			muzzleFlash.ActiveMuzzleFlash();
		}
		
		//Sound
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyShoot1);
	}

	//Update
	public override void UpdateEnemy ()
	{
		//Check if enemy is active
		if (!gameInPause)
		{
			if (enemyIsActive && isAlive)
			{
				//Check if enemy can fire
				if(Time.time >= nextShot)
				{
					// nextShot advances even when the pod is off the band, so the visibility check
					// runs at most once per fireRate seconds.
					nextShot = Time.time + fireRate;
					
					//Check if enemy is visible to player (on screen)
					Vector3 screenPos = the3DCamera.WorldToViewportPoint(tr.position);
					// Fires only while the pod is between 25% and 95% of viewport height.
					if(screenPos.y > 0.25f && screenPos.y < 0.95f)
					{
						ShootingPodProcess();
					}
				}
				
				// The hit box is moved every fourth frame only.
				int modValue = Time.frameCount % 4;
				if (modValue == 0)
					RecalculateColliderBounds ();
				
				//Calculate the position of the gun to aim at the player (positionX, rotationY)
				//Just calculate the rotation of the tip of the pod using lookrotation from the tip of the tentacles
				Vector3 lookPlayer = thePlayer.transform.position - ShootingPoint.position;
				lookPlayer.y = Mathf.Clamp(lookPlayer.y, 0.0f, 45.0f);
				rotateShootingPoint = Quaternion.LookRotation(lookPlayer);
				
				//Pod gun look at player
				turretGun.rotation = Quaternion.LookRotation (thePlayer.transform.position - turretGun.position);
			}
		}
	}

	//Check bullet collision
	public override int CheckBulletCollision (Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
	{
		bulletPos.y = 0.0f;
		Vector3 myPos = new Vector3 (hitBox.position.x, 0.0f,hitBox.position.z);
		Vector3 sub = bulletPos - myPos;
		
		if (sub.sqrMagnitude < sqrDetectionRadius) 
		{
			EnableHitEffect (hitValue, bulletPos, bulletType);
			
			return 1;
		}
		
		return 0;
	}

	//Check bullet collision
	public override int CheckBulletCollisionNohitBox (Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
	{
		bulletPos.y = 0.0f;
		Vector3 myPos = new Vector3 (tr.position.x, 0.0f,tr.position.z);
		Vector3 sub = bulletPos - myPos;
		
		if (sub.sqrMagnitude < sqrDetectionRadius) 
		{
			EnableHitEffect (hitValue, bulletPos, bulletType);
			
			return 1;
		}
		
		return 0;
	}
	
	//Calculate collider bounds to match with the pod tip
	private void RecalculateColliderBounds()
	{
		float distance = tr.position.x - thePlayer.GetPlayerPosition ().x;
		
		float correctionValue = 0.0f;
		
		// A pod behind the player gives a negative distance and falls into the 0.6 band.
		if (distance <= 8.5f) 
		{
			correctionValue = 0.6f;
			
		} else if (distance <= 11.5f) 
		{
			correctionValue = 0.8f;
			
		} else if (distance <= 16.5f) 
		{
			correctionValue = 0.9f;
			
		} else if (distance <= 22.5f) 
		{
			correctionValue = 1.0f;
			
		} else if (distance <= 25.5f) 
		{
			correctionValue = 1.1f;
			
		} else
		{
			correctionValue = 1.2f;
		}
		
		//Calculate position of collider bullet to match tip
		hitBox.position = new Vector3 (tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y ) * correctionValue, 0.0f, tr.position.z);
	}

	//Activate the enemy and set its position
	private void ActivateThisGroundEnemy()
	{
		// The guard stops a live pod from being reset if activation runs twice.
		if (!isAlive) 
		{
			//Restart basic parameters
			hasBeenHit = false;
			totalPartsDestroyed = 0;
			healthEnemy.RestoreHealth();
			
			wasKilled = false;
			isAlive = true;
			
			//Parts to activate
			if (bodyBroken != null)
				bodyBroken.SetActive(false);
			
			tentacle1.SetActive(true);
			tentacle2.SetActive(true);
			tentacle3.SetActive(true);
			tentacle4.SetActive(true);
			
			//Disable explosion
			explosionAnimation.gameObject.SetActive(false);
			
			if (explosionTenctacleAnimation1 != null)
			{
				explosionTenctacleAnimation1.gameObject.SetActive(false);
				explosionTenctacleAnimation1.Stop();
				
				explosionTenctacleAnimation2.gameObject.SetActive(false);
				explosionTenctacleAnimation2.Stop();
				
				explosionTenctacleAnimation3.gameObject.SetActive(false);
				explosionTenctacleAnimation3.Stop();
				
				explosionTenctacleAnimation4.gameObject.SetActive(false);
				explosionTenctacleAnimation4.Stop();
			}

			turretGun.rotation = Quaternion.LookRotation(thePlayer.transform.position - turretGun.position);
		}
	}
	
	public override void SetEnemyPosition()
	{
		// RestartEnemy leaves isAlive false, which ActivateThisGroundEnemy requires.
		RestartEnemy ();
		
		nextShot = 0;

		//Set position and rotation
		tr.position = initialPosition;
		
		Vector3 lookDir = thePlayer.transform.position - tr.position;
		lookDir.y = 0.0f;
		Quaternion rotDir = Quaternion.LookRotation(lookDir);
		tr.rotation = rotDir;

		//Disable body broken
		if (bodyBroken != null)
			bodyBroken.SetActive(false);
		
		//Activate renderer
		renderMesh.gameObject.SetActive (true);
		
		explosionAnimation.gameObject.SetActive (false);

		if (rotateToPlaceHolderPoint) 
		{
			//Set default rotation (local)
			tr.localRotation = initialRotation;
			
		}

		//Check if enemy is in camera to activate it
		InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}

	//Respawn when cameras crosses the level and enemy is in the envirioment
	public void SpawnOnlyBrokenPod()
	{
		//Set position and rotation
		tr.position = initialPosition;

		//Pod looks at player
		Vector3 lookDir = thePlayer.transform.position - tr.position;
		lookDir.y = 0.0f;
		Quaternion rotDir = Quaternion.LookRotation(lookDir);
		tr.rotation = rotDir;

		//Set dead state
		isAlive = false;

		//Activate renderer
		renderMesh.gameObject.SetActive (true);

		//Disable explosion
		explosionAnimation.gameObject.SetActive (false);

		//Active body broken and disable rest of the pod
		if (bodyBroken != null)
		{
			// With a broken model, the intact mesh is hidden. Without one, the intact mesh stays
			// visible but dead.
			bodyBroken.SetActive (true);
			renderMesh.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Intentionally empty. Activation comes from the camera poll started in SetEnemyPosition.
	/// </summary>
	public override void ActivateEnemy()
	{

	}

	//Calculate is camera view the enemy position is inside
	private void CalculatePositionToActivateEnemy()
	{
		Vector3 screenPos = the3DCamera.WorldToViewportPoint(tr.position);
		// Activates once the pod is below 97% of viewport height. The poll is then cancelled, so
		// it fires once.
		if(screenPos.y < 0.97f)
		{
			ActivateThisGroundEnemy();
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}
}
