using UnityEngine;

/// <summary>
/// This is the BaseEnemy which can be inheritant by all different enemy types/classes
/// This class is not useful for insider classes because it is a BASE class which is useful
/// only as it's heritance
/// 
/// This class must be used by any enemy that inherits from this base class set with all the default
/// neccesary functions of every enemy
/// 
/// Although this is the base class you can implement any heritance to an enemy without changing the code
/// in a massive way
/// 
/// </summary>
public class BaseEnemy : MonoBehaviour {

    #region Delegates
    //delegate to define event of Enemy Dead to send to bullet trail
    public delegate void EvntEnemyDead(BaseEnemy thisEnemy);
    #endregion

    #region Class public Variables
    //this is to declare this transform which is the renderMesh of that enemy
    public Transform renderMesh;
    //this is the script which enemy will shoot, it can be used or not this depends on the enemy
    public PrimaryShoot primaryShoot;
    //delegate to set this inside the class
    public EvntEnemyDead E_EvntEnemyDead;

    #endregion

    #region Settings Class
    /// <summary>
    /// 
    /// This are the settings which can be set in the inspector to change in every single enemy inheritance the assigned values
    /// 
    /// </summary>
    //this is the score that enemy will have scoreEnemy
    public int scoreEnemy = 100;
    //this is the time that will wait enemy to be deactivated before spawn in next wave, when using waves and when using enemy waves
    //this must be set
    public float restoreEnemyTimeForNextWave = 1.5f;
    //this is the damage that will take player if enemy collides with it
    public int damageOnCollision = 20;
    //this is the radius to collide with the bullets and hit the enemy, used for non-hitbox enemies
    public float detectionBulletRadius = 0.7f;
    #endregion

    #region Class Variables
    /// <summary>
    /// This are the variables needed for correct enemy work, use these variables for every single enemy clas that
    /// inherits this base enemy class
    /// 
    /// Use this variables and you'll be able to control life in enemy, remove or add score when needed
    /// unique pathing , random pathing or assigned pathing, random rotation when orienting to path, orient to path
    /// and more!
    /// 
    /// Is possible to add functionality without too much effort to add, so you can control your enemies in many different
    /// ways
    /// 
    /// </summary>
    protected bool isABoss;
    protected int tagID;
    protected int enemyID;
    protected int uniqueEnemyID;
    protected int theTileID = -1;
    protected int waveID = -1;
    protected Vector3 initialPosition;
    protected Quaternion initialRotation;
    protected Quaternion originalRotationValue = Quaternion.identity;
    protected bool rotateToPlaceHolderPoint;
    protected Transform tr;
    protected bool isAlive;
    protected bool wasKilled;
    protected PlayerManager thePlayer;
    protected AdjustShadowEnemies shadowEnemiesScript;
    protected bool gameInPause;
    protected bool enemyReadyToSpawn;
    protected bool maxQualitySettings;
    protected float sqrDetectionRadius;
    protected bool megaBombWasUsed;
    protected Camera the3DCamera;
    protected Vector3 outsideScreen = new Vector3(-3000f, -3500f, -3000f);
    #endregion

