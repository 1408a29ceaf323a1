using UnityEngine;

public class Turrets : BaseEnemy, IGroundBrokenEnemies
{
	public MuzzleFlash		   muzzleFlash1;							// muzzle flash shooting point 1 (override parent MuzzleFlash)
	public MuzzleFlash		   muzzleFlash2;							// muzzle flash shooting point 2 (override parent MuzzleFlash)
																			
	public Transform		   turretTransformGun;						// turret gun
	public Transform		   shootingPointTransform1;					// shooting point 1 (override parent shootingPointTransform)
	public Transform		   shootingPointTransform2;					// shooting point 2
	public GameObject		   turretDestroyed;							// turret object to show when is destroyed
	public Animation		   explosionAnimation;						// animation when the turret is dead
																			
	public float			   turretRotationSpeed	= 50.0f;			// turret rotation speed
	public float			   animationExplosionSpeed	= 0.55f;		// speed of the death animation
	public Renderer			   hitPartRenderer;							// renderer to modify color when touched
	public Color			   colorhits			= new Color(1.0f, 0.596078f, 0.0f, 1.0f); // color when touched
	public float			   hitTime				= 0.1f;				// color lasting time when touched
	public _typeExplosion	   explosionType		= _typeExplosion.ExplosionSprites; // weapon power type
    public float               timeToDisableExplosion = 0.8f;          // time needed to disable explosion
    public float			   fireRate				= 1;				// rof (fire rate) for this turret
	public Transform		   hitBox;									// hit box collider
	
	public bool				   rotateTurretToPlayer	= true;				// toggle to rotate turret to player
	private Health			   healthEnemy;								// health script of enemy
	private float			   nextShot;								// attribute to calculate rof (fire rate)

	public bool				   enemyIsActive;							// enemy in pause value
	private MaterialPropertyBlock materialProperty		= new MaterialPropertyBlock(); // property block to switch to new color material
	private bool			   hasBeenHit;								// was touched?
	private MaterialPropertyBlock materialPropertyWhite	= new MaterialPropertyBlock(); // material switch with original color

	private Quaternion		   rotate				= Quaternion.identity; 
	private Quaternion		   rotateShootingPoint1	= Quaternion.identity; 
	private Quaternion		   rotateShootingPoint2	= Quaternion.identity; 


    public override void Awake()
    {
        base.Awake();
        // get health script
        healthEnemy = GetComponent<Health>();
        // broken turret not visible
        turretDestroyed.SetActive(false);
    }

    public override void Start()
    {
        base.Start();
        // set hit color value
        materialProperty.AddColor(tagID, colorhits);
        materialPropertyWhite.AddColor(tagID, Color.white);
        // initial alive value
        enemyIsActive = false;
        // set callbacks
        healthEnemy.setDelegateNoHealth(EnemyIsDead);
        RootGameManager.instance.E_EventGameInDialogs += PauseEnemyOnDialogs;
        // hit box free for rotating, but is child of main transform to inherit main transform location
        hitBox.parent = null;
        // The clip must exist under this exact name, or the indexer returns no state to set the
        // speed on.
        explosionAnimation["Take 001"].speed = animationExplosionSpeed;
        // disable
        explosionAnimation.gameObject.SetActive(false);
    }
    
    // onDestroy
    private void OnDestroy()
    {
        // Unsubscribe only if the manager still exists when this object is destroyed.
        if (RootGameManager.instance != null)
        {
            // remove callbacks
            RootGameManager.instance.E_EventGameInDialogs -= PauseEnemyOnDialogs;
        }

        materialProperty = null;
        materialPropertyWhite = null;
        hitPartRenderer = null;
        // The delegate must be cleared before healthEnemy is nulled below, or this call would
        // throw.
        healthEnemy.setDelegateNoHealth(null);
        turretTransformGun = null;
        the3DCamera = null;
        healthEnemy = null;
        muzzleFlash2 = null;
    }

    public override void RestartEnemy()
    {
        base.RestartEnemy();
        wasKilled		 = false;
		isAlive			 = false;
        hasBeenHit		 = false;
        // restore health lives
        if (healthEnemy != null)
        {
            healthEnemy.RestoreHealth();
        }
        DisableCollider();
        explosionAnimation.gameObject.SetActive(false);
        isAlive = false;
        // With zero, the first shot fires on the first active update.
        nextShot = 0;
    }

    private void PauseEnemyOnDialogs(bool theValue)
    {
        // True means a dialog is open, so the turret pauses.
        enemyIsActive = !theValue;
    }

    // enemy is dead
    private void EnemyIsDead()
	{
		// Set before the score callback, so the callback sees the turret as killed.
		wasKilled = true;
		// callback to manager to remove enemies alive
		DelegateSendScoreEnemyDead();
        // enable effects
		EnableDeathEffect();
		PlayExplosionAnimation();
        // visible missile and destroyed turret
        renderMesh.gameObject.SetActive(false);
        turretDestroyed.SetActive(true);
		SetDeadEnemy();
        // lost points disabled
        TimerManager.StartTimer(0.1f, DisableCollider);
    }

