/*
 * Runs a multi-part boss as a state machine over AIBRAINBUG. The state moves forward through
 * UpdateEnemy each frame, through timers and tween callbacks, and through events from Movements.
 * The fight opens once every tagged intro child has reported its death. The boss then walks its
 * path, raises its shield and waits for ActiveBossFight, which starts a loop: the boss launches
 * its ring of child enemies behind the shield, then drops the shield for a few seconds. When the
 * head falls to half health, the boss turns, walks backwards and fires bombs from a turret until
 * four parts in total are destroyed, then turns back and resumes the loop. Destroying part 0, the
 * head, ends the fight.
 */
using UnityEngine;
using System;

public class EnemyBrainBugBoss : BaseEnemy
{
    /// <summary>
    /// States of the boss AI. Only EnterOnScene, LaunchEnemies, Fire and WalkingBackwards do work
    /// in UpdateEnemy; the others are waiting states left by timers or tween callbacks.
    /// </summary>
    public enum AIBRAINBUG
    {
        None,
        EnterOnScene,
        LaunchEnemies,
        RemoveShield,
        Fire,
        ChangingStateToWalkBackwards,
        WalkingBackwards,
        RotateAfterLimbsDestroyed,
        Max
    }

    public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
    public float timeToDisableExplosion = 0.8f;

    public PrimaryShoot secondaryShoot;
    public Transform secondaryShootingPoint;
    public float fireRate = 1f;

    /// <summary>
    /// Time.time at or after which the Fire state may call ShootProcess again; fireRate seconds are
    /// added on each shot.
    /// </summary>
    private float nextShot;
    public MuzzleFlash muzzleFlash;
    public Transform turretGun;
    public TweenRotation turretRotationTween;
    public ParticleSystem shootingBombsEffect;
    public AudioClip soundEvilLaugh;

    /// <summary>
    /// Latches the first time the head drops to half health, so ChangeAIToWalkBackwards runs once
    /// per life; RestartEnemy clears it.
    /// </summary>
    private bool firstTimeWalkingBackwards = false;

    public Animation animationComponent;
    public AnimationClip walkAnimation;
    public AnimationClip idleAnimation;
    public AnimationClip dieAnimation;
    public float walkAnimationSpeed = 1f;
    public float idleAnimationSpeed = 1f;
    public float dieAnimationSpeed = 1f;
    private AIBRAINBUG _brainBugAI = AIBRAINBUG.None;

    public Health[] healthBodyParts;
    public GameObject[] bodyHitableParts;
    public Renderer[] hitPartRenderers;
    public Color colorhits = new Color();
    public float hitTime = .1f;
    public ParticleSystem[] hitEffectBodyPart;
    public GameObject shieldGO;
    /// <summary>
    /// The Inspector value is replaced by GetChilds with every object carrying the intro tag.
    /// </summary>
    public GameObject[] childsForIntro;

    public GameObject[] circleShootingPoints;
    /// <summary>
    /// Indices 0-4 form one group and index 5 onward the other, matching the values held in
    /// randOrder1 and randOrder2.
    /// </summary>
    public EnemyBulletGreenShip[] childEnemies;

    public TweenRotation rotationCircleTween;
    public TweenRotation rotateBodyTween;
    private Movements movements;
    /// <summary>
    /// Starts at -1, so the fourth destroyed part brings it to 3. After that it is parked at -999
    /// so the threshold cannot be reached again in the same life.
    /// </summary>
    private int partDestroyed = -1;

    /// <summary>
    /// True while the assigned path is reversed, so RestartEnemy knows to reverse it back.
    /// </summary>
    private bool walkedBackwards = false;
    /// <summary>
    /// Seconds the shield stays down before ChangeAIFromReceiveHitsToLaunchEnemies raises it again.
    /// </summary>
    private float timeToChangeAIToStopFiring = 5f;
    /// <summary>
    /// Seconds spent launching enemies behind the shield before the shield is dropped.
    /// </summary>
    private float timeToChangeAIState = 8f;
    private Vector3 initialPlayerPos = Vector3.zero;
    /// <summary>
    /// Firing orders for the two child groups; they are shuffled in place before each round.
    /// </summary>
    private int[] randOrder1 = { 0, 1, 2, 3, 4};
    private int[] randOrder2 = { 5, 6, 7, 8, 9 };
    /// <summary>
    /// Position in the current shuffled order of the next child to shoot. ShootChildProcess resets
    /// it to 0.
    /// </summary>
    private int bulletFiredID = 0;
    /// <summary>
    /// Cleared when a secondary volley starts and set again by its completed event, so volleys
    /// never overlap.
    /// </summary>
    private bool readyToShoot = true;

    public Action E_BrainBugDialogToEnterScene;
    public Action E_BrainBugOnScene;
    public Action E_BrainBugWalkingBackwards;
    public Action E_BrainBugFinishedWalkingBackwards;

    /// <summary>
    /// Number of intro children that have reported their death through TriggerIntro.
    /// </summary>
    private int totalDead = 0;
    /// <summary>
    /// Selects the active child group: true means children 5 onward and randOrder2, false means
    /// children 0-4 and randOrder1.
    /// </summary>
    private bool rotation = false;

    /// <summary>
    /// Scratch point whose y is overwritten per part so that collider bounds tests only compare x
    /// and z.
    /// </summary>
    private Vector3 bulletHitPoint = Vector3.zero;