    #region SetTile Delegate Values for Class
    /// <summary>
    /// This block is for delegate set in this class with an area that can be used to return values from this class
    /// because you'll need it sometimes to communicate with other class parameters
    /// </summary>
    /// 
    /// <param name="newcallback"> delegate to send to enemy class newcallback variable</param>
    public void setDelegateEnemyDead(EvntEnemyDead newcallback) {

        E_EvntEnemyDead = newcallback;
    }
    /// <summary>
    /// This is to return transform position of enemy
    /// </summary>
    /// <returns>vector3 object with enemy transform position</returns>
    public Vector3 GetEnemyPosition() {

        return tr.position;
    }
    /// <summary>
    /// This returns if enemy is alive or not
    /// </summary>
    /// <returns>enemy is alive </returns>
    public bool GetEnemyAlive()
    {
        return isAlive;
    }
    /// <summary>
    /// set the value for movements class to know if enemy must rotate to current placeholder
    /// </summary>
    /// <param name="_value">value for rotateToPlaceholder variable</param>
    public void SetRotateToPlaceholderPoint(bool _value)
    {
        rotateToPlaceHolderPoint = _value;
    }
    /// <summary>
    /// this is for the isABoss variable to know if enemy belongs to Boss Class
    /// </summary>
    /// <returns>enemy is a boss</returns>
    public bool GetIsBoss()
    {
        return isABoss;
    }
    /// <summary>
    /// This get the waveID which enemy belongs to, the wave number where enemy must instantite
    /// only used in waves functionality
    /// </summary>
    /// <returns>wave ID value</returns>
    public int GetWaveID() {

        return waveID;
    }
    /// <summary>
    /// Set the WaveID of Enemy so enemy knows where it belongs to
    /// </summary>
    /// <param name="_value">Wave ID value</param>
    public void SetWaveID(int _value) {

        waveID = _value;
    }
    /// <summary>
    /// This is to get what tile ID enemy belongs to
    /// which is the parent ojbect tile, it must have a 
    /// correct tleParentID in order to work correctly
    /// </summary>
    /// <returns> tile ID value which enemy belongs to </returns>
    public int GetTileID() {

        return theTileID;
    }
    /// <summary>
    /// Set the tileID to assign the correct parent tileID which enemy belongs to
    /// </summary>
    /// <param name="_value">tileID value</param>
    public void SetTileID(int _value) {

        theTileID = _value;
    }
    /// <summary>
    /// Set the uniqueEnemyID of enemy to enemy Class which is a unique value for that enemy
    /// which is set in the Wave System or in the enemy generator
    /// </summary>
    /// <returns>unique id value</returns>
    public int GetUniqueID() {

        return uniqueEnemyID;
    }
    /// <summary>
    /// This to set the unique enemy ID from movements this is set from 
    /// tile manager or when enemy has been instantiated
    /// </summary>
    /// <param name="_value">uniqueID value to assign</param>
    public void SetUniqueID(int _value) {

        uniqueEnemyID = _value;
    }
    /// <summary>
    /// Get the initial position of enemy when it is spawned
    /// which is the tranform position that enemy has once is instantiated/or when waves or random enemyManager for
    /// deactivate and reactivate this enemy
    /// </summary>
    /// <returns>position in world coords in Vector3 value</returns>
    public Vector3 GetInitialPosition() {

        return initialPosition;
    }
    /// <summary>
    /// Get the original rotation after spawn of enemy for use in events where enemy has been or 
    /// not instantiated
    /// </summary>
    /// <returns>Quaternion value of rotation of enemy when it was instantiated</returns>
    public Quaternion GetInitialRotation() {

        return initialRotation;
    }

    /// <summary>
    /// Set the initial Position where enemy will spawn
    /// </summary>
    /// <param name="_value">vector3 value with initial position</param>
    public void SetInitialPosition(Vector3 _value) {

        initialPosition = _value;
    }
    /// <summary>
    /// Set the initial rotation for later use when enemy is spawned in wave event randomEnemyMovements
    /// this is to keep taking the initial rotation where enemy was instantiated to be used after when enemy
    /// must be reused
    /// </summary>
    /// <param name="_value">value of the rotation of the enemy</param>
    public void SetInitialRotation(Quaternion _value) {

        initialRotation = _value;
    }
    /// <summary>
    /// This is to get the EnemyID which is the ID used by WavesEnemiesSO.cs this is
    /// the ID of the index position Enemy where program mus instantiate prefab enemy
    /// for use in waves/ random/randomMovement/next wave
    /// </summary>
    /// <returns></returns>
    public int GetEnemyID() {

        return enemyID;
    }
    /// <summary>
    /// This is to set the Enemy ID from the WaveEnemiesSO.cs this is the parameter where
    /// is the index of the array where enemy is stored in the wave SO
    /// it is used in Wave,RandomWaves,RandomEnemyMovements,Random
    /// because the instantiating value
    /// </summary>
    /// <param name="_value"></param>
    public void SetEnemyID(int _value) {

        enemyID = _value;
    }
    /// <summary>
    /// This is to get if enemy was killed by destroying it, used in
    /// some situations that must be aware when enemy was destroyed but not when
    /// enemy is deactivated due to other reasons
    /// </summary>
    /// <returns></returns>
    public bool GetWasKilled() {

        return wasKilled;
    }
    /// <summary>
    /// This is to know if enemy is ready to spawn when using Waves
    /// </summary>
    /// <returns></returns>
    public bool GetEnemyReadyToSpawn() {

        return enemyReadyToSpawn;
    }

