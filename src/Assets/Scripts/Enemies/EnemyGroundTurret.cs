/*
 * A ground turret enemy that stays dormant until the camera brings it into view, then turns toward
 * the player and fires at a fixed interval while alive, active and not paused. SetEnemyPosition
 * resets and places it, then polls its viewport position every 0.02 s until
 * ActivateThisGroundEnemy marks it alive. Bullets are tested against a detached hitBox whose world
 * position UpdateEnemy recomputes every other frame and which is parked at outsideScreen on reset
 * or death. Hits reduce Health and briefly tint both renderers, and Health's no-health callback
 * runs the death effects.
 */
using UnityEngine;

public class EnemyGroundTurret : BaseEnemy
{
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public Transform ShootingPoint;
	public MuzzleFlash muzzleFlash;
	public Transform  turretGun;
	public bool rotateTurretToPlayer = false;
	public Animation animationComponent;
	public AnimationClip idleAnimation;
	public Renderer hitPartRenderer = null;
	public Renderer hitPartTurretRenderer = null;
	public Transform hitBox;

	private Health healthEnemy;
	public float timeToDisableExplosion = 0.8f;
	public float fireRate = 1.0f;
	public float turretRotationSpeed = 50.0f;
	public float idleAnimationSpeed = 1.0f;
	private float nextShot = 0.0f;
	[HideInInspector]
	public bool enemyIsActive = false;
	private bool hasBeenHit = false;
	private Quaternion rotate;
	public Color colorhits = new Color(1,0,0,1);
	public float hitTime = 0.1f;
	MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();

	// Use this for initialization
	public override void Awake ()
	{
		base.Awake();
		healthEnemy = GetComponent<Health>();
	}

