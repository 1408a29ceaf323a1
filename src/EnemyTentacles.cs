/*
 * Runs a large tentacle enemy that owns a list of child turrets and acts as their parent. Start
 * wires each child's death callback to OneEnemyDestroyed and this object's own Health to
 * EnemyIsDead. SetEnemyPosition resets everything and then polls the camera until the enemy is on
 * screen. At that point the children are activated and UpdateEnemy begins firing rounds through
 * randomly picked living children. Bullets are tested against the children first and then against
 * the body's own hitBox. hitBox is repositioned every other frame from the camera viewport and the
 * player's position.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EnemyTentacles : BaseEnemy, IGroundBrokenEnemies, IGroundEnemyParent {

	//PARTS
	private int totalEnemiesDead;
	/// <summary>
	/// Child count cached in Start and compared with totalEnemiesDead.
	/// </summary>
	private int totalInList;
	private Health healthEnemy;

	public Animation tentacleDestroyedAnimation;
	public GameObject foamBigTentacleGO;
	public Animation animationBigTentacle;
	public Renderer hitPartRenderer;
	public Transform hitBox;
	public ParticleSystem waterEffectBigTentaclePS;
	//PARTS

	private float nextShot;
	private bool hasBeenHit;
	//Configurable in the INSPECTOR
	public _typeExplosion explosionType = _typeExplosion.ParticlesAcid;
	public float timeToDisableExplosion = 0.8f;
	public float fireRate = 1f;
	public float animationIdleSpeed = 0.45f;
	public float animationDieSpeed = 0.55f;
	public Color colorhits = new Color(1f,0.6f,0f, 1);
	public float hitTime = 0.1f;
	//Configurable in the INSPECTOR

	public List<EnemyTentaclesGroupped> childEnemies = new List<EnemyTentaclesGroupped>();
    /// <summary>
    /// Same children as childEnemies, typed as MonoBehaviour and filled in Start.
    /// </summary>
    private List<MonoBehaviour> childList = new List<MonoBehaviour>();

	private MaterialPropertyBlock materialProperty = new MaterialPropertyBlock ();
	private MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock ();


    /// <summary>
    /// Returns the live list instance; it stays empty until Start has run.
    /// </summary>
    public List<MonoBehaviour> ReturnChildList()
    {
        return childList;
    }

	public override void Awake(){
		base.Awake ();
		healthEnemy = GetComponent<Health>();
	}

	/// <summary>
	/// Needs hitBox to be set, and waterEffectBigTentaclePS as well whenever animationBigTentacle
	/// is set, or this throws.
	/// </summary>
	public override void Start () {
	
        base.Start();
		materialProperty.AddColor(tagID, colorhits);
		materialPropertyWhite.AddColor(tagID, Color.white);

        if (tentacleDestroyedAnimation != null)
        {
            tentacleDestroyedAnimation.gameObject.SetActive(false);
        }

        if (animationBigTentacle != null)
        {
            waterEffectBigTentaclePS.Stop(true);
            animationBigTentacle["bigTentacleIdle"].speed = animationIdleSpeed;
            animationBigTentacle["bigTentacleDie"].speed = animationDieSpeed;
        }

		healthEnemy.setDelegateNoHealth (EnemyIsDead);

		totalInList = childEnemies.Count;


		for(int i = 0; i< childEnemies.Count; i++){
            childList.Add(childEnemies[i].GetComponent<MonoBehaviour>());
		}

        // Detaching hitBox lets RecalculateColliderBounds set its world position without the
        // enemy's own movement carrying it along.
        hitBox.parent = null;

		for(int i = 0; i< childEnemies.Count; i++){
			childEnemies[i].setDelegateDead(OneEnemyDestroyed);
		}
	}

	/// <summary>
	/// Unhooks the child and Health callbacks so they cannot call into this object after it is
	/// destroyed.
	/// </summary>
	void OnDestroy(){
		
		for(int i = 0; i< childEnemies.Count; i++){
			childEnemies[i].setDelegateDead(null);
		}
		healthEnemy.setDelegateNoHealth (null);

		childList.Clear();
		materialProperty = null;
		materialPropertyWhite = null;

		childEnemies.Clear();
		childEnemies = null;

        if (tentacleDestroyedAnimation != null)
        {
            tentacleDestroyedAnimation = null;
        }

	}

	/// <summary>
	/// Leaves isAlive false, so the enemy stays inert until CalculatePositionToActivateEnemy
	/// switches it on. Every child is restored as well.
	/// </summary>
	public override void RestartEnemy ()
	{
		base.RestartEnemy ();
		totalEnemiesDead = 0;
        isAlive = false;
        wasKilled = false;
        hasBeenHit = false;

        if (animationBigTentacle != null)
        {
            waterEffectBigTentaclePS.Stop(true);
            renderMesh.gameObject.SetActive(true);
            animationBigTentacle.Play("bigTentacleIdle");
            foamBigTentacleGO.SetActive(true);
        }

		if (healthEnemy != null) {
			healthEnemy.RestoreHealth ();
		}

		for (int i = 0; i < childEnemies.Count; i++) {
			childEnemies [i].RestoreEnemyForNextWave ();
		}
	}

	void RemoveHealth(int _valueHit){
		if (healthEnemy != null) {
			healthEnemy.RemoveHealth(_valueHit);
		}
	}

	void EnableDeathEffect(){
		ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion, new Vector3(tr.position.x, tr.position.y - 0.3f, tr.position.z + 0.2f), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
		SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
	}

	void PlayExplosionAnimation(){

		if(tentacleDestroyedAnimation != null){
			tentacleDestroyedAnimation.gameObject.SetActive(true);
			tentacleDestroyedAnimation.Play();
		}
	}

	public override void EnableHitEffect(int _valueHit){

		if (isAlive) {
			RemoveHealth (_valueHit);
		}
	}

	/// <summary>
	/// Timer callback from the non-animated death path. dataCallback[0] holds the boxed int 3000,
	/// which is applied as damage to each child; children already dead ignore it because of their
	/// own isAlive check.
	/// </summary>
	private void EnableHitEffectWhenExplodes(TimerCallBackData data){
		int dataValue = (int) data.dataCallback [0];

		for (int i = 0; i < childEnemies.Count; i++) {
			childEnemies [i].EnableHitEffect (dataValue, Vector3.zero, _BulletTypes._machineGun);
		}
	}

	/// <summary>
	/// Hits on the body itself. Once health reaches zero, only the sound plays; the missile
	/// explosion and colour flash are skipped.
	/// </summary>
	public override void EnableHitEffect(int _valueHit, Vector3 hitPoint, _BulletTypes bulletType){
		
		if (isAlive) {
			
			RemoveHealth (_valueHit);

			if(healthEnemy.GetHealth() <= 0){

				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
				return;
			}

			if(bulletType == _BulletTypes._missileBullet){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
				ExplosionsManager.instance.EnableExplosion(explosionType, timeToDisableExplosion,  new Vector3(tr.position.x, tr.position.y - 0.3f, tr.position.z + 0.2f), tr.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
			}

			// hasBeenHit keeps a single reset timer running, so the flash lasts hitTime counted
			// from the first hit rather than from the most recent one.
			if (!hasBeenHit) {
				hasBeenHit = true;
				hitPartRenderer.SetPropertyBlock (materialProperty);
				TimerManager.StartTimer (hitTime, ResetHitColor);
			}

			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
		}
	}

	private void ResetHitColor(){
		hasBeenHit = false;
		hitPartRenderer.SetPropertyBlock (materialPropertyWhite);
	}

	/// <summary>
	/// Works on the XZ plane only. Child hitBoxes are tested first and the first one within
	/// sqrDetectionRadius takes the hit and returns 1. Dead children have their hitBox parked far
	/// away, so they effectively never match. If no child matches, the body's hitBox is tested.
	/// </summary>
	public override int CheckBulletCollision(Vector3 bulletPos, int hitValue, _BulletTypes bulletType){
		
		if (isAlive) {
			
			bulletPos.y = 0;
			int returnValue = 0;
			int sizeList = childEnemies.Count;

			Vector3 tempVector3;

			for (int i = 0; i < sizeList; i++) {

				Vector3 tempPos = new Vector3 (childEnemies [i].hitBox.position.x, 0, childEnemies [i].hitBox.position.z);

				tempVector3 = bulletPos - tempPos;

				if (tempVector3.sqrMagnitude < sqrDetectionRadius) {
					
					childEnemies [i].EnableHitEffect(hitValue, bulletPos, bulletType);
					returnValue = 1;
					return returnValue;
				}
			}

			bulletPos.y = 0;

			Vector3 tempPoss = new Vector3(hitBox.position.x, 0, hitBox.position.z);
			tempVector3 = bulletPos - tempPoss;

			if (tempVector3.sqrMagnitude < sqrDetectionRadius) {

				EnableHitEffect (hitValue, bulletPos, bulletType);
				return 1;
			}
			return 0;
		}

		return 0;
	}


	/// <summary>
	/// Uses the children's transform positions instead of their hitBoxes and skips dead children
	/// explicitly. If none matches, it falls back to the body's own transform position.
	/// </summary>
	public override int CheckBulletCollisionNohitBox(Vector3 bulletPos, int hitValue, _BulletTypes bulletType){
		
		bulletPos.y = 0;
		Vector3 tempVector3;

		//CHECK INSIDE TURRETS FIRST
		for (int i = 0, t = childEnemies.Count; i < t; i++) {
			if (childEnemies [i].GetAlive ()) {

				Vector3 tempPos = new Vector3 (childEnemies [i].GetEnemyPosition().x, 0, childEnemies [i].GetEnemyPosition().z);

				tempVector3 = bulletPos - tempPos;

				if (tempVector3.sqrMagnitude < sqrDetectionRadius) {

					childEnemies [i].EnableHitEffect (hitValue, bulletPos, bulletType);
					return 1;
				}
			}
		}

		Vector3 tempPoss = new Vector3(tr.position.x, 0, tr.position.z);
		tempVector3 = bulletPos - tempPoss;

		if (tempVector3.sqrMagnitude < sqrDetectionRadius) {

			EnableHitEffect (hitValue, bulletPos, bulletType);
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Moves hitBox to follow the view. The x coordinate is the enemy x shifted by (player y minus
	/// enemy y) times a factor taken from the x distance to the player. Example: at a distance of
	/// 10 the factor is 0.5, so a height gap of 4 moves hitBox 2 units toward smaller x. The z
	/// offset depends on the viewport x in thePos.
	/// </summary>
	void RecalculateColliderBounds(ref Vector3 thePos){
		
		float distance = tr.position.x - thePlayer.GetPlayerPosition().x;
		float multiplyValue = 0;

		if(distance <= 7.5f){
			multiplyValue = 0.3f;
		}
		else if(distance <= 8.5f){
			multiplyValue = 0.4f;
		}
		else if(distance <= 11.5f){
			multiplyValue = 0.5f;
		}
		else if(distance <= 12.5f){
			multiplyValue = 0.55f;
		}
		else if(distance <= 13.5f){
			multiplyValue = 0.6f;
		}
		else if(distance <= 14.5f){
			multiplyValue = 0.65f;
		}
		else if(distance <= 15.5f){
			multiplyValue = 0.7f;
		}
		else if(distance <= 16.5f){
			multiplyValue = 0.75f;
		}
		else if(distance <= 18.5f){
			multiplyValue = 0.8f;
		}
		else if(distance <= 20.5f){
			multiplyValue = 0.85f;
		}
		else if(distance <= 22.5f){
			multiplyValue = 0.9f;
		}
		else if(distance <= 25.5f){
			multiplyValue = 1f;
		}
		else if(distance <= 29.5f){
			multiplyValue = 1.1f;
		}
		else if(distance <= 31.5f){
			multiplyValue = 1.15f;
		}
		else if(distance <= 32.5f){
			multiplyValue = 1.2f;
		}
		else if(distance <= 33.5f){
			multiplyValue = 1.25f;
		}
		else if(distance <= 35.5f){
			multiplyValue = 1.27f;
		}
		else if(distance <= 36.5f){
			multiplyValue = 1.3f;
		}
		else if(distance <= 37.5f){
			multiplyValue = 1.35f;
		}
		else if(distance <= 38.5f){
			multiplyValue = 1.4f;
		}
		else if(distance <= 39.5f){
			multiplyValue = 1.45f;
		}
		else if(distance > 39.5f){
			multiplyValue = 1.55f;
		}
		else{
			multiplyValue = 1.6f;
		}

		// Viewport x at or below 0, or inside the small gaps between these ranges (such as 0.3 to
		// 0.301), leaves hitBox where it was. Example: thePos.x of 0.2 gives z equal to tr.z minus
		// 1.15.
		if(thePos.x > 0 && thePos.x < 0.3f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z - (thePos.x + 0.95f));
		}
		else if(thePos.x > 0.301f && thePos.x < 0.5f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z - (thePos.x - 0.2f));
		}
		else if(thePos.x > 0.502f && thePos.x < 0.61f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + 0.45f);
		}
		else if(thePos.x > 0.61f && thePos.x < 0.71f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + (thePos.x + 0.25f));
		}
		else if(thePos.x > 0.71f && thePos.x < 0.75f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + (thePos.x + 0.5f));
		}
		else if(thePos.x > 0.75f && thePos.x < 0.81f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + (thePos.x + 0.6f));
		}
		else if(thePos.x > 0.81f && thePos.x < 0.91f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + (thePos.x - 0.25f));
		}
		else if(thePos.x > 0.91f){
			hitBox.position = new Vector3(tr.position.x - (thePlayer.GetPlayerPosition().y - tr.position.y) * multiplyValue, thePlayer.GetPlayerPosition().y, tr.position.z + (thePos.x - 0.35f));
		}
	}

	/// <summary>
	/// Schedules shotsPerRound shots spaced fireInterval apart, with the first one at delay 0. For
	/// example, 3 shots at 0.2 fire at 0, 0.2 and 0.4 seconds.
	/// </summary>
	void ShootChildProcess(){
		
		for(int i = 0; i < primaryShoot.shotsPerRound; i++){
			TimerManager.StartTimer(primaryShoot.fireInterval * i, ShootChildren);
		}
	}

	/// <summary>
	/// Each shot picks a random child. If that child is dead, the shot is simply dropped and no
	/// other child is tried.
	/// </summary>
	void ShootChildren(){
		
        if (isAlive && totalEnemiesDead < totalInList) {
            int randomChild = UnityEngine.Random.Range (0, childEnemies.Count);
            
            if (childEnemies[randomChild].GetAlive()) {
                childEnemies[randomChild].Shoot(primaryShoot.bulletType);
                SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot3);
            }
        }
	}

	public override void UpdateEnemy (){

		if (isAlive && !gameInPause && childEnemies != null) {
			
			Vector3 tempPostion = the3DCamera.WorldToViewportPoint (tr.position);

			// The collider is recalculated only on even frames, which halves the cost.
			int frame = Time.frameCount % 2;

			if (frame == 0) {
				RecalculateColliderBounds (ref tempPostion);
			}

			// Fires only while the viewport y is between 0.2 and 0.95, and at most one round per
			// fireRate seconds. nextShot is reset to 0, so the first round comes as soon as the
			// enemy enters that band.
			if (primaryShoot != null && tempPostion.y > 0.2f && tempPostion.y < 0.95f) {
				if (Time.time >= nextShot) {
					nextShot = Time.time + fireRate;
					ShootChildProcess ();
				}
			}
		}
	}

	public override void PathCompleted (bool destroyAtendpath)
	{
	}

	/// <summary>
	/// Runs after twice the length of the die clip, which hides the foam, the water effect and the
	/// mesh.
	/// </summary>
	void HideFoamTentacle(){
        waterEffectBigTentaclePS.Stop(true);
		foamBigTentacleGO.SetActive (false);
		renderMesh.gameObject.SetActive (false);
	}

	/// <summary>
	/// Called by Health when it runs out. With the big animation the enemy plays its die clip and
	/// later hides. Without it, the enemy swaps to the destroyed model and, after 0.3 seconds,
	/// deals 3000 damage to every child. In both cases hitBox is parked off screen.
	/// </summary>
	void EnemyIsDead(){
        
        if(animationBigTentacle != null)
        {
            wasKilled = true;
            DelegateSendScoreEnemyDead();
            EnableDeathEffect();
            SetDeadEnemy();
            isAlive = false;
            waterEffectBigTentaclePS.Play(true);
            animationBigTentacle.Play("bigTentacleDie");
            TimerManager.StartTimer(animationBigTentacle["bigTentacleDie"].length * 2f, HideFoamTentacle);
        }
        else
        {
            wasKilled = true;
            DelegateSendScoreEnemyDead();
            EnableDeathEffect();
            PlayExplosionAnimation();
            isAlive = false;
            renderMesh.gameObject.SetActive(false);

            if (tentacleDestroyedAnimation != null)
            {
                tentacleDestroyedAnimation.gameObject.SetActive(true);
            }

            SetDeadEnemy();

            TimerManager.StartTimer(0.3f, EnableHitEffectWhenExplodes, new object[] { 3000 });
        }
        
        hitBox.position = outsideScreen;

	}

	public override void RemoveDeadEnemy ()
	{
		isAlive = false;
		renderMesh.gameObject.SetActive (false);
		
        if (tentacleDestroyedAnimation != null)
        {
            tentacleDestroyedAnimation.gameObject.SetActive(true);
        }
		SetDeadEnemy ();
	}


	/// <summary>
	/// Called from a child's death callback. wasKilled is true only for the duration of the score
	/// call.
	/// </summary>
	void OneEnemyDestroyed(){
		
		if (totalEnemiesDead < totalInList) {
			SoundManager.instance.PlaySound (SoundsGame.instance.soundEnemyDead);
			wasKilled = true;
			DelegateSendScoreEnemyDead ();
			totalEnemiesDead++;
			wasKilled = false;
		}

		// The sentinel keeps both branches from running again for any later child callbacks.
		if (totalEnemiesDead == totalInList) {
			totalEnemiesDead = 99999;
		}
	}

	/// <summary>
	/// RestartEnemy runs before base.SetEnemyPosition, and the position and rotation are reset
	/// afterwards. The enemy then polls every 0.01 seconds, starting after 0.02 seconds, until it
	/// becomes visible.
	/// </summary>
	public override void SetEnemyPosition(){

        RestartEnemy();
		base.SetEnemyPosition ();
		nextShot = 0f;
		tr.localPosition = Vector3.zero;

        if(animationBigTentacle != null)
        {
            animationBigTentacle.Play("bigTentacleIdle");
        }

		tr.localRotation = Quaternion.identity;

		hitBox.position = outsideScreen;
		renderMesh.gameObject.SetActive (true);

        if (tentacleDestroyedAnimation != null)
        {
            tentacleDestroyedAnimation.gameObject.SetActive(false);
        }

		InvokeRepeating ("CalculatePositionToActivateEnemy", 0.02f, 0.01f);
	}

	/// <summary>
	/// Places the enemy with every child broken and isAlive false, so it never shoots or takes
	/// hits. renderMesh ends up hidden even though the big-tentacle branch first shows it.
	/// </summary>
	public void SpawnOnlyObject(){

		isAlive = false;

        if (animationBigTentacle != null)
        {
            waterEffectBigTentaclePS.Stop(true);
            renderMesh.gameObject.SetActive(true);
            animationBigTentacle.Play("bigTentacleIdle");
            foamBigTentacleGO.SetActive(true);
        }
			
		for (int i = 0; i < childEnemies.Count; i++) {
			childEnemies [i].ActivateBrokenEnemy ();
		}


		nextShot = 0f;
		tr.localPosition = Vector3.zero;
		tr.localRotation = Quaternion.identity;

		hitBox.position = outsideScreen;
		renderMesh.gameObject.SetActive (false);

        if (tentacleDestroyedAnimation != null)
        {
            tentacleDestroyedAnimation.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Activates once the viewport y drops below 1.01. It hands each child the bullet manager from
	/// primaryShoot and then cancels its own polling.
	/// </summary>
	void CalculatePositionToActivateEnemy(){
		Vector3 tempPostion = the3DCamera.WorldToViewportPoint(tr.position);
		if (tempPostion.y < 1.01f) {
			for (int i = 0; i < childEnemies.Count; i++) {
				childEnemies[i].ActivateEnemy (primaryShoot.bulletManager);
			}

			wasKilled = false;
			isAlive = true;

			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}

}
