/*
 * Runs a boss that shows as three identical bodies (the main mesh and two copies) that teleport
 * between path waypoints, fan out sideways, fire staggered volleys at the player, then shrink away
 * and reappear elsewhere. The cycle is a chain of timers and LeanTween callbacks started by
 * ActivateEnemy: ShipAppear, ActiveShipAfterTweenCallback, ActiveShipAfterTweenPositionCallback,
 * ShipDisappear, ShipDisappearAfterMovementCallback and ShipDisappearCallback, which loops back to
 * ShipAppear. While the bodies are visible, UpdateEnemy schedules per-body volleys and turns each
 * body toward the player. CheckBulletCollision tests bullets against wing and body hit points.
 * Damage goes through EnableHitEffect into the Health component; at 75% and 50% health it strips
 * wings from all three bodies and thins their fire, and the no-health delegate starts the death
 * sequence.
 */
using UnityEngine;

/// <summary>
/// Shared state ties the methods together. wing1Destroyed and wing2Destroyed are read by firing,
/// hit testing and effect cleanup. enemyIsActive gates damage and is true only from the end of the
/// spread-out tween until ShipDisappear. enemyActiveNumber (0 to 2) picks both the formation and
/// which body opens each volley.
/// </summary>
public class EnemyEurypterusBoss : BaseEnemy {

	/// <summary>
	/// The two copies sit at local Vector3.zero when stacked on the main mesh and are moved out to
	/// plus or minus separationBetweenCopies when the formation spreads.
	/// </summary>
	public Transform ghostCopyTR1;
	public Transform ghostCopyTR2;
	
    /// <summary>
    /// Flash set N and shooting point set N belong to ShootShipN. Points 1 and 2 fire straight boss
    /// bullets; point 3 fires primaryShoot's bullet type at primaryShoot.angleBullets.
    /// </summary>
    public MuzzleFlash muzzle1Flash1;
    public MuzzleFlash muzzle1Flash2;
    public MuzzleFlash muzzle1Flash3;

	public Transform shootingPoint1Transform1;
    public Transform shootingPoint1Transform2;
    public Transform shootingPoint1Transform3;

	public MuzzleFlash muzzle2Flash1;
    public MuzzleFlash muzzle2Flash2;
    public MuzzleFlash muzzle2Flash3;

	public Transform shootingPoint2Transform1;
    public Transform shootingPoint2Transform2;
    public Transform shootingPoint2Transform3;

	public MuzzleFlash muzzle3Flash1;
    public MuzzleFlash muzzle3Flash2;
    public MuzzleFlash muzzle3Flash3;

	public Transform shootingPoint3Transform1;
    public Transform shootingPoint3Transform2;
    public Transform shootingPoint3Transform3;

	/// <summary>
	/// ResetHitColor whitens every entry, but EnableHitEffect tints entries 0, 1 and 2 by index, so
	/// the array needs at least three renderers.
	/// </summary>
	public Renderer[] hitPartsRenderer;

	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion = 0.8f;

	/// <summary>
	/// Tint blocks are filled once in Start under tagID, with colorhits for the hit flash and white
	/// for the reset. SetPropertyBlock applies them per renderer without changing the shared
	/// material.
	/// </summary>
	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialProperty1 = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialProperty2 = new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
	public Color colorhits = new Color(1f, 0f, 0f, 1f);
	public float hitTime = 0.1f;

	/// <summary>
	/// Points tested by CheckBulletCollision; the two wing points are tested only while their wing
	/// is still intact.
	/// </summary>
	public GameObject[] hitpointsBody;
	public GameObject hitpoint1Wing1;
	public GameObject hitpoint1Wing2;
	
	/// <summary>
	/// True while the red flash is showing, so further hits do not restart the flash timer until
	/// ResetHitColor clears it.
	/// </summary>
	private bool hasBeenHit = false;
	private BulletRootManager bulletManager;
	private Quaternion rotate = Quaternion.identity; 
	/// <summary>
	/// Degrees per second for RotateTowards in UpdateEnemy; at 90 a body needs two seconds to turn
	/// half way round.
	/// </summary>
	private float rotationSpeed = 90.0f;
	private bool enemyIsActive = false;
	private Movements movements;
	private Health healthEnemy;
    
	/// <summary>
	/// Waypoint ID for the next appearance. ShipAppear reads it and then increments it, so each
	/// reappearance uses the following waypoint; RestartEnemy sets it back to 0.
	/// </summary>
	private int currentWaypoint = 0;
    private bool isVisible = false;
	
	public Animation explosionAnimation;
	public GameObject explosionGameobject;
	public float animationExplosionSpeed = 0.55f;
	