    /// <summary>
    /// This is to set the enemy ready to spawn in current wave, when using waves and
    /// is time to start spawning enemies
    /// </summary>
    /// <param name="theValue">bool value </param>
    public void SetEnemyReadyToSpawn(bool theValue) {

        enemyReadyToSpawn = theValue;
    }

    /// <summary>
    /// This is to set in addition to the pause delegate in some classes used  by others 
    /// for enemies when game is on pause it must be not possible to destroy
    /// enemy just because bullets 
    /// </summary>
    /// <param name="theValue"></param>
    protected virtual void SetGamePaused(bool theValue) {
        gameInPause = theValue;
    }
    #endregion

    #region MonoBehaviour Methods
    public virtual void Awake() {

        if (!primaryShoot) {

            primaryShoot = GetComponent<PrimaryShoot>();
        }

        tr = transform;
        if (renderMesh) {

            originalRotationValue = renderMesh.localRotation;
        }

        tagID = Shader.PropertyToID("_Color");
        shadowEnemiesScript = GetComponent<AdjustShadowEnemies>();

    }

    public virtual void Start() {
        the3DCamera = Camera.main;
        sqrDetectionRadius = detectionBulletRadius * detectionBulletRadius;
        thePlayer = RootGameManager.instance.thePlayer;
        RootGameManager.instance.E_EventGamePaused += SetGamePaused;
        if (RootGameManager.instance.qualityValue == 1) {

            maxQualitySettings = true;
        }

        if (primaryShoot) {

            primaryShoot.E_EvntPrimaryShootFired += HandleE_EvntPrimaryShootFired;
            primaryShoot.E_EvntPrimaryShootCompleted += HandleE_EvntPrimaryShootCompleted;
        }
    }

    /// <summary>
    ///In case that game has been paused whildes scene hasn't be changed
    /// </summary>
    private void OnEnable() {
        if (RootGameManager.instance) {

            RootGameManager.instance.E_EventGamePaused += SetGamePaused;
        }
    }
    /// <summary>
    ///In case that game has been paused and scene has been changed
    ///class must be able to unassign paused callback correctly
    /// </summary>
    private void OnDisable() {
        if (RootGameManager.instance) {

            RootGameManager.instance.E_EventGamePaused -= SetGamePaused;
        }
    }

    private void OnDestroy() {

        if (RootGameManager.instance) {

            RootGameManager.instance.E_EventGamePaused -= SetGamePaused;
        }

        if (primaryShoot) {

            primaryShoot.E_EvntPrimaryShootFired -= HandleE_EvntPrimaryShootFired;
            primaryShoot.E_EvntPrimaryShootCompleted -= HandleE_EvntPrimaryShootCompleted;
        }

        //Release on leave scene
        shadowEnemiesScript = null;
        E_EvntEnemyDead = null;
        renderMesh = null;
        tr = null;
        thePlayer = null;
    }

    /// <summary>
    /// This is to send to callback subsribed to TimerEnemyDead, will send 
    /// this variable which is an object type BaseEnemy which will be
    /// the enemy which called this callBack
    /// </summary>
    public void DelegateSendScoreEnemyDead() {

        if (E_EvntEnemyDead != null) {

            E_EvntEnemyDead(this);
        }
    }

    /// <summary>
    /// This is to use in classes which must call to BaseEnemy base class with the correct sintax
    /// then it would call functions which are overrided and that have be needed in inheritances
    /// and have the correct sintax names
    /// </summary>
    public void EnemyDead() {

        AchievementsAndLeaderBoardsManager.instance.CheckForAchievementKill10EnemiesCompletion(4);
        if (isABoss && !megaBombWasUsed)
        {
            AchievementsAndLeaderBoardsManager.instance.CheckForAchievementCompletion(2);
        }
        wasKilled = true;
        isAlive = false;
        DelegateSendScoreEnemyDead();
        if (shadowEnemiesScript) {

            shadowEnemiesScript.DisableShadow(true);
        }
        RemoveDeadEnemy();
    }
    #endregion

    #region RemoveDead
    /// <summary>
    /// This to call to any function that has been describe correctly as "public virtual void RemoveDeadEnemy()"
    /// </summary>
    public virtual void RemoveDeadEnemy() {

        if (primaryShoot) {

            primaryShoot.DisableShoot();
        }

        isAlive = false;
        tr.position = outsideScreen;
    }

