/*
 * Runs a boss enemy made of a body and two wings, each with its own Health, whose movement,
 * shooting and path events come from a Movements component subscribed in Awake. Bullets are
 * matched against per-part hitpoints in CheckBulletCollision and routed to the hit handlers, and
 * the body takes no damage until both wings are gone. Each shot fired can also start a charged
 * beam: ShootRay, then LaunchRay after a timer, then StopRay, with UpdateEnemy raycasting the beam
 * each frame while it is live. Part deaths arrive through Health delegates and drive explosions,
 * wing removal and finally EnemyDead, and RestoreEnemyForNextWave puts everything back for reuse.
 */
using UnityEngine;


public class EnemyDragonFlyBoss : BaseEnemy
{
    /// <summary>
    /// Origin handed to the primary shoot; LateUpdate resets its local rotation each frame so it
    /// follows the turret.
    /// </summary>
    public Transform ShootingPoint;
    public MuzzleFlash muzzleFlash;
    public GameObject beamExplosion;
    public GameObject megaRay;
    public ParticleSystem megaRayParticles;
    public GameObject body;
    public GameObject bodyPart1;
    public GameObject bodyPart2;
    public GameObject bodyTail;
    /// <summary>
    /// Not read anywhere in this class; the beam's length is set through megaRay's local z scale
    /// instead.
    /// </summary>
    public float sizeMegaRay = 0.2f;
    public Health healthBody;
    public Health healthPartWings1;
    public Health healthPartWings2;
    public ParticleSystem hitEffectBody;
    public GameObject colliderWings1;
    public GameObject colliderWings2;
    public GameObject colliderBody;
    public ParticleSystem explosionEffectWings1;
    public ParticleSystem explosionEffectWings2;
    public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
    public float timeToDisableExplosion = 0.8f;
    public Animation explosionAnimation;
    public float animationSpeed = 0.85f;
    public Transform turretGun;
    public float turretRotationSpeed = 50;
    public AudioClip soundMegaRayInit;
    public AudioClip soundMegaRay;
    public int megaBeamDamage = 1;
    public Color colorhits = new Color();
    public float hitTime = 0.1f;
    public GameObject[] hitpointsBody;
    public GameObject[] hitpointsWing1;
    public GameObject[] hitpointsWing2;

    private Movements movements;
    /// <summary>
    /// Three blocks hold the hit colour so each part can flash on its own, and the white block
    /// restores a part after the flash; all are filled in Start under the tagID property.
    /// </summary>
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialProperty1 = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialProperty2 = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    /// <summary>
    /// Part whose explosion DisableTheExplosionEffect acts on: -1 none, 0 body, 1 first wing, 2
    /// second wing.
    /// </summary>
    private int partDestroyed = -1;
    /// <summary>
    /// Counts wings removed, raised 0.25 s after each wing dies; the body only takes damage once
    /// this reaches 2.
    /// </summary>
    private int totalPartsDestroyed = 0;
    /// <summary>
    /// rayShot is set when a beam starts charging and blocks another charge until StopRay; rayReady
    /// is set only while the beam is visible and enables the raycasts in UpdateEnemy.
    /// </summary>
    private bool rayShot = false;
    private bool rayReady = false;
    /// <summary>
    /// Shared by all three parts, so only one part flashes at a time; a hit on another part during
    /// a flash skips that part's flash and sound.
    /// </summary>
    private bool hasBeenHit = false;
    private Ray theCollisionRay1 = new Ray();
    private Ray theCollisionRay2 = new Ray();
    private Ray theCollisionRay3 = new Ray();
    /// <summary>
    /// Layer a raycast hit must be on before the beam counts as touching the player; Start sets it
    /// again to the same value.
    /// </summary>
    private int layerPlayer = 12;
    public override void Awake()
    {
        // Handlers are subscribed here, before Movements can raise its events, and removed in
        // OnDestroy.
        base.Awake();
        movements = GetComponent<Movements>();
        movements.EvntShootProcess += this.ShootProcess;
        movements.EvntPathCompleted += this.PathCompleted;
        movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
    }

