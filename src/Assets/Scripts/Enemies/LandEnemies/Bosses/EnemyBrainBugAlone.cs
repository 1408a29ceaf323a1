/*
 * A single brain-bug enemy that can act alone or under a boss, with no shooting of its own. It
 * takes bullet hits on a detached hit box and flashes on damage. When health reaches zero it plays
 * its death effect, leaves a stain on the current tile and raises E_BrainDeadControlledByBoss.
 * Start hooks the zero-health callback and the dialog event. Restarting and positioning leave it
 * not alive, and ActivateEnemyForBoss is the method here that sets isAlive to true.
 */
using UnityEngine;

public class EnemyBrainBugAlone : BaseEnemy, IGroundBrainBug
{
    public GameObject greenDeadStain;
    public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
    public float timeToDisableExplosion = 0.8f;
    public Renderer hitPartRenderer;
    public Transform hitBox;
    public Color colorhits = new Color(1, 0.6f, 0f, 1f);
    public float hitTime = 0.1f;
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    public bool enemyIsActive;
    private bool enemyControlledByBoss;
    private int totalEnemiesDead;
    private Health healthEnemy;
    private bool hasBeenHit;
    /// <summary>
    /// Raised from EnemyIsDead when this enemy's health runs out, so a controlling boss can react
    /// to the death.
    /// </summary>
    public System.Action E_BrainDeadControlledByBoss;

    public override void Awake()
    {
        base.Awake();
        healthEnemy = GetComponent<Health>();
    }

