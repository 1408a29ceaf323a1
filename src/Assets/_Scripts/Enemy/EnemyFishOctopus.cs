/*
 * Runs one helper fish of the octopus boss. The octopus places it with EnableEnemyPosition, brings
 * it in with ActivateThisGroundEnemy, calls UpdateTheEnemy each frame and calls
 * EnemyIsDeadCallback when it dies itself. While alive, the update turns the fish toward the
 * player, fires every fireRate seconds inside a vertical band of the screen, and damages the
 * player on contact. Bullets are tested against a separate hitBox transform that is moved on even
 * frames to where the fish appears from the camera, and parked at outsideScreen while the fish is
 * not alive. Its Health component calls EnemyIsDead when health runs out, which plays the death
 * effect and sends scoreEnemy through the ground enemies' score event.
 */
using UnityEngine;

/// <summary>
/// The helper fish of the octopus boss (level 12). EnemyOctopus places it at one of the
/// "PivotEnemiesOctopus" pivots during its tentacle attacks, activates it and updates it:
/// the fish turns to the player and shoots at him until it is killed or the octopus dies.
/// </summary>
public class EnemyFishOctopus : BaseEnemy
{
    #region EXPOSE VARIABLES
    /// <summary>
    /// Used both for missile hits that do not kill and for the death effect; each explosion lasts
    /// timeToDisableExplosion seconds.
    /// </summary>
    public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
    public float timeToDisableExplosion = 0.8f;

    public Transform shootingPoint;
    public Transform hitBox;
    public Renderer hitPartRenderer;

    /// <summary>
    /// Seconds between shots, and also the wait before the first shot after activation.
    /// </summary>
    public float fireRate = 1.5f;
    /// <summary>
    /// Degrees per second the fish may turn toward the player.
    /// </summary>
    public float rotationSpeed = 120f;

    public Color colorhits = new Color(1f, 0.6f, 0f, 1f);
    public float hitTime = 0.1f;
    #endregion

    #region PRIVATE VARIABLES
    private Health healthEnemy;
    private float nextShot;
    /// <summary>
    /// True while the hit tint shows, so hits within hitTime do not start another reset timer.
    /// </summary>
    private bool hasBeenHit;
    /// <summary>
    /// The tint block and the white block are swapped on hitPartRenderer to show and clear a hit.
    /// </summary>
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    #endregion

    #region INHERIT METHODS
    public override void Awake()
    {
        base.Awake();

        healthEnemy = GetComponent<Health>();
    }

    public override void Start()
    {
        base.Start();

        // Both blocks set the colour property named by tagID; the white one gives back the normal
        // look.
        materialProperty.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);

        healthEnemy.setDelegateNoHealth(EnemyIsDead);

        // Detached so its world position can be set apart from the fish's own movement and
        // rotation.
        hitBox.parent = null;