	/// <summary>
	/// Time.time at which the next volley may start. Because it is 0 after a restart, the first
	/// visible frame fires at once.
	/// </summary>
	private float nextShot = 0f;
	public float fireRate = 1f;

	public ParticleSystem appearDisappearEffectPS;

	public GameObject body1Part1;
	public GameObject body1Part2;
	public Transform collider1Wings1;
	public Transform collider1Wings2;
	public ParticleSystem explosionEffectPart1Wings1;
	public ParticleSystem explosionEffectPart1Wings2;
	
	public GameObject body2Part1;
	public GameObject body2Part2;
	public Transform collider2Wings1;
	public Transform collider2Wings2;
	public ParticleSystem explosionEffectPart2Wings1;
	public ParticleSystem explosionEffectPart2Wings2;
	
	public GameObject body3Part1;
	public GameObject body3Part2;
	public Transform collider3Wings1;
	public Transform collider3Wings2;
	public ParticleSystem explosionEffectPart3Wings1;
	public ParticleSystem explosionEffectPart3Wings2;

	/// <summary>
	/// Each flag is set once in EnableHitEffect and cleared only in RestartEnemy. wing2Destroyed is
	/// never true without wing1Destroyed, because the 0.75 check runs first in the same call and
	/// any ratio below 0.50 is also below 0.75.
	/// </summary>
	private bool wing1Destroyed = false;
	private bool wing2Destroyed = false;

	/// <summary>
	/// Seconds the spread formation stays active before ShipDisappear begins pulling it back.
	/// </summary>
	public float timeToChangePosition = 5.0f;
	public float separationBetweenCopies = 2.3f;

	/// <summary>
	/// Formation and volley order index, drawn from Random.Range(0,3) on activation and after each
	/// disappearance.
	/// </summary>
	private int enemyActiveNumber = 0;


    /// <summary>
    /// Subscribes four Movements events here; OnDestroy removes the same four handlers, so the two
    /// lists must stay in step.
    /// </summary>
    public override void Awake()
    {
		base.Awake();
		movements = GetComponent<Movements>();
		healthEnemy = GetComponent<Health>();
		movements.EvntShootProcess += this.ShootProcess;
        movements.EvntPathCompleted += this.PathCompleted;
		movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
    }

	/// <summary>
	/// The appear/disappear effect is stopped so it plays only when ShipAppear and
	/// ShipDisappearAfterMovementCallback call Play.
	/// </summary>
	public override void Start () {
        appearDisappearEffectPS.Stop(true);

		base.Start();
		explosionAnimation["Take 001"].speed = animationExplosionSpeed;
		explosionGameobject.SetActive(false);

		materialProperty.AddColor(tagID, colorhits);
		materialProperty1.AddColor(tagID, colorhits);
		materialProperty2.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);