    public override void Start()
    {
        base.Start();
        enemyIsActive = false;
        // Both blocks write the same tagID property, so swapping between them toggles the hit part
        // between colorhits and white.
        materialProperty.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);
        greenDeadStain.SetActive(false);
        // Detaches the hit box so RecalculateColliderBounds can place it in world space,
        // independent of the enemy's transform.
        hitBox.parent = null;
        healthEnemy.setDelegateNoHealth(EnemyIsDead);
        RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
    }


    private void OnDestroy()
    {
        if (RootGameManager.instance != null)
        {
            // The manager instance may already be gone during teardown, so unsubscribing is
            // guarded.
            RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;
        }
        healthEnemy.setDelegateNoHealth(null);
        materialProperty = null;
        materialPropertyWhite = null;
        healthEnemy.setDelegateNoHealth(null);
    }

    void PauseEnemyOnDialogs(bool theValue)
    {
        enemyIsActive = !theValue;
    }

    /// <summary>
    /// Shows the enemy at its start position, with its mesh visible but its shadow hidden, not
    /// alive, and its hit box parked far away.
    /// </summary>
    public void ActiveObject()
    {
        tr.position = initialPosition;
        isAlive = false;
        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
        renderMesh.gameObject.SetActive(true);

        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        hitBox.transform.position = new Vector3(-3000, -3000, -3000);
    }

    /// <summary>
    /// RestartEnemy runs before the base positioning, so health and visuals are restored before the
    /// enemy is placed; isAlive stays false afterwards.
    /// </summary>
    public override void SetEnemyPosition()
    {
        RestartEnemy();
        base.SetEnemyPosition();
        tr.position = initialPosition;
        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
    }

    public void SetEnemiesForBoss()
    {
        enemyControlledByBoss = true;
    }

    /// <summary>
    /// The only way in this class to make the enemy able to take hits; UpdateEnemy also needs
    /// enemyIsActive, which only the dialog event sets.
    /// </summary>
    public void ActivateEnemyForBoss()
    {
        isAlive = true;
        enemyControlledByBoss = true;
    }

    /// <summary>
    /// Calls the base SetEnemyPosition rather than the override, so RestartEnemy is skipped and
    /// health is not restored; only placement, visibility and the stain are reset.
    /// </summary>
    public void DeactivateEnemyForBoss()
    {
        base.SetEnemyPosition();
        tr.position = initialPosition;
        renderMesh.gameObject.SetActive(true);
        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        wasKilled = false;
        tr.localRotation = Quaternion.identity;
        isAlive = false;
    }

    public override void ActivateEnemy()
    {
        base.ActivateEnemy();
        // Keeps the enemy unable to take hits until ActivateEnemyForBoss sets isAlive.
        isAlive = false;
    }

    public override void RestartEnemy()
    {
        base.RestartEnemy();
        hasBeenHit = false;
        totalEnemiesDead = 0;
        isAlive = false;
        wasKilled = false;
        healthEnemy.RestoreHealth();
        renderMesh.gameObject.SetActive(true);
        // Parks the hit box until UpdateEnemy recalculates it.
        hitBox.transform.position = new Vector3(-3000, -3000, -3000);

        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(false);
        }
        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
    }

    void RemoveHealth(int _valueHit)
    {
        if (healthEnemy != null)
        {
            healthEnemy.RemoveHealth(_valueHit);
        }
    }

    void EnableDeathEffect()
    {
        // The explosion spawns 0.3 below and 0.2 ahead (z) of the enemy's position.
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y - 0.3f, tr.position.z + 0.2f),
             tr.position, RootGameManager.instance.defaultSpeedForStaticObjects);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    /// <summary>
    /// Shows the stain on the current tile, sends the score and hides the enemy; nothing in this
    /// class schedules it.
    /// </summary>
    void EnableHitEffectWhenHeadExplodes(TimerCallBackData data)
    {
        greenDeadStain.SetActive(true);
        greenDeadStain.transform.parent = LevelManager.GetActualTile().transform;
        DelegateSendScoreEnemyDead();
        SetDeadEnemy();
        renderMesh.gameObject.SetActive(false);
        isAlive = false;
        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
    }

    public override void EnableHitEffect(int _valueHit)
    {
        if (isAlive)
        {
            RemoveHealth(_valueHit);
        }
    }
    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            RemoveHealth(_valueHit);
            // The killing hit only plays the organic sound, with no missile explosion and no
            // flash.
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y - 0.3f, tr.position.z + 0.2f),
                         tr.position, RootGameManager.instance.defaultSpeedForStaticObjects);
                }
                // The flash starts only when none is showing, so hits inside hitTime neither
                // restart the timer nor replay the sound; ResetHitColor clears the flag.
                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    hitPartRenderer.SetPropertyBlock(materialProperty);
                    TimerManager.StartTimer(hitTime, ResetHitColor);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic1);
                }
            }

        }
    }

    void ResetHitColor()
    {
        hasBeenHit = false;
        hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
    }

    /** Update is called once per frame */
    public override void UpdateEnemy()
    {
        // Moves the hit box on even frames only, and only while the enemy is alive, unpaused and
        // outside dialogs.
        if (isAlive && !gameInPause && enemyIsActive)
        {

            int frameCountMod = Time.frameCount % 2;
            if (frameCountMod == 0)
            {
                Vector3 pos = the3DCamera.WorldToViewportPoint(tr.position);
                RecalculateColliderBounds(ref pos);
            }
        }
    }

    public override void PathCompleted(bool destroyAtendpath)
    {
        base.PathCompleted(destroyAtendpath);
    }

    /// <summary>
    /// Runs at once when health hits zero. It calls the base RemoveDeadEnemy, not the override,
    /// because the override would hide and reparent the stain just shown on the tile.
    /// </summary>
    void EnemyIsDead()
    {
        wasKilled = true;
        isAlive = false;
        EnableDeathEffect();
        greenDeadStain.SetActive(true);
        greenDeadStain.transform.parent = LevelManager.GetActualTile().transform;
        base.RemoveDeadEnemy();
        if (E_BrainDeadControlledByBoss != null)
        {
            E_BrainDeadControlledByBoss();
        }
        // Parks the hit box far away so later bullets cannot reach it.
        hitBox.position = new Vector3(-3000, -3000, -2000);
    }

    public override void RemoveDeadEnemy()
    {
        SetDeadEnemy();
        renderMesh.gameObject.SetActive(false);
        isAlive = false;
        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        hitBox.transform.position = new Vector3(-3000, -3000, -3000);
    }

    /// <summary>
    /// Tests the bullet on the XZ plane by comparing squared distances; for example, with
    /// sqrDetectionRadius 4, a bullet 1.5 units away gives 2.25 &lt; 4, so it hits and returns 1.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            bulletPos.y = 0f;
            Vector3 position = new Vector3(hitBox.position.x, 0f, hitBox.position.z);
            Vector3 diferencia = bulletPos - position;
            if (diferencia.sqrMagnitude < this.sqrDetectionRadius)
            {
                EnableHitEffect(hitValue, bulletPos, bulletType);
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Uses the transform instead of the hit box and has no isAlive gate, but EnableHitEffect still
    /// ignores the enemy when it is not alive.
    /// </summary>
    public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletPos.y = 0f;
        Vector3 position = new Vector3(tr.position.x, 0f, tr.position.z);
        Vector3 diferencia = bulletPos - position;
        if (diferencia.sqrMagnitude < this.sqrDetectionRadius)
        {
            EnableHitEffect(hitValue, bulletPos, bulletType);
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Sets the hit box's x from the player-enemy height difference, scaled by how far ahead of the
    /// player the enemy is. For example, distance 14 gives multiply 0.9; with player y 4 and enemy
    /// y 0, x becomes enemy x minus 3.6.
    /// </summary>
    void RecalculateColliderBounds(ref Vector3 thePos)
    {
        float distance = tr.position.x - thePlayer.GetPlayerPosition().x;
        float multiply = 0;
        if (distance <= 11.5f)
        {
            multiply = 0.8f;
        }
        else if (distance <= 16.5f)
        {
            multiply = 0.9f;
        }
        else if (distance <= 22.5f)
        {
            multiply = 1f;
        }
        else if (distance <= 25.5f)
        {
            multiply = 1.1f;
        }
        else
        {
            multiply = 1.2f;
        }

        // Shifts z by the horizontal viewport position; for example, viewport x 0.85 gives enemy z
        // plus 0.6. Viewport x at or below 0 matches no band, so the hit box keeps its last
        // position.
        if (thePos.x > 0f && thePos.x < 0.3f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z - (thePos.x + 0.3f));
        }
        else if (thePos.x >= 0.3f && thePos.x < 0.5f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z - thePos.x);
        }
        else if (thePos.x >= 0.5f && thePos.x < 0.61f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z);
        }
        else if (thePos.x >= 0.61f && thePos.x < 0.81f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.1f));
        }
        else if (thePos.x >= 0.81f && thePos.x < 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.25f));
        }
        else if (thePos.x >= 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.3f));
        }
    }
}
