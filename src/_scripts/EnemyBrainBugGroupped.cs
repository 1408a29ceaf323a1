/*
 * Runs one ground turret enemy. While it is alive, Update turns the turret toward the player on
 * the horizontal plane, and every sixth frame it moves a detached hit box based on where the enemy
 * sits on screen and how far it is from the player. Health reaches this code through the delegate
 * registered in Start. EnemyIsDead then shows an explosion, tells the single listener, and after a
 * short timer parks the hit box and hides the turret. A wave controller runs the cycle:
 * RestoreEnemyForNextWave refills health and shows the turret again, then ActivateEnemy resets the
 * position, stores the bullet manager that Shoot needs, and marks the enemy alive.
 */
using UnityEngine;

public class EnemyBrainBugGroupped : MonoBehaviour, IGroundEnemy
{
	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
	public float timeToDisableExplosion = 0.8f;
    public float turretRotationSpeed = 50f;
    public float detectionBulletRadius = 0.9f;
    public Transform turretTransformGun;
    public Transform ShootingTurretPoint;
    public MuzzleFlash muzzleFlash;
    public Transform renderMesh;
    
    public Renderer hitPartRenderer;
	public Renderer hitTurretPartRenderer;
    public Color colorhits = new Color(1f, .6f, 0, 1);
    public float hitTime = .1f;
    /// <summary>
    /// The hit tint and the white reset colour both sit in property blocks under the "_Color"
    /// shader property and are filled in Start, so a hit flash swaps blocks on the renderers and
    /// leaves the shared materials unchanged.
    /// </summary>
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();

    /// <summary>
    /// Start unparents this, so from then on only this script sets its world position; it no longer
    /// follows the enemy.
    /// </summary>
    public Transform hitBox;

    private int tagID;
    private BulletRootManager bulletManager;
    private Vector3 initialPositionOnParent;
    private Transform thisTR;
    private Health healthEnemy;
    private Quaternion rotate = Quaternion.identity;
    private bool isAlive;
    private Camera the3DCamera;
    private bool maxQualitySettings;
    /// <summary>
    /// Stays true from the first tint until ResetHitColor runs, so only one reset timer is pending
    /// at a time.
    /// </summary>
    private bool hasBeenHit;
    /// <summary>
    /// Squared once in Start so callers can compare it with squared distances.
    /// </summary>
    private float sqrDetectionRadius;

    public delegate void EvntEnemyDead();
    /// <summary>
    /// Holds a single listener, which setDelegateDead replaces; EnemyIsDead invokes it once per
    /// death, before isAlive is cleared.
    /// </summary>
    public EvntEnemyDead E_EvntEnemyDead;

    public void setDelegateDead(EvntEnemyDead newcallback)
    {
        E_EvntEnemyDead = newcallback;
    }

    public float GetSqrDetectionRadius()
    {
        return sqrDetectionRadius;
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

    /// <summary>
    /// Returns the same flag as GetAlive.
    /// </summary>
    public bool GetIsAlive()
    {
        return isAlive;
    }

    public Vector3 GetPosition()
    {
        return thisTR.position;
    }

    private void Awake()
    {
        // Cached in Awake, so the position getters work before Start has run.
        thisTR = transform;
        healthEnemy = GetComponent<Health>();
    }

    private void Start()
    {
        sqrDetectionRadius = detectionBulletRadius * detectionBulletRadius;
        the3DCamera = Camera.main;
        tagID = Shader.PropertyToID("_Color");

        // Only an exact quality value of 1 counts as maximum, and only then does Shoot show the
        // muzzle flash.
        if (RootGameManager.instance.qualityValue == 1f)
        {
            maxQualitySettings = true;
        }

        healthEnemy.setDelegateNoHealth(EnemyIsDead);

        materialProperty.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);

        // Recorded before the hit box is detached; ActivateEnemy returns the enemy to this local
        // position.
        initialPositionOnParent = thisTR.localPosition;
        hitBox.parent = null;
    }

    private void OnDestroy()
    {
        materialProperty = null;
        materialPropertyWhite = null;
        // Unregisters the death handler so Health no longer calls back into this destroyed
        // component.
        healthEnemy.setDelegateNoHealth(null);
        ShootingTurretPoint = null;
        muzzleFlash = null;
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
        if (E_EvntEnemyDead != null)
        {
            E_EvntEnemyDead();
        }
        isAlive = false;
        // For 0.1 s the hit box and turret stay where they are, then RemoveDeadEnemyFromScreen
        // parks the hit box at a distant fixed point and hides the turret.
        TimerManager.StartTimer(0.1f, RemoveDeadEnemyFromScreen);
    }

    private void RemoveDeadEnemyFromScreen()
    {
        isAlive = false;
        hitBox.position = new Vector3(-3000f, -2000, -1000f);
        turretTransformGun.gameObject.SetActive(false);
    }

    /// <summary>
    /// Leaves the enemy not alive, so Update and hits do nothing until ActivateEnemy is called.
    /// </summary>
    public void RestoreEnemyForNextWave()
    {
        hasBeenHit = false;
        isAlive = false;
        hitBox.position = new Vector3(-3000f, -2000, -1000f);
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
        turretTransformGun.gameObject.SetActive(true);
    }

