/*
 * A ground boss that carries a list of grouped child enemies. Bullet hits go to the first live
 * child whose hit box is within its detection radius, and otherwise to the boss's own hit box.
 * While the boss is in view it makes random live children fire. Start hooks each child's death
 * callback to OneEnemyDestroyed and the boss's zero-health callback to EnemyIsDead.
 * SetEnemyPosition resets everything and then polls until the boss enters the camera view before
 * marking it alive. On death, two timed steps play the explosion, then damage every child and
 * leave a stain on the current tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyBrainBug :  BaseEnemy, IGroundBrokenEnemies, IGroundEnemyParent
{
    public GameObject greenDeadStain;

    public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
    public float timeToDisableExplosion = 0.8f;
    public Renderer hitPartRenderer;
    public Transform hitBox;
    /// <summary>
    /// Seconds between the starts of two shooting rounds; UpdateEnemy adds it to Time.time to get
    /// nextShot.
    /// </summary>
    public float fireRate = 1;
    public Color colorhits = new Color(1, 0.6f, 0f, 1f);
    public float hitTime = 0.1f;
    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    public bool enemyIsActive;
    /// <summary>
    /// Counts children that have died this wave; set to 99999 once all have died, so every "less
    /// than totalInList" check fails from then on.
    /// </summary>
    private int totalEnemiesDead;
    /// <summary>
    /// Fixed in Start from childEnemies.Count; children added later are not counted.
    /// </summary>
    private int totalInList;
    private Health healthEnemy;
    /// <summary>
    /// Holds the MonoBehaviour of each child, filled in Start in the same order as childEnemies,
    /// and handed out by ReturnChildList.
    /// </summary>
    private List<MonoBehaviour> childList = new List<MonoBehaviour>();
    public List<EnemyBrainBugGroupped> childEnemies = new List<EnemyBrainBugGroupped>();
    private float nextShot;
    /// <summary>
    /// True while the hit colour is shown, so further hits inside hitTime neither restart the flash
    /// timer nor replay the hit sound.
    /// </summary>
    private bool hasBeenHit;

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
        // independent of the boss's own movement and rotation.
        hitBox.parent = null;
        healthEnemy.setDelegateNoHealth(EnemyIsDead);
        totalInList = childEnemies.Count;
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childList.Add(childEnemies[i].GetComponent<MonoBehaviour>());
            childEnemies[i].setDelegateDead(OneEnemyDestroyed);
        }
        // Dialogs set enemyIsActive to false and back; OnDestroy removes this handler.
        RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
    }

    private void OnDestroy()
    {
        // The manager instance may already be gone during teardown, so unsubscribing is guarded.
        if (RootGameManager.instance != null)
        {
            RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;
        }
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].setDelegateDead(null);
        }
        healthEnemy.setDelegateNoHealth(null);
        childList.Clear();
        materialProperty = null;
        materialPropertyWhite = null;
        healthEnemy.setDelegateNoHealth(null);
        childEnemies.Clear();
        childEnemies = null;
    }

    void PauseEnemyOnDialogs(bool theValue)
    {
        enemyIsActive = !theValue;
    }

    public List<MonoBehaviour> ReturnChildList()
    {
        return childList;
    }

    /// <summary>
    /// Shows the boss as already destroyed: not alive, mesh hidden, stain shown under it, hit box
    /// parked far away, and every child shown in its destroyed state.
    /// </summary>
    public void SpawnOnlyObject()
    {
        tr.position = initialPosition;
        isAlive = false;
        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
        renderMesh.gameObject.SetActive(false);

        greenDeadStain.SetActive(true);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        // Parking the hit box thousands of units away keeps every bullet outside its detection
        // radius.
        hitBox.transform.position = new Vector3(-3000, -3000, -3000);
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].ActivateDestroyedEnemy();
        }
    }

    /// <summary>
    /// RestartEnemy runs first to restore health and the children, then the base positioning, then
    /// the position, stain and children are set again; nextShot = 0 lets the first round fire as
    /// soon as the boss is in the firing band.
    /// </summary>
    public override void SetEnemyPosition()
    {
        RestartEnemy();
        base.SetEnemyPosition();
        nextShot = 0;
        tr.position = initialPosition;
        greenDeadStain.SetActive(false);
        greenDeadStain.transform.parent = tr;
        greenDeadStain.transform.localPosition = Vector3.zero;
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].ActivateEnemy(primaryShoot.bulletManager);
        }
        tr.localRotation = Quaternion.identity;
        // Polls every 0.01 s after a 0.02 s delay; the boss stays not alive until that poll sees
        // it enter the view.
        InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.01f);
    }

    void CalculatePositionToActivateEnemy()
    {
        // Viewport y below 1.02 means the boss has reached, or nearly reached, the top edge of the
        // screen; life starts there, and the poll stops.
        if (the3DCamera.WorldToViewportPoint(tr.position).y < 1.02f)
        {
            wasKilled = false;
            isAlive = true;
            CancelInvoke("CalculatePositionToActivateEnemy");
        }
    }

    public override void ActivateEnemy()
    {
        base.ActivateEnemy();
        // Keeps the boss from taking hits or shooting until CalculatePositionToActivateEnemy sees
        // it on screen.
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
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].RestoreEnemyForNextWave();
        }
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
        // The explosion spawns 0.3 below and 0.2 ahead (z) of the boss's position.
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y - 0.3f, tr.position.z + 0.2f),
             tr.position, RootGameManager.instance.defaultSpeedForStaticObjects);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    /// <summary>
    /// Second death step, run 0.3 s after EnemyIsDead: it damages every child, sends the score and
    /// hides the boss.
    /// </summary>
    void EnableHitEffectWhenHeadExplodes(TimerCallBackData data)
    {
        greenDeadStain.SetActive(true);
        // Reparented to the current tile so the stain stays on the ground when the boss is reset
        // or moved.
        greenDeadStain.transform.parent = LevelManager.GetActualTile().transform;
        int damageForEveryEnemy = 0;
        if (data.dataCallback != null)
        {
            // Reads back the value that EnemyIsDead passed when it started this timer, 2000, and
            // uses it as the damage dealt to each child.
            damageForEveryEnemy = (int)data.dataCallback[0];
        }
        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].EnableHitEffect(damageForEveryEnemy, Vector3.zero);
        }
        DelegateSendScoreEnemyDead();
        SetDeadEnemy();
        renderMesh.gameObject.SetActive(false);
        isAlive = false;
        if (shadowEnemiesScript != null)
        {
            shadowEnemiesScript.DisableShadow(true);
        }
    }

    /// <summary>
    /// Takes health only; there is no flash or sound on this path.
    /// </summary>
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
                // The flash starts only when none is showing; ResetHitColor clears the flag after
                // hitTime seconds.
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

    /// <summary>
    /// Schedules one round of shots spaced by fireInterval; with shotsPerRound 3 and fireInterval
    /// 0.2, ShootChildren runs at 0, 0.2 and 0.4 s.
    /// </summary>
    void ShootChildProcess()
    {
        for (int i = 0; i < primaryShoot.shotsPerRound; i++)
        {
            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootChildren);
        }
    }

    void ShootChildren()
    {
        // Checked when each timer fires, because the boss or all its children may have died after
        // the round was scheduled.
        if (isAlive && totalEnemiesDead < totalInList)
        {
            // A dead child that gets picked wastes that shot with no retry, so rounds thin out as
            // children die.
            int randomChild = UnityEngine.Random.Range(0, childEnemies.Count);
            if (childEnemies[randomChild].GetAlive())
            {
                childEnemies[randomChild].Shoot(primaryShoot.bulletType);
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
            }
        }
    }

    /** Update is called once per frame */
    public override void UpdateEnemy()
    {
        // Runs only while the boss is alive, the game is not paused and no dialog is showing.
        if (isAlive && !gameInPause && enemyIsActive)
        {
            if (childEnemies != null && childEnemies.Count > 0)
            {
                Vector3 ViewportPos = the3DCamera.WorldToViewportPoint(tr.position);
                // Rounds start only while the boss is between 25% and 95% of the screen height.
                if (ViewportPos.y > 0.25f && ViewportPos.y < 0.95f && Time.time >= nextShot)
                {
                    nextShot = Time.time + fireRate;
                    ShootChildProcess();
                }
            }

            // The hit box is moved only on even frames to halve the cost.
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
    /// Called through the Health zero-health callback. It stops the boss's own firing at once and
    /// splits the death into two timers: the explosion at 0.1 s and the child damage and stain at
    /// 0.3 s.
    /// </summary>
    void EnemyIsDead()
    {
        wasKilled = true;
        if (primaryShoot != null)
        {
            primaryShoot.DisableShoot();
        }
        isAlive = false;
        TimerManager.StartTimer(0.1f, EnableDeathEffect);
        TimerManager.StartTimer(0.3f, EnableHitEffectWhenHeadExplodes, 2000);
        hitBox.position = new Vector3(-3000, -3000, -2000);
    }

    /// <summary>
    /// Child death callback. wasKilled is true only around the score call, so each child's death
    /// sends a score without leaving the boss marked as killed.
    /// </summary>
    void OneEnemyDestroyed()
    {
        if (totalEnemiesDead < totalInList)
        {
            SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
            wasKilled = true;
            DelegateSendScoreEnemyDead();
            totalEnemiesDead++;
            wasKilled = false;
        }
        // Once every child has died, the 99999 sentinel stops ShootChildren and ignores any later
        // child callbacks.
        if (totalEnemiesDead == totalInList)
        {
            totalEnemiesDead = 99999;
        }
    }

    /// <summary>
    /// Hides the boss, returns the stain to it in hidden form, parks the hit box and shows every
    /// child destroyed.
    /// </summary>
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

        for (int i = 0; i < childEnemies.Count; i++)
        {
            childEnemies[i].ActivateDestroyedEnemy();
        }
    }

    /// <summary>
    /// Tests the bullet on the XZ plane by comparing squared distances, children first; for
    /// example, with a squared radius of 4, a bullet 1.5 units away gives 2.25 &lt; 4 and hits.
    /// Returns 1 on the first hit and 0 otherwise.
    /// </summary>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        if (isAlive)
        {
            bulletPos.y = 0f;
            for (int i = 0, max = childEnemies.Count; i < max; i++)
            {
                if (childEnemies[i].GetAlive())
                {
                    Vector3 positionSmall = new Vector3(childEnemies[i].hitBox.position.x, 0f, childEnemies[i].hitBox.position.z);
                    Vector3 diferenciaSmall = bulletPos - positionSmall;

                    if (diferenciaSmall.sqrMagnitude < childEnemies[i].GetSqrDetectionRadius())
                    {
                        childEnemies[i].EnableHitEffect(hitValue, bulletPos, bulletType);
                        return 1;
                    }
                }
            }
            // The boss's own hit box is tested only when no live child was hit.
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
    /// Same test as CheckBulletCollision but against transform positions instead of hit boxes.
    /// There is no isAlive gate here, but EnableHitEffect still ignores the boss when it is not
    /// alive.
    /// </summary>
    public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletPos.y = 0f;
        for (int i = 0, max = childEnemies.Count; i < max; i++)
        {
            if (childEnemies[i].GetAlive())
            {
                Vector3 positionSmall = new Vector3(childEnemies[i].GetEnemyPosition().x, 0f, childEnemies[i].GetEnemyPosition().z);
                Vector3 diferenciaSmall = bulletPos - positionSmall;

                if (diferenciaSmall.sqrMagnitude < childEnemies[i].GetSqrDetectionRadius())
                {
                    childEnemies[i].EnableHitEffect(hitValue, bulletPos, bulletType);
                    return 1;
                }
            }
        }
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
    /// Sets the hit box's x from the player-boss height difference, scaled by how far ahead of the
    /// player the boss is. For example, distance 20 gives multiply 1; with player y 5 and boss y 0,
    /// x becomes boss x minus 5.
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

        // Shifts the hit box in z by the boss's horizontal viewport position; for example,
        // viewport x 0.7 falls in the fourth band and gives boss z plus 0.6. Viewport x at or
        // below 0 matches no band, so the hit box keeps its last position.
        if (thePos.x > 0f && thePos.x < 0.3f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z - (thePos.x + 0.3f));
        }
        else if (thePos.x > 0.3f && thePos.x < 0.5f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z - thePos.x);
        }
        else if (thePos.x > 0.502f && thePos.x < 0.61f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z);
        }
        else if (thePos.x > 0.61f && thePos.x < 0.81f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.1f));
        }
        else if (thePos.x > 0.81f && thePos.x < 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.25f));
        }
        else if (thePos.x > 0.91f)
        {
            hitBox.position = new Vector3(tr.position.x - ((thePlayer.GetPlayerPosition().y - tr.position.y) * multiply), 0, tr.position.z + (thePos.x - 0.3f));
        }
    }
}