        if (!isAlive)
        {
            MoveHitBoxOutside();
        }
    }

    private void OnDestroy()
    {
        if (RootGameManager.instance)
        {
            RootGameManager.instance.E_EventGamePaused -= SetGamePaused;
        }

        if (primaryShoot)
        {
            primaryShoot.E_EvntPrimaryShootFired -= HandleE_EvntPrimaryShootFired;
            primaryShoot.E_EvntPrimaryShootCompleted -= HandleE_EvntPrimaryShootCompleted;
        }

        if (healthEnemy != null)
        {
            healthEnemy.setDelegateNoHealth(null);
        }

        // Clears the references once the handlers and the no-health delegate set in Start are
        // released.
        materialProperty = null;
        materialPropertyWhite = null;
        healthEnemy = null;
        hitPartRenderer = null;
        shootingPoint = null;
    }

    public override void RestartEnemy()
    {
        base.RestartEnemy();

        // The fish waits hidden, not alive and not counted as killed, until
        // ActivateThisGroundEnemy.
        isAlive = false;
        wasKilled = false;

        healthEnemy.RestoreHealth();

        ResetHitColor();
        MoveHitBoxOutside();

        if (shadowEnemiesScript)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
    }

    public override void RemoveDeadEnemy()
    {
        base.RemoveDeadEnemy();

        isAlive = false;

        MoveHitBoxOutside();
    }

    /// <summary>
    /// This overload tints the fish before taking health and plays no sound.
    /// </summary>
    public override void EnableHitEffect(int _valueHit)
    {
        if (isAlive)
        {
            ShowHitColor();

            healthEnemy.RemoveHealth(_valueHit);
        }
    }

    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            healthEnemy.RemoveHealth(_valueHit);

            // A killing blow plays only the second organic sound; the missile explosion, the tint
            // and the first organic sound come only with hits that leave health.
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
                }

                ShowHitColor();

                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
            }
        }
    }

    public override void ShootProcess()
    {
        if (primaryShoot && primaryShoot.CanShoot())
        {
            primaryShoot.SetShootValues(shootingPoint, RootGameManager.instance.defaultSpeedForStaticObjects);
            primaryShoot.ShootProcess();
        }
    }

    public override void HandleE_EvntPrimaryShootFired()
    {
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
    }

    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            // The test is on the ground plane: both the bullet and the box are taken at height 0.
            // For a bullet at (3, 5, 2) and a box at (3, 0, 2.5) the squared distance is 0.25.
            bulletPos.y = 0f;

            Vector3 distance = bulletPos - new Vector3(hitBox.position.x, 0f, hitBox.position.z);

            if (distance.sqrMagnitude < sqrDetectionRadius)
            {
                EnableHitEffect(hitValue, bulletPos, bulletType);

                // One is the _normal impact; zero means the bullet missed or the fish is not
                // alive.
                return 1;
            }
        }

        return 0;
    }
    #endregion

    #region CALLS FROM THE OCTOPUS
    // put the fish on its pivot, still hidden from the game
    public void EnableEnemyPosition(Transform pivot)
    {
        tr.position = pivot.position;
        tr.rotation = pivot.rotation;
    }

    // the fish comes into the game
    public void ActivateThisGroundEnemy()
    {
        // Only a fish that is not alive is restored, so a second call does not refill health or
        // restart the shot timer.
        if (!isAlive)
        {
            healthEnemy.RestoreHealth();

            ResetHitColor();

            base.ActivateEnemy();

            nextShot = Time.time + fireRate;
        }
    }

    // the octopus is dead: the fish dies with it, without score
    public void EnemyIsDeadCallback()
    {
        if (isAlive)
        {
            // Cleared so this death is not counted as the player's kill; unlike EnemyIsDead no
            // score is sent.
            wasKilled = false;

            EnableDeathEffect();

            if (shadowEnemiesScript)
            {
                shadowEnemiesScript.DisableShadow(true);
            }

            RemoveDeadEnemy();
        }
    }

    public void UpdateTheEnemy()
    {
        if (!gameInPause && isAlive)
        {
            // The box follows the camera view only on even frames, so it can lag one frame behind
            // the fish.
            if (Time.frameCount % 2 == 0)
            {
                Vector3 viewportPos = the3DCamera.WorldToViewportPoint(tr.position);
                RecalculateColliderBounds(ref viewportPos);
            }

            Vector3 toPlayer = thePlayer.GetPlayerPosition() - tr.position;
            // Flattened so the fish turns only about the vertical axis; the small threshold avoids
            // a look rotation from an almost zero vector.
            toPlayer.y = 0f;
            if (toPlayer.sqrMagnitude > 0.001f)
            {
                tr.rotation = Quaternion.RotateTowards(tr.rotation, Quaternion.LookRotation(toPlayer), rotationSpeed * Time.deltaTime);
            }

            if (Time.time >= nextShot)
            {
                // The timer moves on even when the fish is outside the band from viewport y 0.1 to
                // 0.95 and does not shoot.
                nextShot = Time.time + fireRate;

                Vector3 shotViewportPos = the3DCamera.WorldToViewportPoint(tr.position);
                if (shotViewportPos.y > 0.1f && shotViewportPos.y < 0.95f)
                {
                    ShootProcess();
                }
            }

            // Contact is measured from the hit box, not from the fish itself.
            if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), hitBox.position, detectionBulletRadius))
            {
                thePlayer.EnableHitEffect(damageOnCollision);
            }
        }
    }
    #endregion

    #region PRIVATE METHODS
    // killed by the player: no manager listens to the fish, so its score goes through the ground enemies' score event
    private void EnemyIsDead()
    {
        EnableDeathEffect();

        EnemyDead();

        // Looked up on each death; the event is raised only when it has a listener.
        GroundEnemyManager groundEnemyManager = FindObjectOfType<GroundEnemyManager>();

        if (groundEnemyManager != null && groundEnemyManager.E_EvntSentEnemyDead != null)
        {
            groundEnemyManager.E_EvntSentEnemyDead(scoreEnemy);
        }
    }

    private void EnableDeathEffect()
    {
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    private void ShowHitColor()
    {
        if (!hasBeenHit && hitPartRenderer != null)
        {
            hasBeenHit = true;

            hitPartRenderer.SetPropertyBlock(materialProperty);

            TimerManager.StartTimer(hitTime, ResetHitColor);
        }
    }

    private void ResetHitColor()
    {
        hasBeenHit = false;

        if (hitPartRenderer != null)
        {
            hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
        }
    }

    private void MoveHitBoxOutside()
    {
        hitBox.position = outsideScreen;
    }

    // the hit box is the fish seen from the camera at the height of the player's bullets
    private void RecalculateColliderBounds(ref Vector3 thePos)
    {
        // The factor grows with the x distance to the player: at a distance of 10 the offset is
        // 0.95, and beyond 25.5 it is 1.25.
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

        // With the player 5 units above the fish and offset 0.95, the box sits 4.75 units below
        // the fish's x.
        float hitBoxX = tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * offset);

        // The z shift follows the fish's viewport x: at 0.2 the box is at z minus 0.5, at 0.7 at z
        // plus 0.6; between the listed ranges the box keeps its last position.
        if (thePos.x > 0f && thePos.x < 0.3f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z - (thePos.x + 0.30f));
        }
        else if (thePos.x > 0.3f && thePos.x < 0.5f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z - (thePos.x - 0.10f));
        }
        else if (thePos.x > 0.502f && thePos.x < 0.61f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z);
        }
        else if (thePos.x > 0.61f && thePos.x < 0.81f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z + (thePos.x - 0.10f));
        }
        else if (thePos.x > 0.81f && thePos.x < 0.91f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z + (thePos.x - 0.25f));
        }
        else if (thePos.x > 0.91f)
        {
            hitBox.position = new Vector3(hitBoxX, 0f, tr.position.z + (thePos.x - 0.50f));
        }
    }
    #endregion
}