    public override void Start()
    {
        // Cleared before base.Start so a reused boss does not keep the flag from an earlier mega
        // bomb hit.
        megaBombWasUsed = false;
        base.Start();
        layerPlayer = 12;
        isABoss = true;

        //Hit effect
        materialProperty.AddColor(tagID, colorhits);
        materialProperty1.AddColor(tagID, colorhits);
        materialProperty2.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);

        NGUITools.SetActive(beamExplosion, false);
        NGUITools.SetActive(megaRay, false);
        megaRayParticles.Stop(true);

        SoundManager.instance.LoadSound(soundMegaRay, 1f, true);
        SoundManager.instance.LoadSound(soundMegaRayInit, 1f, false);

        explosionAnimation["Take 001"].speed = animationSpeed;
        NGUITools.SetActive(explosionAnimation.gameObject, false);
        
        // Each part's death callback is wired to its own handler; PartDestroyedBody ends the
        // fight, the wing handlers only remove a wing.
        healthBody.setDelegateNoHealth(PartDestroyedBody);
        healthPartWings1.setDelegateNoHealth(PartDestroyed1);
        healthPartWings2.setDelegateNoHealth(PartDestroyed2);

        DisableAllHitEffects();
        DisableAllBodyEffects();

        partDestroyed = -1;
        totalPartsDestroyed = 0;

