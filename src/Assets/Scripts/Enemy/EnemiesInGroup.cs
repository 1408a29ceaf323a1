using UnityEngine;

/// <summary>
/// This class must ba attached to every entity which is an enemy group
/// it is used to control the single enemies which are grouped
/// inherits from BaseEnemy of this project
/// every enemy group must have this class
/// all events are been called in this class for internal or external actions
/// that are used from this class
/// </summary>
public class EnemiesInGroup : BaseEnemy {

    #region Private Class Variables

    //this is to store movements class in a variable and communicate with functions
    private Movements movements;
    private int totalEnemiesDead;
    private int totalInList;
    private int currentWaypoint;
    private bool orientToPath;
    private bool endOfPath;
    private bool isEndPathLoop;

    #endregion

    #region Class Variables for Inspector

    //this is to keep child enemies that are a member of this enemy
    [HideInInspector]
    public BetterList<EnemyGroupped> childEnemies = new BetterList<EnemyGroupped>();
    #endregion

    public override void Awake() {

        base.Awake();
        movements = GetComponent<Movements>();
    }

    public override void Start() {

        base.Start();

        // --- Add child enemies that are parenting this script and add the Enemy Group delegate method
        for (int i = 0; i < transform.childCount; i++)
        {

            Transform childTransform = transform.GetChild(i);
            childEnemies.Add(childTransform.GetComponent<EnemyGroupped>());
            childTransform.GetComponent<EnemyGroupped>().setDelegateDead(OneEnemyDestroyed);

        }

        totalInList = childEnemies.size;
    }

    /// <summary>
    /// This is to activate every child enemy that belongs to this enemy group
    /// </summary>
    public override void ActivateEnemy() {

        RestoreEnemyForNextWave();
        base.ActivateEnemy();

        //reset the movement values and set the values of the movement to the parent
        movements.ResetValues();
        tr.position = movements.assignedPathWP.GetWaypointByID(0).position;
        int wpPoint = 0;
        if (movements.wayPointCount > 1) {
            wpPoint = 1;
        }
        Vector3 relativePos = movements.assignedPathWP.GetWaypointByID(wpPoint).position - tr.position;
        Quaternion newRot = Quaternion.LookRotation(relativePos);
        tr.rotation = newRot;
        wpPoint = 0;
        movements.movementDirection = tr.position - movements.assignedPathWP.GetWaypointByID(wpPoint).position;

        //then activate the childs for enemy and children work correctly

        //first activate shoot due to some movements need to have state shoot enabled
        for (int i = 0; i < childEnemies.size; i++)
        {

            childEnemies[i].ActivateEnemy(primaryShoot.bulletManager);
        }
    }

    /// <summary>
    /// Set path to parent and children
    /// </summary>
    /// <param name="newPath"></param>
    public override void AssignPath(WaypointsManager newPath) {

        AssignPath(newPath, waveID);
    }

    /// <summary>
    /// Set path with the wave value and the movement values of this group
    /// </summary>
    /// <param name="newPath">the path assigned to the group</param>
    /// <param name="waveValue">wave value where enemy belongs to</param>
    public override void AssignPath(WaypointsManager newPath, int waveValue) {

        base.AssignPath(newPath, waveValue);
        //set this class movements values to the initializated values from inspector
        if (renderMesh) {

            movements.SetMovementValues(newPath, renderMesh.localRotation);
        }

        else {

            movements.SetMovementValues(newPath, Quaternion.identity);
        }

    }

    /// <summary>
    /// This is to unassign the delegates from event handlers in children
    /// delegated have been assinged in start and then must beunassigned
    /// in the OnDisable method to avoid memory leakage
    /// </summary>
    private void OnDisable() {

        for (int i = 0; i < childEnemies.size; i++)
        {

            childEnemies[i].setDelegateDead(null);

        }

        childEnemies.Clear();
    }

    private void OnDestroy() {

        childEnemies = null;
    }
    #region Inherited from BaseEnemy

    /// <summary>
    /// Restart an enemy means restore enemy in case it has been hit by a bullet
    /// and never been restored by a correct event
    /// </summary>
    public override void RestartEnemy() {

        base.RestartEnemy();
       
        RestoreEnemyForNextWave();
        gameInPause = false;
    }

    /// <summary>
    /// This is to call and enable hit effect in children list when enemy group has been hit by a bullet
    /// </summary>
    /// <param name="_valueHit">value to remove health from enemy Health class</param>
    public override void EnableHitEffect(int _valueHit) {

        for (int i = 0; i < childEnemies.size; i++)
        {
            
            EnemyGroupped theChild = childEnemies[i];
            theChild.EnableHitEffect(_valueHit,Vector3.zero);
        }
    }

