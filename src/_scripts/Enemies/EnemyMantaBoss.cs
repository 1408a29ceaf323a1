/*
 * Runs a boss enemy that follows a waypoint path through a Movements component, fires through
 * primaryShoot when Movements raises its shoot event, and dies when Health calls the no-health
 * delegate registered in Start. Awake subscribes to the Movements events and OnDestroy removes
 * them. Start and RestoreEnemyForNextWave both add a difficulty bonus to health. Bullets land
 * through CheckBulletCollision, which tests each body hitpoint, and each hit overload tints the
 * meshes until a timer clears the tint. On death the render mesh is moved far away, explosions
 * play, and EnemyDead runs after restoreEnemyTimeForNextWave seconds.
 */
using UnityEngine;

public class EnemyMantaBoss : BaseEnemy
{
    public MuzzleFlash muzzleFlash1;
    public MuzzleFlash muzzleFlash2;
    public Transform ShootingPoint;
    public Transform ShootingPoint2;
    public Transform ShootingPoint3;
    public Transform ShootingPoint4;
    public Transform turretGun1;
    public Transform turretGun2;
    public bool rotateTurretToPlayer = false;
    public Animation explosionAnimation;
    public GameObject bodyMesh;
    public Renderer turret1RenderMesh;
    public Renderer turret2RenderMesh;
    public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
    public float timeToDisableExplosion = 0.8f;
    /// <summary>
    /// Positions tested by CheckBulletCollision; if the array is empty, no bullet registers a hit.
    /// </summary>
    public GameObject[] hitpointsBody;

    private Movements movements;
    private Health healthEnemy;
    /// <summary>
    /// True while the hit tint is showing, so repeated hits don't restart the tint timer or replay
    /// the tint sound until ResetHitColorBody clears it.
    /// </summary>
    private bool hasBeenHit = false;
	public float turretRotationSpeed = 50f;
    public float animationExplosionSpeed = 0.55f;
    public Color colorhits = new Color();
	/// <summary>
	/// Seconds the hit tint lasts before ResetHitColorBody sets the meshes back to white.
	/// </summary>
	public float hitTime = 0.1f;

    #region Inherited Members

    public override void Awake()
    {
        base.Awake();
        this.movements = this.GetComponent<Movements>();
        this.healthEnemy = this.GetComponent<Health>();
        // Subscribed in Awake so the handlers are attached before Start runs; OnDestroy removes
        // these same four handlers.
        this.movements.EvntShootProcess += this.ShootProcess;
        this.movements.EvntPathCompleted += this.PathCompleted;
        this.movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
        this.movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
    }

