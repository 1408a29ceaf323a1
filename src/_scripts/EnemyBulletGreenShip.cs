/*
 * Runs a destructible enemy that can take hits and be fired off through a bullet manager. Start
 * records the local position and parks the object far away, not alive, until ActivateEnemy moves
 * it back, refills health and marks it alive. Hits take health, play a metallic sound and, at
 * maximum quality, replay a hit particle effect. Health calls EnemyIsDead through the registered
 * delegate; that shows an explosion, plays a sound, notifies the listener and parks the object.
 * Shoot parks it as well when the manager reports success.
 */
using UnityEngine;

public class EnemyBulletGreenShip : MonoBehaviour 
{
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion = 0.8f;
    public ParticleSystem beingHitParticleSystem;
    public Transform ShootingTurretPoint;
    private BulletRootManager bulletManager;
    private Vector3 initialPositionOnParent;

    private Transform thisTR;
    private Health healthEnemy;
    private bool isAlive;
    /// <summary>
    /// Holds the same local position as initialPositionOnParent; RestoreEnemyForNextWave uses this
    /// one and ActivateEnemy uses the other.
    /// </summary>
    private Vector3 initialPosition;
    private bool maxQualitySettings;

    public delegate void EvntEnemyDead();
    public EvntEnemyDead E_EvntEnemyDead;

    public void setDelegateDead(EvntEnemyDead newcallback)
    {
        E_EvntEnemyDead = newcallback;
    }

    public Vector3 GetEnemyPosition()
    {
        return thisTR.position;
    }

    public Transform GetEnemyTransform()
    {
        return thisTR;
    }

    public void SetAlive(bool newBool)
    {
        isAlive = newBool;
    }

    public bool GetAlive()
    {
        return isAlive;
    }

    private void Awake()
    {
        thisTR = transform;
        healthEnemy = GetComponent<Health>();
    }

    private void Start()
    {
        if (RootGameManager.instance.qualityValue == 1f)
        {
            maxQualitySettings = true;
        }

        healthEnemy.setDelegateNoHealth(EnemyIsDead);
        // The true argument also stops any child particle systems.
        beingHitParticleSystem.Stop(true);
        initialPosition = thisTR.localPosition;
        initialPositionOnParent = thisTR.localPosition;
        // Parked at the start, the enemy ignores hits until ActivateEnemy runs.
        RemoveDeadEnemyFromScreen();
    }

    private void OnDestroy()
    {
        healthEnemy.setDelegateNoHealth(null);
        beingHitParticleSystem = null;
        ShootingTurretPoint = null;
        bulletManager = null;
        healthEnemy = null;
    }

    private void RemoveHealth(int _valueHit)
    {
        if (healthEnemy != null)
        {
            healthEnemy.RemoveHealth(_valueHit);
        }
    }

    public void EnemyIsDead()
    {
        EnableDeathEffect();
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
        if (E_EvntEnemyDead != null)
        {
            E_EvntEnemyDead();
        }
        RemoveDeadEnemyFromScreen();
    }

    /// <summary>
    /// Runs the same steps as EnemyIsDead, for deaths caused by a collision.
    /// </summary>
    public void EnemyIsDeadOnCollision()
    {
        EnableDeathEffect();
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
        if (E_EvntEnemyDead != null)
        {
            E_EvntEnemyDead();
        }
        RemoveDeadEnemyFromScreen();
    }

    private void RemoveDeadEnemyFromScreen()
    {
        isAlive = false;
        // Moves the whole object, not a separate hit box, to the distant fixed point.
        thisTR.position = new Vector3(-3000f, -3000f, -3000f);
    }
    /// <summary>
    /// Puts the object back and refills health, but leaves isAlive unchanged.
    /// </summary>
    public void RestoreEnemyForNextWave()
    {
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
        thisTR.localPosition = initialPosition;
    }

    public void ActivateEnemy()
    {
        thisTR.localPosition = initialPositionOnParent;
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
        isAlive = true;
    }

    public void DeactivateEnemy()
    {
        RemoveDeadEnemyFromScreen();
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
    }

    /// <summary>
    /// Shoot depends on this manager, so it has to be set before the first shot.
    /// </summary>
    public void SetBulletManager(BulletRootManager bulletMngr)
    {
        bulletManager = bulletMngr;
    }

    public void Shoot(_BulletTypes _bulletType)
    {
        // When ShootBullet returns true, the enemy parks itself and counts as not alive.
        if (bulletManager.ShootBullet(0f, true, ShootingTurretPoint, _bulletType))
        {
            RemoveDeadEnemyFromScreen();
        }
    }

    public void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            RemoveHealth(_valueHit);
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    // A missile hit shows the explosion even when the enemy survives the hit.
                    EnableDeathEffect();
                }
                if (maxQualitySettings)
                {
                    // The particle system keeps its own x, sits 0.15 above the enemy and moves to
                    // the hit's z before it replays.
                    Vector3 tempPos;
                    tempPos.x = beingHitParticleSystem.transform.position.x;
                    tempPos.y = thisTR.position.y + 0.15f;
                    tempPos.z = hitPoint.z;
                    beingHitParticleSystem.transform.position = tempPos;
                    beingHitParticleSystem.Play(true);
                }
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
            }
        }
    }

    private void EnableDeathEffect()
    {
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, Vector3.zero, RootGameManager.instance.defaultSpeedForStaticObjects, true);
    }
}
