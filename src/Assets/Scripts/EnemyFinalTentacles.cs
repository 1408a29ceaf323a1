/*
 * Runs a boss enemy made of a main body and a list of child turrets. Start connects the body's
 * Health to EnemyIsDead and each child's death callback to OneEnemyDestroyed, and detaches hitBox
 * from its parent. SetEnemyPosition resets everything, then polls until the body enters the
 * viewport; at that point it activates the children with its bullet manager and marks itself
 * alive. While alive, UpdateEnemy moves the detached hitBox on even frames and fires rounds in
 * which each shot goes to a random living child. Bullets are tested against living children first,
 * then the body, and the body's death either plays a die animation or hides the mesh and strikes
 * every child.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyFinalTentacles : BaseEnemy, IGroundFinalTentacles, IGroundEnemyParent {
	/// <summary>
	/// Called from EnemyIsDead with this instance; setDelegateTentacleDead replaces any earlier
	/// handler instead of adding to it.
	/// </summary>
	public delegate void EvntTentacleFinalDead(EnemyFinalTentacles thisEnemy);
	public EvntTentacleFinalDead E_EvntTentacleFinalDead;
	
	public Animation tentacleDestroyedAnimation;
	/// <summary>
	/// Each child needs its own hitBox, which CheckBulletCollision reads directly.
	/// </summary>
	public List<EnemyFinalTentaclesGroupped> childEnemies=new List<EnemyFinalTentaclesGroupped>(); 
	public _typeExplosion explosionType=_typeExplosion.ParticlesAcid;
	public Animation animationBigTentacle;
	public float timeToDisableExplosion=0.8f;
	public float fireRate=1;
	public float animationIdleSpeed=0.45f;
	public float animationDieSpeed=0.55f;
	
	public Color colorhits=new Color (1f,0.6f,0,1f);
	public float hitTime=0.1f;
	public Renderer hitPartRenderer;
	public Transform hitBox; 
	
	/// <summary>
	/// Built once in Start, in the same order as childEnemies, and handed out by ReturnChildList.
	/// </summary>
	List<MonoBehaviour> childList=new List<MonoBehaviour>();
	/// <summary>
	/// Counts child deaths up to totalInList, then jumps to 99999; RestartEnemy sets it back to 0.
	/// </summary>
	private int totalEnemiesDead;
	/// <summary>
	/// Taken from childEnemies.Count in Start, so children added afterwards are never counted.
	/// </summary>
	private int totalInList;
	private Health healthEnemy;
	/// <summary>
	/// Time.time value after which the next round may start; SetEnemyPosition sets it to 0 so the
	/// first frame in the firing band can shoot.
	/// </summary>
	private float nextShot;
	private MaterialPropertyBlock materialProperty=new MaterialPropertyBlock();
	private MaterialPropertyBlock materialPropertyWhite=new MaterialPropertyBlock();
	
	/// <summary>
	/// While true a flash is already timed, so further hits do not start overlapping ResetHitColor
	/// timers.
	/// </summary>
	private bool hasBeenHit;
	
	public void setDelegateTentacleDead(EvntTentacleFinalDead newcallback){
		E_EvntTentacleFinalDead=newcallback;
	}
	
	public List<MonoBehaviour> ReturnChildList(){
		return childList;
	}
	
	public override void Awake () {
		base.Awake ();
		healthEnemy=GetComponent<Health>();
	}
	
	public override void Start () {
		base.Start ();
		materialProperty.AddColor(tagID,colorhits);
		materialPropertyWhite.AddColor(tagID,Color.white);
		if (tentacleDestroyedAnimation!=null){
			tentacleDestroyedAnimation.gameObject.SetActive(false);
		}
		if (animationBigTentacle!=null){
			// Both clip names must exist on animationBigTentacle, or indexing them yields no state
			// to set the speed on.
			animationBigTentacle["bigTentacleIdle"].speed=animationIdleSpeed;
			animationBigTentacle["bigTentacleDie"].speed=animationDieSpeed;
		}
		
		healthEnemy.setDelegateNoHealth(EnemyIsDead);
		totalInList=childEnemies.Count;
		for(int i=0;i<childEnemies.Count;i++){
			childList.Add(childEnemies[i].GetComponent<MonoBehaviour>());
		}
		
		// Detached so the world position written by RecalculateColliderBounds is not moved by the
		// parent's transform.
		hitBox.parent=null;
		for(int i=0;i<childEnemies.Count;i++){
			childEnemies[i].setDelegateDead(OneEnemyDestroyed);
		}
	}
	
	/// <summary>
	/// Clears the callbacks held by the children and by Health so they no longer call into this
	/// object.
	/// </summary>
	void OnDestroy(){
	
		for(int i=0;i<childEnemies.Count;i++){
			childEnemies[i].setDelegateDead(null);
		}
		healthEnemy.setDelegateNoHealth(null);
		
		childList.Clear();
		materialProperty=null;
		materialPropertyWhite=null;
		hitPartRenderer=null;
		childEnemies.Clear();
		childEnemies=null;
		if (tentacleDestroyedAnimation!=null){
			tentacleDestroyedAnimation=null;
		}
	}
	
	public override void RestartEnemy(){
		base.RestartEnemy();
		hasBeenHit=false;
		totalEnemiesDead=0;
		// Stays false after a restart; only CalculatePositionToActivateEnemy sets it true, once
		// the body is on screen.
		isAlive=false;
		wasKilled=false;
		if (healthEnemy!=null){
			healthEnemy.RestoreHealth();
		}
		for(int i=0;i<childEnemies.Count;i++){
			childEnemies[i].RestoreEnemyForNextWave();
		}
	}
	
	private void RemoveHealth(int _valueHit){
		if (healthEnemy!=null){
			healthEnemy.RemoveHealth (_valueHit);
		}
	}
	
	private void EnableDeathEffect(){
		// Explosion spawns 0.3 below and 0.2 further along z than the body's position.
		ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion,new Vector3(tr.position.x,tr.position.y-0.3f,tr.position.z+0.2f),tr.position,RootGameManager.instance.defaultSpeedForStaticObjects);
		SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
	}
	
	private void PlayExplosionAnimation(){
		if (tentacleDestroyedAnimation!=null){
			tentacleDestroyedAnimation.gameObject.SetActive(true);
			tentacleDestroyedAnimation.Play ();
			Invoke ("DisableAnimation",2);
		}
	}
	
	/// <summary>
	/// Applies damage with no sound or flash, and only while alive.
	/// </summary>
	public override void EnableHitEffect (int _valueHit){
		if (isAlive){
			RemoveHealth(_valueHit);
		}
	}
	
	/// <summary>
	/// Reads the damage value from the timer data (1000 from EnemyIsDead) and sends it to every
	/// child; children already dead ignore it because their EnableHitEffect checks isAlive. The
	/// body's hitBox is then moved to outsideScreen so later bullets stop matching it.
	/// </summary>
	void EnableHitEffectWhenHeadExplodes (TimerCallBackData data){
		int _valueHit=(int)data.dataCallback[0];
		for(int i=0;i<childEnemies.Count;i++){
			childEnemies[i].EnableHitEffect(_valueHit,Vector3.zero,_BulletTypes._machineGun);
		}
		hitBox.position=outsideScreen;
	}
	
	public override void EnableHitEffect (int _valueHit,Vector3 hitPoint,_BulletTypes bulletType){
		if (isAlive){
			RemoveHealth(_valueHit);
			// A hit that brings health to 0 or below only plays the sound, with no flash or
			// missile explosion.
			if (healthEnemy.GetHealth ()<=0){
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
			}else{
				if (bulletType==_BulletTypes._missileBullet){
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionPlayerMissile);
					ExplosionsManager.instance.EnableExplosion(explosionType,timeToDisableExplosion,new Vector3(tr.position.x,tr.position.y-0.3f,tr.position.z+0.2f),tr.position,RootGameManager.instance.defaultSpeedForStaticObjects);
				}
				if (!hasBeenHit){
					hasBeenHit=true;
					hitPartRenderer.SetPropertyBlock(materialProperty);
					TimerManager.StartTimer(hitTime,ResetHitColor);
				}
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyHitOrganic2);
			}
		}
	}
	
	void ResetHitColor(){
		hasBeenHit=false;
		hitPartRenderer.SetPropertyBlock(materialPropertyWhite);
	}
	
	/// <summary>
	/// Schedules one ShootChildren call per shot, spaced by fireInterval; with 3 shots and an
	/// interval of 0.2 the delays are 0, 0.2 and 0.4 seconds.
	/// </summary>
	private void ShootChildProcess(){
		for(int i=0;i<primaryShoot.shotsPerRound;i++){
			TimerManager.StartTimer(primaryShoot.fireInterval*i,ShootChildren);
		}
	}
	private void ShootChildren(){
		// Checked again when each timer fires because the body or all children may have died since
		// the round was scheduled.
		if (isAlive && totalEnemiesDead<totalInList){
			int randomChild=Random.Range (0,childEnemies.Count);//random access to allow the enemy die and change the shoot sequense
			// A random pick that lands on a dead child skips that shot rather than choosing again.
			if (childEnemies[randomChild].GetAlive()){
				childEnemies[randomChild].Shoot(primaryShoot.bulletType);
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyShoot1);
			}
		}
	}
	
	public override void UpdateEnemy(){
		if (isAlive && !gameInPause && childEnemies!=null && (childEnemies.Count>0)){
			// Bounds are recalculated only on even frames, but viewPos is still computed every
			// frame for the firing check.
			int frameParity=Time.frameCount%2;
			Vector3 viewPos=the3DCamera.WorldToViewportPoint(tr.position);
			if (frameParity==0){
				RecalculateColliderBounds(ref viewPos);
			}
			// Fires only while the body sits between 20% and 95% of the viewport height; with
			// fireRate 1 a new round starts at most once per second.
			if (viewPos.y>0.2f && viewPos.y<0.95f && Time.time>=nextShot && isAlive){
				nextShot=Time.time+fireRate;			
				ShootChildProcess();
			}
		}
	}
	
	public override void PathCompleted (bool destroyAtendpath){
		
	}
	
	/// <summary>
	/// With animationBigTentacle the score is sent and the die clip plays while the mesh stays
	/// visible. Without it no score call is made, the mesh is hidden, the destroyed animation
	/// plays, and after 0.3 seconds every child is hit for 1000.
	/// </summary>
	void EnemyIsDead(){
		if (animationBigTentacle!=null){
			wasKilled=true;
			DelegateSendScoreEnemyDead();
			if (E_EvntTentacleFinalDead!=null){
				E_EvntTentacleFinalDead(this);
			}
			EnableDeathEffect();
			SetDeadEnemy();
			isAlive=false;
			animationBigTentacle.Play ("bigTentacleDie");
		}else{
			wasKilled=true;
			if (E_EvntTentacleFinalDead!=null){
				E_EvntTentacleFinalDead(this);
			}
			EnableDeathEffect();
			PlayExplosionAnimation();
			isAlive=false;
			renderMesh.gameObject.SetActive(false);
			SetDeadEnemy();
			TimerManager.StartTimer(0.3f,EnableHitEffectWhenHeadExplodes,1000);
			
		}
		
	}
	
	/// <summary>
	/// Hides the body and plays the destroyed animation without the death effect, score or
	/// callback.
	/// </summary>
	public override void RemoveDeadEnemy (){
		isAlive=false;
		renderMesh.gameObject.SetActive(false);
		if (tentacleDestroyedAnimation!=null){
			tentacleDestroyedAnimation.gameObject.SetActive(true);
			tentacleDestroyedAnimation.Play ();
			Invoke ("DisableAnimation",2);
		}
		SetDeadEnemy();
	}
	
	void DisableAnimation(){
		tentacleDestroyedAnimation.Stop ();
		tentacleDestroyedAnimation.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Three children, for example: deaths raise the count 1, 2, 3, and at 3 it becomes 99999.
	/// After that both tests fail, so further calls do nothing, and ShootChildren also stops
	/// firing.
	/// </summary>
	void OneEnemyDestroyed(){
		if (totalEnemiesDead<totalInList){
			SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
			wasKilled=true;
			totalEnemiesDead++;
			wasKilled=false;
		}
		if (totalEnemiesDead==totalInList){
			totalEnemiesDead=99999;
		}
	}
	
	public override void SetEnemyPosition (){
		// RestartEnemy runs first so the children are restored and reattached before the body is
		// positioned.
		RestartEnemy();
		base.SetEnemyPosition ();
		nextShot=0;
		tr.localPosition=Vector3.zero;
		if (animationBigTentacle!=null){
			animationBigTentacle.Play("bigTentacleIdle");
		}
		tr.localRotation=Quaternion.identity;
		renderMesh.gameObject.SetActive(true);
		if (tentacleDestroyedAnimation!=null){
			tentacleDestroyedAnimation.gameObject.SetActive(false);
		}
		// Polls every 0.01 seconds after a 0.02 delay until the body is visible.
		InvokeRepeating("CalculatePositionToActivateEnemy",0.02f,0.01f);
	}
	
	void CalculatePositionToActivateEnemy(){
		Vector3 viewPos=the3DCamera.WorldToViewportPoint(tr.position);
		// viewPos.y below 1 means the body is under the top edge of the viewport.
		if (viewPos.y<1){
			for(int i=0;i<childEnemies.Count;i++){
				childEnemies[i].ActivateEnemy(primaryShoot.bulletManager);
			}
			wasKilled=false;
			isAlive=true;
			CancelInvoke("CalculatePositionToActivateEnemy");
		}
	}
	
	public void ActiveObject(){
		SetEnemyPosition();
	}
	
	/// <summary>
	/// Distances are measured in the XZ plane with y zeroed, and the first living child whose
	/// hitBox is within its radius takes the hit. Example: bullet at (1,5,2) and a child hitBox at
	/// (1.3,0,2.4) give a difference of (-0.3,0,-0.4), sqrMagnitude 0.25, which is below 0.49 for
	/// radius 0.7, so the result is 1. If no child matches, the body's hitBox is tried; the result
	/// is 0 on a miss or when dead.
	/// </summary>
	public override int CheckBulletCollision (Vector3 bulletPos,int hitValue,_BulletTypes bulletType){
		if (isAlive){
			bulletPos.y=0;
			for(int i=0,count=childEnemies.Count;i<count;i++){
				if (childEnemies[i].GetAlive()){
					Vector3 childPosition=new Vector3(childEnemies[i].hitBox.position.x,0,childEnemies[i].hitBox.position.z);
					Vector3 sqrAB=bulletPos-childPosition;
					if (sqrAB.sqrMagnitude<childEnemies[i].GetSqrDetectionRadius()){
						childEnemies[i].EnableHitEffect (hitValue,bulletPos,bulletType);
						return 1;
					}
				}
			}
			
			bulletPos.y=0;
			Vector3 enemyPosition=Vector3.zero;
			enemyPosition=new Vector3(hitBox.position.x,0,hitBox.position.z);
			Vector3 sqrAB2=bulletPos-enemyPosition;
			
			if (sqrAB2.sqrMagnitude<sqrDetectionRadius){
				EnableHitEffect (hitValue,bulletPos,bulletType);
				return 1;
			}
	
		}
		return 0;
	}
	
	/// <summary>
	/// Same test, but it uses the child and body transforms instead of hit boxes and does not check
	/// the body's isAlive; EnableHitEffect still ignores damage when dead.
	/// </summary>
	public override int CheckBulletCollisionNohitBox (Vector3 bulletPos,int hitValue,_BulletTypes bulletType){
		bulletPos.y=0;
		for(int i=0,count=childEnemies.Count;i<count;i++){
			if (childEnemies[i].GetAlive()){
				Vector3 childPosition=new Vector3(childEnemies[i].GetEnemyPosition().x,0,childEnemies[i].GetEnemyPosition().z);
				Vector3 sqrAB=bulletPos-childPosition;
				if (sqrAB.sqrMagnitude<childEnemies[i].GetSqrDetectionRadius()){
					childEnemies[i].EnableHitEffect (hitValue,bulletPos,bulletType);
					return 1;
				}
			}
		}
		
		Vector3 enemyPosition2=new Vector3(tr.position.x,0,tr.position.z);
		Vector3 sqrAB2=bulletPos-enemyPosition2;
		
		if (sqrAB2.sqrMagnitude<sqrDetectionRadius){
			EnableHitEffect (hitValue,bulletPos,bulletType);
			return 1;
		}
		
		
		return 0;
	}
	
	/// <summary>
	/// The x distance between body and player picks a factor that grows with distance; for example,
	/// 10 falls in the ≤11.5 band, giving 0.5. The hitBox x is shifted by (playerY − bodyY) ×
	/// factor, so playerY 5 and bodyY 0 move it 2.5 lower in x. Its y becomes the player's height,
	/// and its z offset depends on the body's viewport x band; viewport x 0.55, for example, gives
	/// z + 0.45.
	/// </summary>
	void RecalculateColliderBounds(ref Vector3 thePos){
		float distance=tr.position.x-thePlayer.GetPlayerPosition().x;
		float offsetValue=0;
		if (distance<=7.5f){
			offsetValue=0.3f;
		}else if (distance<=8.5f){
			offsetValue=0.4f;
		}else if (distance<=11.5f){
			offsetValue=0.50f;
		}else if (distance<=12.5f){
			offsetValue=0.55f;
		}else if (distance<=13.5f){
			offsetValue=0.6f;
		}else if (distance<=14.5f){
			offsetValue=0.65f;
		}else if (distance<=15.5f){
			offsetValue=0.7f;
		}else if (distance<=16.5f){
			offsetValue=0.75f;
		}else if (distance<=18.5f){
			offsetValue=0.8f;
		}else if (distance<=20.5f){
			offsetValue=0.85f;
		}else if (distance<=22.5f){
			offsetValue=0.9f;
		}else if (distance<=25.5f){
			offsetValue=1f;
		}else if (distance<=29.5f){
			offsetValue=1.1f;
		}else if (distance<=31.5f){
			offsetValue=1.15f;
		}else if (distance<=32.5f){
			offsetValue=1.2f;
		}else if (distance<=33.5f){
			offsetValue=1.25f;
		}else if (distance<=35.5f){
			offsetValue=1.27f;
		}else if (distance<=36.5f){
			offsetValue=1.3f;
		}else if (distance<=37.5f){
			offsetValue=1.35f;
		}else if (distance<=38.5f){
			offsetValue=1.4f;
		}else if (distance<=39.5f){
			offsetValue=1.45f;
		}else if (distance>39.5f){
			offsetValue=1.55f;
		}else{
			offsetValue=1.6f;
		}
				
		
		// When viewport x is 0 or below, or falls between bands, no branch matches and the hitBox
		// keeps its last position.
		if (thePos.x>0 && thePos.x<0.3f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z-(thePos.x+0.95f));
		}else if (thePos.x>0.301 && thePos.x<0.5f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z-(thePos.x-0.2f));
		}else if (thePos.x>0.502 && thePos.x<0.61f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+0.45f);
		}else if (thePos.x>0.61 && thePos.x<0.71f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+(thePos.x+0.25f));
		}else if (thePos.x>0.71 && thePos.x<0.75f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+(thePos.x+0.5f));
		}else if (thePos.x>0.75 && thePos.x<0.81f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+(thePos.x+0.6f));
		}else if (thePos.x>0.81 && thePos.x<0.91f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+(thePos.x-0.25f));
		}else if (thePos.x>0.91f){
			hitBox.position=new Vector3(tr.position.x-(((thePlayer.GetPlayerPosition().y-tr.position.y))*offsetValue),thePlayer.GetPlayerPosition().y,tr.position.z+(thePos.x-0.35f));
		}
	}
}