    public void ActivateEnemy(BulletRootManager bulletMngr)
    {
        thisTR.localPosition = initialPositionOnParent;
        // Shoot depends on this manager, so ActivateEnemy has to run before the first shot.
        bulletManager = bulletMngr;
        isAlive = true;
    }

    public void Shoot(_BulletTypes _bulletType)
    {
        bulletManager.ShootBullet(4, true, ShootingTurretPoint, _bulletType);

        if (maxQualitySettings)
        {
            muzzleFlash.ActiveMuzzleFlash();
        }
    }

    /// <summary>
    /// Puts the enemy straight into the dead state with the turret hidden; health is left as it is.
    /// </summary>
    public void ActivateDestroyedEnemy()
    {
        isAlive = false;
        hasBeenHit = false;
        turretTransformGun.gameObject.SetActive(false);
        hitBox.position = new Vector3(-3000, -2000f, -1000f);
    }

    /// <summary>
    /// This overload only takes health off, with no sound, tint or explosion.
    /// </summary>
    public void EnableHitEffect(int _valueHit, Vector3 hitPoint)
    {
        if (isAlive)
        {
            RemoveHealth(_valueHit);
        }
    }

    public void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            RemoveHealth(_valueHit);
            // A killing hit only plays the hit sound; the missile explosion and the tint are
            // skipped.
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, Vector3.zero, RootGameManager.instance.defaultSpeedForStaticObjects, true);
                }
                // Repeated hits during the tint do not start another timer; the first timer ends
                // the flash.
                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    hitPartRenderer.SetPropertyBlock(materialProperty);
                    hitTurretPartRenderer.SetPropertyBlock(materialProperty);
                    TimerManager.StartTimer(hitTime, ResetHitColor);
                }
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
            }
        }
    }

    /// <summary>
    /// Puts both renderers back to white and allows the next hit to tint them.
    /// </summary>
    private void ResetHitColor()
    {
        hasBeenHit = false;
        hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
        hitTurretPartRenderer.SetPropertyBlock(materialPropertyWhite);
    }

    private void EnableDeathEffect()
    {
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, thisTR.position, Vector3.zero, RootGameManager.instance.defaultSpeedForStaticObjects, true);
    }

    private void Update()
    {
        if (isAlive)
        {
            CalculateTurretRotation();

            // RotateTowards turns by at most turretRotationSpeed degrees per second, for example
            // 50 × 1/60 ≈ 0.83° per frame at 60 fps.
            turretTransformGun.rotation = Quaternion.RotateTowards(turretTransformGun.rotation, rotate, turretRotationSpeed * Time.deltaTime);

            // The modulo holds the hit box update to frames 0, 6, 12 and so on.
            int currentFrame = Time.frameCount % 6;

            if (currentFrame == 0)
            {
                Vector3 vpPos = the3DCamera.WorldToViewportPoint(thisTR.position);
                RecalculateColliderBounds(ref vpPos);
            }
        }
    }

    private void CalculateTurretRotation()
    {
        Vector3 distance = RootGameManager.instance.thePlayer.transform.position - turretTransformGun.position;
        // Setting y to zero makes the turret only yaw toward the player, never pitch.
        distance.y = 0;
        rotate = Quaternion.LookRotation(distance);
    }

    /// <summary>
    /// The hit box x is the enemy x minus the player's height above the enemy, scaled by a factor
    /// picked from the x distance to the player. For example, with distx 14 the factor is 0.9, and
    /// a player at y 5 over an enemy at y 1 gives an x of enemy x − 3.6.
    /// </summary>
    private void RecalculateColliderBounds(ref Vector3 thePos)
    {
        float distx = thisTR.position.x - RootGameManager.instance.thePlayer.GetPlayerPosition().x;
        float multiplyParam = 0f;

        // The factor buckets go from 0.8 up to 1.2; a negative distance also falls into the first
        // bucket.
        if (distx <= 11.5f)
        {
            multiplyParam = 0.8f;
        }
        else if (distx <= 16.5f)
        {
            multiplyParam = 0.9f;
        }
        else if (distx <= 22.5f)
        {
            multiplyParam = 1f;
        }
        else if (distx <= 25.5F)
        {
            multiplyParam = 1.1f;
        }
        else
        {
            multiplyParam = 1.2f;
        }
        
            // The z offset depends on the enemy's viewport x. A viewport x of 0.2 gives z − 0.5,
            // and 0.7 gives z + 0.6. A viewport x that matches no range leaves the hit box where
            // it was.
            if (thePos.x > 000f && thePos.x < 0.300f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z - (thePos.x + 0.300f));
            }
            else if (thePos.x > 0.300f && thePos.x < 0.500f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z - (thePos.x));
            }
            else if (thePos.x > 0.502f && thePos.x < 0.61f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z);
            }
            else if (thePos.x > 0.61f && thePos.x < 0.81f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z + ((thePos.x - 0.100f)));
            }
            else if (thePos.x > 0.81f && thePos.x < 0.91f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z + ((thePos.x - 0.25f)));
            }
            else if (thePos.x > 0.91f)
            {
                hitBox.position = new Vector3(thisTR.position.x - ((RootGameManager.instance.thePlayer.GetPlayerPosition().y - thisTR.position.y) * multiplyParam), 0, thisTR.position.z + ((thePos.x - 0.3f)));
            }
        
    }
}