    /// <summary>
    /// This is to update the enemy in order to send to Game Manager to call enemies
    /// in a orderly manner in Update function
    /// </summary>
    public override void UpdateEnemy() {

        if(!endOfPath && isAlive && gameInPause == false)
        {
            for (int i = 0; i < childEnemies.size; i++)
            {

                CheckDistanceGroup(childEnemies[i].GetEnemyTransform(), childEnemies[i].offsetPosition);
                FollowWaypointsGroup(childEnemies[i].GetEnemyTransform(), childEnemies[i].offsetPosition);

                //Handle with movement animations if any
                if (movements.loopAnimationEffect)
                {

                    childEnemies[i].LoopAnimationMovement();
                }

                else
                {

                    childEnemies[i].LoopAnimationBack();
                }
                //collision with player
                if (CheckCollisionWithPlayer(thePlayer.GetPlayerPosition(), childEnemies[i].GetEnemyPosition(), 0.85f))
                {

                    if (childEnemies[i].GetAlive())
                    {

                        childEnemies[i].SetAlive(false);
                        thePlayer.EnableHitEffect(damageOnCollision);
                        childEnemies[i].EnemyIsDeadOnCollision();

                    }
                }

            }
        }
    }

    /// <summary>
    /// This to handle the functionality when enemy has completed its path
    /// the parent hanlde this function to handle events and disable functionality
    /// then communicate this to children to set them to be deactivated
    /// </summary>
    /// <param name="destroyAtendpath"></param>
    public override void PathCompleted(bool destroyAtendpath) {

        base.PathCompleted(destroyAtendpath);

        RestoreEnemyForNextWave();
    }
    #endregion

    #region CheckDistance and followWaypoints private Functions