    /// <summary>
    /// Unlike EnemyIsDead, this sends no score and plays no effects.
    /// </summary>
    public override void RemoveDeadEnemy()
    {
        isAlive = false;
        SetDeadEnemy();
        DisableCollider();
    }

    // hit box is valid only if player is in x, sometimes is close enough to z and touch the turret
    // so is sent outside
    private void DisableCollider()
	{
        // Bullet checks compare against the hit box position in x and z only, so parking it this
        // far away makes every CheckBulletCollision miss until RecalculateColliderBounds moves it
        // back.
        hitBox.position = new Vector3(-3000, -4000, -5000);
	}

    // remove health from enemy
    private void RemoveHealth(int _valueHit)
    {
        if (healthEnemy != null)
        {
            healthEnemy.RemoveHealth(_valueHit);
        }
    }
    
    // animations and effects when enemy is hitted. Without direction of hit
    public override void EnableHitEffect(int _valueHit)
	{
        // Hits before activation or after death are ignored. The collision checks still return 1
        // for them.
        if (isAlive)
        {
            RemoveHealth(_valueHit);
        }
    }

    // animations and effects when enemy is hitted. With direction of hit
    public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType)
	{
        if (isAlive)
        {
            RemoveHealth(_valueHit);

            // A hit that empties health plays only the metallic sound, with no color flash and no
            // missile explosion.
            if (healthEnemy.GetHealth() <= 0)
            {
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
            }
            else
            {
                if (bulletType == _BulletTypes._missileBullet)
                {
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
                    ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);

                }
                // change to yellow
                if (!hasBeenHit)
                {
                    hasBeenHit = true;
                    hitPartRenderer.SetPropertyBlock(materialProperty);
                    TimerManager.StartTimer(hitTime, ResetHitColor);
                    SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitMetallic);
                }
            }

        }
    }

    // restore original color
	private void ResetHitColor()
	{
		hasBeenHit = false;
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
    }

    private void EnableDeathEffect()
	{
        ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, tr.position, tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
    }

    // play and enable animation
    private void PlayExplosionAnimation()
    {
        explosionAnimation.gameObject.SetActive(true);
        explosionAnimation.Play();
    }
    
    // calculate turret rotation in direction to player
    private void CalculateTurretRotation()
	{
		Vector3 newDir = thePlayer.transform.position - turretTransformGun.position;
		rotateShootingPoint1 = Quaternion.LookRotation(newDir);
		rotateShootingPoint2 = Quaternion.LookRotation(newDir);
		// The gun only turns around y, while the shooting points keep the pitch toward the player.
		newDir.y = 0;
		rotate = Quaternion.LookRotation(newDir);
    }
    
	public override void HandleE_EvntPrimaryShootFired()
	{
		// call to shoot
		if (muzzleFlash1 != null && muzzleFlash2 != null)
		{
			muzzleFlash1.ActiveMuzzleFlash();
			muzzleFlash2.ActiveMuzzleFlash();
		}
        // play sound of machine gun
        SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyMachineGun);
    }

    // Update the enemy. For process shooting and for rotate turret looking to player
    public override void UpdateEnemy()
	{
		if (isAlive && enemyIsActive && !gameInPause)
		{
			// calculate rotations
			CalculateTurretRotation();
            RecalculateColliderBounds();
            // calculate rof
            if (Time.time >= nextShot)
			{
				// The next shot time is set before the viewport check, so a window spent
				// off-screen still uses up the shot. The turret fires at most once per fireRate
				// seconds.
				nextShot = Time.time + fireRate;

                Vector3 pos = the3DCamera.WorldToViewportPoint(tr.position);
                // It fires only while the turret lies between 25% and 98.5% of the viewport
                // height.
                if (pos.y > 0.25f && pos.y < 0.985f)
                {
                    primaryShoot.SetShootValues(shootingPointTransform1, shootingPointTransform2, RootGameManager.instance.defaultSpeedForStaticObjects - 0.4f);

                    primaryShoot.ShootProcess();
                }
            }
            // rotate torret towards player
            if (rotateTurretToPlayer)
            {
                turretTransformGun.rotation = Quaternion.RotateTowards(turretTransformGun.rotation, rotate, turretRotationSpeed * Time.deltaTime); 
            }
			shootingPointTransform1.rotation = Quaternion.RotateTowards (shootingPointTransform1.rotation, rotateShootingPoint1, turretRotationSpeed * Time.deltaTime);  
			shootingPointTransform2.rotation = Quaternion.RotateTowards (shootingPointTransform2.rotation, rotateShootingPoint2, turretRotationSpeed * Time.deltaTime);  
		}
    }

    /* ActivateThisGroundEnemy
    * 
    * Called from CalculatePositionToActivateEnemy() when is in camera view
    * 
    * No params.
    * 
    * Return void
    * 
    */
    private void ActivateThisGroundEnemy()
    {
        // The guard keeps repeated calls from clearing wasKilled on a turret that is already
        // alive.
        if (!isAlive)
        {
            wasKilled = false;
            isAlive = true;
        }
    }

    public override void SetEnemyPosition()
    {
        // RestartEnemy runs first, so the turret starts inactive with its hit box parked. Only the
        // polling loop below makes it alive.
        RestartEnemy();
        base.SetEnemyPosition();
        // Set again because base.SetEnemyPosition runs after RestartEnemy.
        nextShot = 0;
        // set enemy to appear far from player
        tr.position = initialPosition;
        // calculate rotations and look at player
        Vector3 newDir = thePlayer.transform.position - tr.position;
        newDir.y = 0;
        Quaternion rotateTo = Quaternion.LookRotation(newDir);
        tr.rotation = rotateTo;
        // normal both render not visible and enemy alive to appear when view in camera
        turretDestroyed.SetActive(false);
        renderMesh.gameObject.SetActive(true);
        // start loop checking until is in camera
        InvokeRepeating("CalculatePositionToActivateEnemy", 0.02f, 0.01f);
    }

    /// <summary>
    /// It shows only the destroyed model and leaves isAlive false, with no activation loop, so this
    /// turret never aims, shoots or takes hits.
    /// </summary>
    public void SpawnOnlyObject()
    {
        base.SetEnemyPosition();
        // set enemy to appear far from player
        tr.position = initialPosition;
        // calculate rotations and look at player
        Vector3 newDir = thePlayer.transform.position - tr.position;
        newDir.y = 0;
        Quaternion rotateTo = Quaternion.LookRotation(newDir);
        tr.rotation = rotateTo;
        // normal both render not visible and enemy alive to appear when view in camera
        isAlive = false;
        turretDestroyed.SetActive(true);
        renderMesh.gameObject.SetActive(false);

    }

    /* CalculatePositionToActivateEnemy 
    * 
    * Called by the loop InvokeRepeating in SetEnemyPosition() to check when the turrets is inside the camera
    * 
    * No params.
    * 
    * Return void
    * 
    */
    private void CalculatePositionToActivateEnemy()
    {
        Vector3 pos = the3DCamera.WorldToViewportPoint(tr.position);

        // inside camera, 0.99 and not 1 to wait a little and the enemy instantiate not in screen most to bottom
        if (pos.y < 0.99f)
        {
            ActivateThisGroundEnemy();
            // cancel loop
            CancelInvoke("CalculatePositionToActivateEnemy");
        }
    }

    public override void ActivateEnemy()
    {
        
    }

    /* CheckBulletCollision
    * 
    * Called from bullets to check if touched turret hit box.
    * 
    * @param Vector3 bullet position, int hit value, _BulletTypes type of bullet.
    * 
    * Return int. 1 if turret touched, 0 if not
    * 
    */
    public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletPos.y = 0;
        Vector3 distance;
        Vector3 turretHitBoxPos = new Vector3(hitBox.position.x, 0, hitBox.position.z);
        distance = bulletPos - turretHitBoxPos;
        if (distance.sqrMagnitude < sqrDetectionRadius)
        {
            EnableHitEffect(hitValue, bulletPos, bulletType);
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// This uses the turret's own position, so a hit box parked away by DisableCollider does not
    /// stop the hit.
    /// </summary>
    public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType)
    {
        bulletPos.y = 0;
        Vector3 distance;
        Vector3 turretHitBoxPos = new Vector3(tr.position.x, 0, tr.position.z);
        distance = bulletPos - turretHitBoxPos;
        if (distance.sqrMagnitude < sqrDetectionRadius)
        {
            EnableHitEffect(hitValue, bulletPos, bulletType);
            return 1;
        }

        return 0;
    }

    private void RecalculateColliderBounds()
    {
        // The distance is signed, so a mesh behind the player in x falls into the first band with
        // factor 0.8.
        float distance = renderMesh.transform.position.x - thePlayer.GetPlayerPosition().x;
        float correctionValueX = 0;
        if (distance <= 11.5f)
        {
            correctionValueX = 0.8f;
        }
        else if (distance <= 16.5f)
        {
            correctionValueX = 0.9f;
        }
        else if (distance <= 22.5f)
        {
            correctionValueX = 1f;
        }
        else if (distance <= 25.5f)
        {
            correctionValueX = 1.1f;
        }
        else
        {
            correctionValueX = 1.2f;
        }

        // The hit box is shifted in x by the player's height above the mesh, scaled by the
        // distance band. Example: player y 5, mesh y 0, distance 10 gives factor 0.8, so the box
        // sits 4 units toward lower x. The y of 0 matches the flat comparison in
        // CheckBulletCollision.
        hitBox.position = new Vector3(renderMesh.transform.position.x - ((thePlayer.GetPlayerPosition().y - renderMesh.transform.position.y) * correctionValueX), 0, renderMesh.transform.position.z);
    }
}
