/*
 * Runs a boss octopus that rises from the water after a scripted ship-sinking intro, then
 * alternates between a sweeping mega ray and tentacle slams. The intro is a chain of TimerManager
 * callbacks: ActivateEnemy, StartShipImmersion, HideShipAndTentacles, ActivateThisGroundEnemy and
 * the emersion clips lead to ActivateEnemyAfterAnimations, which raises
 * E_OctopusDialogToEnterScene; ActivateBossAfterDialog then sets isAlive and starts combat. During
 * combat, _enemyAI selects what UpdateEnemy does each frame, and StopRay and TentacleAttack hand
 * control back to ChangeToRandomState through timers. The head only takes damage after every child
 * tentacle in childEnemies has reported its death through OneEnemyDestroyed; until then, hits go
 * to the tentacles and the two support fish. RestartEnemy undoes the intro and combat state so the
 * fight can run again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EnemyOctopus : BaseEnemy
{
    #region CONSTANTS
    /// <summary>
    /// Number of slams in one tentacle phase; TentacleAttack ends the phase and schedules a new
    /// state when totalAttacksWithTentacle reaches it.
    /// </summary>
    private const int maxAttacksWithTentacle = 3;
    #endregion

    #region EXPOSE VARIABLES
    /// <summary>
    /// Explosion passed to ExplosionsManager at the boss position when a missile hits, together
    /// with timeToDisableExplosion.
    /// </summary>
    public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
    
    public float timeToDisableExplosion = 0.8f;
    
    public Transform turretGun;
    public GameObject beamExplosion;
    public GameObject megaRay;
    public ParticleSystem megaRayParticles;
    public AudioClip soundEvilLaugh;
    public AudioClip soundWhip;

    public AnimationClip shipImmersion;
    public AnimationClip shipIdle;

    public Animation animationComponent;
    public AnimationClip emersionAnimation;
    public AnimationClip idleAnimation;
    public AnimationClip attackAnimation;
    public AnimationClip dieAnimation;

    public GameObject headFoamGO;

    public GameObject tentacleAttackObject;
    public GameObject tentaclesObject;

    public GameObject bodyHitablePart;
    public Health healthBody;
    public Renderer hitPartRenderer;
    public ParticleSystem hitEffectBody;
    public Transform hitBox;
    public ParticleSystem waterEffectTentacleAttackPS;

    public ParticleSystem[] waterEffectForOctopusEmmersion;
    public ParticleSystem[] waterEffectForEmmersionPS;
    public TweenPosition[] waterTweenEffectForEmmersion;

    public float tentacleAttackRate = 1f;
    public int megaBeamDamage = 1;

    public Animation animationTentaclesComponent;
    public AnimationClip emersionAnimationTentacles;
    public AnimationClip idleAnimationTentacles;

    public float immersionShipAnimationSpeed = 1f;
    public float emersionAnimationSpeed = 1f;
    public float idleAnimationSpeed = 1f;
    public float attackAnimationSpeed = 1f;
    public float dieAnimationSpeed = 1f;

    /// <summary>
    /// Tint written to the hit renderer's _Color for hitTime seconds when the head is damaged;
    /// ResetHitColor puts it back to white.
    /// </summary>
    public Color colorhits = new Color();
    public float hitTime = 0.1f;

    public Animation tentacleAttackAnimation;
    public Animation explosionAnimationTentacle;
    public BoxCollider tentacleAttackCollider;

    /// <summary>
    /// Tentacle parts that must all die before the head becomes hittable; Start hooks
    /// OneEnemyDestroyed to each one and stores their count in totalInList.
    /// </summary>
    public List<EnemyTentaclesOctopus> childEnemies = new List<EnemyTentaclesOctopus>();

    public EnemyFishOctopus fishSupportBuddy1;
    public EnemyFishOctopus fishSupportBuddy2;

    public AudioClip soundMegaRayInit;
    public AudioClip soundMegaRay;

    public float emersionAnimationTentaclesSpeed = 1f;
    public float idleAnimationTentaclesSpeed = 1f;

    /// <summary>
    /// Raised by ActivateEnemyAfterAnimations when the emersion clips end; combat only begins once
    /// ActivateBossAfterDialog is called.
    /// </summary>
    public Action E_OctopusDialogToEnterScene;
    public Action E_OctopusOnScene;

    [HideInInspector]
    public AIOCTOPUS _enemyAI;

    /// <summary>
    /// Combat states read by UpdateEnemy and SetGamePaused; None means no attack runs, which is the
    /// case during the intro, between phases and after death.
    /// </summary>
    public enum AIOCTOPUS
    {
        None = 0,
        EnterOnScene,
        FireMegaRay,
        AttackTentacle,
        Max,
    }
    #endregion

    #region PRIVATE VARIABLES
    private Animation animationShip;

    /// <summary>
    /// Count of dead child tentacles; OneEnemyDestroyed sets it to 99999 once all are down, so
    /// later death reports can never match totalInList again.
    /// </summary>
    private int totalPartsDestroyed;

    /// <summary>
    /// Time.time at which the next tentacle slam is allowed; each slam advances it by
    /// tentacleAttackRate.
    /// </summary>
    private float nextShot = 0f;

    private int totalInList;

    private bool headIsActive;

    private GameObject bigTentacles1Object;
    private GameObject bigTentacles2Object;
    private GameObject battleShipObject;
    private GameObject battleShipFoamObject;

    /// <summary>
    /// True only between LaunchRay and StopRay, while the beam is visible; UpdateEnemy raycasts for
    /// beam damage only then.
    /// </summary>
    private bool rayReady = false;

    /// <summary>
    /// Layer that a beam raycast hit must be on to count as the player; Start writes 12 again.
    /// </summary>
    private int layerPlayer = 12;
    /// <summary>
    /// Lets HideBeamExplosion do its hiding work once per run of misses; SetBeamExplosionOnPosition
    /// clears it on each hit.
    /// </summary>
    private bool checkCollisionWithRay = false;

    private int totalAttacksWithTentacle = 0;

    /// <summary>
    /// Makes the first ChangeToRandomState after the opening ray go to a tentacle phase instead of
    /// rolling.
    /// </summary>
    private bool firstTimeAttacking = true;
    /// <summary>
    /// Guards the hit flash so repeated hits within hitTime don't start another color timer.
    /// </summary>
    private bool hasBeenHit;

    private Ray theCollisionRay1 = new Ray();
    private Ray theCollisionRay2 = new Ray();
    private Ray theCollisionRay3 = new Ray();

    /// <summary>
    /// Default x-scale of the beam; zero until ActivateBossAfterDialog sets it to 2.45, and used
    /// whenever the beam meets nothing closer.
    /// </summary>
    private float rayDistance = 0f;

    /// <summary>
    /// Spawn points for the two support fish; TentacleAttack reads indices 0 and 1, so the scene
    /// needs at least two objects tagged PivotEnemiesOctopus.
    /// </summary>
    private Transform[] pivotsForFishes;
    #endregion

    #region INHERIT METHODS

    public override void Awake()
    {
        base.Awake();
    }

	// Use this for initialization
	public override void Start ()
    {
        base.Start();

        isABoss = true;

        layerPlayer = 12;

        // Beam, impact and charge particles start hidden; LaunchRay and SetBeamExplosionOnPosition
        // turn them on.
        NGUITools.SetActive(beamExplosion, false);
        NGUITools.SetActive(megaRay, false);

        megaRayParticles.Stop();

        // Sounds are registered with SoundManager here so PlaySound can use them, and OnDestroy
        // removes them.
        SoundManager.instance.LoadSound(soundMegaRay, 1f, true);
        SoundManager.instance.LoadSound(soundMegaRayInit, 1f, false);
        SoundManager.instance.LoadSound(soundWhip, 1f, false);
        SoundManager.instance.LoadSound(soundEvilLaugh, 0.9f, false);

        // Clip speeds come from the speed fields, but the timers elsewhere multiply
        // AnimationClip.length, which does not change with these speeds; changing a speed shifts a
        // clip against its timer.
        animationComponent[emersionAnimation.name].speed = emersionAnimationSpeed;
        animationComponent[idleAnimation.name].speed = idleAnimationSpeed;
        animationComponent[attackAnimation.name].speed = attackAnimationSpeed;
        animationComponent[dieAnimation.name].speed = dieAnimationSpeed;

        animationTentaclesComponent[emersionAnimationTentacles.name].speed = emersionAnimationTentaclesSpeed;
        animationTentaclesComponent[idleAnimationTentacles.name].speed = idleAnimationTentaclesSpeed;

        explosionAnimationTentacle.gameObject.SetActive(false);

        totalPartsDestroyed = 0;

        // EnemyIsDead runs when the body health reports no health left.
        healthBody.setDelegateNoHealth(EnemyIsDead);
        int healthDifference = 0;
        // Raises body health by difficulty. With 100 health, Normal gives 100 + (int)20 = 120 and
        // Hard gives 100 + 35 = 135; any other mode keeps the set value. The int cast truncates,
        // so 7 health on Normal gains only (int)1.4 = 1.
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                healthDifference = (int)(healthBody.GetHealth() * 0.2f);
                healthBody.SetNewHealthValues(healthBody.GetHealth() + healthDifference);
                break;
            case _DifficultyMode.Hard:
                healthDifference = (int)(healthBody.GetHealth() * 0.35f);
                healthBody.SetNewHealthValues(healthBody.GetHealth() + healthDifference);
                break;
        }
        
        hitEffectBody.Stop();

        totalInList = childEnemies.Count;

        // The intro props are found by exact object name and the ship animation by tag, so these
        // objects must exist in the scene under these names and that tag.
        bigTentacles1Object = GameObject.Find("big_tentacle04");
        bigTentacles2Object = GameObject.Find("big_tentacle05");
        battleShipObject = GameObject.Find("battleship");
        battleShipFoamObject = GameObject.Find("ship_foam");

        GameObject immersionTile = GameObject.FindWithTag("Level12TileImmersion");
        animationShip = immersionTile.GetComponent<Animation>();
        animationShip[shipImmersion.name].speed = immersionShipAnimationSpeed;
        immersionTile = null;

        // Detaching the hit box lets RecalculateColliderBounds place it in world space independent
        // of the boss transform.
        hitBox.parent = null;

        // Head mesh, tentacles and the slam object stay hidden until the intro shows them.
        renderMesh.gameObject.SetActive(false);

        tentaclesObject.SetActive(false);

        tentacleAttackObject.SetActive(false);

        for(int i = 0; i < waterEffectForEmmersionPS.Length; i++)
        {
            waterEffectForEmmersionPS[i].Stop();
        }

        for(int i = 0; i < waterEffectForOctopusEmmersion.Length; i++)
        {
            waterEffectForOctopusEmmersion[i].Stop();
        }

        // Each tentacle's death feeds OneEnemyDestroyed, which unlocks the head.
        for(int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].setDelegateDead(OneEnemyDestroyed);
        }

        // Copies the transforms of the tagged fish pivots.
        GameObject[] pivotsForFishesAux = GameObject.FindGameObjectsWithTag("PivotEnemiesOctopus");
        pivotsForFishes = new Transform[pivotsForFishesAux.Length];
        for(int i = 0; i < pivotsForFishesAux.Length; i++)
        {
            pivotsForFishes[i] = pivotsForFishesAux[i].GetComponent<Transform>();
        }
	}

    /// <summary>
    /// Unhooks the callbacks set in Start, so later death reports from the children or health are
    /// no longer routed here, and releases the sounds loaded there.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].setDelegateDead(null);
        }

        healthBody.setDelegateNoHealth(null);
        isAlive = false;

        SoundManager.instance.RemoveSound(soundEvilLaugh);
        SoundManager.instance.RemoveSound(soundWhip);
        SoundManager.instance.RemoveSound(soundMegaRay);
        SoundManager.instance.RemoveSound(soundMegaRayInit);

        bigTentacles1Object = null;
        bigTentacles2Object = null;
        battleShipObject = null;
        battleShipFoamObject = null;

        childEnemies.Clear();
        childEnemies = null;

        animationShip = null;
        animationComponent = null;
        animationTentaclesComponent = null;
        tentacleAttackAnimation = null;
        emersionAnimation = null;
        idleAnimation = null;
        attackAnimation = null;
        dieAnimation = null;

        turretGun = null;
    }

    /// <summary>
    /// Freezes the state-specific motion along with the base pause: the turret sweep tween in
    /// FireMegaRay and the slam animation in AttackTentacle. Nothing happens here while the boss is
    /// not alive.
    /// </summary>
    protected override void SetGamePaused(bool theValue)
    {
        if (isAlive)
        {
            base.SetGamePaused(theValue);

            if (gameInPause)
            {
                if (_enemyAI == AIOCTOPUS.FireMegaRay && LeanTween.isTweening(turretGun.gameObject))
                {
                    LeanTween.pause(turretGun.gameObject);
                }

                if (_enemyAI == AIOCTOPUS.AttackTentacle)
                {
                    tentacleAttackAnimation.Stop();
                }
            }
            else
            {
                if (_enemyAI == AIOCTOPUS.FireMegaRay)
                {
                    LeanTween.resume(turretGun.gameObject);
                }

                if (_enemyAI == AIOCTOPUS.AttackTentacle)
                {
                    tentacleAttackAnimation.Play();
                }
            }
        }
    }

    public override void RestartEnemy()
    {
        megaBombWasUsed = false;

        base.RestartEnemy();

        firstTimeAttacking = true;

        totalAttacksWithTentacle = 0;

        totalPartsDestroyed = 0;

        hasBeenHit = false;

        // StopRay can schedule ChangeToRandomState while the boss is still alive; the StopTimer
        // calls below cancel that and any pending ray launch.
        StopRay();

        LeanTween.pause(turretGun.gameObject);

        // With isAlive false, a LaunchRay timer that still fires goes straight to StopRay instead
        // of showing the beam.
        isAlive = false;
        headIsActive = false;

        wasKilled = false;

        hitEffectBody.Stop();

        renderMesh.gameObject.SetActive(true);
        headFoamGO.SetActive(true);

        ResetHitColor();

        TimerManager.StopTimer(ChangeToRandomState);
        TimerManager.StopTimer(LaunchRay);

        rayReady = false;

        // Health is restored before the difficulty bonus below is applied again.
        healthBody.RestoreHealth();

        gameInPause = false;

        renderMesh.gameObject.SetActive(false);
        tentaclesObject.SetActive(false);
        tentacleAttackObject.SetActive(false);

        // Brings back the ship and the big tentacles that HideShipAndTentacles switched off, and
        // returns the ship animation to idle.
        bigTentacles1Object.SetActive(true);
        bigTentacles2Object.SetActive(true);
        battleShipObject.SetActive(true);
        battleShipFoamObject.SetActive(true);

        animationShip.Play(shipIdle.name);

        fishSupportBuddy1.RestartEnemy();
        fishSupportBuddy2.RestartEnemy();

        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].Restart();
        }

        for (int i = 0; i < waterEffectForEmmersionPS.Length; i++)
        {
            waterEffectForEmmersionPS[i].Stop();
        }

        for (int i = 0; i < waterEffectForOctopusEmmersion.Length; i++)
        {
            waterEffectForOctopusEmmersion[i].Stop();
        }

        // Plays the water tweens backwards to undo PlayWaterParticlesMovement.
        for(int i = 0; i < waterTweenEffectForEmmersion.Length; i++)
        {
            waterTweenEffectForEmmersion[i].PlayReverse();
        }

        int healthDifference = 0;
        switch (RootGameManager.instance.difficultyMode)
        {
            case _DifficultyMode.Normal:
                healthDifference = (int)(healthBody.GetHealth() * 0.2f);
                healthBody.SetNewHealthValues(healthBody.GetHealth() + healthDifference);
                break;
            case _DifficultyMode.Hard:
                healthDifference = (int)(healthBody.GetHealth() * 0.35f);
                healthBody.SetNewHealthValues(healthBody.GetHealth() + healthDifference);
                break;
        }

        ChangeAnimationToIdle();

        // Resets the turret facing so the next sweep starts from neutral.
        turretGun.rotation = Quaternion.identity;
    }

    public override void RemoveDeadEnemy()
    {
        base.RemoveDeadEnemy();

        isAlive = false;
    }

    /// <summary>
    /// Called by healthBody when health runs out. It stops the attack of whichever state was
    /// active, notifies any live fish through EnemyIsDeadCallback, and sends the score eight
    /// death-clip lengths later.
    /// </summary>
    private void EnemyIsDead()
    {
        SetDeadEnemy();

        TimerManager.StopTimer(ShootProcess);

        if(fishSupportBuddy1.GetEnemyAlive())
        {
            fishSupportBuddy1.EnemyIsDeadCallback();
        }

        if(fishSupportBuddy2.GetEnemyAlive())
        {
            fishSupportBuddy2.EnemyIsDeadCallback();
        }

        // In a tentacle phase, the slam object is blown up where it stands; in any other state,
        // the ray is shut down.
        if(_enemyAI == AIOCTOPUS.AttackTentacle)
        {
            tentacleAttackCollider.enabled = false;

            tentacleAttackAnimation.Stop();
            
            PlayExplosionAnimation();

            tentacleAttackObject.SetActive(false);

            LeanTween.pause(turretGun.gameObject);
        }
        else
        {
            StopRay();

            LeanTween.pause(turretGun.gameObject);
        }

        if(maxQualitySettings)
        {
            PlayParticlesForHeadOnOctopusEmmersion();
        }

        // None keeps UpdateEnemy from running any attack after death.
        _enemyAI = AIOCTOPUS.None;

        TimerManager.StartTimer(dieAnimation.length * 8f, SendScoreAfterKillingBoss);

        ChangeAnimationToDeath();
    }

    /// <summary>
    /// Runs from the timer set in EnemyIsDead. The achievement check is skipped if the
    /// single-argument EnableHitEffect ever reached the live boss, since that overload sets
    /// megaBombWasUsed.
    /// </summary>
    private void SendScoreAfterKillingBoss()
    {
        headFoamGO.SetActive(false);

        DelegateSendScoreEnemyDead();

        if (!megaBombWasUsed)
        {
            AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(2);
        }
    }

    /// <summary>
    /// Example with 4 children: the fourth report raises the count to 4, which equals totalInList,
    /// so the head activates and the count jumps to 99999. Any extra report then fails both checks.
    /// </summary>
    private void OneEnemyDestroyed()
    {
        if(totalPartsDestroyed < totalInList)
        {
            SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
            
            wasKilled = true;

            totalPartsDestroyed++;

            wasKilled = false;
        }
        
        if(totalPartsDestroyed == totalInList)
        {
            totalPartsDestroyed = 99999;

            ActiveHead();
        }
    }

    private void ActiveHead()
    {
        headIsActive = true;
    }

    /// <summary>
    /// Plays the tentacle blast where the slam object stands. DisableAnimation is called by name
    /// through Invoke after 3 seconds, so renaming that method breaks the cleanup.
    /// </summary>
    private void PlayExplosionAnimation()
    {
        explosionAnimationTentacle.transform.position = tentacleAttackObject.transform.position;

        explosionAnimationTentacle.gameObject.SetActive(true);
        explosionAnimationTentacle.Play();

        Invoke("DisableAnimation", 3f);
    }

    private void DisableAnimation()
    {
        explosionAnimationTentacle.Stop();

        explosionAnimationTentacle.gameObject.SetActive(false);
    }

    private void ResetHitColor()
    {
        hasBeenHit = false;
        hitPartRenderer.material.SetColor("_Color", Color.white);
    }

    /// <summary>
    /// Overload without a hit point that strikes every live target at once: the head if it is open,
    /// otherwise each live tentacle and fish. It sets megaBombWasUsed whenever the boss is alive.
    /// </summary>
    public override void EnableHitEffect(int _valueHit)
    {
        if (isAlive)
        {
            megaBombWasUsed = true;

            if (headIsActive)
            {
                if(!hasBeenHit)
                {
                    hasBeenHit = true;

                    hitPartRenderer.material.SetColor("_Color", colorhits);

                    TimerManager.StartTimer(hitTime, ResetHitColor);
                }

                healthBody.RemoveHealth(_valueHit);

                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
            }
            else
            {
                for(int i = 0; i < childEnemies.Count; i++)
                {
                    if (childEnemies[i].GetAlive())
                    {
                        childEnemies[i].EnableHitEffectMegaBomb(_valueHit);
                    }
                }

                if(fishSupportBuddy1.GetEnemyAlive())
                {
                    fishSupportBuddy1.EnableHitEffect(_valueHit);
                }

                if(fishSupportBuddy2.GetEnemyAlive())
                {
                    fishSupportBuddy2.EnableHitEffect(_valueHit);
                }
            }
        }
    }

    /// <summary>
    /// Hit from a single bullet. Before the head opens, bullets only move the body hit effect and
    /// play a sound, with no damage. Once the head is open, it loses health; the killing hit only
    /// plays a sound and skips the flash and the missile explosion.
    /// </summary>
    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            if (headIsActive)
            {
                healthBody.RemoveHealth(_valueHit);

                if(healthBody.GetHealth() <= 0)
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
                    
                    if(!hasBeenHit)
                    {
                        hasBeenHit = true;

                        hitPartRenderer.material.SetColor("_Color", colorhits);

                        TimerManager.StartTimer(hitTime, ResetHitColor);
                    }

                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                }
            }
            else
            {
                // Keeps the effect's local x and y and moves it along z to where the bullet
                // struck.
                Vector3 newPosition;
                newPosition.x = hitEffectBody.transform.localPosition.x;
                newPosition.y = hitEffectBody.transform.localPosition.y;
                newPosition.z = hitPoint.z;
                hitEffectBody.transform.localPosition = newPosition;
                hitEffectBody.Play();

                if(bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, Vector3.zero, 0.5f, false);
                }
                else
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitFieldForce);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Turns the turret to 25 degrees over 0.8 seconds, after which HeadReadytoFire starts the
    /// sweep. ShootRay runs at once, so charging overlaps the turn and the beam appears one second
    /// later.
    /// </summary>
    private void ChangeFromTentacleAttackToMegaray()
    {
        tentacleAttackObject.SetActive(false);

        _enemyAI = AIOCTOPUS.FireMegaRay;

        LeanTween.rotateLocal(turretGun.gameObject, new Vector3(0f, 25f, 0f), 0.8f).setOnComplete(HeadReadytoFire);

        ShootRay();
    }

    /// <summary>
    /// Only switches the state; UpdateEnemy starts slamming on the first frame where Time.time has
    /// reached nextShot.
    /// </summary>
    private void ChangeFromMegaRayToTentacleAttack()
    {
        _enemyAI = AIOCTOPUS.AttackTentacle;

        SoundManager.instance.PlaySound(soundEvilLaugh);
    }

    /// <summary>
    /// Chooses the next phase after each one ends, driven by timers from StopRay and
    /// TentacleAttack. Random.Range with integers excludes its upper bound, so randomIndex is 1 or
    /// 2, giving even odds of beam or tentacles.
    /// </summary>
    private void ChangeToRandomState()
    {
        if(firstTimeAttacking)
        {
            firstTimeAttacking = false;

            ChangeFromMegaRayToTentacleAttack();

            return;
        }

        int randomIndex = UnityEngine.Random.Range(1, 3);

        switch (randomIndex)
        {
            case 1:
                ChangeFromTentacleAttackToMegaray();
                break;
            case 2:
                ChangeFromMegaRayToTentacleAttack();
                break;
            case 3:
                ChangeFromMegaRayToTentacleAttack();
                break;
            default:
                ChangeToRandomState();
                break;
        }
    }

    /// <summary>
    /// Per-frame logic, skipped while paused. The fish keep updating and the hit box keeps moving
    /// even when the boss is not alive. Contact damage is tested at a point 4 units from the hit
    /// box in x, with radius 2.5.
    /// </summary>
    public override void UpdateEnemy()
    {
        if (!gameInPause)
        {
            if(isAlive)
            {
                if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), new Vector3(hitBox.position.x - 4f, 0f, hitBox.position.z), 2.5f))
                {
                    thePlayer.EnableHitEffect(damageOnCollision);
                }
            }

            Vector3 newPosInViewport = the3DCamera.WorldToViewportPoint(tr.position);

            // Places the hit box on even frames only, which halves the cost of this step.
            if (Time.frameCount % 2 == 0)
            {
                RecalculateColliderBounds(ref newPosInViewport);
            }

            RaycastHit hit1;
            RaycastHit hit2 = default(RaycastHit);
            RaycastHit hit3 = default(RaycastHit);

            if(fishSupportBuddy1.GetEnemyAlive())
            {
                fishSupportBuddy1.UpdateTheEnemy();
            }

            if(fishSupportBuddy2.GetEnemyAlive())
            {
                fishSupportBuddy2.UpdateTheEnemy();
            }

            switch (_enemyAI)
            {
                case AIOCTOPUS.FireMegaRay:
                    // Three parallel rays at the player's height, offset +0.45 and -0.4 in z from
                    // the beam, give the beam width. The single | makes all three casts run so
                    // each hit is filled, and the first hit on the player's layer wins. If all
                    // three miss, or hit only other layers, the impact is hidden.
                    if (rayReady)
                    {
                        theCollisionRay1.direction = -turretGun.right;
                        theCollisionRay2.direction = -turretGun.right;
                        theCollisionRay3.direction = -turretGun.right;

                        theCollisionRay1.origin = new Vector3(megaRay.transform.position.x, thePlayer.GetPlayerPosition().y, megaRay.transform.position.z);
                        theCollisionRay2.origin = new Vector3(megaRay.transform.position.x, thePlayer.GetPlayerPosition().y, megaRay.transform.position.z + 0.45f);
                        theCollisionRay3.origin = new Vector3(megaRay.transform.position.x, thePlayer.GetPlayerPosition().y, megaRay.transform.position.z - 0.4f);

                        float rayMaxDistance = 40f;

                        if (Physics.Raycast(theCollisionRay1, out hit1, rayMaxDistance) | Physics.Raycast(theCollisionRay2, out hit2, rayMaxDistance) | Physics.Raycast(theCollisionRay3, out hit3, rayMaxDistance))
                        {
                            if (hit1.transform != null && hit1.transform.gameObject.layer == layerPlayer)
                            {
                                SetBeamExplosionOnPosition(hit1.point);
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

                    break;
                // Slams repeat every tentacleAttackRate seconds. nextShot keeps its value from the
                // previous phase, so the first slam of a new phase can come at once.
                case AIOCTOPUS.AttackTentacle:
                    if (Time.time >= nextShot)
                    {
                        nextShot = Time.time + tentacleAttackRate;

                        TentacleAttack();
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Places the slam 2 units past the player in x and 1.5 units further from z = 0; a player at z
    /// -2 gives -3.5. Mathf.Sign returns 1 for 0, so z 0 becomes 1.5. Every slam also respawns dead
    /// support fish at their pivots.
    /// </summary>
    private void TentacleAttack()
    {
        totalAttacksWithTentacle++;

        Vector3 tentacleAttackPos = thePlayer.GetPlayerPosition();
        tentacleAttackPos.y = tentacleAttackObject.transform.position.y;

        tentacleAttackPos.x += 2f;

        if (Mathf.Sign(tentacleAttackPos.z) == 1)
        {
            tentacleAttackPos.z += 1.5f;
        }
        else
        {
            tentacleAttackPos.z -= 1.5f;
        }

        // Plays the whip sound 0.6 seconds after the slam starts, and that callback also stops the
        // water splash started below.
        TimerManager.StartTimer(0.6f, PlaySoundTentacleAttack);

        tentacleAttackObject.transform.position = tentacleAttackPos;
        tentacleAttackObject.SetActive(true);

        tentacleAttackAnimation.Play();

        if(!fishSupportBuddy1.GetEnemyAlive())
        {
            fishSupportBuddy1.EnableEnemyPosition(pivotsForFishes[0]);
            fishSupportBuddy1.ActivateThisGroundEnemy();
        }

        if (!fishSupportBuddy2.GetEnemyAlive())
        {
            fishSupportBuddy2.EnableEnemyPosition(pivotsForFishes[1]);
            fishSupportBuddy2.ActivateThisGroundEnemy();
        }

        waterEffectTentacleAttackPS.Play();

        // After the third slam, the state goes to None so UpdateEnemy stops slamming. The next
        // state is chosen after 1.5 times the length of the slam clip "Take 001", so the last slam
        // can finish.
        if (totalAttacksWithTentacle >= maxAttacksWithTentacle)
        {
            _enemyAI = AIOCTOPUS.None;
            totalAttacksWithTentacle = 0;

            TimerManager.StartTimer(tentacleAttackAnimation.GetComponent<Animation>()["Take 001"].length * 1.5f, ChangeToRandomState);
        }
    }

    private void PlaySoundTentacleAttack()
    {
        SoundManager.instance.PlaySound(soundWhip);
        waterEffectTentacleAttackPS.Stop();
    }

    /// <summary>
    /// Swings the turret's local y between 45 and -45 degrees, one way per 2.7 seconds, until
    /// StopRay cancels the tweens on the turret.
    /// </summary>
    private void HeadReadytoFire()
    {
        LeanTween.value(turretGun.gameObject, UpdateHeadRotation, new Vector3(0f, 45f, 0f), new Vector3(0f, -45f, 0f), 2.7f).setLoopPingPong();
    }

    private void UpdateHeadRotation(Vector3 v)
    {
        turretGun.localEulerAngles = v;
    }

    /// <summary>
    /// Charge step: the charge sound and particles start now, and LaunchRay follows after one
    /// second.
    /// </summary>
    private void ShootRay()
    {
        SoundManager.instance.PlaySound(soundMegaRayInit);

        megaRayParticles.Play();

        TimerManager.StartTimer(1f, LaunchRay);
    }

    /// <summary>
    /// If the boss died during the charge, goes straight to StopRay. Otherwise the beam lasts 5.5
    /// seconds before StopRay.
    /// </summary>
    private void LaunchRay()
    {
        if(isAlive)
        {
            ChangeAnimationAttack();
            NGUITools.SetActive(megaRay, true);
            megaRay.transform.localScale = new Vector3(rayDistance, 1.4f, 1.4f);
            SoundManager.instance.PlaySound(soundMegaRay);
            rayReady = true;
            TimerManager.StartTimer(5.5f, StopRay);
        }
        else
        {
            StopRay();
        }
    }

    /// <summary>
    /// Ends a beam phase and resets the ray visuals; it is reached from the LaunchRay timer, death,
    /// restart and emersion. Only a live boss turns the turret back and schedules the next state
    /// 1.2 seconds later.
    /// </summary>
    private void StopRay()
    {
        _enemyAI = AIOCTOPUS.None;
        rayReady = false;
        megaRayParticles.Stop();
        SoundManager.instance.StopSound(soundMegaRayInit);
        SoundManager.instance.StopSound(soundMegaRay);
        SoundManager.instance.StopSound(soundEvilLaugh);
        NGUITools.SetActive(megaRay, false);
        NGUITools.SetActive(beamExplosion, false);
        LeanTween.cancel(turretGun.gameObject);

        if (isAlive)
        {
            LeanTween.rotateLocal(turretGun.gameObject, Vector3.zero, 1f);

            ChangeAnimationToIdle();

            TimerManager.StartTimer(1.2f, ChangeToRandomState);
        }
    }

    /// <summary>
    /// Shortens the beam so it ends at the impact: the boss x minus (hit x + 1.7), times 0.082.
    /// Boss x 20 and hit x 8.3 give 10 × 0.082 = 0.82. If that distance is not positive, the
    /// default rayDistance scale is used. The player takes megaBeamDamage on every frame the beam
    /// touches them.
    /// </summary>
    private void SetBeamExplosionOnPosition(Vector3 newpos)
    {
        checkCollisionWithRay = false;

        float distAux = tr.position.x - (newpos.x + 1.7f);

        if (distAux > 0f)
        {
            megaRay.transform.localScale = new Vector3(distAux * 0.082f, 1.4f, 1.4f);
        }
        else
        {
            megaRay.transform.localScale = new Vector3(rayDistance, 1.4f, 1.4f);
        }

        beamExplosion.transform.position = newpos;
        NGUITools.SetActive(beamExplosion, true);
        thePlayer.EnableHitEffect(megaBeamDamage);
    }

    /// <summary>
    /// On a miss, restores the full beam length and hides the impact once; further misses do
    /// nothing until a hit clears the flag.
    /// </summary>
    private void HideBeamExplosion()
    {
        if (checkCollisionWithRay == false)
        {
            checkCollisionWithRay = true;
            NGUITools.SetActive(beamExplosion, false);
            megaRay.transform.localScale = new Vector3(rayDistance, 1.4f, 1.4f);
        }
    }

    /// <summary>
    /// Returns 1 for a head or fish hit, 2 for a tentacle hit, and 0 for a miss or when the boss is
    /// not alive. It tests the head, then each tentacle, then the fish, stopping at the first hit,
    /// and compares xz-plane distances against squared radii.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            bulletPos.y = 0f;

            Vector3 distance = bulletPos - new Vector3(hitBox.position.x, 0f, hitBox.position.z);

            if (distance.sqrMagnitude < sqrDetectionRadius)
            {
                EnableHitEffect(hitValue, bulletPos, bulletType);

                return 1;
            }

            bulletPos.y = 0f;

            for (int i = 0, maxValue = childEnemies.Count; i < maxValue; i++)
            {
                if (childEnemies[i].GetAlive())
                {
                    distance = bulletPos - new Vector3(childEnemies[i].hitBox.position.x, 0f, childEnemies[i].hitBox.position.z);

                    if (distance.sqrMagnitude < childEnemies[i].sqrDetectionRadius)
                    {
                        childEnemies[i].EnableHitEffect(hitValue, bulletPos, bulletType);

                        return 2;
                    }
                }
            }

            if(fishSupportBuddy1.GetEnemyAlive())
            {
                if(fishSupportBuddy1.CheckBulletCollision(bulletPos, hitValue, bulletType) != 0)
                {
                    return 1;
                }
            }

            if(fishSupportBuddy2.GetEnemyAlive())
            {
                if(fishSupportBuddy2.CheckBulletCollision(bulletPos, hitValue, bulletType) != 0)
                {
                    return 1;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Same test against the boss transform instead of the hit box, with no isAlive check at this
    /// level; EnableHitEffect itself does nothing while the boss is not alive.
    /// </summary>
    public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletPos.y = 0f;

        Vector3 distance = bulletPos - new Vector3(tr.position.x, 0f, tr.position.z);

        if (distance.sqrMagnitude < sqrDetectionRadius)
        {
            EnableHitEffect(hitValue, bulletPos, bulletType);

            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Moves the detached hit box to follow the head as the camera sees it. The x is pulled back by
    /// the player's height above the boss times a factor that grows with distance; a distance of 10
    /// gives 0.95. The z shift depends on the boss's viewport x band; viewport x 0.7 puts the box
    /// at boss z + 0.6. A viewport x at or below 0, or on a band edge such as exactly 0.3, leaves
    /// the hit box where it was.
    /// </summary>
    private void RecalculateColliderBounds(ref Vector3 thePos)
    {
        float distToPlayer = tr.position.x - thePlayer.GetPlayerPosition().x;

        float offset = 0f;

        if (distToPlayer <= 7.5f)
        {
            offset = 0.75f;
        }
        else if (distToPlayer <= 8.5f)
        {
            offset = 0.85f;
        }
        else if (distToPlayer <= 11.5f)
        {
            offset = 0.95f;
        }
        else if (distToPlayer <= 14.5f)
        {
            offset = 1.05f;
        }
        else if (distToPlayer <= 25.5f)
        {
            offset = 1.15f;
        }
        else
        {
            offset = 1.25f;
        }

        if (thePos.x > 0f && thePos.x < 0.3f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z - (thePos.x + 0.30f));
        }
        else if (thePos.x > 0.3f && thePos.x < 0.5f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z - thePos.x);
        }
        else if (thePos.x > 0.502f && thePos.x < 0.61f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z);
        }
        else if (thePos.x > 0.61f && thePos.x < 0.81f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z + (thePos.x - 0.10f));
        }
        else if (thePos.x > 0.81f && thePos.x < 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z + (thePos.x - 0.25f));
        }
        else if (thePos.x > 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset), 0f, tr.position.z + (thePos.x - 0.50f));
        }
    }

    public override void ChangeAnimationToWalk()
    {
        
    }

    public override void ChangeAnimationToIdle()
    {
        animationComponent.CrossFade(idleAnimation.name, 0.55f);   
    }

    public void SetIdleAnimation()
    {
        animationComponent.CrossFade(idleAnimation.name, 0.35f);
    }

    public void ChangeAnimationAttack()
    {
        animationComponent.CrossFade(attackAnimation.name, 0.2f);
    }

    /// <summary>
    /// Emersion starts with the head clip now and the tentacles 2 seconds later.
    /// </summary>
    public void ChangeAnimationEmersion()
    {
        animationComponent.Play(emersionAnimation.name);

        TimerManager.StartTimer(2f, PlayEmmersionAnimationTentacles);
    }

    private void PlayEmmersionAnimationTentacles()
    {
        tentaclesObject.SetActive(true);

        animationTentaclesComponent.Play(emersionAnimationTentacles.name);

        // The end of the intro waits 4.6 times the tentacle emersion clip length.
        TimerManager.StartTimer(emersionAnimationTentacles.length * 4.6f, ActivateEnemyAfterAnimations);
    }

    public void ChangeAnimationToDeath()
    {
        animationComponent.CrossFade(dieAnimation.name, 0.1f);
    }

    /// <summary>
    /// Last step of the intro: fires the dialog event and settles the head and tentacles into idle.
    /// </summary>
    private void ActivateEnemyAfterAnimations()
    {
        if (E_OctopusDialogToEnterScene != null)
        {
            E_OctopusDialogToEnterScene();
        }

        animationComponent.Play(idleAnimation.name);
        animationTentaclesComponent.CrossFade(idleAnimationTentacles.name, 0.2f);
    }

    /// <summary>
    /// Starts combat: sets the default beam scale, marks the boss alive, activates each tentacle,
    /// and opens with a mega ray.
    /// </summary>
    public void ActivateBossAfterDialog()
    {
        rayDistance = 2.45f;

        isAlive = true;

        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].ActivateEnemy();
        }

        ChangeFromTentacleAttackToMegaray();
    }

    /// <summary>
    /// Only runs while the boss is not alive, so a late timer cannot restart a running fight.
    /// StopRay here resets the ray visuals; with isAlive false, it schedules nothing.
    /// </summary>
    private void ActivateThisGroundEnemy()
    {
        if(!isAlive)
        {
            wasKilled = false;

            hitEffectBody.Stop();

            renderMesh.gameObject.SetActive(true);

            StopRay();

            ChangeAnimationEmersion();

            if(maxQualitySettings)
            {
                PlayParticlesForHeadOnOctopusEmmersion();
            }
        }
    }
    #region OCTOPUS INTRO ANIMATIONS
    public override void SetEnemyPosition()
    {
        // Puts the boss at its parent's origin.
        tr.localPosition = Vector3.zero;
    }

    public override void ActivateEnemy()
    {
        // Starts the intro chain after 2 seconds.
        TimerManager.StartTimer(2f, StartShipImmersion);
    }

    /// <summary>
    /// Timings scale with the ship clip length L: particles start at 1.35 seconds, the tweens at
    /// 2.1L, particles stop at 4L, and the ship is hidden at 4.5L. The water effects only run on
    /// max quality.
    /// </summary>
    private void StartShipImmersion()
    {
        tr.localPosition = Vector3.zero;

        animationShip.Play(shipImmersion.name);

        TimerManager.StartTimer(shipImmersion.length * 4.5f, HideShipAndTentacles);

        if(maxQualitySettings)
        {
            TimerManager.StartTimer(1.35f, PlayWaterParticles);
            TimerManager.StartTimer(shipImmersion.length * 4f, TurnOffWaterParticles);

            TimerManager.StartTimer(shipImmersion.length * 2.1f, PlayWaterParticlesMovement);
        }
    }

    private void PlayWaterParticles()
    {
        for(int i = 0; i < waterEffectForEmmersionPS.Length; i++)
        {
            waterEffectForEmmersionPS[i].Play();
        }
    }

    private void PlayWaterParticlesMovement()
    {
        for (int i = 0; i < waterTweenEffectForEmmersion.Length; i++)
        {
            waterTweenEffectForEmmersion[i].PlayForward();
        }
    }

    private void TurnOffWaterParticles()
    {
        for (int i = 0; i < waterEffectForEmmersionPS.Length; i++)
        {
            waterEffectForEmmersionPS[i].Stop();
        }
    }

    /// <summary>
    /// Swaps the ship for the octopus: hides the props, and the head emerges 1.5 seconds later.
    /// </summary>
    private void HideShipAndTentacles()
    {
        bigTentacles1Object.SetActive(false);
        bigTentacles2Object.SetActive(false);
        battleShipObject.SetActive(false);
        battleShipFoamObject.SetActive(false);

        TimerManager.StartTimer(1.5f, ActivateThisGroundEnemy);
    }

    /// <summary>
    /// Also used on death; the particles stop after 8 times the emersion clip length.
    /// </summary>
    private void PlayParticlesForHeadOnOctopusEmmersion()
    {
        for(int i = 0; i < waterEffectForOctopusEmmersion.Length; i++)
        {
            waterEffectForOctopusEmmersion[i].Play();
        }

        TimerManager.StartTimer(emersionAnimation.length * 8f, TurnOffWaterOctopusParticles);
    }

    private void TurnOffWaterOctopusParticles()
    {
        for (int i = 0; i < waterEffectForOctopusEmmersion.Length; i++)
        {
            waterEffectForOctopusEmmersion[i].Stop();
        }
    }

    #endregion
}