    /// <summary>
    /// This is check the distance for the group and sends the distance calculated in vectors
    /// to offsetDistance to know your actual distance
    /// </summary>
    /// <param name="transformToMove">object which transform to use</param>
    /// <param name="offset">the offset spawn position applied to the group of enemies</param>
    private void CheckDistanceGroup(Transform transformToMove, Vector3 offset) {

        if (transformToMove.position.x - (movements.assignedPathWP.GetWaypointByID(currentWaypoint).position.x + offset.x) > -movements.waypointDistance) {

            if (transformToMove.position.x - (movements.assignedPathWP.GetWaypointByID(currentWaypoint).position.x + offset.x) < movements.waypointDistance) {

                if (transformToMove.position.z - (movements.assignedPathWP.GetWaypointByID(currentWaypoint).position.z + offset.z) > -movements.waypointDistance) {

                    if (transformToMove.position.z - (movements.assignedPathWP.GetWaypointByID(currentWaypoint).position.z + offset.z) < movements.waypointDistance) {

                        //change speed to fast functionality if enemy has an empty start wp to slow down enemy until enemy start the main path, but this is used in very few enemies
                        if (movements.assignedPathWP.ReturnChangeSpeedToFast(currentWaypoint)) {

                            movements.movementSpeed += movements.assignedPathWP.ReturnGetNewSpeed(currentWaypoint);

                        }

                        if (movements.assignedPathWP.ReturnChangeSpeedToSlow(currentWaypoint)) {

                            movements.movementSpeed -= movements.assignedPathWP.ReturnGetNewSpeed(currentWaypoint);

                            if (movements.movementSpeed <= 0) {
                                //correct values
                                movements.movementSpeed = 0.2f;
                            }
                        }

                        if (movements.assignedPathWP.ReturnOrientToPath(currentWaypoint)) {

                            orientToPath = true;
                        }

                        else {

                            orientToPath = false;
                        }

                        //handle bullet aspect in relationship with current waypoint
                        if (movements.assignedPathWP.ReturnCanFire(currentWaypoint))
                        {
                            //this to check if child ships can fire or enemy fires
                            ShootChildProcess();

                        }

                        //Activate or Deactivate the movement always when the waypoint haves the loop speed check
                        if (movements.assignedPathWP.ReturnLoopAnimation(currentWaypoint) && !movements.dontAllowRotationLoop)
                        {

                            movements.SetloopAnimationEffect(true);

                        }

                        else
                        {
                            movements.SetloopAnimationEffect(false);
                        }

                        //this looks if pathLoop is true to start to go back in waypoints
                        if (movements.loopInPath) {

                            if (isEndPathLoop) {

                                currentWaypoint--;
                            }

                            else {

                                currentWaypoint++;
                            }

                            //restore values
                            if (currentWaypoint < 0 && isEndPathLoop) {

                                currentWaypoint = 0;
                                isEndPathLoop = false;
                            }

                            if (currentWaypoint > movements.wayPointCount && !isEndPathLoop) {

                                isEndPathLoop = true;
                                currentWaypoint = movements.wayPointCount;
                            }
                        }

                        else {
                            //the waypoints completed
                            currentWaypoint++;

                            if (currentWaypoint > movements.wayPointCount && movements.destroyEnemyAtEndPath) {

                                PathCompleted(movements.destroyEnemyAtEndPath);

                                currentWaypoint = 0;

                            }

                            else if (currentWaypoint > movements.wayPointCount && !movements.destroyEnemyAtEndPath) {

                                endOfPath = true;
                            }
                        }

                        //if orientation to path is disable then go to next waypoint
                        if (!orientToPath) {

                            movements.movementDirection = movements.assignedPathWP.GetWaypointByID(currentWaypoint).position + offset - transformToMove.position;
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// This is to apply the transform movements according to the path which link can be:
    ///     orient to path
    ///     lerp orient to path
    ///     lerp transform exit screen
    ///     
    /// By calling this functionality from update of group, the value forOrient is passed in order to know which kind of movement
    /// is ordered from the parent, this is to determine when the boss must necessarily orient to path and that the value 
    /// calculated uses the orientOverPath true) or the orient transform exit screen uses the orientOverPath false) 
    /// </summary>
    /// <param name="transformToMove">the child transform</param>
    /// <param name="offset">local offset calculated</param>
    private void FollowWaypointsGroup(Transform transformToMove, Vector3 offset) {

        if (orientToPath) {

            Vector3 yourMovement;
            yourMovement = transformToMove.TransformDirection(Vector3.forward);
            yourMovement *= movements.movementSpeed;
            yourMovement *= Time.deltaTime;
            transformToMove.position += yourMovement;
            //start orientation with offset applied from child local along this enemy group
            Quaternion newRot = Quaternion.LookRotation((movements.assignedPathWP.GetWaypointByID(currentWaypoint).position + offset) - transformToMove.position, movements.assignedPathWP.GetWaypointByID(currentWaypoint).transform.up);
            transformToMove.rotation = Quaternion.Lerp(transformToMove.rotation, newRot, Time.deltaTime * movements.rotationSpeed);
        }

        else {

            Quaternion newRot = Quaternion.LookRotation(transformToMove.forward, movements.assignedPathWP.GetWaypointByID(currentWaypoint).transform.up);
            transformToMove.rotation = Quaternion.Lerp(transformToMove.rotation, newRot, Time.deltaTime * movements.rotationSpeed);
            transformToMove.position += ((movements.movementDirection + offset) * movements.movementSpeed * 0.5f) * Time.deltaTime * 0.5f;
        }
    }
    #endregion

    #region Shooting Enemy For Children
    /// <summary>
    /// positioning this fire process function of the shot values
    /// </summary>
    private void ShootChildProcess() {

        for (int i = 0; i < primaryShoot.shotsPerRound; i++) {

            TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootChildren);
        }
    }
    /// <summary>
    /// this fire process function is for the children of this enemy, the value has been 
    /// set in the inspector
    /// </summary>
    private void ShootChildren() {

        for (int i = 0; i < childEnemies.size; i++)
        {

            childEnemies[i].Shoot(primaryShoot.bulletType);
        }
    }
    #endregion

    #region Hit Boxes and Events
    /// <summary>
    /// This is to chcek if bullet has collided with bullet this is used in the C# code because
    /// bullet has no rigidbody
    /// </summary>
    /// <param name="bulletPos">bullet geometric position</param>
    /// <param name="hitValue">value of hit from bullet</param>
    /// <param name="bulletType">the bullet type which has hit with this enemy</param>
    /// <returns>returns the hit value to bullet trail and increases score</returns>
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {

        bulletPos.y = 0;

        for (int i = 0; i < childEnemies.size; i++)
        {
            if (childEnemies[i].GetAlive()) {
                if (Mathf.Abs(childEnemies[i].GetEnemyPosition().x - bulletPos.x) < detectionBulletRadius) {

                    if (Mathf.Abs(childEnemies[i].GetEnemyPosition().z - bulletPos.z) < detectionBulletRadius) {


                        //return true because has been hit
                        childEnemies[i].EnableHitEffect(hitValue,bulletPos,bulletType);

                        return 1;
                    }
                }
            }
        }

        return 0; // doesnt hit

    }

    //remove the child from the list
    private void OneEnemyDestroyed()
    {

        wasKilled = true;
        //if enemy is killed by a bullet
        DelegateSendScoreEnemyDead();
        //get the total enemies dead so far
        totalEnemiesDead ++;
        wasKilled = false;
        if (totalEnemiesDead == totalInList) {
            
            totalEnemiesDead = 99999;
            EnemyDead();
        }
    }

    #endregion

    #region Restore Everything when needed function
    /// <summary>
    /// This when enemy needs to be restored and reactivate again without changing the sense in that enemy work
    /// because enemy must be able to move trhough a path constructor and be able to execute all the functionality in there, and even
    /// orient to path in order the bullets and aprox clones to be able to trigger a correct state of waveID and totalEnemies controlled
    /// by the parent enemy of the EnemyGroup, the group in here
    /// </summary>
    private void RestoreEnemyForNextWave() {

        wasKilled = false;
        isAlive = false;
        totalEnemiesDead = 0;
        currentWaypoint = 0;
        endOfPath = false;
        movements.ResetValues();

        for (int i = 0; i < childEnemies.size; i++)
        {

            childEnemies[i].RestoreEnemyForNextWave();
        }
    }
    #endregion
}