        // The bonus is taken from the body's health and added as the same flat amount to all three
        // parts. Example on Normal: body 100 and wing 50 gives a bonus of 20, so body 120 and wing
        // 70. Difficulty modes not listed leave health unchanged.
        int newHealth = 0;
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                {
                    newHealth = (int)(healthBody.GetHealth() * 0.2f);      //20% more health to the enemy

                    healthBody.SetNewHealthValues(healthBody.GetHealth() + newHealth);
                    healthPartWings1.SetNewHealthValues(healthPartWings1.GetHealth() + newHealth);
                    healthPartWings2.SetNewHealthValues(healthPartWings2.GetHealth() + newHealth);
                }
                break;
            case _DifficultyMode.Hard:
                {
                    newHealth = (int)(healthBody.GetHealth() * 0.35f);      //35% more health to the enemy

                    healthBody.SetNewHealthValues(healthBody.GetHealth() + newHealth);
                    healthPartWings1.SetNewHealthValues(healthPartWings1.GetHealth() + newHealth);
                    healthPartWings2.SetNewHealthValues(healthPartWings2.GetHealth() + newHealth);
                }
                break;
        }
    }

    void OnDestroy()
    {
        // Sounds loaded in Start are released here, and the event and delegate unsubscriptions
        // below keep Movements and Health from calling into this destroyed object.
        SoundManager.instance.RemoveSound(soundMegaRay);
        SoundManager.instance.RemoveSound(soundMegaRayInit);

        soundMegaRay = null;
        soundMegaRayInit = null;
        materialProperty = null;
        materialProperty1 = null;
        materialProperty2 = null;
        materialPropertyWhite = null;

        movements.EvntShootProcess -= this.ShootProcess;
        movements.EvntPathCompleted -= this.PathCompleted;
        movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;

        healthBody.setDelegateNoHealth(null);
        healthPartWings1.setDelegateNoHealth(null);
        healthPartWings2.setDelegateNoHealth(null);

        muzzleFlash = null;
        beamExplosion = null;
        megaRay = null;
        megaRayParticles = null;
        colliderWings1 = null;
        colliderWings2 = null;
        colliderBody = null;

        body = null;
        bodyPart1 = null;
        bodyPart2 = null;

        healthBody = null;
        healthPartWings1 = null;
        healthPartWings2 = null;

        hitEffectBody = null;

        explosionEffectWings1 = null;
        explosionEffectWings2 = null;
        explosionAnimation = null;
        turretGun = null;
    }


    public override void RestartEnemy()
    {
        // The pending LaunchRay timer is stopped before StopRay, so a beam that was charging
        // cannot appear after the reset.
        megaBombWasUsed = false;
        base.RestartEnemy();
        TimerManager.StopTimer(LaunchRay);
        StopRay();
        RestoreEnemyForNextWave();
    }

    /// <summary>
    /// Timer callback scheduled by PlayExplosionAnimation, 1.5 s after the body dies.
    /// </summary>
    void RemoveThisDeadEnemy()
    {
        TimerManager.StopTimer(LaunchRay);
        StopRay();
        EnemyDead();
    }

    public override void RemoveDeadEnemy()
    {
        // Stops the beam before the base removal so no timer or looping beam sound outlives the
        // enemy.
        TimerManager.StopTimer(LaunchRay);
        StopRay();
        base.RemoveDeadEnemy();
    }

    void RestoreEnemyForNextWave()
    {
        wasKilled = false;
        isAlive = false;
        hasBeenHit = false;
        movements.ResetValues();

        // Passing 0, 1 and 2 through DisableTheExplosionEffect moves both wing explosion effects
        // back under their colliders, since they are detached while playing. Case 0 does nothing.
        for (int i = 0; i < 3; i++)
        {
            partDestroyed = i;
            DisableTheExplosionEffect();
        }

        // Health is restored first so the difficulty bonus below is worked out from the restored
        // body value and not from a depleted one.
        healthBody.RestoreHealth();
        healthPartWings1.RestoreHealth();
        healthPartWings2.RestoreHealth();

        int newHealth = 0;
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                {
                    newHealth = (int)(healthBody.GetHealth() * 0.2f);      //20% more health to the enemy

                    healthBody.SetNewHealthValues(healthBody.GetHealth() + newHealth);
                    healthPartWings1.SetNewHealthValues(healthPartWings1.GetHealth() + newHealth);
                    healthPartWings2.SetNewHealthValues(healthPartWings2.GetHealth() + newHealth);
                }
                break;
            case _DifficultyMode.Hard:
                {
                    newHealth = (int)(healthBody.GetHealth() * 0.35f);      //35% more health to the enemy

                    healthBody.SetNewHealthValues(healthBody.GetHealth() + newHealth);
                    healthPartWings1.SetNewHealthValues(healthPartWings1.GetHealth() + newHealth);
                    healthPartWings2.SetNewHealthValues(healthPartWings2.GetHealth() + newHealth);
                }
                break;
        }
        
        rayShot = false;
        rayReady = false;

        // Both wings and their colliders are turned back on below, and renderMesh is moved back
        // from the far-off position PartDestroyedBody sends it to.
        partDestroyed = -1;
        totalPartsDestroyed = 0;

        bodyPart1.SetActive(true);
        bodyPart2.SetActive(true);
        colliderWings1.SetActive(true);
        colliderWings2.SetActive(true);
        turretGun.gameObject.SetActive(true);
        renderMesh.localPosition = new Vector3(0, -0.2f, 0);
    }

    /// <summary>
    /// Health callback for the body: the boss stops counting as alive, its mesh is moved far away
    /// instead of being deactivated, shooting and the beam stop, and PlayExplosionAnimation
    /// schedules the final removal.
    /// </summary>
    void PartDestroyedBody()
    {
        isAlive = false;
        shadowEnemiesScript.DisableShadow(true);
        renderMesh.localPosition = new Vector3(-3000, -3500, -3000);
        turretGun.gameObject.SetActive(false);
        // Set before the 1.3 s timer so DisableTheExplosionEffect reads the body case when it
        // fires.
        partDestroyed = 0;
        EnableExplosionEffectForBody();
        PlayExplosionAnimation();
        primaryShoot.DisableShoot();

        TimerManager.StopTimer(LaunchRay);
        StopRay();

        TimerManager.StartTimer(1.3f, DisableTheExplosionEffect);
    }

    void PlayExplosionAnimation()
    {
        NGUITools.SetActive(explosionAnimation.gameObject, true);
        explosionAnimation.Play();
        TimerManager.StartTimer(1.5f, RemoveThisDeadEnemy);
    }

    /// <summary>
    /// Health callback for the first wing. Turning off its collider at once stops bullet checks,
    /// contact damage and further damage to it. The mesh is hidden and counted 0.25 s later, and
    /// the explosion is reattached after 1.2 s.
    /// </summary>
    void PartDestroyed1()
    {
        partDestroyed = 1;

        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);

        EnableExplosionEffectForWing1();
        colliderWings1.SetActive(false);
        TimerManager.StartTimer(0.25f, RemoveDestroyedWing1);
        // The part number is passed as timer data because partDestroyed may be overwritten by
        // another part before this timer fires.
        TimerManager.StartTimer(1.2f, DisableTheExplosionEffectOfPart, 1);
    }

    void PartDestroyed2()
    {
        partDestroyed = 2;

        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);

        EnableExplosionEffectForWing2();
        colliderWings2.SetActive(false);
        TimerManager.StartTimer(0.25f, RemoveDestroyedWing2);
        TimerManager.StartTimer(1.2f, DisableTheExplosionEffectOfPart, 2);
    }

    /// <summary>
    /// Raising the count here, not in PartDestroyed1, delays body vulnerability until the wing has
    /// visibly gone.
    /// </summary>
    void RemoveDestroyedWing1()
    {
        bodyPart1.SetActive(false);
        totalPartsDestroyed++;
    }

    void RemoveDestroyedWing2()
    {
        bodyPart2.SetActive(false);
        totalPartsDestroyed++;
    }

    /// <summary>
    /// Timer callback that ends the body flash by putting white back on the body and tail and
    /// releasing the shared hit flag.
    /// </summary>
    void ResetHitColorBody()
    {
        hasBeenHit = false;
        body.renderer.SetPropertyBlock(materialPropertyWhite);
        bodyTail.renderer.SetPropertyBlock(materialPropertyWhite);
    }

    void ResetHitColorWing1()
    {
        hasBeenHit = false;
        bodyPart1.renderer.SetPropertyBlock(materialPropertyWhite);
    }

    void ResetHitColorWing2()
    {
        hasBeenHit = false;
        bodyPart2.renderer.SetPropertyBlock(materialPropertyWhite);
    }

    /// <summary>
    /// Body hit handler. It only removes health after both wings are counted as removed. Until then
    /// a hit only places the body hit particles and plays a sound.
    /// </summary>
    public void EnableHitEffectBody(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            if (totalPartsDestroyed >= 2)   //BodyPArt main
            {
                healthBody.RemoveHealth(_valueHit);

                // The health check comes after RemoveHealth, and the Health component is expected
                // to fire PartDestroyedBody on reaching zero, so only a sound is played here.
                if (healthBody.GetHealth() <= 0)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }

                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    // The explosion is placed at tr.position and also given the position of the
                    // next waypoint on the path and the path's initial speed.
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                    movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
                }

                // The body and its tail flash together and the colour is reset after hitTime
                // seconds; during a flash, later hits only remove health.
                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    body.renderer.SetPropertyBlock(materialProperty);
                    bodyTail.renderer.SetPropertyBlock(materialProperty);
                    TimerManager.StartTimer(hitTime, ResetHitColorBody);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }
            }
            else    //Part 1 and 2 are alive..  BodyPart forward
            {
                // The particles are placed at the hit's x and z, raised 0.2 above the body
                // collider's height.
                Vector3 newPosition;
                newPosition.x = theHitPoint.x;
                newPosition.y = colliderBody.transform.position.y + 0.2f;
                newPosition.z = theHitPoint.z;

                hitEffectBody.transform.position = newPosition;
                hitEffectBody.Play(true);

                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                    movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
                    return;
                }
                else
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the body once it is vulnerable, gated on the wing collider still being active
    /// so a destroyed wing takes no more hits.
    /// </summary>
    public void EnableHitEffectPart1(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            if (colliderWings1.activeSelf)
            {
                healthPartWings1.RemoveHealth(_valueHit);

                if (healthPartWings1.GetHealth() <= 0)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }

                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                    movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
                }

                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    bodyPart1.renderer.SetPropertyBlock(materialProperty1);
                    TimerManager.StartTimer(hitTime, ResetHitColorWing1);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }
            }
        }
    }

    public void EnableHitEffectPart2(int _valueHit, Vector3 theHitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            if (colliderWings2.activeSelf)
            {
                healthPartWings2.RemoveHealth(_valueHit);
                if (healthPartWings2.GetHealth() <= 0)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }

                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
                    movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
                }

                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    bodyPart2.renderer.SetPropertyBlock(materialProperty2);
                    TimerManager.StartTimer(hitTime, ResetHitColorWing2);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Area hit that skips hitpoint tests, used only once the boss has reached waypoint 1 or later.
    /// The wings are hit before the body, but the body still ignores damage in this call if the
    /// wings die here, since totalPartsDestroyed rises only 0.25 s later.
    /// </summary>
    public override void EnableHitEffect(int _valueHit)
    {
        if (isAlive)
        {
            if (movements.currentWaypoint >= 1)
            {
                megaBombWasUsed = true;
                EnableHitEffectPart1(_valueHit, Vector3.zero, _BulletTypes._machineGun);
                EnableHitEffectPart2(_valueHit, Vector3.zero, _BulletTypes._machineGun);
                EnableHitEffectBody(_valueHit, Vector3.zero, _BulletTypes._machineGun);
            }
        }
    }

    void DisableAllHitEffects()
    {
        hitEffectBody.Stop(true);
    }

    void DisableAllBodyEffects()
    {
        explosionEffectWings1.Stop(true);
        explosionEffectWings2.Stop(true);
    }

    /// <summary>
    /// The effect is unparented while it plays so it stays in the world after the wing mesh is
    /// switched off; DisableTheExplosionEffect parents it again.
    /// </summary>
    void EnableExplosionEffectForWing1()
    {
        explosionEffectWings1.Play(true);
        explosionEffectWings1.transform.parent = null;
    }

    void EnableExplosionEffectForWing2()
    {
        explosionEffectWings2.Play(true);
        explosionEffectWings2.transform.parent = null;
    }

    void EnableExplosionEffectForBody()
    {
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position,
        movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
    }

    /// <summary>
    /// Reads the part number stored by PartDestroyed1 or PartDestroyed2 and writes it to
    /// partDestroyed before the shared disable logic runs.
    /// </summary>
    void DisableTheExplosionEffectOfPart(TimerCallBackData data)
    {
        partDestroyed = (int)data.dataCallback[0];
        DisableTheExplosionEffect();
    }

    void DisableTheExplosionEffect()
    {
        switch (partDestroyed)
        {
            case 0:
                break;
            case 1:
                explosionEffectWings1.Stop(true);
                // The effect is parented again to the wing collider at zero local offset, so the
                // next explosion starts from the wing.
                explosionEffectWings1.transform.parent = colliderWings1.transform;
                explosionEffectWings1.transform.localPosition = Vector3.zero;
                break;
            case 2:
                explosionEffectWings2.Stop(true);
                explosionEffectWings2.transform.parent = colliderWings2.transform;
                explosionEffectWings2.transform.localPosition = Vector3.zero;
                break;
            default:
                break;
        }
    }

    public override void UpdateEnemy()
    {
        base.UpdateEnemy();

        if (!gameInPause)
        {
            if (isAlive)
            {
                // Movements moves the boss and renderMesh along the assigned path; the contact
                // checks below then use the updated positions.
                movements.UpdateMovements(tr.position, tr, renderMesh);

                // The body and each active wing are tested separately with a 1.3 radius, so the
                // player can take contact damage from more than one part in a frame.
                if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderBody.transform.position, 1.3f))
                {
                    thePlayer.EnableHitEffect(damageOnCollision);
                }

                if (colliderWings1.activeSelf)
                {
                    if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderWings1.transform.position, 1.3f))
                    {
                        thePlayer.EnableHitEffect(damageOnCollision);
                    }
                }

                if (colliderWings2.activeSelf)
                {
                    if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), colliderWings2.transform.position, 1.3f))
                    {
                        thePlayer.EnableHitEffect(damageOnCollision);
                    }
                }

                if (rayReady)
                {
                    // Three parallel rays share the beam's x and y and are spread in z, at offsets
                    // 0, +0.45 and -0.35 from tr.position, to cover the beam's width.
                    theCollisionRay1.direction = tr.forward;
                    theCollisionRay2.direction = tr.forward;
                    theCollisionRay3.direction = tr.forward;

                    theCollisionRay1.origin = new Vector3(megaRay.transform.position.x, megaRay.transform.position.y, tr.position.z);
                    theCollisionRay2.origin = new Vector3(megaRay.transform.position.x, megaRay.transform.position.y, tr.position.z + 0.45f);
                    theCollisionRay3.origin = new Vector3(megaRay.transform.position.x, megaRay.transform.position.y, tr.position.z - 0.35f);
                    // Ray length is how far tr.position is ahead of the player in x. Example: x 10
                    // against a player at 4 gives 6. If the player is further along x, the length
                    // becomes 1.
                    float diff = tr.position.x - thePlayer.GetPlayerPosition().x;

                    if (diff < 0)
                    {
                        diff = 1.0f;
                    }

                    RaycastHit hit;
                    RaycastHit hit2 = new RaycastHit();
                    RaycastHit hit3 = new RaycastHit();

                    // The non-short-circuit | makes all three raycasts run so hit2 and hit3 are
                    // always filled. The first ray that hit the player's layer, in order 1, 2, 3,
                    // decides where the beam impact goes.
                    if (Physics.Raycast(theCollisionRay1, out hit, diff) | Physics.Raycast(theCollisionRay2, out hit2, diff) | Physics.Raycast(theCollisionRay3, out hit3, diff))
                    {
                        if (hit.transform != null && hit.transform.gameObject.layer == layerPlayer)
                        {
                            SetBeamExplosionOnPosition(hit.point);
                        }
                        else if (hit2.transform != null && hit2.transform.gameObject.layer == layerPlayer)
                        {
                            SetBeamExplosionOnPosition(hit2.point);
                        }
                        else if (hit3.transform != null && hit3.transform.gameObject.layer == layerPlayer)
                        {
                            SetBeamExplosionOnPosition(hit3.point);
                        }
                        else
                        {
                            HideBeamExplosion();
                        }
                    }
                    else
                    {
                        HideBeamExplosion();
                    }
                }
            }
        }
    }

    void LateUpdate()
    {
        if (!gameInPause)
        {
            if (isAlive)
            {
                // The turret turns toward the player by at most turretRotationSpeed degrees per
                // second. Example: 50 at 60 frames per second is about 0.83 degrees per frame.
                Vector3 direction = thePlayer.transform.position - turretGun.position;
                Quaternion rot = Quaternion.LookRotation(direction, Vector3.up);
                turretGun.rotation = Quaternion.RotateTowards(turretGun.rotation, rot, turretRotationSpeed * Time.deltaTime);
                // Local roll is cleared after the rotation so the turret only pitches and yaws.
                turretGun.localEulerAngles = new Vector3(turretGun.localEulerAngles.x, turretGun.localEulerAngles.y, 0f);
                ShootingPoint.localRotation = Quaternion.identity;
            }
        }
    }


    /// <summary>
    /// Raised by Movements. It only fires when the primary shoot allows it, from ShootingPoint and
    /// at the current movement speed.
    /// </summary>
    public override void ShootProcess()
    {
        if (primaryShoot.CanShoot())
        {
            primaryShoot.SetShootValues(ShootingPoint, null, movements.movementSpeed);
            primaryShoot.ShootProcess();
        }
    }

    /// <summary>
    /// The method called when the primary shoot its fired
    /// </summary>
    public override void HandleE_EvntPrimaryShootFired()
    {
        if (maxQualitySettings)
        {
            if (muzzleFlash != null)
            {
                muzzleFlash.ActiveMuzzleFlash();
            }
        }

        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);

        // A beam is only charged when none is in progress. The player must be more than one unit
        // ahead along tr.forward, and the player direction's dot product with tmpFwd must be
        // between -3.0 and 3.5.
        if (!rayShot)
        {
            Vector3 tmpFwd = tr.TransformDirection(tr.forward);
            Vector3 tmpPlayerDir = thePlayer.GetPlayerPosition() - tr.position;

            if (Vector3.Dot(tmpPlayerDir, tr.forward) > 1.0f)
            {
                if (Vector3.Dot(tmpFwd, tmpPlayerDir) < 3.5f && Vector3.Dot(tmpFwd, tmpPlayerDir) > -3.0f)
                {
                    rayShot = true;
                    ShootRay();
                }
            }
        }
    }

    /// <summary>
    /// Charging stage: the init sound and particles play, and the beam itself appears 0.9 s later
    /// in LaunchRay.
    /// </summary>
    void ShootRay()
    {
        SoundManager.instance.PlaySound(soundMegaRayInit);
        megaRayParticles.Play(true);
        TimerManager.StartTimer(0.9f, LaunchRay);
    }

    /// <summary>
    /// If the boss died while charging, the beam is cleared instead of shown. Otherwise it is shown
    /// at the default length of 1.3, raycasting starts through rayReady, and it stops after 2.5 s.
    /// </summary>
    void LaunchRay()
    {
        if (isAlive)
        {
            NGUITools.SetActive(megaRay, true);
            megaRay.transform.localScale = new Vector3(1, 1, 1.3f);
            SoundManager.instance.PlaySound(soundMegaRay);
            rayReady = true;
            TimerManager.StartTimer(2.5f, StopRay);
        }
        else
        {
            StopRay();
        }
    }

    /// <summary>
    /// Resets both flags so a new charge can start, and hides the beam and impact; called from
    /// timers, deaths and resets, so it must work when no beam is active.
    /// </summary>
    void StopRay()
    {
        rayShot = false;
        rayReady = false;
        megaRayParticles.Stop(true);
        SoundManager.instance.StopSound(soundMegaRay);
        NGUITools.SetActive(megaRay, false);
        NGUITools.SetActive(beamExplosion, false);
    }

    /// <summary>
    /// Shortens the beam to reach the impact point. Example: tr.position.x of 20 and an impact at x
    /// 8.18 give diff 10 and a z scale of 0.82. A diff of zero or less keeps the default 1.3.
    /// </summary>
    public void SetBeamExplosionOnPosition(Vector3 newpos)
    {
        float diff = (tr.position.x - (newpos.x + 1.82f));

        if (diff > 0)
        {
            megaRay.transform.localScale = new Vector3(1, 1, diff * 0.082f);
        }
        else
        {
            megaRay.transform.localScale = new Vector3(1, 1, 1.3f);
        }

        beamExplosion.transform.position = newpos;
        NGUITools.SetActive(beamExplosion, true);
        // Called each frame the beam touches the player, so beam damage repeats every frame of
        // contact.
        thePlayer.EnableHitEffect(megaBeamDamage);
    }

    /// <summary>
    /// Returns the beam to its default length when the rays hit nothing on the player's layer.
    /// </summary>
    public void HideBeamExplosion()
    {
        NGUITools.SetActive(beamExplosion, false);
        megaRay.transform.localScale = new Vector3(1, 1, 1.3f);
    }

    /// <summary>
    /// The method called when the enemy path has been completed
    /// </summary>
    public override void PathCompleted(bool destroyAtendpath)
    {
        base.PathCompleted(destroyAtendpath);
    }

    /// <summary>
    /// Reset runs before base.ActivateEnemy. The boss is then placed on waypoint 0 and turned to
    /// face waypoint 1, or waypoint 0 when the path has only one point.
    /// </summary>
    public override void ActivateEnemy()
    {
        RestoreEnemyForNextWave();
        SoundManager.instance.StopSound(soundMegaRay);

        base.ActivateEnemy();

        tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
        int nextNode = 0;

        if (movements.wayPointCount > 1)
        {
            nextNode = 1;
        }

        Vector3 newDir = movements.assignedPathWP.GetWaypointByID(nextNode).position - tr.position;
        Quaternion newRot = Quaternion.LookRotation(newDir);
        tr.rotation = newRot;

        nextNode = 0;
        movements.ResetValues();
        movements.movementDirection = tr.position - movements.assignedPathWP.GetWaypointByID(nextNode).position;
    }

    public override void AssignPath(WaypointsManager newPath)
    {
        // This overload passes on the current waveID.
        AssignPath(newPath, waveID);
    }

    public override void AssignPath(WaypointsManager newPath, int waveValue)
    {
        base.AssignPath(newPath, waveValue);
        // After the base assignment, Movements gets the path and the mesh's current local
        // rotation.
        movements.SetMovementValues(newPath, renderMesh.localRotation);
    }

    /// <summary>
    /// Bullet test returns 3 on a hit and 0 otherwise. The body hitpoints are tested first, so a
    /// bullet overlapping both a wing and the body hits the body, and wings are tested only while
    /// their colliders are active.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            // The bullet is flattened to y = 0 and each hitpoint is compared on the x–z plane.
            bulletPos.y = 0;    //remove height value for the process..

            for (int i = 0; i < hitpointsBody.Length; i++)
            {
                // The hitpoint's x is shifted by its height gap to the player. Example: a hitpoint
                // at x 5 and y 1 with the player at y 3 is tested at x 3.
                Vector3 spherePosition = new Vector3(hitpointsBody[i].transform.position.x - (thePlayer.GetPlayerPosition().y - hitpointsBody[i].transform.position.y), 0, hitpointsBody[i].transform.position.z);
                Vector3 theDirection = bulletPos - spherePosition;
                if (theDirection.sqrMagnitude < sqrDetectionRadius)
                {
                    EnableHitEffectBody(hitValue, bulletPos, bulletType);
                    return 3;
                }
            }

            if (colliderWings1.activeSelf)
            {
                for (int i = 0; i < hitpointsWing1.Length; i++)
                {
                    Vector3 spherePosition = new Vector3(hitpointsWing1[i].transform.position.x - (thePlayer.GetPlayerPosition().y - hitpointsWing1[i].transform.position.y), 0, hitpointsWing1[i].transform.position.z);
                    Vector3 theDirection = bulletPos - spherePosition;

                    if (theDirection.sqrMagnitude < sqrDetectionRadius)
                    {
                        EnableHitEffectPart1(hitValue, bulletPos, bulletType);
                        return 3;
                    }
                }
            }

            if (colliderWings2.activeSelf)
            {
                for (int i = 0; i < hitpointsWing2.Length; i++)
                {
                    Vector3 spherePosition = new Vector3(hitpointsWing2[i].transform.position.x - (thePlayer.GetPlayerPosition().y - hitpointsWing2[i].transform.position.y), 0, hitpointsWing2[i].transform.position.z);
                    Vector3 theDirection = bulletPos - spherePosition;

                    if (theDirection.sqrMagnitude < sqrDetectionRadius)
                    {
                        EnableHitEffectPart2(hitValue, bulletPos, bulletType);
                        return 3;
                    }
                }
            }
        }
        return 0;
    }
}