    /// <summary>
    /// Placed in rotateBodyTween.onFinished by ChangeAIToLaunchEnemiesAgain, so the face-player
    /// callback does not fire on a later tween.
    /// </summary>
    private void EmptyDelegate()
    {

    }

    public override void Awake()
    {
        base.Awake();
        // Cached here because Start, OnDestroy and most state transitions use it.
        movements = GetComponent<Movements>();

       
    }

    public override void Start()
    {
        base.Start();
        isABoss = true;

        shieldGO.SetActive(false);

        // Path completion and walk/idle changes from Movements drive the entry and animation
        // states.
        movements.EvntPathCompleted += this.PathCompleted;
        movements.EvntChangeAnimationIdle += this.ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk += this.ChangeAnimationToWalk;

        // Applies the Inspector speeds to the three clips before any of them plays.
        animationComponent[walkAnimation.name].speed = walkAnimationSpeed;
        animationComponent[idleAnimation.name].speed = idleAnimationSpeed;
        animationComponent[dieAnimation.name].speed = dieAnimationSpeed;

        partDestroyed = -1;

        for (int i = 0; i < healthBodyParts.Length; i++)
        {
            // Every part reports its own death to PartDestroyed with its Health instance.
            healthBodyParts[i].setDelegateNoHealthWithObject(PartDestroyed);
            int addMoreHealth = 0;
            // Adds 20% on Normal or 35% on Hard, truncated to int. For example, a part with 100
            // health becomes 120 or 135, while one with 4 gains (int)0.8 = 0 on Normal.
            switch (RootGameManager.instance.difficultyMode)
            {
                case _DifficultyMode.Easy:

                    break;
                case _DifficultyMode.Normal:
                    addMoreHealth = (int)(healthBodyParts[i].GetHealth() * 0.2f);
                    healthBodyParts[i].SetNewHealthValues(healthBodyParts[i].GetHealth()+addMoreHealth);
                    break;
                case _DifficultyMode.Hard:
                    addMoreHealth = (int)(healthBodyParts[i].GetHealth() * 0.35f);
                    healthBodyParts[i].SetNewHealthValues(healthBodyParts[i].GetHealth() + addMoreHealth);
                    break;
                
            }
         
        }

        for (int i = 0; i < hitEffectBodyPart.Length; i++)
        {
            hitEffectBodyPart[i].Stop(true);
        }

        for (int i = 0; i < childEnemies.Length; i++)
        {
            // Child enemies spawn their bullets from the boss's primary bullet manager.
            childEnemies[i].SetBulletManager(primaryShoot.bulletManager);
        }

        SoundManager.instance.LoadSound(soundEvilLaugh,.9f, false);

        // Volley start and end from the turret weapon toggle readyToShoot and the muzzle effects.
        secondaryShoot.E_EvntPrimaryShootFired += HandleE_EvntSecondaryShootFired;
        secondaryShoot.E_EvntPrimaryShootCompleted += HandleE_EvntSecondaryShootCompleted;

        // The tagged intro children are looked up 0.8 s after Start rather than at once.
        Invoke("GetChilds", 0.8f);
    }

    /// <summary>
    /// Collects the intro children by tag and hooks each one's death event to TriggerIntro, so the
    /// boss can count them down.
    /// </summary>
    private void GetChilds()
    {
        childsForIntro = GameObject.FindGameObjectsWithTag("BrainsLevel8");

        for (int i = 0; i < childsForIntro.Length; i++)
        {
            childsForIntro[i].GetComponent<EnemyBrainBugAlone>().E_BrainDeadControlledByBoss += TriggerIntro;
            childsForIntro[i].GetComponent<EnemyBrainBugAlone>().SetEnemiesForBoss();
		}
    }