    /// <summary>
    /// THis is to set values in BaseEnemy base class used in some conditions when enemy is dead
    /// </summary>
    public void SetDeadEnemy() {

        if (primaryShoot) {

            primaryShoot.DisableShoot();
        }

        isAlive = false;
    }
    #endregion

    #region Hit Effect Call
    /// <summary>
    /// This is to call from bullet trail script to hit enemy by enabling callback from base class
    /// calling to correct classes and calling to functions which are defined as "public virtual void EnableHitEffect(int _valueHit)"
    /// </summary>
    /// <param name="_valueHit">value to remove health from this enemy enemyhealth parameter</param>
    public virtual void EnableHitEffect(int _valueHit) {
       
    }
    /// <summary>
    /// THis is to call from bullet trail script to hit enemy by enabling callback from base class
    /// calling to correct classes and calling to functions which are defined as "public virtual void EnableHitEffect(int _valueHit,Vector3 hitPoint,_BulletTypes bulletType)"
    /// </summary>
    /// <param name="_valueHit">value to remove health from this enemy enemyhealth parameter</param>
    /// <param name="hitPoint">world position Vector3 which enemy was hit</param>
    /// <param name="bulletType">bullet type which has HIT</param>
    public virtual void EnableHitEffect(int _valueHit,Vector3 hitPoint,_BulletTypes bulletType) {

    }
    #endregion

    #region Remove and Restart Enemies
    /// <summary>
    /// THis is to call from bullet trail script to restart enemy by enabling restart and don't leaving enemy in a wrong state of values
    /// calling to correct classes and calling to functions which are defined as "public virtual void RestartEnemy()"
    /// </summary>
    public virtual void RestartEnemy() {

        //disable bullets of this enemy
        if (primaryShoot) {

            primaryShoot.DisableShoot();
        }

        isAlive = false;
        tr.position = outsideScreen;
        if (renderMesh) {

            renderMesh.localRotation = originalRotationValue;
        }
    }

    /// <summary>
    /// THis is to call to restart enemy when enemy has been completed it's path and must be deactivated or destroyed
    /// </summary>
    /// <param name="destroyAtEndpath"> bool value </param>
    public virtual void PathCompleted(bool destroyAtEndpath) {

        ChangeAnimationToIdle();

        if (destroyAtEndpath) {

            wasKilled = false;
            isAlive = false;
            //disable the shadow
            if (shadowEnemiesScript) {

                shadowEnemiesScript.DisableShadow(true);
            }
            DelegateSendScoreEnemyDead();

            RemoveDeadEnemy();

        }
    }
    #endregion

    #region AnimationEvents
    /// <summary>
    /// This to call to functions that are completed by every enemy model where is necesarry
    /// to have a walk animation setted
    /// </summary>
    public virtual void ChangeAnimationToWalk() {
      
    }

    /// <summary>
    /// This to call to idle animation functionality defined in every enemy that has been setted in a correct way
    /// with a function as "public virtual void ChangeAnimationToIdle()"
    /// </summary>
    public virtual void ChangeAnimationToIdle() {
      
    }
    #endregion

    #region Custom Enemy Updates
    /// <summary>
    /// this is used by the enemy managers to call the subscribed enemies to Game Managers to call to 
    /// proper UpdateEnemy functions in the order that the have assigned a number in inspector
    /// for this function to work and be implemented in every enemy class with the correct override function
    /// otherwise the enemy may not work in the way that must work
    /// </summary>
    public virtual void UpdateEnemy() {
    }
    #endregion

    #region ShootingEnemyAPI
    /// <summary>
    /// for this function to work and be implemented in every enemy class with the correct override function
    /// otherwise the enemy may not work in the way that must work
    /// </summary>
    public virtual void ShootProcess() {
    }
    /// <summary>
    /// for this function to work and be implemented in every enemy class with the correct override function
    /// otherwise the enemy may not work in the way that must work
    /// </summary>
    public virtual void HandleE_EvntPrimaryShootFired() {
    }
    /// <summary>
    /// for this function to work and be implemented in every enemy class with the correct override function
    /// otherwise the enemy may not work in the way that must work
    /// </summary>
    public virtual void HandleE_EvntPrimaryShootCompleted() {
    }
    #endregion