    public override void Start()
    {
        base.Start();
        this.isABoss = true;
        this.healthEnemy.setDelegateNoHealth(EnemyIsDead);
        // The explosion clip's speed is set once here, and its object stays hidden until
        // PlayExplosionAnimation shows it.
        this.explosionAnimation["Take 001"].speed = this.animationExplosionSpeed;
        NGUITools.SetActive(this.explosionAnimation.gameObject, false);
        int extraHealth = 0;

        // Integer truncation applies: a health of 1000 becomes 1200 on Normal or 1350 on Hard,
        // while 7 on Normal gets (int)1.4 = 1 for 8; other modes keep the base value.
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                extraHealth = (int)(healthEnemy.GetHealth() * 0.2f);
                this.healthEnemy.SetNewHealthValues(this.healthEnemy.GetHealth() + extraHealth);
                break;
            case _DifficultyMode.Hard:
                extraHealth = (int)(healthEnemy.GetHealth() * 0.35f);
                this.healthEnemy.SetNewHealthValues(this.healthEnemy.GetHealth() + extraHealth);
                break;
        }
    }

    void OnDestroy()
    {
        this.movements.EvntShootProcess -= this.ShootProcess;
        this.movements.EvntPathCompleted -= this.PathCompleted;
        this.movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
        this.movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;
        // Clears the zero-health callback so Health no longer points at this component.
        this.healthEnemy.setDelegateNoHealth(null);
        this.muzzleFlash1 = null;
        this.muzzleFlash2 = null;
        this.healthEnemy = null;
        this.turretGun1 = null;
        this.turretGun2 = null;
        this.explosionAnimation = null;
    }

    public override void RestartEnemy()
    {
        this.megaBombWasUsed = false;
        base.RestartEnemy();

        if (this.healthEnemy != null)
        {
            this.healthEnemy.RestoreHealth();
        }
        // RestoreEnemyForNextWave calls RestoreHealth again and then adds the difficulty bonus to
        // whatever value that produces.
        this.RestoreEnemyForNextWave();
    }

    public override void RemoveDeadEnemy()
    {
        base.RemoveDeadEnemy();
    }

    #endregion

    /// <summary>
    /// Called by Health at zero health; the mesh is moved far off-screen rather than disabled, and
    /// removal waits on the timer so the explosion can finish.
    /// </summary>
    public void EnemyIsDead()
    {
        this.isAlive = false;
        this.shadowEnemiesScript.DisableShadow(true);
        this.renderMesh.localPosition = new Vector3(3000f, -3500f, -3000f);
        
        this.EnableDeathEffect();
        this.PlayExplosionAnimation();

        TimerManager.StartTimer(this.restoreEnemyTimeForNextWave, this.RemoveThisDeadEnemy);
    }

    private void RemoveThisDeadEnemy()
    {
        this.EnemyDead();
    }

    /// <summary>
    /// Undoes the death state: health and difficulty bonus, hit flags, movement values and the mesh
    /// offset from EnemyIsDead. isAlive stays false here.
    /// </summary>
    private void RestoreEnemyForNextWave()
    {
        this.healthEnemy.RestoreHealth();

        int extraHealth = 0;
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                extraHealth = (int)(healthEnemy.GetHealth() * 0.2f);
                this.healthEnemy.SetNewHealthValues(this.healthEnemy.GetHealth() + extraHealth);
                break;
            case _DifficultyMode.Hard:
                extraHealth = (int)(healthEnemy.GetHealth() * 0.35f);
                this.healthEnemy.SetNewHealthValues(this.healthEnemy.GetHealth() + extraHealth);
                break;
        }

        this.wasKilled = false;
        this.isAlive = false;
        this.hasBeenHit = false;
        this.movements.ResetValues();
        this.renderMesh.localPosition = Vector3.zero;
    }

    private void RemoveHealth(int _valueHit)
    {
        if (this.healthEnemy != null)
        {
            this.healthEnemy.RemoveHealth(_valueHit);
        }
    }

    /// <summary>
    /// This overload acts only while alive and after Movements has reached waypoint 1 or later. It
    /// marks megaBombWasUsed and removes health on every such hit, even while the tint is already
    /// showing.
    /// </summary>
    public override void EnableHitEffect(int _valueHit)
    {
        if (this.isAlive && this.movements.currentWaypoint >= 1)
        {
            if (!hasBeenHit)
            {
                this.hasBeenHit = true;
                this.turret1RenderMesh.material.SetColor("_Color", this.colorhits);
                this.turret2RenderMesh.material.SetColor("_Color", this.colorhits);
                this.bodyMesh.renderer.material.SetColor("_Color", this.colorhits);

                TimerManager.StartTimer(this.hitTime, this.ResetHitColorBody);
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
            }

            this.megaBombWasUsed = true;
            this.RemoveHealth(_valueHit);
        }
    }

    /// <summary>
    /// Health is removed before the checks. A hit that takes health to zero or below only plays the
    /// metallic sound. Missile hits spawn an explosion aimed at the next waypoint, and the tint
    /// starts only if it isn't already active.
    /// </summary>
    public override void EnableHitEffect(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType)
    {
        if (this.isAlive)
        {
            this.RemoveHealth(_valueHit);

            if (this.healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(this.explosionType, this.timeToDisableExplosion, this.tr.position, this.movements.assignedPathWP.GetNextWaypointByID(this.movements.currentWaypoint).position, this.movements.initialSpeed, true);
                }

                if (!this.hasBeenHit)
                {
                    this.hasBeenHit = true;
                    this.turret1RenderMesh.material.SetColor("_Color", this.colorhits);
                    this.turret2RenderMesh.material.SetColor("_Color", this.colorhits);
                    this.bodyMesh.renderer.material.SetColor("_Color", this.colorhits);

                    TimerManager.StartTimer(this.hitTime, this.ResetHitColorBody);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
                }
            }
        }
    }

    /// <summary>
    /// Timer callback that ends the tint started by either EnableHitEffect overload and allows the
    /// next hit to tint again.
    /// </summary>
    private void ResetHitColorBody()
    {
        this.turret1RenderMesh.material.SetColor("_Color", Color.white);
        this.turret2RenderMesh.material.SetColor("_Color", Color.white);
        this.bodyMesh.renderer.material.SetColor("_Color", Color.white);
        this.hasBeenHit = false;
    }

    private void EnableDeathEffect()
    {
        // The explosion starts at the boss position, aims toward the next waypoint on its path and
        // uses the path's initial speed.
        ExplosionsManager.instance.EnableExplosion(this.explosionType, this.timeToDisableExplosion, this.tr.position, this.movements.assignedPathWP.GetNextWaypointByID(this.movements.currentWaypoint).position, this.movements.initialSpeed, true);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
    }

    private void PlayExplosionAnimation()
    {
        this.explosionAnimation.gameObject.SetActive(true);
        this.explosionAnimation.Play();
    }

    /// <summary>
    /// Handler for the Movements shoot event. Nothing fires unless primaryShoot reports it can; the
    /// four shooting points and the current movement speed are passed before each shot.
    /// </summary>
    public override void ShootProcess()
    {
        if (this.primaryShoot.CanShoot())
        {
            this.primaryShoot.SetShootValues(ShootingPoint, ShootingPoint2, ShootingPoint3, ShootingPoint4, this.movements.movementSpeed);
            this.primaryShoot.ShootProcess();
        }
    }

    public override void HandleE_EvntPrimaryShootFired()
    {
        // Muzzle flashes need max quality and both flashes assigned; the shot sound plays in every
        // case.
        if (maxQualitySettings && muzzleFlash1 != null && muzzleFlash2 != null)
        {
            muzzleFlash1.ActiveMuzzleFlash();
            muzzleFlash2.ActiveMuzzleFlash();
        }

        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
    }

    public override void HandleE_EvntPrimaryShootCompleted()
    {
    }

    /// <summary>
    /// Per-frame step, skipped while dead or paused. Player contact is tested against a radius of
    /// 1.3 and deals damageOnCollision on each frame the test passes.
    /// </summary>
    public override void UpdateEnemy()
    {
        if (this.isAlive && !this.gameInPause)
        {
            this.movements.UpdateMovements(this.tr.position, this.tr, this.renderMesh);

            if (this.CheckCollisionWithPlayer(this.thePlayer.GetPlayerPosition(), this.tr.position, 1.3f))
            {
                this.thePlayer.EnableHitEffect(this.damageOnCollision);
            }

            if (this.rotateTurretToPlayer)
            {
                // Each target keeps its turret's own height, so LookAt only turns the turret
                // around the vertical axis.
                Vector3 targetPos = new Vector3(this.thePlayer.transform.position.x, this.turretGun1.position.y, this.thePlayer.transform.position.z);
                this.turretGun1.LookAt(targetPos);
                Vector3 targetPos2 = new Vector3(this.thePlayer.transform.position.x, this.turretGun2.position.y, this.thePlayer.transform.position.z);
                this.turretGun2.LookAt(targetPos2);
            }
        }
    }

    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (this.isAlive)
        {
            // Distances are compared on the XZ plane, so the bullet height is dropped first.
            bulletPos.y = 0f;

            Vector3 diffFromHit;

            for (int i = 0; i < this.hitpointsBody.Length; i++)
            {
                // Hitpoint x is shifted by the height gap between player and hitpoint. Example:
                // hitpoint x=10, y=2 and player y=5 gives x = 10 - (5 - 2) = 7.
                Vector3 hitPointPos = new Vector3(this.hitpointsBody[i].transform.position.x - (this.thePlayer.GetPlayerPosition().y - this.hitpointsBody[i].transform.position.y), 0f, this.hitpointsBody[i].transform.position.z);
                diffFromHit = bulletPos - hitPointPos;

                // The first hitpoint within the squared radius applies damage and returns 1, so
                // one bullet damages the boss at most once; 0 means a miss or a dead boss.
                if (diffFromHit.sqrMagnitude < this.sqrDetectionRadius)
                {
                    this.EnableHitEffect(hitValue, bulletPos, bulletType);
                    return 1;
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
        // Health and flags are reset before base activation, and health is restored once more
        // afterward.
        this.RestoreEnemyForNextWave();
        base.ActivateEnemy();

        if (this.healthEnemy != null)
        {
            this.healthEnemy.RestoreHealth();
        }

        // The boss starts on waypoint 0 and faces waypoint 1 when the path has more than one
        // waypoint, otherwise waypoint 0.
        this.tr.position = this.movements.assignedPathWP.GetWaypointByID(0).position;

        int nextWaypoint = 0;

        if (this.movements.wayPointCount > 1)
            nextWaypoint = 1;

        Vector3 targetPoint = this.movements.assignedPathWP.GetWaypointByID(nextWaypoint).position - this.tr.position;
        Quaternion targetRot = Quaternion.LookRotation(targetPoint);
        this.tr.rotation = targetRot;

        nextWaypoint = 0;
        this.movements.ResetValues();
        this.movements.movementDirection = this.tr.position - this.movements.assignedPathWP.GetWaypointByID(nextWaypoint).position;
    }

    public override void AssignPath(WaypointsManager newPath)
    {
        // Reuses the current waveID.
        this.AssignPath(newPath, this.waveID);
    }

    public override void AssignPath(WaypointsManager newPath, int waveValue)
    {
        base.AssignPath(newPath, waveValue);
        // Movements is configured after the base assignment, with the render mesh's current local
        // rotation.
        this.movements.SetMovementValues(newPath, this.renderMesh.localRotation);
    }
}