	public override void Start () 
	{
		// idleAnimation must be a clip held by animationComponent, or the indexer lookup fails.
		animationComponent[idleAnimation.name].speed = idleAnimationSpeed;
		enemyIsActive = false;
		base.Start ();
		materialProperty.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);
		// Health calls EnemyIsDead through this delegate when health runs out.
		healthEnemy.setDelegateNoHealth(EnemyIsDead);
		// The subscription is removed in OnDestroy.
		RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
		// Detaching the hit box lets RecalculateColliderBounds place it in world space without it
		// following the turret's own position or rotation.
		hitBox.parent = null;
	}

	void OnDestroy()
	{
		// The manager instance may already be gone when this object is destroyed.
		if(RootGameManager.instance != null)
		{
			RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;
		}
		materialProperty = null;
		materialPropertyWhite = null;
		hitPartRenderer = null;
		hitPartTurretRenderer = null;
		healthEnemy.setDelegateNoHealth(null);
		muzzleFlash = null;
		animationComponent = null;
		idleAnimation = null;
		turretGun = null;
		the3DCamera = null;
		healthEnemy = null;
	}

	public override void RestartEnemy ()
	{
		base.RestartEnemy ();
		hasBeenHit = false;
		wasKilled = false;
		enemyIsActive = false;
		MoveColliderOutside();
		if(healthEnemy != null)
		{
			healthEnemy.RestoreHealth();
		}
	}

	/// <summary>
	/// Unlike RestartEnemy, this leaves enemyIsActive as it is, so the dialog pause state carries
	/// into the next wave.
	/// </summary>
	private void RestartEnemyForNextWave ()
	{
		base.RestartEnemy ();
		hasBeenHit = false;
		wasKilled = false;
		MoveColliderOutside();
		if(healthEnemy != null)
		{
			healthEnemy.RestoreHealth();
		}
	}

	public override void RemoveDeadEnemy ()
	{
		base.RemoveDeadEnemy ();
		isAlive = false;
		hasBeenHit = false;
		MoveColliderOutside();
	}

	void PauseEnemyOnDialogs (bool theValue)
	{
		enemyIsActive = !theValue;
	}

	void EnemyIsDead()
	{
		wasKilled = true;
		EnableDeathEffect();
		EnemyDead();
		// The hit box is parked only after a 0.1 s timer, so until then it stays where it was.
		TimerManager.StartTimer(0.1f, MoveColliderOutside);
	}

	void MoveColliderOutside()
	{
		hitBox.position = outsideScreen;
	}

	void RemoveHealth(int _valueHit)
	{
		if(healthEnemy != null)
		{
			healthEnemy.RemoveHealth(_valueHit);
		}
	}

	public override void EnableHitEffect (int _valueHit)
	{
		if(isAlive)
		{
			RemoveHealth(_valueHit);
		}
	}

	public override void EnableHitEffect (int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
	{
		if(isAlive)
		{
			RemoveHealth(_valueHit);
			// A killing hit plays only the hit sound here; the explosion comes from EnemyIsDead
			// via the Health callback.
			if(healthEnemy.GetHealth() <= 0)
			{
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
			}
			else
			{
				if(bulletType == _BulletTypes._missileBullet)
				{
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, Vector3.zero, 0.5f, false);
				}
				// While a flash is running, further hits skip the tint, timer and sound, so rapid
				// hits within hitTime give one flash.
				if(!hasBeenHit)
				{
					hasBeenHit = true;
					hitPartRenderer.SetPropertyBlock(materialProperty);
					hitPartTurretRenderer.SetPropertyBlock(materialProperty);
					TimerManager.StartTimer(hitTime, ResetHitColor);
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				}
			}
		}
	}

	void ResetHitColor()
	{
		hasBeenHit = false;
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
		hitPartTurretRenderer.SetPropertyBlock(materialPropertyWhite);
	}

	void EnableDeathEffect()
	{
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, Vector3.zero, 0.5f, false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}

	public override void ShootProcess ()
	{
		if(primaryShoot.CanShoot())
		{
			primaryShoot.ShootProcess();
		}
	}

	public override void HandleE_EvntPrimaryShootFired ()
	{
		if(maxQualitySettings)
		{
			if(muzzleFlash != null)
			{
				muzzleFlash.ActiveMuzzleFlash();
			}
		}
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot3);
	}

	public override void UpdateEnemy ()
	{
		if(!gameInPause && enemyIsActive && isAlive)
		{
			// The viewport projection and hit box placement run on even frames only.
			int tempModframe = Time.frameCount % 2;
			if(tempModframe == 0)
			{
				Vector3 posTemp = the3DCamera.WorldToViewportPoint(tr.position);
				RecalculateColliderBounds(ref posTemp);
			}
			// nextShot records the last attempt even when no shot fires, e.g. with fireRate 1 and
			// an attempt at 10.0 while the turret sits at viewport y 0.97, the next try is at
			// 11.0.
			float timeTotalPassed = Time.time - nextShot;
			if(timeTotalPassed >= fireRate)
			{
				Vector3 theScreenPoint = the3DCamera.WorldToViewportPoint(tr.position);
				nextShot = Time.time;
				// Shots fire only while the turret is between 25% and 95% of the viewport height.
				if(theScreenPoint.y > 0.25f && theScreenPoint.y < 0.95f)
				{
					ShootProcess();
				}
			}
			if(rotateTurretToPlayer)
			{
				CalculateTurretRotation();
				// RotateTowards caps the turn at turretRotationSpeed degrees per second, e.g. 50 *
				// 0.02 s = 1 degree per frame at 50 fps.
				turretGun.rotation = Quaternion.RotateTowards(turretGun.rotation, rotate, turretRotationSpeed * Time.deltaTime);
			}
		}
	}

	void CalculateTurretRotation()
	{
		Vector3 thePos = thePlayer.transform.position - turretGun.position;
		// Flattening y keeps the turret turning only about the vertical axis.
		thePos.y = 0;
		 rotate = Quaternion.LookRotation(thePos);
	}

	void ActivateThisGroundEnemy()
	{
		if(!isAlive)
		{
			wasKilled = false;
			isAlive = true;
			// On activation the gun snaps straight at the player, this time without flattening the
			// height difference.
			turretGun.rotation = Quaternion.LookRotation(thePlayer.transform.position - turretGun.position);
		}
	}

	public override void SetEnemyPosition()
	{
		RestartEnemyForNextWave();
		base.SetEnemyPosition();
		tr.position = initialPosition;
		Vector3 thePos = thePlayer.transform.position - tr.position;
		thePos.y = 0;
		Quaternion rotate = Quaternion.LookRotation(thePos);
		tr.rotation = rotate;
		primaryShoot.SetShootValues(ShootingPoint, 0.0f);
		// Polling stops once CalculatePositionToActivateEnemy sees the turret below 96% of
		// viewport height.
		InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
	}

	/// <summary>
	/// Activation happens through CalculatePositionToActivateEnemy, so this override does nothing.
	/// </summary>
	public override void ActivateEnemy ()
	{
	}

	void CalculatePositionToActivateEnemy()
	{
		Vector3 theScreenPoint = the3DCamera.WorldToViewportPoint(tr.position);
		if(theScreenPoint.y < 0.96f)
		{
			ActivateThisGroundEnemy();
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}

	public override int CheckBulletCollision (Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
	{
		Vector3 line;
		// The test is in the XZ plane against the squared radius, e.g. bullet (1,5,1) and hit box
		// (0,y,0) give 2, a hit when sqrDetectionRadius exceeds 2.
		bulletPos.y = 0;
		Vector3 thisPos = new Vector3(hitBox.position.x, 0, hitBox.position.z);
		line = bulletPos - thisPos;
		if(line.sqrMagnitude < sqrDetectionRadius)
		{
			EnableHitEffect(hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}

	public override int CheckBulletCollisionNohitBox (Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
	{
		Vector3 line;
		bulletPos.y = 0;
		// Same test as CheckBulletCollision, but centred on the turret itself.
		Vector3 thisPos = new Vector3(tr.position.x, 0, tr.position.z);
		line = bulletPos - thisPos;
		if(line.sqrMagnitude < sqrDetectionRadius)
		{
			EnableHitEffect(hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}

	private void RecalculateColliderBounds (ref Vector3 thePos)
	{
		// The distance is signed, so a turret behind the player in x falls into the 0.75 band.
		float distanceToPlayer = tr.position.x - thePlayer.GetPlayerPosition().x;
		float valueMul = 0;
		if(distanceToPlayer <= 7.5f)
		{
			valueMul = 0.75f;
		}
		else if(distanceToPlayer <= 8.5f)
		{
			valueMul = 0.8f;
		}
		else if(distanceToPlayer <= 11.5f)
		{
			valueMul = 0.85f;
		}
		else if(distanceToPlayer <= 13.0f)
		{
			valueMul = 0.9f;
		}
		else if(distanceToPlayer <= 14.5f)
		{
			valueMul = 0.95f;
		}
		else if(distanceToPlayer <= 25.5f)
		{
			valueMul = 1.0f;
		}
		else
		{
			valueMul = 1.1f;
		}
		
		// The hit box x is offset by the player-turret height difference times valueMul, and z is
		// shifted by viewport x band, e.g. thePos.x 0.2 gives tr.z - 0.5; values in no band, such
		// as 0.3, 0.5 to 0.502 or 0 and below, leave the hit box where it was.
		if(thePos.x > 0.0f && thePos.x < 0.3f)
		{
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z - (thePos.x + 0.3f));
		}
		else if(thePos.x > 0.3f && thePos.x < 0.5f)
		{
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z - (thePos.x));
		}
		else if(thePos.x > 0.502f && thePos.x < 0.61f)
		{
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z);

		}
		else if(thePos.x > 0.61f && thePos.x < 0.81f)
		{
			// e.g. thePos.x 0.7 places the hit box at tr.z + 0.6.
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z + (thePos.x - 0.10f));
		}
		else if(thePos.x > 0.81f && thePos.x < 0.91f)
		{
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z + (thePos.x - 0.25f));
		}
		else if(thePos.x > 0.91f)
		{
			hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * valueMul), 0, tr.position.z + (thePos.x - 0.3f));
		}
	}
}
