/*
 * Runs an enemy that jumps between the waypoints of its assigned path instead of travelling along
 * them. ActivateEnemy hides the mesh at scale zero and starts a 0.5 s timer for ShipAppear, which
 * places the enemy at a waypoint and grows it back to full size. Only once that growth has
 * finished can the enemy be hit and begin shooting and turning toward the player in UpdateEnemy.
 * After timeToChangePosition, ShipDisappear shrinks it; its callback then either schedules the
 * next appearance or ends the path. Hits tint three renderers until a timer restores white, and
 * the health delegate registered in Start runs EnemyIsDead, which removes the enemy 1.5 s later.
 */
using UnityEngine;

public class EnemyEurypterus : BaseEnemy
{
    public MuzzleFlash muzzleFlash1;
    public MuzzleFlash muzzleFlash2;
    public MuzzleFlash muzzleFlash3;

    public Transform shootingPointTransform1;
    public Transform shootingPointTransform2;
    public Transform shootingPointTransform3;
    public Renderer[] hitPartsRenderer;
    public GameObject[] hitpointsBody;
    public Animation explosionAnimation;
    public GameObject explosionGameobject;
    public ParticleSystem appearDisappearEffectPS;
    public Transform appearDisappearTransform;
    private BulletRootManager bulletManager;
    public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
    public float timeToDisableExplosion = 0.8f;

    public Color colorhits = new Color(1f, 0.0f, 0.0f, 1f);
    public float hitTime = 0.1f;
    public float animationExplosionSpeed = 0.55f;
    public float fireRate = 1f;
    public float timeToChangePosition = 5f;

    /// <summary>
    /// Three red tint blocks, one for each hit renderer, plus a white block that ResetHitColor
    /// applies to every renderer.
    /// </summary>
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialProperty1 = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialProperty2 = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    private Movements movements;
    private Quaternion rotate = Quaternion.identity;
    /// <summary>
    /// Degrees per second, so at 60 fps RotateTowards turns the enemy at most 1.5° per frame.
    /// </summary>
    private float rotationSpeed = 90f;
    private Health healthEnemy;
    private bool hasBeenHit;
    /// <summary>
    /// True only from the end of the appear tween until ShipDisappear or death, and it gates both
    /// damage and bullet collision.
    /// </summary>
    private bool enemyIsActive = false;
    /// <summary>
    /// Index of the waypoint the next ShipAppear uses; ShipAppear increments it after each
    /// appearance.
    /// </summary>
    private int currentWaypoint = 0;
    private bool isVisible = false;
    private float nextShot = 0.0f;
    
    
    public override void Awake()
    {
        base.Awake();
        
        movements = GetComponent<Movements>();
        healthEnemy = GetComponent<Health>();
        // The same four handlers are removed in OnDestroy so that Movements does not keep calling
        // a destroyed enemy.
        movements.EvntShootProcess += ShootProcess;
        movements.EvntPathCompleted += PathCompleted;
        
        movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
    }