    /// <summary>
    /// Undoes every subscription made in Start and GetChilds so no source keeps calling into a
    /// destroyed boss.
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < healthBodyParts.Length; i++)
        {
            healthBodyParts[i].setDelegateNoHealth(null);
        }
        secondaryShoot.E_EvntPrimaryShootFired -= HandleE_EvntSecondaryShootFired;
        secondaryShoot.E_EvntPrimaryShootCompleted -= HandleE_EvntSecondaryShootCompleted;

        movements.EvntPathCompleted -= this.PathCompleted;
        movements.EvntChangeAnimationIdle -= this.ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk -= this.ChangeAnimationToWalk;

        // Unity's null check skips intro children that were destroyed before the boss.
        for (int i = 0; i < childsForIntro.Length; i++)
        {
            if(childsForIntro[i]!=null && childsForIntro[i].GetComponent<EnemyBrainBugAlone>()!=null)
            {
                  childsForIntro[i].GetComponent<EnemyBrainBugAlone>().E_BrainDeadControlledByBoss -= TriggerIntro;
            }
        }


		SoundManager.instance.RemoveSound(soundEvilLaugh);
        Array.Clear(childEnemies, 0, childEnemies.Length);
        childEnemies = null;

        muzzleFlash = null;
        animationComponent = null;
        walkAnimation = null;
        idleAnimation = null;
        dieAnimation = null;
        turretGun = null;
    }

    /// <summary>
    /// Returns the boss to its pre-intro state so it can be reused without being recreated.
    /// </summary>
    public override void RestartEnemy()
    {
        _brainBugAI = AIBRAINBUG.None;

        primaryShoot.DisableShoot();
        secondaryShoot.DisableShoot();
        firstTimeWalkingBackwards = false;
        // Parks the boss far from the play area until TriggerIntro moves it to the first waypoint.
        tr.position = new Vector3(2000f, -2000f, 2000f);
        nextShot = 0f;
        bulletFiredID = 0;
        readyToShoot = true;

        // The orders are restored to identity and reshuffled below, so each restart starts from
        // the same set of indices.
        randOrder1[0] = 0;
        randOrder1[1] = 1;
        randOrder1[2] = 2;
        randOrder1[3] = 3;
        randOrder1[4] = 4;
        randOrder2[0] = 5;
        randOrder2[1] = 6;
        randOrder2[2] = 7;
        randOrder2[3] = 8;
        randOrder2[4] = 9;

        // Restores the turn-to-walk-backwards callback, because RotateToFacePlayerAgain and
        // ChangeAIToLaunchEnemiesAgain replace onFinished during a fight.
        EventDelegate.Set(rotateBodyTween.onFinished, FinishTurningBackReadyToAttack);

        tr.rotation = Quaternion.identity;
        movements.ResetValues();
        // ChangeAIToWalkBackwards reversed the shared path, so it is flipped back here to keep the
        // entry walk going the right way.
        if (walkedBackwards)
        {
            walkedBackwards = false;
            movements.assignedPathWP.ReversePath();
        }
        turretRotationTween.enabled = false;
        rotateBodyTween.enabled = false;
        megaBombWasUsed = false;
        base.RestartEnemy();
        // The shuffle runs after base.RestartEnemy, on the freshly reset arrays.
        randOrder2 = ShuffleRandomOrder(randOrder2);
        randOrder1 = ShuffleRandomOrder(randOrder1);
        rotation = false;
        for (int i = 0; i < childEnemies.Length; i++)
        {
            childEnemies[i].DeactivateEnemy();
        }
        totalDead = 0;
        partDestroyed = -1;
        // Shows again the renderers that RemoveDestroyedPart hid, and clears any hit tint left on
        // them.
        for (int i = 0; i < hitPartRenderers.Length; i++)
        {
            hitPartRenderers[i].gameObject.SetActive(true);
            hitPartRenderers[i].material.SetColor("_Color", Color.white);
        }
        for (int i = 0; i < bodyHitableParts.Length; i++)
        {
            bodyHitableParts[i].SetActive(true);
        }
        for (int i = 0; i < healthBodyParts.Length; i++)
        {
            // Health is restored first, then rescaled with the same percentages as in Start.
            healthBodyParts[i].RestoreHealth();
            int addMoreHealth = 0;
            switch (RootGameManager.instance.difficultyMode)
            {
                case _DifficultyMode.Easy:
                    break;
                case _DifficultyMode.Normal:
                    addMoreHealth = (int)(healthBodyParts[i].GetHealth() * 0.2f);
                    healthBodyParts[i].SetNewHealthValues(healthBodyParts[i].GetHealth() + addMoreHealth);
                    break;
                case _DifficultyMode.Hard:
                    addMoreHealth = (int)(healthBodyParts[i].GetHealth() * 0.35f);
                    healthBodyParts[i].SetNewHealthValues(healthBodyParts[i].GetHealth() + addMoreHealth);
                    break;

            }
           
        }
        ChangeAnimationToIdle();
    }

    /// <summary>
    /// Counts intro deaths. With three intro children, the third call makes totalDead 3, which is
    /// at least the count, so the boss is placed at waypoint 0, raises the dialog event and starts
    /// walking in EnterOnScene.
    /// </summary>
    private void TriggerIntro()
    {
        totalDead++;
        if (totalDead >= childsForIntro.Length)
        {
            SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyCreated);
            tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
            if (E_BrainBugDialogToEnterScene != null)
            {
                E_BrainBugDialogToEnterScene();
            }
            ChangeAnimationToWalk();
            _brainBugAI = AIBRAINBUG.EnterOnScene;

            
        }
    }

    public void Enter1BossOnScene()
    {
    }

    /// <summary>
    /// Finds which part died by matching its Health instance against healthBodyParts, counts the
    /// destruction and plays an explosion there. The part's renderer is hidden 0.25 s later by
    /// RemoveDestroyedPart, which receives the index through the timer's data array.
    /// </summary>
    private void PartDestroyed(Health partHealth)
    {
        int idDestroyed = -1;
        for (int i = 0; i < healthBodyParts.Length; i++)
        {
            if (partHealth.Equals(healthBodyParts[i]))
            {
                idDestroyed = i;
                break;
            }
        }
        partDestroyed++;
       CheckPartsDestroyedToStopScroll();

        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, bodyHitableParts[idDestroyed].transform.position,
        Vector3.zero, 0, false);
        bodyHitableParts[idDestroyed].SetActive(false); //disable hitcollider that causes all the parts to be removed

        TimerManager.StartTimer(0.25f,  RemoveDestroyedPart ,
            new object[] { idDestroyed }); 

    }

    /// <summary>
    /// The fourth destroyed part (counter -1 to 3) turns the boss to face the player again. Setting
    /// -999 stops any further destructions from triggering the turn a second time.
    /// </summary>
    private void CheckPartsDestroyedToStopScroll()
    {
        if (partDestroyed >= 3)
        {
            RotateToFacePlayerAgain();
            partDestroyed = -999;
        }
    }

    /// <summary>
    /// Hides the destroyed part's mesh. If that part is the head (index 0), it starts the death
    /// sequence: SetDeadEnemy is called after five lengths of the die clip.
    /// </summary>
    private void RemoveDestroyedPart(TimerCallBackData callback)
    {
        hitPartRenderers[(int)callback.dataCallback[0]].gameObject.SetActive(false);

        if ((int)callback.dataCallback[0] == 0)
        {
            EnemyDestroyed();
            TimerManager.StartTimer(dieAnimation.length * 5f, EnemyIsDead);
            ChangeAnimationToDeath();
        }
    }

    /// <summary>
    /// Marks the boss dead and refills every part, so health is full before any later restart.
    /// </summary>
    public override void RemoveDeadEnemy()
    {
        base.RemoveDeadEnemy();
        isAlive = false;
        for (int i = 0; i < healthBodyParts.Length; i++)
        {
            healthBodyParts[i].RestoreHealth();
        }

    }

    /// <summary>
    /// Stops all fighting: AI state, shield, ring, primary weapon and both shield-cycle timers, so
    /// no timer can raise the shield after death. The achievement check runs only if
    /// EnableHitEffect never set megaBombWasUsed during this life.
    /// </summary>
    private void EnemyDestroyed()
    {
        isAlive = false;
        _brainBugAI = AIBRAINBUG.None;
        SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
        rotationCircleTween.gameObject.SetActive(false);
        shieldGO.SetActive(false);
        primaryShoot.DisableShoot();
        readyToShoot = false;
        TimerManager.StopTimer(ChangeAIFromReceiveHitsToLaunchEnemies);
        TimerManager.StopTimer(ChangeAIFromLaunchEnemiesToReceiveHits);
        DelegateSendScoreEnemyDead();
        if (!megaBombWasUsed)
        {
            AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(2);
        }
    }

    private void EnemyIsDead()
    {
        SetDeadEnemy();
    }


    /// <summary>
    /// Timer callback that returns a flashed part to white. The renderer arrives boxed in the data
    /// array and is checked with Unity's null test first.
    /// </summary>
    private void ResetHitColor(TimerCallBackData callback)
    {
        if ((Renderer)(callback.dataCallback[0]) != null)
        {
            Renderer childMesh = (Renderer)callback.dataCallback[0];
            childMesh.material.SetColor("_Color", Color.white);
        }
    }

    /// <summary>
    /// Damages several parts at once, and only while the shield is down; the call also sets
    /// megaBombWasUsed, which blocks the achievement in EnemyDestroyed. The loop stops before the
    /// last entry of bodyHitableParts and skips the head while the boss walks backwards or fires.
    /// Any damage that brings the head to half its max triggers the walk-backwards phase.
    /// </summary>
    public override void EnableHitEffect(int _valueHit)
    {

        if (isAlive)
        {
            if (!shieldGO.activeSelf)
            {
                megaBombWasUsed = true;
                int startForLoop = 0;
                if (_brainBugAI == AIBRAINBUG.WalkingBackwards ||
                    _brainBugAI == AIBRAINBUG.Fire)
                {
                    startForLoop = 1;
                }
                for (int i = startForLoop; i < bodyHitableParts.Length - 1; i++)
                {
                    hitPartRenderers[i].material.SetColor("_Color", colorhits);
                   
                    
                    TimerManager.StartTimer(hitTime, ResetHitColor, new object[] { hitPartRenderers[i] });

                    healthBodyParts[i].RemoveHealth(_valueHit);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);

                    if (healthBodyParts[0].GetHealth() <= healthBodyParts[0].GetMaxHealth() * .5f &&
                        !firstTimeWalkingBackwards)
                    {
                        firstTimeWalkingBackwards = true;
                        ChangeAIToWalkBackwards();
                    }
                }
            }
        }

    }

    /// <summary>
    /// Plays only the shield hit sound and particle, never damage, and does nothing while the
    /// shield is down. The effect is raised 0.3 above the shield's height at the hit's x and z.
    /// </summary>
    public void EnableHitEffectShield(int _valueHit, Vector3 hitPoint)
    {

        if (isAlive)
        {
            if (shieldGO.activeSelf)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitFieldForce);
                Vector3 vecHit;
                vecHit.x = hitPoint.x;
                vecHit.y = shieldGO.transform.position.y + .3f;
                vecHit.z = hitPoint.z;
                hitEffectBodyPart[0].transform.position = vecHit;
                hitEffectBodyPart[0].Play();
            }
        }

    }

    /// <summary>
    /// Each public entry maps a body part to its fixed index: head 0, legs 1-4.
    /// </summary>
    public void EnableHitEffectHead(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        EnablehitInPart(0, _valueHit, hitPoint, bulletType);

    }

    public void EnableHitEffectLeg1(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        EnablehitInPart(1, _valueHit, hitPoint, bulletType);
    }

    public void EnableHitEffectLeg2(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        EnablehitInPart(2, _valueHit, hitPoint, bulletType);
    }

    public void EnableHitEffectLeg3(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        EnablehitInPart(3, _valueHit, hitPoint, bulletType);
    }

    public void EnableHitEffectLeg4(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        EnablehitInPart(4, _valueHit, hitPoint, bulletType);
    }

    /// <summary>
    /// Applies one hit to a part. With the shield down, the part loses health and flashes for
    /// hitTime unless this hit emptied it, and missiles add an explosion. With the shield up, only
    /// the hit effect, sound and missile explosion play. The half-health head check runs after any
    /// unshielded hit, whichever part was struck.
    /// </summary>
    private void EnablehitInPart(int idPart, int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            if (!shieldGO.activeSelf)
            {
                healthBodyParts[idPart].RemoveHealth(_valueHit);
                if (healthBodyParts[idPart].GetHealth() <= 0)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                }
                else
                {
                    if (bulletType == _BulletTypes._missileBullet)
                    {
                        SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                        EnableDeathEffect();
                    }
                    hitPartRenderers[idPart].material.SetColor("_Color", colorhits);

                    TimerManager.StartTimer(hitTime, ResetHitColor, new object[] { hitPartRenderers[idPart] });
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                }
                if (healthBodyParts[0].GetHealth() <= healthBodyParts[0].GetMaxHealth() * .5f &&
                        !firstTimeWalkingBackwards)
                {
                    firstTimeWalkingBackwards = true;

                    ChangeAIToWalkBackwards();
                }
            }
            else
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitFieldForce);
                Vector3 vecHit;
                vecHit.x = hitPoint.x;
                vecHit.y = bodyHitableParts[idPart].transform.position.y + .3f;
                vecHit.z = hitPoint.z;
                // Each part has its own hit particle, placed 0.3 above that part at the hit's x
                // and z.
                hitEffectBodyPart[idPart].transform.position = vecHit;
                hitEffectBodyPart[idPart].Play();
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    EnableDeathEffect();
                }

            }
        }
    }

    /// <summary>
    /// Explosion at the head, given the position of the next waypoint and the path's initial speed
    /// as its direction and speed arguments.
    /// </summary>
    private void EnableDeathEffect()
    {
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, bodyHitableParts[0].transform.position,
            movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint).position, movements.initialSpeed, false);
    }



    /// <summary>
    /// Runs only while unpaused and alive. Touching the boss within 1.3 units damages the player
    /// every frame the overlap lasts.
    /// </summary>
    public override void UpdateEnemy()
    {
        if (!gameInPause && isAlive)
        {
            if (isAlive && CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), tr.position, 1.3f))
            {
                thePlayer.EnableHitEffect(damageOnCollision);
            }
            switch (_brainBugAI)
            {
                case AIBRAINBUG.EnterOnScene:
					// Movements advances the boss along its path until endOfPath; PathCompleted
					// then ends the entry.
					if (!movements.endOfPath)
					{
						movements.UpdateMovements(tr.position, tr, renderMesh);
					}
					
                    break;
                case AIBRAINBUG.LaunchEnemies:
                	// Any live child within 0.85 of the player is killed and damages the player
                	// once, because it is marked not alive before the damage is applied.
                	for (int i = 0; i < childEnemies.Length; i++)
                	{
                    	if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), childEnemies[i].GetEnemyPosition(), .85f) &&
                        	childEnemies[i].GetAlive())
                    	{
                        	childEnemies[i].SetAlive(false);
                        	thePlayer.EnableHitEffect(damageOnCollision);
                        	childEnemies[i].EnemyIsDeadOnCollision();
                    	}
                	}
                	break;
                case AIBRAINBUG.RemoveShield:
                	break;
                case AIBRAINBUG.Fire:
                	//shoot to the player
                	if (Time.time >= nextShot)
                	{
                    	nextShot = Time.time + fireRate;
                    	ShootProcess();
                	}
                	break;
                case AIBRAINBUG.ChangingStateToWalkBackwards:

                	break;
                case AIBRAINBUG.WalkingBackwards:
                	// Moves along the body's local forward at path speed, scaled by frame time,
                	// after RotateToWalkBackwards has turned the body.
                	Vector3 dir = tr.TransformDirection(Vector3.forward);
                	dir *= movements.movementSpeed;
                	dir *= Time.deltaTime;
                	tr.position += dir;
                	break;
                case AIBRAINBUG.RotateAfterLimbsDestroyed:

                	break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Turns the body from its current yaw to 90 degrees; when the tween finishes it calls
    /// FinishTurningBackReadyToAttack, as set in RestartEnemy.
    /// </summary>
    private void RotateToWalkBackwards()
    {


        rotateBodyTween.from = new Vector3(0f, tr.localEulerAngles.y, 0f);
        rotateBodyTween.to = new Vector3(0f, 90f, 0f);
        rotateBodyTween.ResetToBeginning();
        rotateBodyTween.PlayForward();
    }




    /// <summary>
    /// Only the entry walk reacts to reaching the path's end: the boss idles, raises its shield,
    /// announces it is on scene and waits in None for ActiveBossFight.
    /// </summary>
    public override void PathCompleted(bool destroyAtendpath)
    {
        switch (_brainBugAI)
        {
            case AIBRAINBUG.EnterOnScene:
                ChangeAnimationToIdle();
                shieldGO.SetActive(true);
                if (E_BrainBugOnScene != null)
                {
                    E_BrainBugOnScene();
                }

                _brainBugAI = AIBRAINBUG.None;
                break;
            case AIBRAINBUG.ChangingStateToWalkBackwards:

                break;
            case AIBRAINBUG.WalkingBackwards:
                break;
        }
        

    }

    /// <summary>
    /// Reconfigures the turret tween into a ping-pong sweep between 160 and 210 degrees on Z, 1.2 s
    /// per leg.
    /// </summary>
    public void TweenRotationTurretFinished()
    {
        turretRotationTween.from = new Vector3(0f, 0f, 160f);
        turretRotationTween.to = new Vector3(0f, 0f, 210f);
        turretRotationTween.style = UITweener.Style.PingPong;
        turretRotationTween.duration = 1.2f;
        turretRotationTween.ResetToBeginning();
        turretRotationTween.PlayForward();

    }

    /// <summary>
    /// Drops the shield for timeToChangeAIToStopFiring seconds, then schedules the shield to go
    /// back up. The isAlive guard stops the cycle once the boss is dead.
    /// </summary>
    private void ChangeAIFromLaunchEnemiesToReceiveHits()
    {
        if (isAlive)
        {
            _brainBugAI = AIBRAINBUG.RemoveShield;
            shieldGO.GetComponent<AnimationFrames>().ResetAnimationWithoutCameraLook();
            shieldGO.SetActive(false);
            TimerManager.StartTimer(timeToChangeAIToStopFiring, ChangeAIFromReceiveHitsToLaunchEnemies);
        }
    }

    /// <summary>
    /// Raises the shield and launches enemies for timeToChangeAIState seconds before dropping it
    /// again; the two methods keep rescheduling each other.
    /// </summary>
    private void ChangeAIFromReceiveHitsToLaunchEnemies()
    {
        if (isAlive)
        {
            _brainBugAI = AIBRAINBUG.LaunchEnemies;
            shieldGO.SetActive(true);
            TimerManager.StartTimer(timeToChangeAIState, ChangeAIFromLaunchEnemiesToReceiveHits);
            SoundManager.instance.PlaySound(soundEvilLaugh);
        }
    }


    /// <summary>
    /// Enters the second phase. It raises the shield, stops the shield cycle and the queued child
    /// shots, detaches the boss from its parent, reverses the path and hides the child ring, then
    /// starts turning. StopTimer for child shots is called shotsPerRound times, matching the number
    /// of timers ShootChildProcess queues.
    /// </summary>
    private void ChangeAIToWalkBackwards()
    {
        shieldGO.SetActive(true);
        TimerManager.StopTimer(ChangeAIFromReceiveHitsToLaunchEnemies);
        TimerManager.StopTimer(ChangeAIFromLaunchEnemiesToReceiveHits);
        for (int i = 0; i < primaryShoot.shotsPerRound; i++)
        {
            TimerManager.StopTimer(ShootChildrenCallback);
        }
        tr.parent = null;
        walkedBackwards = true;
        ChangeAnimationToWalk();
        movements.assignedPathWP.ReversePath();
        rotationCircleTween.gameObject.SetActive(false);
        if (E_BrainBugWalkingBackwards != null)
        {
            E_BrainBugWalkingBackwards();
        }
        _brainBugAI = AIBRAINBUG.ChangingStateToWalkBackwards;
        RotateToWalkBackwards();
    }

    /// <summary>
    /// Tween callback that ends the turn: the shield drops, the boss starts walking backwards and
    /// the turret begins moving. One second later it switches to firing.
    /// </summary>
    public void FinishTurningBackReadyToAttack()   
    {
        shieldGO.GetComponent<AnimationFrames>().ResetAnimationWithoutCameraLook();
        shieldGO.SetActive(false);
        _brainBugAI = AIBRAINBUG.WalkingBackwards;

        turretRotationTween.PlayForward();
        TimerManager.StartTimer(1f, FinishWalkAndStartShooting);

    }

    /// <summary>
    /// Fire state plus an immediate first volley; UpdateEnemy then repeats it every fireRate
    /// seconds.
    /// </summary>
    private void FinishWalkAndStartShooting()
    {
        _brainBugAI = AIBRAINBUG.Fire;
        ShootProcess();
		SoundManager.instance.PlaySound(soundEvilLaugh);
    }

    /// <summary>
    /// Ends the firing phase after the fourth destroyed part. It disables the turret weapon, raises
    /// the shield, announces the end of the walk and turns the body to 270 degrees, with onFinished
    /// redirected to resume the child attacks.
    /// </summary>
    private void RotateToFacePlayerAgain()
    {
        secondaryShoot.DisableShoot();
        turretRotationTween.enabled = false;
        TimerManager.StopTimer(ShootProcess);
        shieldGO.SetActive(true);

        _brainBugAI = AIBRAINBUG.RotateAfterLimbsDestroyed;
        if (E_BrainBugFinishedWalkingBackwards != null)
        {
            E_BrainBugFinishedWalkingBackwards();
        }
        rotateBodyTween.from = new Vector3(0f, tr.localEulerAngles.y, 0f);
        rotateBodyTween.to = new Vector3(0f, 270f, 0f);
        EventDelegate.Set(rotateBodyTween.onFinished, ActivateAttacksAgainAfterRotationToFacePlayer);
        rotateBodyTween.ResetToBeginning();
        rotateBodyTween.PlayForward();
    }

    /// <summary>
    /// After the turn it shows the ring, switches the active child group and, 0.1 s later, restarts
    /// the shield cycle.
    /// </summary>
    private void ActivateAttacksAgainAfterRotationToFacePlayer()
    {
        ChangeAnimationToIdle();
        rotationCircleTween.gameObject.SetActive(true);
        RotateEnemiesForNextRound();
        TimerManager.StartTimer(0.1f, ChangeAIToLaunchEnemiesAgain);
    }

    private void ChangeAIToLaunchEnemiesAgain()
    {
        // Clears the onFinished callback before restarting the cycle, so that a later tween on the
        // body does not call ActivateAttacksAgainAfterRotationToFacePlayer again.
        EventDelegate.Set(rotateBodyTween.onFinished, EmptyDelegate);
        ChangeAIFromReceiveHitsToLaunchEnemies();
    }

    public override void ChangeAnimationToWalk()
    {
        animationComponent.CrossFade(walkAnimation.name, 0.1f);
    }

    /// <summary>
    /// Plays idle at once, without the crossfade the walk and death clips use.
    /// </summary>
    public override void ChangeAnimationToIdle()
    {
        animationComponent.Play(idleAnimation.name);
    }

    public void ChangeAnimationToDeath()
    {
        animationComponent.CrossFade(dieAnimation.name, 0.1f);
    }

    /// <summary>
    /// Swaps the active child group: it activates one set, deactivates the other and plays the ring
    /// tween forward or in reverse to match. Starting from false, the first call activates children
    /// 5 onward.
    /// </summary>
    public void RotateEnemiesForNextRound()
    {
        rotation = rotation ? false : true;
        if (rotation)
        {
            for (int i = 5; i < childEnemies.Length; i++)
            {
                childEnemies[i].ActivateEnemy();

            }
            for (int i = 0; i < 5; i++)
            {
                childEnemies[i].DeactivateEnemy();

            }
            rotationCircleTween.PlayForward();
        }
        else
        {
            for (int i = 0; i < 5; i++)
            {
                childEnemies[i].ActivateEnemy();
            }
            for (int i = 5; i < childEnemies.Length; i++)
            {
                childEnemies[i].DeactivateEnemy();
            }
            rotationCircleTween.PlayReverse();  
        }
    }

    /// <summary>
    /// Starts one turret volley only if the previous one has completed; the boss's path speed is
    /// passed to the weapon.
    /// </summary>
    public override void ShootProcess()
    {
        if (readyToShoot)
        {
            readyToShoot = false;
            secondaryShoot.SetShootValues(secondaryShootingPoint, null, movements.movementSpeed);  //add the speed of the enemy
            secondaryShoot.ShootProcess();

        }
    }

    public override void HandleE_EvntPrimaryShootFired()
    {

    }

    /// <summary>
    /// Muzzle and bomb effects need maximum quality settings and a muzzle flash; the sound plays in
    /// every case.
    /// </summary>
    public void HandleE_EvntSecondaryShootFired()
    {
        if (maxQualitySettings && muzzleFlash != null)
        {
            muzzleFlash.ActiveMuzzleFlash();
            shootingBombsEffect.Play(true);
        }
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
    }

    /// <summary>
    /// Lets the next ShootProcess call through.
    /// </summary>
    public void HandleE_EvntSecondaryShootCompleted()
    {
        readyToShoot = true;
        

    }

    /// <summary>
    /// Shuffles the active group's order and queues shotsPerRound child shots, fireInterval seconds
    /// apart starting at 0. bulletFiredID indexes a five-entry order array, so shotsPerRound must
    /// not exceed 5.
    /// </summary>
    public void ShootChildProcess()
    {
        if (rotation)
        {
            randOrder2 = ShuffleRandomOrder(randOrder2);
        }
        else
        {
            randOrder1 = ShuffleRandomOrder(randOrder1);
        }
        bulletFiredID = 0;
        for (int i = 0; i < primaryShoot.shotsPerRound; i++)
        {
            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootChildrenCallback);
        }
    }

    /// <summary>
    /// In-place Fisher-Yates shuffle that returns the same array. For {0,1,2,3,4}, if the first
    /// pass (i=5) draws j=2, slots 2 and 4 swap, giving {0,1,4,3,2}; each later pass draws from a
    /// smaller range.
    /// </summary>
    private int[] ShuffleRandomOrder(int[] array)
    {
        System.Random random = new System.Random();

        for (int i = array.Length; i > 0; i--)
        {
            int j = random.Next(i);
            int temp = array[j];
            array[j] = array[i - 1];
            array[i - 1] = temp;
        }
        return array;
    }

    /// <summary>
    /// Fires the next child in the shuffled order if it is still alive; dead children use up a turn
    /// without shooting. After the last queued shot, the groups swap 0.5 s later.
    /// </summary>
    private void ShootChildrenCallback()
    {
        if (isAlive)
        {
            if (rotation)
            {
                if (childEnemies[randOrder2[bulletFiredID]].GetAlive())
                {
                    childEnemies[randOrder2[bulletFiredID]].Shoot(primaryShoot.bulletType);

                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
                }
            }
            else
            {
                if (childEnemies[randOrder1[bulletFiredID]].GetAlive())
                {
                    childEnemies[randOrder1[bulletFiredID]].Shoot(primaryShoot.bulletType);

                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
                }
            }

            bulletFiredID++;
            if (bulletFiredID == primaryShoot.shotsPerRound)
            {
                TimerManager.StartTimer(.5f, RotateEnemiesForNextRound);
            }
        }
    }

    /// <summary>
    /// Revives the boss only when it is not alive. It resets hit particles to their parts and
    /// returns every intro child to its parent's position with zero rotation, in its for-boss
    /// deactivated state.
    /// </summary>
    private void ActivateThisGroundEnemy()
    {
        if (!isAlive)
        {
            wasKilled = false;
            isAlive = true;

            for (int i = 0; i < hitEffectBodyPart.Length; i++)
            {
                hitEffectBodyPart[i].Stop();
                hitEffectBodyPart[i].transform.localPosition = Vector3.zero;
            }

            for (int i = 0; i < childsForIntro.Length; i++)
            {
                childsForIntro[i].GetComponent<EnemyBrainBugAlone>().SetInitialPosition(childsForIntro[i].GetComponent<EnemyBrainBugAlone>().transform.parent.position);
                childsForIntro[i].GetComponent<EnemyBrainBugAlone>().SetInitialRotation(Quaternion.Euler(Vector3.zero));

                childsForIntro[i].GetComponent<EnemyBrainBugAlone>().DeactivateEnemyForBoss();
            }

            initialPlayerPos = thePlayer.transform.position;
            initialPlayerPos.y = 2.5f;
            ChangeAnimationToIdle();
        }
    }

   /// <summary>
   /// Puts the boss on waypoint 0, facing waypoint 1 when the path has more than one waypoint, then
   /// revives it.
   /// </summary>
   public override void SetEnemyPosition()
    {
        base.SetEnemyPosition();
        movements.ResetValues();
        if (movements.assignedPathWP != null)
        {

            tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
            int id = 0;
            if (movements.wayPointCount > 1)
            {
                id = 1;
            }


            Vector3 newDir = movements.assignedPathWP.GetWaypointByID(id).position - tr.position;
            Quaternion newRot = Quaternion.LookRotation(newDir);
            tr.rotation = newRot;
        }
            ActivateThisGroundEnemy();
    }

    /// <summary>
    /// Left empty, so the base activation does not run; revival happens through SetEnemyPosition.
    /// </summary>
    public override void ActivateEnemy()
    {
    }

    public override void AssignPath(WaypointsManager newPath)
    {
        AssignPath(newPath, waveID); //in case the order was wrong in the editor
    }


    public override void AssignPath(WaypointsManager newPath, int waveValue)
    {
        base.AssignPath(newPath, waveValue);
        // Movements receives the path together with the mesh's local rotation.
        movements.SetMovementValues(newPath, renderMesh.localRotation);
    }

    /// <summary>
    /// Turns every intro child back on in its boss-controlled mode.
    /// </summary>
    public void ActivateBrainChilds()
    {
        
        for (int i = 0; i < childsForIntro.Length; i++)
        {
             childsForIntro[i].GetComponent<EnemyBrainBugAlone>().ActivateEnemyForBoss();
        }
    }

    /// <summary>
    /// Starts the shield cycle in the launch-enemies half and shows the ring with the first child
    /// group active.
    /// </summary>
    public void ActiveBossFight()
    {
        _brainBugAI = AIBRAINBUG.LaunchEnemies;
        TimerManager.StartTimer(timeToChangeAIState, ChangeAIFromLaunchEnemiesToReceiveHits);
        rotationCircleTween.gameObject.SetActive(true);
        RotateEnemiesForNextRound();
        SoundManager.instance.PlaySound(soundEvilLaugh);
    }

    /// <summary>
    /// Returns 1 when a bullet hits something and 0 when it hits nothing. During the walk-backwards
    /// and firing states only parts 1 onward can be hit. Otherwise the head is tested when the
    /// shield is down, part 5 when it is up, and then every live child.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletHitPoint = bulletPos;

        if (_brainBugAI == AIBRAINBUG.WalkingBackwards ||
            _brainBugAI == AIBRAINBUG.Fire ||
            _brainBugAI == AIBRAINBUG.ChangingStateToWalkBackwards)
        {
            for (int i = 1, j = bodyHitableParts.Length; i < j; i++)
            {
                // The point's y is set to the part's height, so the bounds test only depends on
                // the bullet's x and z.
                bulletHitPoint.y = bodyHitableParts[i].transform.position.y;
                if (bodyHitableParts[i].collider.bounds.Contains(bulletHitPoint))
                {
                    EnablehitInPart(i, hitValue, bulletHitPoint, bulletType);
                    return 1;
                }
            }
        }
        else
        {
            if (!shieldGO.activeSelf)
            {
                bulletHitPoint.y = bodyHitableParts[0].transform.position.y;
                if (bodyHitableParts[0].collider.bounds.Contains(bulletHitPoint))
                {
                    EnablehitInPart(0, hitValue, bulletHitPoint, bulletType);
                    return 1;
                }
            }
            else
            {
                // With the shield up, part 5 takes the hit, and EnablehitInPart then plays its
                // shield effect.
                bulletHitPoint.y = bodyHitableParts[5].transform.position.y;
                if (bodyHitableParts[5].collider.bounds.Contains(bulletHitPoint))
                {
                    EnablehitInPart(5, hitValue, bulletHitPoint, bulletType);
                    return 1;
                }
            }


            bulletPos.y = 0f;

            for (int i = 0, j = childEnemies.Length; i < j; i++)
            {
                if (childEnemies[i].GetAlive())
                {
                    // Children use a square test of half-width detectionBulletRadius on x and z,
                    // not a circle.
                    if (Mathf.Abs(childEnemies[i].GetEnemyPosition().x - bulletPos.x) < detectionBulletRadius)
                    {
                        if (Mathf.Abs(childEnemies[i].GetEnemyPosition().z - bulletPos.z) < detectionBulletRadius)
                        {
                            childEnemies[i].EnableHitEffect(hitValue, bulletPos, bulletType);

                            return 1;
                        }
                    }
                }
            }
        }

        return 0;
    }
}
