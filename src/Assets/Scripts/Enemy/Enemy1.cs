using UnityEngine;

public class Enemy1 : BaseEnemy {

    #region Class Variables for Inspector
    //this gameobject serves as the link among object to move and the
    //constructurPath which is the resultant of moving by waypoint that generates a bullet trail path
    public Transform ShootingPoint;
    //the muzzle reference 
    public MuzzleFlash muzzleFlash;
    public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;
    public float timeToDisableExplosion = 0.8f;
    //the color when enemy hits
    public Color colorhits = new Color(1f,0f,0f,1f);
    public float hitTime = 0.1f;
    public Renderer hitPartRenderer;
    #endregion

    #region Private Class Variables

    private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();
    private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();
    private Movements movements;
    private Health healthEnemy;
    private bool hasBeenHit;
    private bool enemyIsActive;
    #endregion
    public override void Awake() {

        base.Awake();

        movements = GetComponent<Movements>();
        healthEnemy = GetComponent<Health>();

        movements.EvntShootProcess += ShootProcess;
        movements.EvntPathCompleted += PathCompleted;
        movements.EvntChangeAnimationIdle += ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk += ChangeAnimationToWalk;
    }

    public override void Start() {

        base.Start();
        materialProperty.AddColor(tagID,colorhits);
        materialPropertyWhite.AddColor(tagID,Color.white);
        healthEnemy.setDelegateNoHealth(EnemyIsDead);

    }

    /// <summary>
    /// Release in case to remove this gameobject from scene
    /// </summary>
    private void OnDestroy() {

        materialProperty = null;
        materialPropertyWhite = null;

        movements.EvntShootProcess -= ShootProcess;
        movements.EvntPathCompleted -= PathCompleted;
        movements.EvntChangeAnimationIdle -= ChangeAnimationToIdle;
        movements.EvntChangeAnimationWalk -= ChangeAnimationToWalk;
        healthEnemy.setDelegateNoHealth(null);
        muzzleFlash = null;
        healthEnemy = null;
    }
    #region Everything related to function Enemy has no Health for Player Score

    /// <summary>
    /// Will be call by the callback throguh the delegate set in the level manager scene
    /// when waves are enabled and because it is a random way-to-go with enemies then when 
    /// enemy must be reactivated you can use this funcion to restart enemy
    /// functionality in total without issues
    /// </summary>
    public override void RestartEnemy() {

        base.RestartEnemy();
        enemyIsActive = false;
        hasBeenHit = false;
        movements.ResetValues();
        isAlive = false;
        wasKilled = false;

        //restore values
        if (healthEnemy != null) {
            healthEnemy.RestoreHealth();
        }
    }

    /// <summary>
    /// This is to set the enemyisdeath when enemy has  been hit by a bullet
    /// </summary>
    public void EnemyIsDead() {

        EnableDeathEffect();
        enemyIsActive = false;
        EnemyDead();
    }

    public void EnemyIsDeadOnCollisionWithPlayer() {

        isAlive = false;
        enemyIsActive = false;
        EnableDeathEffect();
        EnemyDead();
    }

    /// <summary>
    /// To remove dead enemy when enemy is deactivated and override remove dead enemy
    /// </summary>
    public override void RemoveDeadEnemy() {

        enemyIsActive = false;
        base.RemoveDeadEnemy();
    }

    /// <summary>
    /// This is for remove health until enemy has no more health available
    /// </summary>
    /// <param name="_valueHit"></param>
    private void RemoveHealth(int _valueHit) {

        if (healthEnemy != null) {

            healthEnemy.RemoveHealth(_valueHit);
        }

    }