    public override void Start()
    {
        
        // Passing true also stops child systems, so the effect stays silent until the first appear
        // or disappear.
        appearDisappearEffectPS.Stop(true);
        
        base.Start();
        explosionAnimation["Take 001"].speed = animationExplosionSpeed;
        explosionGameobject.SetActive(false);
        materialProperty.AddColor(tagID, colorhits);
        materialProperty1.AddColor(tagID, colorhits);
        materialProperty2.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);
        // Registers EnemyIsDead as the health component's no-health callback; OnDestroy clears it
        // with null.
        healthEnemy.setDelegateNoHealth(EnemyIsDead);
    }

    void OnDestroy()
    {
        materialProperty = null;
        materialProperty1 = null;
        materialProperty2 = null;
        materialPropertyWhite = null;
        movements.EvntShootProcess -= ShootProcess;
        movements.EvntPathCompleted -= PathCompleted;
        movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;
        healthEnemy.setDelegateNoHealth(null);
        muzzleFlash1 = null;
        muzzleFlash2 = null;
        healthEnemy = null;
    }

    public override void RestartEnemy()
    {
        base.RestartEnemy();
        // Undoes the far-off offset that the death methods give the mesh, so a reused enemy is
        // drawn at its root again.
        renderMesh.localPosition = Vector3.zero;
        movements.ResetValues();
        isVisible = false;
        nextShot = 0.0f;
        currentWaypoint = 0;
        
        enemyIsActive = false;
        hasBeenHit = false;
        movements.ResetValues();
        isAlive = false;
        wasKilled = false;
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
    }

    public void EnemyIsDead()
    {
        EnableDeathEffect();
        enemyIsActive = false;
        PlayExplosionAnimation();
        
        // Moves only the mesh far out of view; the root transform stays put while the explosion
        // plays and until removal.
        renderMesh.localPosition = new Vector3(-3000f, -4500f, -4500f);
        isAlive = false;
    }

    public void EnemyIsDeadOnCollisionWithPlayer()
    {
        isAlive = false;
        enemyIsActive = false;
        EnableDeathEffect();
        PlayExplosionAnimation();
        renderMesh.localPosition = new Vector3(-3000f, -4500f, -4500f);
    }

    public override void RemoveDeadEnemy()
    {
        // Stops a pending ShipDisappear so it cannot start a shrink tween on an enemy that has
        // already been removed.
        TimerManager.StopTimer(ShipDisappear);
        enemyIsActive = false;
        base.RemoveDeadEnemy();
    }

    private void PlayExplosionAnimation()
    {
        TimerManager.StopTimer(ShipDisappear);
        explosionGameobject.SetActive(true);
        explosionAnimation.Play();
        // RemoveThisDeadEnemy calls EnemyDead 1.5 s after the explosion starts, which gives the
        // animation time to play.
        TimerManager.StartTimer(1.5f, RemoveThisDeadEnemy);
    }

    private void RemoveThisDeadEnemy()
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

    public override void EnableHitEffect(int _valueHit)
    {
        if (isAlive && enemyIsActive)
        {
            RemoveHealth(_valueHit);
        }
    }

    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive && enemyIsActive)
        {
            RemoveHealth(_valueHit);
            // If this hit brought health to zero or below, only the hit sound plays and both the
            // tint and the missile explosion are skipped.
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    // The explosion target is the waypoint Movements returns for one less than its
                    // current waypoint, moving at twice the initial speed.
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                        movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint - 1).position,
                        movements.initialSpeed * 2f, true);
                }

                // The tint runs once per hitTime window: with hitTime 0.1, hits at 0 s and 0.05 s
                // tint only once, and the colour clears at 0.1 s.
                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    // Fixed indexes mean hitPartsRenderer needs at least three entries, while
                    // ResetHitColor whitens all of them.
                    hitPartsRenderer[0].SetPropertyBlock(materialProperty);
                    hitPartsRenderer[1].SetPropertyBlock(materialProperty1);
                    hitPartsRenderer[2].SetPropertyBlock(materialProperty2);
                    TimerManager.StartTimer(hitTime, ResetHitColor);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                }
            }
        }
    }

    private void EnableDeathEffect()
    {
        ExplosionsManager
            .instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint - 1)
                    .position, movements.initialSpeed * 2f, true);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    private void ResetHitColor()
    {
        hasBeenHit = false;
        for (int i = 0; i < hitPartsRenderer.Length; i++)
        {
            hitPartsRenderer[i].SetPropertyBlock(materialPropertyWhite);
        }       
    }

    public override void ShootProcess()
    {
        // Runs when Movements raises its shoot event, but fires only if the primary shooter
        // reports it can shoot.
        if (primaryShoot.CanShoot())
        {
            primaryShoot.SetShootValues(shootingPointTransform1, shootingPointTransform2, shootingPointTransform3, movements.movementSpeed);
            primaryShoot.ShootProcess();
        }
    }

    public override void HandleE_EvntPrimaryShootFired()
    {
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
        // The sound always plays, while the three muzzle flashes appear only at maximum quality.
        if (maxQualitySettings)
        {
            muzzleFlash1.ActiveMuzzleFlash();
            muzzleFlash2.ActiveMuzzleFlash();
            muzzleFlash3.ActiveMuzzleFlash();
        }
        
        
    }

    public override void UpdateEnemy()
    {
        if (!gameInPause)
        {
            if (isAlive)
            {
                if (isVisible)
                {
                    // With fireRate 1, a shot at t = 3.2 sets nextShot to 4.2, so no shot fires
                    // before then.
                    if (Time.time >= nextShot)
                    {
                        nextShot = Time.time + fireRate;
                        primaryShoot.SetShootValues(shootingPointTransform1, shootingPointTransform2, shootingPointTransform3, movements.movementSpeed);
                        primaryShoot.ShootProcess();
                    }
    
                    var toPlayer = thePlayer.GetPlayerPosition() - tr.position;
                    // Flattening the vector to y = 0 keeps the rotation to yaw, so the enemy turns
                    // without tilting toward the player.
                    toPlayer.y = 0;
                    rotate = Quaternion.LookRotation(toPlayer);
                    tr.rotation = Quaternion.RotateTowards(tr.rotation, rotate, rotationSpeed * Time.deltaTime);
                }
                // The contact check runs whenever the enemy is alive, even while it is shrunk and
                // invisible between waypoints.
                if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(),tr.position, 1f))
                {
                    thePlayer.EnableHitEffect(damageOnCollision);
                }
            }
        }
    }

    private void ActiveShipAfterTweenCallback()
    {
        enemyIsActive = true;
        isVisible = true;
        TimerManager.StartTimer(timeToChangePosition, ShipDisappear);
    }

    private void ShipAppear()
    {
        tr.position = movements.assignedPathWP.GetWaypointByID(currentWaypoint).position;

        appearDisappearEffectPS.Play(true);
        var toPlayer = thePlayer.GetPlayerPosition() - tr.position;
        var rotationP = Quaternion.LookRotation(toPlayer);
        tr.rotation = rotationP;
        // The 0.6 s delay plus the 1 s tween means the enemy becomes hittable and starts shooting
        // 1.6 s after ShipAppear runs.
        LeanTween.scale(renderMesh.gameObject, Vector3.one,1f).setDelay(0.6f).setOnComplete(ActiveShipAfterTweenCallback);
        currentWaypoint++;
    }

    private void ShipDisappear()
    {
        // Both flags are cleared before the shrink starts, so the enemy cannot be hit or fire
        // while it disappears.
        enemyIsActive = false;
        isVisible = false;
        appearDisappearEffectPS.Play(true);
        LeanTween.scale(renderMesh.gameObject, Vector3.zero,1f).setDelay(0.6f).setOnComplete(ShipDisappearCallback);
    }

    private void ShipDisappearCallback()
    {

        // With wayPointCount 3, appearances use indexes 0 to 3; after the last one currentWaypoint
        // is 4, which ends the path, while any lower index brings a reappearance 2 s later.
        if (currentWaypoint > movements.wayPointCount)
        {
            PathCompleted(true);
            currentWaypoint = 0;
        }
        
        else
        {
            TimerManager.StartTimer(2f, ShipAppear);
        }
    }

    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive && enemyIsActive)
        {
            // Bullet and hit points are compared on the y = 0 plane.
            bulletPos.y = 0.0f;
            
            for (int i = 0; i < hitpointsBody.Length; i++)
            {
                // Each hit point's x is shifted by the height gap between the player and that
                // point; its z is kept and its y dropped.
                var hitPointPos = new Vector3(hitpointsBody[i].transform.position.x-(thePlayer.GetPlayerPosition().y- hitpointsBody[i].transform.position.y), 0,hitpointsBody[i].transform.position.z);
                var dist = bulletPos-hitPointPos;
                // Comparing squared distances avoids a square root; the first hit point inside the
                // radius counts and the method returns 3, otherwise it returns 0.
                if (dist.sqrMagnitude < sqrDetectionRadius)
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

    public override void ActivateEnemy()
    {
        // Restarting first resets waypoint, flags and health before the base activation, then the
        // scale-zero mesh stays hidden until ShipAppear grows it.
        RestartEnemy();
        base.ActivateEnemy();
        renderMesh.localScale = Vector3.zero;
        tr.position = movements.assignedPathWP.GetWaypointByID(currentWaypoint).position;
        var toPlayer = thePlayer.GetPlayerPosition() - tr.position;
        var rotationP = Quaternion.LookRotation(toPlayer);
        tr.rotation = rotationP;
        movements.ResetValues();

        TimerManager.StartTimer(0.5f, ShipAppear);
    }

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