    #region Enemy Activation and Path Assignment
    /// <summary>
    /// This to assign the path to the AssignPath(WaypointsManager newPath,int waveValue) function which belongs to the classes which 
    /// are been inherited from this Base Enemy Class
    /// </summary>
    /// <param name="newPath">value of the path to assign with a waveValue from current WaveID</param>
    public virtual void AssignPath(WaypointsManager newPath) {

        AssignPath(newPath, waveID);
    }
    /// <summary>
    /// SO this is for inheritances that must call to Base Class and this will know already which are the assigne values of
    /// waveID it has not necessary to know the WaveID because already is stored here
    /// </summary>
    /// <param name="newPath">value which contains the reference to parent path waypointsManager</param>
    /// <param name="waveValue">wave value where enemy belongs to</param>
    public virtual void AssignPath(WaypointsManager newPath,int waveValue) {

        isAlive = false;
        SetEnemyReadyToSpawn(false);
        waveID = waveValue;
        int wpPoint = 0;
        if (newPath.ReturnPathLength() - 1 > 1) {
            wpPoint = 1;
        }
        Vector3 relativePos = newPath.GetWaypointByID(wpPoint).position - tr.position;
        Quaternion newRot = Quaternion.LookRotation(relativePos);
        tr.rotation = newRot;
        wpPoint = 0;
    }
    /// <summary>
    /// This to active the enemies in the inherited class enemy from Base Enemy Class this function Activate Enemy 
    /// must be defined in the inherited Classes to work proerly
    /// </summary>
    public virtual void ActivateEnemy() {

        if (renderMesh) {

            renderMesh.localRotation = originalRotationValue;
        }

        wasKilled = false;
        isAlive = true;
        //enable shadow
        if (shadowEnemiesScript) {

            shadowEnemiesScript.DisableShadow(false);
        }

        SetEnemyReadyToSpawn(false);

    }
    /// <summary>
    /// This SetEnemyPosition function it is for the InsiderClass Enemies  
    /// to fix the position of its final path because sometimes enemies with different path speeds reach
    /// the last waypot in different time and then the enemy cannot be deactivated until the last enemy has finished
    /// its path, then the enemies that are in the waypoint = 0 must be placed to the correct position in their path 
    /// because the pathController uses waypoints[0] which is the last waypoint for that path
    /// </summary>
    public virtual void SetEnemyPosition() {

        //disable the shadow
        if (shadowEnemiesScript) {

            shadowEnemiesScript.DisableShadow(false);
        }
    }

    #endregion

    #region Collision Detection

    /// <summary>
    /// This is to know if the player's position has collision with the enemy's position which also check that this enemy is alive and player too, the radius 
    ///will set the distance to collide it depends on the value to set
    /// </summary>
    /// <param name="playerPos">x Geometric position value for the player</param>
    /// <param name="objPosition">y Geometric position value for this enemy</param>
    /// <param name="radius">value of the distance to check if it's colliding</param>
    /// <returns>if player position and this Enemy's position are colliding returns true</returns>
    public bool CheckCollisionWithPlayer(Vector3 playerPos, Vector3 objPosition, float radius)
    {

        if (!thePlayer.GetPlayerDead()) {

            if (isAlive) {

                if (Mathf.Abs(playerPos.x - objPosition.x) < radius) {

                    if (Mathf.Abs(playerPos.z - objPosition.z) < radius) {

                        return true; // has collision with player
                    }
                }
            }
        }

        return false; //don't has collision
        
    }

    /// <summary>
    /// For a function to control the collision between bullet and BaseEnemy this must be declared as "public virtual int CheckBulletCollision(Vector3 bulletPos,int hitValue,_BulletTypes bulletType)"
    /// </summary>
    /// <param name="bulletPos">x Geometric position value for the bullet position</param>
    /// <param name="hitValue">value of the hit to bullet trail to return</param>
    /// <param name="bulletType">the bullet type that has hit to this enemy</param>
    /// <returns>object Type int with hit value</returns>
    public virtual int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        return 0;
    }

    /// <summary>
    /// For a function to control the collision between bullet and BaseEnemy this must be declared as "public virtual int CheckBulletCollisionNohitBox(Vector3 bulletPos,int hitValue,_BulletTypes bulletType)"
    /// THis function is for the non-hit box colliders it will be used with distance magnitude to x and z values of the enemy
    /// </summary>
    /// <param name="bulletPos">x Geometric position value for the bullet position</param>
    /// <param name="hitValue">value of the hit to bullet trail to return</param>
    /// <param name="bulletType">the bullet type that has hit to this enemy</param>
    /// <returns></returns>
    public virtual int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        return 0;
    }
    #endregion

}