    /// <summary>
    /// This is to enable hit effect on enemy
    /// </summary>
    /// <param name="_valueHit"> hit value to remove to health until death</param>
    public override void EnableHitEffect(int _valueHit) {

        if (isAlive) {

            if (enemyIsActive) {

                RemoveHealth(_valueHit);

            }
        }

    }
    /// <summary>
    /// This is for the playerbullet hit must call to muzzle impact
    /// to have correct particle system impact in the enemy hit
    /// </summary>
    /// <param name="_valueHit"></param>
    /// <param name="hitPoint"></param>
    /// <param name="bulletType"></param>
    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint,_BulletTypes bulletType) {

        if (isAlive) {

            if (enemyIsActive) {

                RemoveHealth(_valueHit);

                if (healthEnemy.GetHealth() <= 0) {

                    //play sound
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                }

                else {

                    if (bulletType == _BulletTypes._missileBullet) {

                        SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint - 1).position, movements.initialSpeed * 2f, true);
                    }

                    //play hit effect the material has been hit
                    if (hitPartRenderer != null && !hasBeenHit) {

                        hasBeenHit = true;
                        hitPartRenderer.SetPropertyBlock(materialProperty);
                        TimerManager.StartTimer(hitTime, ResetHitColor);
                        //play sound
                        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
                    }
                }
            }
        }
    }
    /// <summary>
    /// This is to set the corrseponding action when enemy is completely death
    /// </summary>
    private void EnableDeathEffect() {

        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, movements.assignedPathWP.GetNextWaypointByID(movements.currentWaypoint - 1).position, movements.initialSpeed * 2f, true);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    /// <summary>
    /// To restart to standard hit values
    /// </summary>
    private void ResetHitColor() {

        hasBeenHit = false;
        hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
    }
    #endregion

    #region Shooting Functions Related To This Script

    /// <summary>
    /// This process must have assigned the correct animation if any assigned, if not availabe remove
    /// animator bool setable and put shootprocess in update
    /// </summary>
    public override void ShootProcess() {

        if (primaryShoot.CanShoot()) {

            primaryShoot.SetShootValues(ShootingPoint, null,movements.movementSpeed);
            primaryShoot.ShootProcess();
        }
    }
    /// <summary>
    /// Enemies bullet shoot must also have sounds set
    /// </summary>
    public override void HandleE_EvntPrimaryShootFired() {

        if (maxQualitySettings && muzzleFlash != null) {

            muzzleFlash.ActiveMuzzleFlash();
        }
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot2);
    }

    public override void UpdateEnemy() {

        if (gameInPause == false && isAlive) {

        movements.UpdateMovements(tr.position, tr,renderMesh);

            //collision with player
            if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), tr.position, 1f))
            {

                thePlayer.EnableHitEffect(damageOnCollision);
                EnemyIsDeadOnCollisionWithPlayer();
            }
        }
    }


    /// <summary>
    /// In case of particle system because it doesn't have sphere collision
    /// the calculationg should be done with calculation
    /// </summary>
    /// <param name="bulletPos"></param>
    /// <param name="hitValue"></param>
    /// <param name="bulletType"></param>
    /// <returns></returns>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {

        if (Mathf.Abs(tr.position.x - bulletPos.x) < detectionBulletRadius) {

            if (Mathf.Abs(tr.position.z - bulletPos.z) < detectionBulletRadius) {


                //return true because has been hit
                EnableHitEffect(hitValue,bulletPos,bulletType);

                return 1;
            }
        }

        return 0; // doesnt hit

    }

    /// <summary>
    /// Increases score once enemy has be destroyed
    /// </summary>
    /// <param name="destroyAtendpath"></param>
    public override void PathCompleted(bool destroyAtendpath) {

        base.PathCompleted(destroyAtendpath);
    }
    #endregion
    #region Functionality

    /// <summary>
    /// This is to activate the enemies for class with the new assigned values of path, rotation of waypoints etc..
    /// </summary>
    public override void ActivateEnemy() {

        //reset the movement values and set the values of the movement
        RestartEnemy();
        base.ActivateEnemy();
        tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
        int wpPoint = 0;
        if (movements.wayPointCount > 1)
        {
            wpPoint = 1;
        }
        Vector3 relativePos = movements.assignedPathWP.GetWaypointByID(wpPoint).position - tr.position;
        Quaternion newRot = Quaternion.LookRotation(relativePos);
        tr.rotation = newRot;
        wpPoint = 0;

        movements.ResetValues();
        //asign direction
        movements.movementDirection = tr.position - movements.assignedPathWP.GetWaypointByID(wpPoint).position;

        //and after the velocity is set give the control over shoot classes

        InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.02f);
    }

    /// <summary>
    /// This is to assign the path its waypoints movement values for enemymanagers and waves managers
    /// </summary>
    /// <param name="newPath">the new path assigned to enemy</param>
    public override void AssignPath(WaypointsManager newPath) {

        AssignPath(newPath,waveID);

        //set this class movements values to the initializated values from inspector
        
        movements.SetMovementValues(newPath, renderMesh.localRotation);
    }

    /// <summary>
    /// THis is to assign path to the Waypoints movements, used in waves functionality
    /// </summary>
    /// <param name="newPath">the WavepointsManager class introduced that siezes to this enemy</param>
    /// <param name="waveValue">integer value of the wave that total enemies must be taken into account to allow the next wave to be spawned</param>
    public override void AssignPath(WaypointsManager newPath,int waveValue) {

        base.AssignPath(newPath, waveValue);
        movements.SetMovementValues(newPath,renderMesh.localRotation);
    }

    /// <summary>
    /// Calculate the position to somewhere in front view but not camera spot nor player view
    /// </summary>
    private void CalculatePositionToActivateEnemy() {

        Vector3 calcPos = the3DCamera.WorldToViewportPoint(tr.position);

        if (calcPos.y < 0.98f && calcPos.x > 0 && calcPos.x < 0.99f)
        {

            //can activate by enemy manager in the enemy manager settings
            enemyIsActive = true;
            //disable this invoke function in this settings
            CancelInvoke("CalculatePositionToActivateEnemy");
        }
    }
    #endregion
}