        // Health calls EnemyIsDead when it runs out; OnDestroy clears this delegate again.
        healthEnemy.setDelegateNoHealth(EnemyIsDead);
	}

	/// <summary>
	/// Unhooks the Movements and Health callbacks so neither component calls back into this
	/// destroyed object.
	/// </summary>
	private void OnDestroy()
	{
		materialProperty = null;
		materialProperty1 = null;
		materialProperty2 = null;
		materialPropertyWhite = null;
	    movements.EvntShootProcess -= this.ShootProcess;
        movements.EvntPathCompleted -= this.PathCompleted;
		movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;
		healthEnemy.setDelegateNoHealth(null);
		muzzle1Flash1 = null;
		muzzle1Flash2 = null;
		muzzle1Flash3 = null;
		muzzle2Flash1 = null;
		muzzle2Flash2 = null;
		muzzle2Flash3 = null;
		muzzle3Flash1 = null;
		muzzle3Flash2 = null;
		muzzle3Flash3 = null;
		healthEnemy = null;
	}

	/// <summary>
	/// Returns the boss to its spawn state: bodies stacked at local zero, all wing parts shown,
	/// flags cleared and health restored. DisableTheExplosionEffect must run before the wing flags
	/// are cleared, because it only re-parents the effects of wings whose flag is still set.
	/// </summary>
	public override void RestartEnemy()
	{
		base.RestartEnemy();
		renderMesh.localPosition = Vector3.zero;
		ghostCopyTR1.localPosition = Vector3.zero;
		ghostCopyTR2.localPosition = Vector3.zero;
		movements.ResetValues();
		DisableTheExplosionEffect();
		body1Part1.SetActive(true);
		body1Part2.SetActive(true);
		body2Part1.SetActive(true);
		body2Part2.SetActive(true);
		body3Part1.SetActive(true);
		body3Part2.SetActive(true);

		nextShot = 0f;
		isVisible = false;
		wing1Destroyed = false;
		wing2Destroyed = false;
		currentWaypoint = 0;
		enemyIsActive = false;
		hasBeenHit = false;
		movements.ResetValues();
		// restore boss values
		isAlive = false;
		wasKilled = false;
		if (healthEnemy != null) {
			healthEnemy.RestoreHealth();
		}
	}

	/// <summary>
	/// Death handler registered with Health. It stops the listed shot timers, plays the staged
	/// explosions and the explosion animation, and clears isAlive so UpdateEnemy and the hit checks
	/// stop reacting.
	/// </summary>
	public void EnemyIsDead()
	{
		EnableDeathEffect();
		enemyIsActive = false;
		TimerManager.StopTimer(CalculateShootShip2);
		TimerManager.StopTimer(CalculateShootShip3);
		TimerManager.StopTimer(ShootShip1);
		TimerManager.StopTimer(ShootShip2);
		TimerManager.StopTimer(ShootShip3);
        PlayExplosionAnimation();
		isAlive = false;
	}
	
    /// <summary>
    /// Stops the pending disappear timer so the appear/disappear loop does not continue after the
    /// base removal.
    /// </summary>
    public override void RemoveDeadEnemy()
    {
        TimerManager.StopTimer(ShipDisappear);
        enemyIsActive = false;
		base.RemoveDeadEnemy();
    }
	
	/// <summary>
	/// Stopping ShipDisappear keeps the formation from tweening away under the explosion. After 1.5
	/// s, RemoveThisDeadEnemy hands the boss back through EnemyDead.
	/// </summary>
	private void PlayExplosionAnimation()
	{
        TimerManager.StopTimer(ShipDisappear);
		explosionGameobject.SetActive(true);
		explosionAnimation.Play();
        TimerManager.StartTimer(1.5f, RemoveThisDeadEnemy);
	}

	void RemoveThisDeadEnemy()
	{
		enemyIsActive = false;
        EnemyDead();
	}
	
	private void RemoveHealth(int _valueHit)
	{
		if (healthEnemy != null)
        {
            healthEnemy.RemoveHealth(_valueHit);
        }
	}

	/// <summary>
	/// Stops all six wing explosion systems, including their children.
	/// </summary>
	private void DisableAllBodyEffects()
	{
		explosionEffectPart1Wings1.Stop(true);
		explosionEffectPart1Wings2.Stop(true);

		explosionEffectPart2Wings1.Stop(true);
		explosionEffectPart2Wings2.Stop(true);

		explosionEffectPart3Wings1.Stop(true);
		explosionEffectPart3Wings2.Stop(true);
	}
	
	/// <summary>
	/// Hides wing 1 on all three bodies at once; runs 0.25 s after that wing's explosion starts.
	/// </summary>
	private void RemoveDestroyedWing1()
	{
		body1Part1.SetActive(false);
		body2Part1.SetActive(false);
		body3Part1.SetActive(false);
	}

	private void RemoveDestroyedWing2()
	{
		body1Part2.SetActive(false);
		body2Part2.SetActive(false);
		body3Part2.SetActive(false);
	}
	
	/// <summary>
	/// Each effect is detached from its wing collider so it stays where it started while the boss
	/// moves on. DisableTheExplosionEffect re-attaches them.
	/// </summary>
	private void EnableExplosionEffectForWing1()
	{
		explosionEffectPart1Wings1.Play(true);
		explosionEffectPart1Wings1.transform.parent = null;
		
		explosionEffectPart2Wings1.Play(true);
		explosionEffectPart2Wings1.transform.parent = null;

		explosionEffectPart3Wings1.Play(true);
		explosionEffectPart3Wings1.transform.parent = null;
	}
	
	private void EnableExplosionEffectForWing2()
	{
		explosionEffectPart1Wings2.Play(true);
		explosionEffectPart1Wings2.transform.parent = null;
		
		explosionEffectPart2Wings2.Play(true);
		explosionEffectPart2Wings2.transform.parent = null;

		explosionEffectPart3Wings2.Play(true);
		explosionEffectPart3Wings2.transform.parent = null;
	}
	
	/// <summary>
	/// Runs 1.2 s after a wing explodes, and also on restart. Only destroyed wings had their
	/// effects detached, so only those are stopped, put back under their collider and zeroed to its
	/// origin. If both wings break in one hit, two timers call this, and the second call repeats
	/// the same steps.
	/// </summary>
	private void DisableTheExplosionEffect()
	{
        if (wing1Destroyed)
        {
            explosionEffectPart1Wings1.Stop(true);
            explosionEffectPart1Wings1.transform.parent = collider1Wings1;
            explosionEffectPart1Wings1.transform.localPosition = Vector3.zero;
            
            explosionEffectPart2Wings1.Stop(true);
            explosionEffectPart2Wings1.transform.parent = collider2Wings1;
            explosionEffectPart2Wings1.transform.localPosition = Vector3.zero;
            
            explosionEffectPart3Wings1.Stop(true);
            explosionEffectPart3Wings1.transform.parent = collider3Wings1;
            explosionEffectPart3Wings1.transform.localPosition = Vector3.zero;
        }

        if (wing2Destroyed)
        {
            explosionEffectPart1Wings2.Stop(true);
            explosionEffectPart1Wings2.transform.parent = collider1Wings2;
            explosionEffectPart1Wings2.transform.localPosition = Vector3.zero;
            
            explosionEffectPart2Wings2.Stop(true);
            explosionEffectPart2Wings2.transform.parent = collider2Wings2;
            explosionEffectPart2Wings2.transform.localPosition = Vector3.zero;
            
            explosionEffectPart3Wings2.Stop(true);
            explosionEffectPart3Wings2.transform.parent = collider3Wings2;
            explosionEffectPart3Wings2.transform.localPosition = Vector3.zero;
        }
	}
	
	/// <summary>
	/// Damage without a hit point reduces health only, with no wing checks, flash or sound. It
	/// applies only while the boss is alive and active.
	/// </summary>
	public override void EnableHitEffect(int _valueHit)
	{
		if(isAlive && enemyIsActive) {
			RemoveHealth(_valueHit);
		}
	}

	public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
	{
		if(isAlive && enemyIsActive) {
			RemoveHealth(_valueHit);
			// The float casts keep integer health from truncating to 0. Example: with max 100, a
			// hit from 80 to 40 gives 0.40, which passes both checks in the same call, so both
			// wings explode and four timers start.
			float healthPercentage = (float)healthEnemy.GetHealth() / (float)healthEnemy.GetMaxHealth();
			if (healthPercentage < 0.75f && !wing1Destroyed)
			{
				wing1Destroyed = true;
				EnableExplosionEffectForWing1();
				TimerManager.StartTimer(0.25f, RemoveDestroyedWing1);
				TimerManager.StartTimer(1.2f, DisableTheExplosionEffect);
			}
			if (healthPercentage < 0.50f && !wing2Destroyed)
			{
				wing2Destroyed = true;
				EnableExplosionEffectForWing2();
				TimerManager.StartTimer(0.25f, RemoveDestroyedWing2);
				TimerManager.StartTimer(1.2f, DisableTheExplosionEffect);
			}

			// At or below zero health only the organic hit sound plays here; the explosions and
			// removal are left to EnemyIsDead.
			if (healthEnemy.GetHealth() <= 0)
			{
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
			}
			else
			{
				// Missile hits spawn an explosion at the boss root. It is given the position of
				// the waypoint before movements.currentWaypoint and twice the initial speed.
				if (bulletType == _BulletTypes._missileBullet) {
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					ExplosionsManager.instance.EnableExplosion(
						explosionType, 
						timeToDisableExplosion, 
						tr.position, 
						movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint-1).position, 
						movements.initialSpeed * 2.0f, 
						true);
						
				}
				// Tints renderers 0 to 2 red and schedules ResetHitColor after hitTime (0.1 s by
				// default). Later hits inside that window still deal damage but do not re-tint or
				// replay the sound.
				if (!hasBeenHit) {
					hasBeenHit = true;
					hitPartsRenderer[0].SetPropertyBlock(materialProperty);
                    hitPartsRenderer[1].SetPropertyBlock(materialProperty1);
                    hitPartsRenderer[2].SetPropertyBlock(materialProperty2);
                    TimerManager.StartTimer(hitTime, ResetHitColor);
					SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				}
			}
		}
	}

	/// <summary>
	/// Three explosions across the main body: one at its centre and two 2.5 units to each side,
	/// offset 1 on z. The copies burst at 0.2 s and 0.4 s. The mesh is parked far off at local
	/// (-3000, -4500, -4500) instead of being disabled, and RestartEnemy later puts it back at
	/// zero.
	/// </summary>
	private void EnableDeathEffect()
	{
		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			renderMesh.position + new Vector3(2.5f, 0.0f, 1.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			renderMesh.position,
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			renderMesh.position + new Vector3(-2.5f, 0.0f, 1.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
		
		TimerManager.StartTimer(0.2f, ExplosionGhost1);
		TimerManager.StartTimer(0.4f, ExplosionGhost2);

        renderMesh.localPosition = new Vector3(-3000,-4500,-4500);
	}

	/// <summary>
	/// Same three-blast pattern as EnableDeathEffect but with no z offset, then the first copy is
	/// parked at the same far local position.
	/// </summary>
	private void ExplosionGhost1()
	{
		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR1.position + new Vector3(2.5f, 0.0f, 0.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR1.position,
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR1.position + new Vector3(-2.5f, 0.0f, 0.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);

        ghostCopyTR1.localPosition = new Vector3(-3000,-4500,-4500);
	}

	/// <summary>
	/// The second copy's burst, 0.2 s after the first copy's.
	/// </summary>
	private void ExplosionGhost2()
	{
		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR2.position + new Vector3(2.5f, 0.0f, 0.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR2.position,
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);

		ExplosionsManager.instance.EnableExplosion(
			explosionType, 
			timeToDisableExplosion, 
			ghostCopyTR2.position + new Vector3(-2.5f, 0.0f, 0.0f), 
			Vector3.zero, 
			RootGameManager.instance.defaultSpeedForStaticObjects,
			false);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);

        ghostCopyTR2.localPosition = new Vector3(-3000,-4500,-4500);
	}

	/// <summary>
	/// Clears the flag and whitens every renderer in hitPartsRenderer, not just the three that were
	/// tinted.
	/// </summary>
	void ResetHitColor()
	{
		hasBeenHit = false;
		for(int i = 0; i < hitPartsRenderer.Length; i++)
		{
			hitPartsRenderer[i].SetPropertyBlock(materialPropertyWhite);
		}
	}

    /// <summary>
    /// Nothing happens on the movement shoot event; volleys are timed by UpdateEnemy instead.
    /// </summary>
    public override void ShootProcess()
    {

	}
	
	/// <summary>
	/// Schedules one ShootShip1 call per shot in the round, spaced by fireInterval. Example: 3
	/// shots at 0.15 s fire at 0, 0.15 and 0.30 s. A shotsPerRound of zero or less schedules
	/// nothing.
	/// </summary>
	private void CalculateShootShip1()
	{
        for (int i = 0; i < primaryShoot.shotsPerRound; i++) {
            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootShip1);
        }
	}

	/// <summary>
	/// Same schedule as CalculateShootShip1, for ShootShip2.
	/// </summary>
	private void CalculateShootShip2()
	{
        for (int i = 0; i < primaryShoot.shotsPerRound; i++) {
            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootShip2);
        }
	}

	/// <summary>
	/// Same schedule as CalculateShootShip1, for ShootShip3.
	/// </summary>
	private void CalculateShootShip3()
	{
        for (int i = 0; i < primaryShoot.shotsPerRound; i++) {
            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootShip3);
        }
	}

	/// <summary>
	/// Fires from the points that match the wing state. With both wings intact it uses points 1, 2
	/// and 3; with wing 1 gone it uses 2 and 3; with both gone only 3. No branch is needed for only
	/// wing 2 gone, since wing 2 is never flagged first. Flashes show only at maximum quality.
	/// </summary>
	private void ShootShip1()
	{
		if (wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint1Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint1Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle1Flash2.ActiveMuzzleFlash();
                muzzle1Flash3.ActiveMuzzleFlash();
			}
		}
		else if (wing2Destroyed && wing1Destroyed) {
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint1Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle1Flash3.ActiveMuzzleFlash();
			}
		}
		else if (!wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint1Transform1, _BulletTypes._enemyBoss1Bullet);
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint1Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint1Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle1Flash1.ActiveMuzzleFlash();
                muzzle1Flash2.ActiveMuzzleFlash();
                muzzle1Flash3.ActiveMuzzleFlash();
			}
		}
	}
	
	/// <summary>
	/// Same wing rules as ShootShip1, using shooting point and flash set 2.
	/// </summary>
	private void ShootShip2()
	{
		if (wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint2Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint2Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle2Flash2.ActiveMuzzleFlash();
                muzzle2Flash3.ActiveMuzzleFlash();
			}
		}
		else if (wing2Destroyed && wing1Destroyed) {
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint2Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle2Flash3.ActiveMuzzleFlash();
			}
		}
		else if (!wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint2Transform1, _BulletTypes._enemyBoss1Bullet);
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint2Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint2Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle2Flash1.ActiveMuzzleFlash();
                muzzle2Flash2.ActiveMuzzleFlash();
                muzzle2Flash3.ActiveMuzzleFlash();
			}
		}
	}
	
	/// <summary>
	/// Same wing rules using set 3. This one also plays the machine gun sound on every call,
	/// whatever the wing state.
	/// </summary>
	private void ShootShip3()
	{
		if (wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint3Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint3Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle3Flash2.ActiveMuzzleFlash();
                muzzle3Flash3.ActiveMuzzleFlash();
			}
		}
		else if (wing2Destroyed && wing1Destroyed) {
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint3Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle3Flash3.ActiveMuzzleFlash();
			}
		}
		else if (!wing1Destroyed && !wing2Destroyed) {
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint3Transform1, _BulletTypes._enemyBoss1Bullet);
            primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, 0f, shootingPoint3Transform2, _BulletTypes._enemyBoss1Bullet);
			primaryShoot.bulletManager.ShootBullet(movements.movementSpeed, primaryShoot.aimToTarget, primaryShoot.angleBullets, shootingPoint3Transform3, primaryShoot.bulletType);
			if(maxQualitySettings)
			{
                muzzle3Flash1.ActiveMuzzleFlash();
                muzzle3Flash2.ActiveMuzzleFlash();
                muzzle3Flash3.ActiveMuzzleFlash();
			}
		}
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
	}
	
    public override void HandleE_EvntPrimaryShootFired() {
    }
	
	/// <summary>
	/// Does its work only while unpaused, alive and visible. isVisible and enemyIsActive are set
	/// and cleared together by the appear/disappear callbacks.
	/// </summary>
	public override void UpdateEnemy()
	{
		if(!gameInPause)
		{	
			if(isAlive)
			{			
				if (isVisible) {
                    // Starts a volley once every fireRate seconds, with order set by
                    // enemyActiveNumber. For 0 the bodies fire 2, 3, 1 at 0, 0.3 and 0.6 s; for 1
                    // the order is 3, 1, 2; for 2 it is 1, 2, 3. Each step spreads its own shots
                    // by fireInterval, so one round can run longer than fireRate and overlap the
                    // next.
                    if (Time.time >= nextShot) {
                        nextShot = Time.time + fireRate;
						
						switch (enemyActiveNumber) {
                        case 0:
                            CalculateShootShip2();
                            TimerManager.StartTimer(0.3f, CalculateShootShip3);
							TimerManager.StartTimer(0.6f, CalculateShootShip1);
                            break;
						case 1:
							CalculateShootShip3();
                            TimerManager.StartTimer(0.3f, CalculateShootShip1);
							TimerManager.StartTimer(0.6f, CalculateShootShip2);
							break;
                        case 2:
                            CalculateShootShip1();
                            TimerManager.StartTimer(0.3f, CalculateShootShip2);
							TimerManager.StartTimer(0.6f, CalculateShootShip3);
                            break;
					    default:
							break;
                        }
                    }

                    // Each body turns toward the player on its own in the horizontal plane.
                    // Zeroing y keeps the bodies from pitching up or down.
                    Vector3 dir = thePlayer.GetPlayerPosition() - renderMesh.position;
                    dir.y = 0.0f;
                    rotate = Quaternion.LookRotation(dir);
                    renderMesh.rotation = Quaternion.RotateTowards(renderMesh.rotation, rotate, rotationSpeed * Time.deltaTime);

                    dir = thePlayer.GetPlayerPosition() - ghostCopyTR1.position;
                    dir.y = 0.0f;
                    rotate = Quaternion.LookRotation(dir);
                    ghostCopyTR1.rotation = Quaternion.RotateTowards(ghostCopyTR1.rotation, rotate, rotationSpeed * Time.deltaTime);

                    dir = thePlayer.GetPlayerPosition() - ghostCopyTR2.position;
                    dir.y = 0.0f;
                    rotate = Quaternion.LookRotation(dir);
                    ghostCopyTR2.rotation = Quaternion.RotateTowards(ghostCopyTR2.rotation, rotate, rotationSpeed * Time.deltaTime);

					//Check if the player hits the enemy
			        if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), renderMesh.position, 1.4f))
			        {
			            thePlayer.EnableHitEffect(damageOnCollision);
			        }

					// Each body is tested separately with radius 1.4, so a player overlapping two
					// bodies in one frame takes damageOnCollision twice.
					if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), ghostCopyTR1.position, 1.4f))
			        {
			            thePlayer.EnableHitEffect(damageOnCollision);
			        }

					if(CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), ghostCopyTR2.position, 1.4f))
			        {
			            thePlayer.EnableHitEffect(damageOnCollision);
			        }
				}
			}
		}
	}

    /// <summary>
    /// Teleports the root to the current waypoint, facing the player, and grows all three bodies
    /// from zero scale over 0.9 s after a 0.7 s delay. The three share that timing, so only the
    /// main mesh's tween calls ActiveShipAfterTweenCallback.
    /// </summary>
    private void ShipAppear() {
		tr.position = movements.assignedPathWP.GetWaypointByID(currentWaypoint).position;
		appearDisappearEffectPS.Play(true);

		Vector3 dir = thePlayer.GetPlayerPosition() - tr.position;
        Quaternion lookAtRotation = Quaternion.LookRotation(dir);
        tr.rotation = lookAtRotation;

        LeanTween.scale(ghostCopyTR1.gameObject, Vector3.one, 0.9f).setDelay(0.7f);

        LeanTween.scale(ghostCopyTR2.gameObject, Vector3.one, 0.9f).setDelay(0.7f);

        LeanTween.scale(renderMesh.gameObject, Vector3.one, 0.9f).setDelay(0.7f).setOnComplete(ActiveShipAfterTweenCallback);
		currentWaypoint++;
	}

	void ActiveShipAfterTweenCallback()
	{
		// Spreads the formation by enemyActiveNumber. With 0, copy 1 stays centred, copy 2 goes to
		// minus separationBetweenCopies and the main mesh to plus; 1 swaps the two outer sides; 2
		// centres the main mesh with copy 1 at minus and copy 2 at plus. With the default 2.3, the
		// outer bodies sit 2.3 units either side of centre. Centring tweens run only when the body
		// is not already at zero.
		switch (enemyActiveNumber) {
            case 0:
				if (ghostCopyTR1.localPosition != Vector3.zero) {
					LeanTween.moveLocal (ghostCopyTR1.gameObject, Vector3.zero, 0.65f);
				}

				LeanTween.moveLocal (ghostCopyTR2.gameObject, new Vector3 (-separationBetweenCopies, 0.0f, 0.0f), 0.6f);

				LeanTween.moveLocal (renderMesh.gameObject, new Vector3 (separationBetweenCopies, 0.0f, 0.0f), 0.6f);
                break;
            case 1:
				if (ghostCopyTR1.localPosition != Vector3.zero) {
					LeanTween.moveLocal (ghostCopyTR1.gameObject, Vector3.zero, 0.65f);
				}

				LeanTween.moveLocal (ghostCopyTR2.gameObject, new Vector3 (separationBetweenCopies, 0.0f, 0.0f), 0.6f);

				LeanTween.moveLocal (renderMesh.gameObject, new Vector3 (-separationBetweenCopies, 0.0f, 0.0f), 0.6f);
                break;
            case 2:
				LeanTween.moveLocal(ghostCopyTR1.gameObject, new Vector3(-separationBetweenCopies, 0.0f, 0.0f), 0.6f);
				
				LeanTween.moveLocal(ghostCopyTR2.gameObject, new Vector3(separationBetweenCopies, 0.0f, 0.0f), 0.6f);
				
				if (renderMesh.localPosition != Vector3.zero) {
					LeanTween.moveLocal(renderMesh.gameObject, Vector3.zero, 0.65f);
				}
			break;
		    default:
		        LeanTween.moveLocal (ghostCopyTR1.gameObject, new Vector3 (-separationBetweenCopies, 0.0f, 0.0f), 0.6f);
				
				LeanTween.moveLocal (ghostCopyTR2.gameObject, new Vector3 (separationBetweenCopies, 0.0f, 0.0f), 0.6f);
				
				if (renderMesh.localPosition != Vector3.zero) {
					LeanTween.moveLocal (renderMesh.gameObject, Vector3.zero, 0.65f);
				}
                break;
            }
        // The 0.7 s wait covers the 0.6 to 0.65 s moves before damage and firing are switched on.
        TimerManager.StartTimer(0.7f, ActiveShipAfterTweenPositionCallback);
	}

	/// <summary>
	/// Damage and firing start here, and the stay lasts timeToChangePosition seconds.
	/// </summary>
	void ActiveShipAfterTweenPositionCallback()
	{
		enemyIsActive = true;
		isVisible = true;
		
        TimerManager.StartTimer(timeToChangePosition, ShipDisappear);
	}
	
	/// <summary>
	/// Switches damage and firing off first, resets the rotations that UpdateEnemy applied, and
	/// slides each offset body back to centre. After 0.7 s the shrink starts.
	/// </summary>
	private void ShipDisappear()
	{
		enemyIsActive = false;
		isVisible = false;
		
        ghostCopyTR1.localRotation = Quaternion.identity;
        ghostCopyTR2.localRotation = Quaternion.identity;
        renderMesh.localRotation = Quaternion.identity;

        if (ghostCopyTR1.localPosition != Vector3.zero) {
			LeanTween.moveLocal(ghostCopyTR1.gameObject, Vector3.zero, 0.65f);
		}

		if (ghostCopyTR2.localPosition != Vector3.zero) {
			LeanTween.moveLocal(ghostCopyTR2.gameObject, Vector3.zero, 0.65f);
		}

		if (renderMesh.localPosition != Vector3.zero) {
			LeanTween.moveLocal(renderMesh.gameObject, Vector3.zero, 0.65f);
		}
				
        TimerManager.StartTimer(0.7f, ShipDisappearAfterMovementCallback);
	}
	
	/// <summary>
	/// Shrinks the stacked bodies to zero with the same 0.7 s delay and 0.9 s duration as the
	/// appear tween.
	/// </summary>
	void ShipDisappearAfterMovementCallback()
	{
		appearDisappearEffectPS.Play(true);
		LeanTween.scale(ghostCopyTR1.gameObject, Vector3.zero, 0.9f).setDelay(0.7f);

        LeanTween.scale(ghostCopyTR2.gameObject, Vector3.zero, 0.9f).setDelay(0.7f);

        LeanTween.scale(renderMesh.gameObject, Vector3.zero, 0.9f).setDelay(0.7f).setOnComplete(ShipDisappearCallback);
	}
	
	void ShipDisappearCallback()
	{
		// Random.Range with int arguments excludes the upper bound, so the new formation is 0, 1
		// or 2. The next appearance follows 2 s later.
		enemyActiveNumber = Random.Range(0,3);
        TimerManager.StartTimer(2.0f, ShipAppear);
	}

    /// <summary>
    /// Tests in the XZ plane. The bullet's y is dropped, and each hit point is shifted in x by the
    /// height difference between the player and the point, then squared distance is compared with
    /// sqrDetectionRadius. Example: a point at (5, 2, 10) with the player at y 0 becomes (7, 0,
    /// 10). Wings are tested before body points. The first match applies damage and returns 3; no
    /// match, or an inactive boss, returns 0.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
		if (isAlive && enemyIsActive)
		{
		    bulletPos.y = 0.0f;
            Vector3 dif;
		    
		    if (!wing1Destroyed)
			{
                Vector3 hitPoint1Position = new Vector3(hitpoint1Wing1.transform.position.x - (thePlayer.GetPlayerPosition().y - hitpoint1Wing1.transform.position.y), 0.0f, hitpoint1Wing1.transform.position.z); 

                dif = bulletPos - hitPoint1Position;
	            if (dif.sqrMagnitude < sqrDetectionRadius)
	            {
	                EnableHitEffect(hitValue, bulletPos, bulletType);
	                return 3;
	            }
			}
            
            if (!wing2Destroyed)
            {
                Vector3 hitPoint2Position = new Vector3(hitpoint1Wing2.transform.position.x - (thePlayer.GetPlayerPosition().y - hitpoint1Wing2.transform.position.y), 0.0f, hitpoint1Wing2.transform.position.z); 

                dif = bulletPos - hitPoint2Position;
                if (dif.sqrMagnitude < sqrDetectionRadius)
                {
                    EnableHitEffect(hitValue, bulletPos, bulletType);
                    return 3;
                }
            }
		    
			for(int i = 0; i < hitpointsBody.Length; i++)
			{
			    Vector3 hitPointPosition = new Vector3(hitpointsBody[i].transform.position.x - (thePlayer.GetPlayerPosition().y - hitpointsBody[i].transform.position.y), 0.0f, hitpointsBody[i].transform.position.z); 
			    
			    dif = bulletPos - hitPointPosition;
                if (dif.sqrMagnitude < sqrDetectionRadius)
                {
                    EnableHitEffect(hitValue, bulletPos, bulletType);
                    return 3;
                }
			}
		}
		
        return 0;
    }

	public override void PathCompleted(bool destroyAtendpath)
	{
		base.PathCompleted(destroyAtendpath);
	}
	
	/// <summary>
	/// Starts the appear cycle from a full reset. Bodies are set to zero scale so ShipAppear's
	/// tween grows them, the root is placed at waypoint 0 facing the player, a formation is picked,
	/// and ShipAppear runs 0.2 s later.
	/// </summary>
	public override void ActivateEnemy()
	{
        RestartEnemy();
		base.ActivateEnemy();
		
        renderMesh.localScale = Vector3.zero;
        ghostCopyTR1.localScale = Vector3.zero;
        ghostCopyTR2.localScale = Vector3.zero;

		tr.position = movements.assignedPathWP.GetWaypointByID(currentWaypoint).position;
		Vector3 dir = thePlayer.GetPlayerPosition() - tr.position;
        Quaternion lookAtRotation = Quaternion.LookRotation(dir);
        tr.rotation = lookAtRotation;

		movements.ResetValues();
		enemyActiveNumber = Random.Range(0,3);

        TimerManager.StartTimer(0.2f, ShipAppear);
	}

    /// <summary>
    /// Forwards with the stored waveID. The two-argument overload already sets the movement values,
    /// and they are then set again with the same inputs.
    /// </summary>
    public override void AssignPath(WaypointsManager newPath)
    {
        AssignPath(newPath, waveID);
        movements.SetMovementValues(newPath, renderMesh.localRotation);
    }

    public override void AssignPath(WaypointsManager newPath, int waveValue)
    {
		base.AssignPath(newPath, waveValue);
        movements.SetMovementValues(newPath, renderMesh.localRotation);
	}
}
