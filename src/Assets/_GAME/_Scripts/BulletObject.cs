/*
 * Drives one pooled projectile: a plain class that wraps a bullet GameObject and moves it by hand
 * each frame. InitBullet runs first and caches the transform, camera, child visuals and the speed
 * and lifetime to restore later; SetBulletProperties may then swap in stats and a visual from a
 * BulletDefinition. ShootBullet places the bullet and picks a direction for its type, then the
 * owner calls UpdateBullet, or UpdateBulletMissile for homing missiles, every frame. The flight
 * ends through lifetime, leaving the screen or a hit; each ending resets state, parks the object
 * at a far-away position and raises EvntBulletDead with uniqueID so the pool can reuse it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BulletObject {
		public AnimationFrames explosionMissile;
		public int uniqueID;
	
		public float speed = 10.0f;
		public float lifeTime = 1.5f;
		/// <summary>
		/// Snapshots of speed and lifeTime taken in InitBullet; every removal writes them back,
		/// undoing the per-shot speed boost and the countdown.
		/// </summary>
		private float oldSpeed;
		private float oldLifeTime;
		public int damagePerHit = 10;
		public float spreadFactor = 0.5f; // use this for bullet that needed the spread factor, like spray bullets
	
		private Vector3 direction = Vector3.zero;
		
		public _BulletTypes BulletType;
		
		/// <summary>
		/// Gate for all movement methods: true from ShootBullet until a removal, so an idle pooled
		/// bullet is not moved by updates.
		/// </summary>
		private bool startLifeDecreasing;
		/// <summary>
		/// Far-away parking spot for bullets that are not in flight, filled in InitBullet.
		/// </summary>
		private Vector3 outsidePos = Vector3.zero;
	
		private bool isAlive;
		/// <summary>
		/// Value of healthBullet captured in InitBullet, so healthBullet must already be set when
		/// InitBullet runs for removals to restore it.
		/// </summary>
		private float initialBulletHealth;
		public ParticleSystem beingHitParticleSystem;
		private Transform shotPlaneRender;
		private bool deadWithDelay;
		
		private Animation animationComponent;
		
		/// <summary>
		/// Starts true so no search runs; ShootBullet clears it for player missiles to make the
		/// next missile update look for the nearest enemy.
		/// </summary>
		private bool targetFound = true;
		
		/// <summary>
		/// Missile target slots: the MonoBehaviour one holds grouped or ground child enemies, the
		/// BaseEnemy one holds plain list entries; the four found flags say which slot and which
		/// list it came from.
		/// </summary>
		private MonoBehaviour closestEnemyTrackedByMissileGO;
		private BaseEnemy closestEnemyTrackedByMissile;
		
		private bool foundEnemy;
		private bool foundEnemyGO;
		
		private bool foundEnemyGround;
		private bool foundEnemyGroundGO;
		
		private Transform bulletTransform;
		private GameObject bulletGO;
	
		/// <summary>
		/// Tilt about X applied to the shot plane of player bullets instead of turning it to face
		/// the camera.
		/// </summary>
		private Vector3 playerBulletRotation = new Vector3 (55.0f, 0.0f, 0.0f);
		
		public float healthBullet {get; set;}
	
		private Camera the3DCamera;
	
		/// <summary>
		/// Raised with uniqueID by both removal paths, after isAlive is cleared but before the
		/// bullet is moved to outsidePos.
		/// </summary>
		public Action<int> EvntBulletDead;
	
		/// <summary>
		/// Must run once before any other call, since every method uses the cached transform and
		/// camera set here.
		/// </summary>
		public void InitBullet (GameObject theBulletGO) {
			the3DCamera = Camera.main;
	
			outsidePos.x = -3000.0f;
			outsidePos.y = -4000.0f;
			outsidePos.z = -3000.0f;
	
			bulletGO = theBulletGO;
			bulletTransform = theBulletGO.transform;
	
			shotPlaneRender = bulletTransform.Find ("shot");
			
			Transform animatedMesh = bulletTransform.FindChild ("AnimatedMesh");
			
			if (animatedMesh != null) {
				animationComponent = animatedMesh.GetComponent<Animation> ();
				
				if (animationComponent != null) {
					// Slows the mesh animation clip to 35 percent speed for the bullet types that
					// have one.
					animationComponent["Take 001"].speed = 0.35f;
				} 
			}
			
			switch (BulletType) {
			case _BulletTypes._bombWorm:
			case _BulletTypes._greenShip:
			case _BulletTypes._bombBrainBug:
			case _BulletTypes._enemyMiteBullet:
				Transform beingHit = bulletTransform.FindChild ("Hit");
				
				// These four types need a "Hit" child; its particles are stopped so they play only
				// when EnableHitEffect triggers them.
				beingHitParticleSystem = beingHit.GetComponent<ParticleSystem> ();
				
				if (beingHitParticleSystem != null) {
					beingHitParticleSystem.Stop ();	
				}
				break;
			
			default:
				
				break;
			}
	
			initialBulletHealth = healthBullet;
			
			// Clears any prefab rotation so ShootBullet starts from identity.
			bulletTransform.rotation = Quaternion.identity;
			
			oldLifeTime = lifeTime;
			oldSpeed = speed;
		}
		
		/// <summary>
		/// Copies damage, lifetime, speed, spread and type from the definition and swaps the
		/// visual: the old shot transform is unparented and the given one becomes the child,
		/// centred on the bullet.
		/// </summary>
		public void SetBulletProperties (BulletDefinition bulletdefinition, Transform transformBullet) {
	
			damagePerHit = bulletdefinition.damage;
			lifeTime = bulletdefinition.lifetime;
			speed = bulletdefinition.speed;
			spreadFactor = bulletdefinition.spreadFactor;
			BulletType = bulletdefinition.bulletType;
			
			if (shotPlaneRender != null) {
				shotPlaneRender.parent = null;
			}
			
			shotPlaneRender = transformBullet;
			 
			shotPlaneRender.parent = bulletTransform;
			
			shotPlaneRender.localPosition = Vector3.zero;
		}
		
		public bool GetBulletDeadWithDelay () {
			return deadWithDelay;
		}
		
		public Transform ReturnBulletTR () {
			return bulletTransform;
		}
		
		public GameObject ReturnBulletGO () {
			return bulletGO;
		}
		
		public Vector3 ReturnBulletPosition () {
			return bulletTransform.position;
		}
		
		public bool GetBulletAlive () {
			return isAlive;
		}
		
		public void SetBulletAlive (bool alive) {
			isAlive = alive;
		}
		
		/// <summary>
		/// A bullet can be fired only when it is neither alive nor waiting out a delayed death, so
		/// a bullet inside the 0.15 or 0.08 second window is not reused.
		/// </summary>
		public bool isBulletReadyToShoot () {
			if (!isAlive && !deadWithDelay) {
				return true;
			}
	
			return false;
		}
		
		public bool BulletIsDeadWithDelay () {
			return deadWithDelay;
		}
	
		public void UpdateBullet () {
			BulletMovement ();
		}
		
		public void UpdateBulletMissile (ref BetterList<BaseEnemy> enemiesList, ref BetterList<BaseEnemy> groundEnemiesList) {
			BulletMovementMissiles (ref enemiesList, ref groundEnemiesList);
		}
		
		/// <summary>
		/// Subtracts damage and shows hit particles at the bullet's height with the hit's z; for
		/// example, health 30 and damage 10 kill the bullet on the third hit. The isAlive check
		/// stops a second kill of an already removed bullet.
		/// </summary>
		public void EnableHitEffect (float _damage, Vector3 _position, _BulletTypes bulletType) {
			
			healthBullet -= _damage;
			
			if (beingHitParticleSystem != null) {
				Vector3 positionHit = Vector3.zero;
				positionHit.x = beingHitParticleSystem.transform.position.x;
				positionHit.y = (bulletTransform.position.y + 0.1f);
				positionHit.z = _position.z;
				beingHitParticleSystem.transform.position = positionHit;
				beingHitParticleSystem.Play ();
			}
			if (healthBullet <= 0 && isAlive == true) {
				BulletDead (_position);
			}
		}
		
		/// <summary>
		/// Launches the bullet; the per-type switch picks the travel direction and how the visual
		/// faces the camera.
		/// </summary>
		public void ShootBullet (Vector3 _positionToShoot, Quaternion faceRotation, float bulletSpeed) {
			bulletGO.SetActive (true);
			
			bulletTransform.rotation = Quaternion.identity;
			bulletTransform.localRotation = faceRotation;
			bulletTransform.position = _positionToShoot;
			
			// Adds the shooter's speed on top of the base speed; removals set speed back to
			// oldSpeed so the boost does not stack across shots.
			speed += bulletSpeed;
	
			startLifeDecreasing = true;
			isAlive = true;
			deadWithDelay = false;
			
			float spreadPosition = 0;
	
			switch (BulletType) {
			case _BulletTypes._enemyBullet:
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				shotPlaneRender.LookAt (Camera.main.transform);
				break;
			
			case _BulletTypes._enemyGroundBullet:
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				shotPlaneRender.LookAt (Camera.main.transform);
				break;
				
			// Player missiles clear all target flags so the first missile update searches for a
			// target; they start along the right axis until a target is tracked.
			case _BulletTypes._missileBullet:
				foundEnemy = false;
				foundEnemyGO = false;
				targetFound = false;
				
				foundEnemyGround = false;
				foundEnemyGroundGO = false;
				
				direction.x = bulletTransform.right.x;
				direction.y = bulletTransform.right.y;
				direction.z = bulletTransform.right.z;
				break;
			
			// This direction is not used afterwards, because the _missileEnemy movement moves
			// along transform.forward.
			case _BulletTypes._missileEnemy:
				direction.x = bulletTransform.right.x;
				direction.y = bulletTransform.right.y;
				direction.z = bulletTransform.right.z;
				break;
			
			case _BulletTypes._machineGun:
				direction.x = bulletTransform.forward.x;
				// Zeroing y keeps player shots in the horizontal plane whatever the pitch of
				// faceRotation.
				direction.y = 0.0f;
				direction.z = bulletTransform.forward.z;
				
				shotPlaneRender.localEulerAngles = playerBulletRotation;
				break;
			
			case _BulletTypes._3wayPlayer:
			case _BulletTypes._3wayPlayer1:
				direction.x = bulletTransform.forward.x;
				direction.y = 0.0f;
				direction.z = bulletTransform.forward.z;
				
				shotPlaneRender.localEulerAngles = playerBulletRotation;
				break;
				
			case _BulletTypes._3wayBulletSpray:
			case _BulletTypes._3wayBulletTurretSpray:
				
				// The one random offset goes into both x and z and the vector is not normalized,
				// so the spread also changes speed: forward (0,0,1) with offset 0.3 gives
				// (0.3,0,1.3), about 1.33 times as fast.
				spreadPosition = UnityEngine.Random.Range (-spreadFactor, spreadFactor);
				
				direction.x = bulletTransform.forward.x + spreadPosition;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z + spreadPosition;
				shotPlaneRender.LookAt (Camera.main.transform);
				break;
				
			case _BulletTypes._bombWorm:
			case _BulletTypes._bombBrainBug:
				
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				
				// The integer overload returns whole degrees from 0 to 69; the same angle turns
				// the bomb mesh about Y and Z.
				float rotationBombY = UnityEngine.Random.Range (0, 70);
			
				animationComponent.transform.localRotation = Quaternion.Euler (new Vector3 (0,rotationBombY,rotationBombY));
				
				animationComponent.Play ();
				break;
			
			case _BulletTypes._greenShip:
			
				spreadPosition = UnityEngine.Random.Range (-spreadFactor, spreadFactor);
			
				
				direction.x = bulletTransform.forward.x + spreadPosition;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z + spreadPosition;
			
				break;
				
			case _BulletTypes._enemyMiteBullet:
			
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				
				break;
				
			case _BulletTypes._acidEnemy:
			case _BulletTypes._acidEnemy2:
				
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				
				break;
			default:
				
				direction.x = bulletTransform.forward.x;
				direction.y = bulletTransform.forward.y;
				direction.z = bulletTransform.forward.z;
				shotPlaneRender.LookAt (Camera.main.transform);
				break;
			}
		}
		
		/// <summary>
		/// Per-frame motion for non-homing bullets; each type chooses whether to count lifeTime
		/// down, and the shared check at the end removes the bullet once lifeTime drops below zero.
		/// </summary>
		private void BulletMovement () {
			if (startLifeDecreasing) {
				
				switch (BulletType) {
				case _BulletTypes._bombWorm:
					if (speed > 0) {
						bulletTransform.position += direction*speed*Time.deltaTime;
						// The worm bomb slows by 0.9 units per second until it stops, clamped at
						// zero; lifeTime is not decremented in this case.
						speed -= (0.9f * Time.deltaTime);
						if (speed < 0) {
							speed = 0;
						}
					}
					break;
					
				case _BulletTypes._bombBrainBug:
					
					if (speed > 0) {
						bulletTransform.position += direction*speed*Time.deltaTime;
						// The brain bug bomb slows more gently, 0.3 per second, and also ages, so
						// it ends by timeout and gets the explosion in RemoveBulletAfterTimer.
						speed -= (0.3f * Time.deltaTime);
						if (speed < 0) {
							speed = 0;
						}
					}
					
					lifeTime -= Time.deltaTime;
					break;
					
				case _BulletTypes._3wayPlayer:
				case _BulletTypes._3wayPlayer1:
				case _BulletTypes._machineGun:
					
					bulletTransform.position += direction*speed*Time.deltaTime;
					
					Vector3 viewportPosition = the3DCamera.WorldToViewportPoint (bulletTransform.position);
					
					// Player shots are removed once past the top of the view; viewport y of 1.1 is
					// ten percent of the screen height above the top edge. They do not count
					// lifeTime down here.
					if (viewportPosition.y >= 1.1f) {
						RemoveBulletAfterTimer ();
					}
	
					break;
				
				case _BulletTypes._missileEnemy:
					
					lifeTime -= Time.deltaTime;
					
					// Enemy missiles fly along their current forward axis, not along the stored
					// direction.
					bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
	
					break;
				
				case _BulletTypes._showerBulletHell:
				case _BulletTypes._3wayBulletBoss:
				case _BulletTypes._greenShip:
				case _BulletTypes._3wayManta:
				case _BulletTypes._enemyBoss1Bullet:
				case _BulletTypes._enemyMiteBullet:
					bulletTransform.position += direction*speed*Time.deltaTime;
					lifeTime -= Time.deltaTime;
	
					break;
				default:
					if (shotPlaneRender != null) {
						// Pulses the visual: PingPong gives 0 to 0.62, so x and y scale swing
						// between 0.7 and 1.32 and z between 0 and about 0.43.
						shotPlaneRender.localScale = new Vector3 ((0.7f + Mathf.PingPong (Time.time*2.1f, 0.62f)), (0.7f + Mathf.PingPong (Time.time*2.1f, 0.62f)), (0.7f * (Mathf.PingPong (Time.time*2.1f, 0.62f))));
					}
					bulletTransform.position += direction*speed*Time.deltaTime;
					lifeTime -= Time.deltaTime;
					break;
				}
	
				if (lifeTime < 0) {
					RemoveBulletAfterTimer ();
				}
			}
		}
	
		/// <summary>
		/// Homing toward the player: while the player lives the rotation eases toward the player at
		/// 4.5 times deltaTime per frame; the bullet goes when it leaves the viewport box or times
		/// out.
		/// </summary>
		private void BulletMovementEnemyMissiles () {
			
			if (startLifeDecreasing) {
				
				targetFound = true;
				lifeTime -= Time.deltaTime;
				
				if (!RootGameManager.instance.thePlayer.GetPlayerDead ()) {
					
					bulletTransform.rotation = Quaternion.Lerp (bulletTransform.rotation, Quaternion.LookRotation ((RootGameManager.instance.thePlayer.GetPlayerPosition () - bulletTransform.position)), 4.5f * Time.deltaTime);
					
					bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
				}
				else {
					foundEnemy = false;
					targetFound = false;
					bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
				}
				
				Vector3 viewportPosition = the3DCamera.WorldToViewportPoint (bulletTransform.position);
				
				if (viewportPosition.y >= 0.99f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.x > 1.15f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.x < -0.15f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.y < 0.01f) {
					RemoveBulletAfterTimer ();
				}
				
				if (lifeTime < 0) {
					RemoveBulletAfterTimer ();
				}
			}
		}
	
		/// <summary>
		/// Player missile homing. While no target is held it scans ground then air enemies every
		/// frame for the smallest squared distance, then steers toward the chosen one until it
		/// dies, which restarts the search.
		/// </summary>
		private void BulletMovementMissiles (ref BetterList<BaseEnemy> enemiesList, ref BetterList<BaseEnemy> groundEnemiesList) {
			
			if (startLifeDecreasing) {
				if (!targetFound) {
					
					// One running minimum is shared by both lists, so an air enemy replaces a
					// ground pick only when it is closer.
					float oldDistance = float.PositiveInfinity;
					
					if (groundEnemiesList != null) {
						for (int i = 0; i < groundEnemiesList.size; i++) {
							
							// Ground parents are skipped themselves; only their living children
							// are candidates, and plain ground enemies count only when alive and
							// not a boss.
							if (groundEnemiesList[i] is IGroundEnemyParent) {
								List<MonoBehaviour> allChilds = (groundEnemiesList[i] as IGroundEnemyParent).ReturnChildList ();
								
								for (int j = 0; j < allChilds.Count; j++) {
									if ((allChilds[j] as IGroundEnemy).GetIsAlive ()) {
										float distance = (bulletTransform.position - (allChilds[j] as IGroundEnemy).GetPosition ()).sqrMagnitude;
										
										if (distance < oldDistance) {
											oldDistance = distance;
											closestEnemyTrackedByMissileGO = allChilds[j] as MonoBehaviour;
											foundEnemyGroundGO = true;
										}
									}
								}
							} 
							else if (groundEnemiesList[i].GetEnemyAlive () == true && !groundEnemiesList[i].GetIsBoss ()) {
								float distance = (bulletTransform.position - groundEnemiesList[i].GetEnemyPosition ()).sqrMagnitude;
								
								if (distance < oldDistance) {
									oldDistance = distance;
									closestEnemyTrackedByMissile = groundEnemiesList[i];
									foundEnemyGround = true;
								}	
							}
						}
					}
					
					if (enemiesList != null) {
						for (int i = 0; i < enemiesList.size; i++) {
							
							EnemiesInGroup enemyGroup = 
							enemiesList[i] as EnemiesInGroup;
							
							// Enemy groups are broken into their living children, whose
							// MonoBehaviour is kept in the GO slot; other entries are used
							// directly.
							if (enemyGroup != null) {
								
								for (int j = 0; j < enemyGroup.childEnemies.size; j++) {
									
									if (enemyGroup.childEnemies[j].GetAlive ()) {
										
										float distance = (bulletTransform.position - enemyGroup.childEnemies[j].GetEnemyPosition ()).sqrMagnitude;
										
										if (distance < oldDistance) {
											oldDistance = distance;
											closestEnemyTrackedByMissileGO = enemyGroup.childEnemies[j].GetComponent<MonoBehaviour> ();
											foundEnemyGO = true;
											
										}
									}
								}
							}
							else {
								if (enemiesList[i].GetEnemyAlive ()) {
									
									float distance = (bulletTransform.position - enemiesList[i].GetEnemyPosition ()).sqrMagnitude;
									
									if (distance < oldDistance) {
										oldDistance = distance;
										closestEnemyTrackedByMissile = enemiesList[i];
										foundEnemy = true;
									}
								}
							}
						}
					}
				}
				
				
				// Air targets are handled before ground ones. When a target dies its flag and
				// targetFound are cleared, so the bullet flies straight this frame and searches
				// again on the next.
				if (foundEnemy || foundEnemyGO) {
					
					targetFound = true;
					lifeTime -= Time.deltaTime;
					
					if (foundEnemyGO) {
						if (closestEnemyTrackedByMissileGO.GetComponent<EnemyGroupped> ().GetAlive ()) {
							
							bulletTransform.rotation = Quaternion.Lerp (bulletTransform.rotation, Quaternion.LookRotation ((closestEnemyTrackedByMissileGO.GetComponent<EnemyGroupped> ().GetEnemyPosition () - bulletTransform.position)), 4.5f * Time.deltaTime);
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;						
						}
						else {
							foundEnemyGO = false;
							targetFound = false;
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
						}
					}
					else {
						if (closestEnemyTrackedByMissile.GetEnemyAlive ()) {
							bulletTransform.rotation = Quaternion.Lerp (bulletTransform.rotation, Quaternion.LookRotation ((closestEnemyTrackedByMissile.GetEnemyPosition () - bulletTransform.position)), 4.5f * Time.deltaTime);
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;	
						}
						else {
							foundEnemy = false;
							targetFound = false;
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
						}
					}
				}
				else if (foundEnemyGround || foundEnemyGroundGO) {
					targetFound = true;
					lifeTime -= Time.deltaTime;
					
					if (foundEnemyGroundGO) {
						if (closestEnemyTrackedByMissileGO is IGroundEnemy) {
							if ((closestEnemyTrackedByMissileGO as IGroundEnemy).GetIsAlive ()) {
							
								bulletTransform.rotation = Quaternion.Lerp (bulletTransform.rotation, Quaternion.LookRotation (((closestEnemyTrackedByMissileGO as IGroundEnemy).GetPosition () - bulletTransform.position)), 4.5f * Time.deltaTime);
								bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;						
							}
							else {
								foundEnemyGroundGO = false;
								targetFound = false;
								bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
							}
						}
					}
					else {
						if (closestEnemyTrackedByMissile.GetEnemyAlive ()) {
							bulletTransform.rotation = Quaternion.Lerp (bulletTransform.rotation, Quaternion.LookRotation ((closestEnemyTrackedByMissile.GetEnemyPosition () - bulletTransform.position)), 4.5f * Time.deltaTime);
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;	
						}
						else {
							foundEnemyGround = false;
							targetFound = false;
							bulletTransform.position += bulletTransform.forward*speed*Time.deltaTime;
						}
					}
				}
				else {
					direction.x = bulletTransform.forward.x;
					direction.y = 0.0f;
					direction.z = bulletTransform.forward.z;
					bulletTransform.position += direction*speed*Time.deltaTime;
					
					lifeTime -= Time.deltaTime;
				}
				
				// Off-screen box: removed when viewport y is not between 0.01 and 0.99 or x is
				// outside -0.15 to 1.15; for example, x of 1.2 removes it.
				Vector3 viewportPosition = the3DCamera.WorldToViewportPoint (bulletTransform.position);
				
				if (viewportPosition.y >= 0.99f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.x > 1.15f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.x < -0.15f) {
					RemoveBulletAfterTimer ();
				}
				else if (viewportPosition.y < 0.01f) {
					RemoveBulletAfterTimer ();
				}
				
				if (lifeTime < 0) {
					RemoveBulletAfterTimer ();
				}
			}
		}
		
		/// <summary>
		/// Removal for timeouts and leaving the screen; it matches RemoveBulletDead apart from an
		/// explosion and sound for enemy missiles and brain bug bombs.
		/// </summary>
		private void RemoveBulletAfterTimer () {
			
			deadWithDelay = false;
			
			startLifeDecreasing = false;
			lifeTime = oldLifeTime;
			
			isAlive = false;
			
			if (EvntBulletDead != null) {
				EvntBulletDead (uniqueID);
			}
			
			switch (BulletType) {
			case _BulletTypes._missileEnemy:
			case _BulletTypes._bombBrainBug:
				
				Vector3 viewportPosition = the3DCamera.WorldToViewportPoint (bulletTransform.position);
				
				// The explosion plays only if the bullet is still inside the inner view, from 0.01
				// to 0.99 on both axes, so bullets that leave the screen vanish without one.
				if (viewportPosition.y < 0.99f && viewportPosition.y > 0.01f && viewportPosition.x > 0.01f && viewportPosition.x < 0.99f) {
					ExplosionsManager.instance.EnableExplosion(_typeExplosion.ExplosionSpritesNoText, 0.9f, bulletTransform.position, bulletTransform.position, RootGameManager.instance.defaultSpeedForStaticObjects, false);
					SoundManager.instance.PlaySound(SoundsGame.instance.soundExplosionEnemyBoss);
				}
				break;
			}
			
			speed = oldSpeed;
		
			healthBullet = initialBulletHealth;
			
			if (shotPlaneRender != null) {
				shotPlaneRender.localScale = Vector3.one;
			}
			
			targetFound = true;
			
			foundEnemy = false;
			closestEnemyTrackedByMissile = null;
			closestEnemyTrackedByMissileGO = null;
			
			// Parking at outsidePos with identity rotation keeps the idle pooled bullet out of
			// sight while it stays active.
			bulletTransform.position = outsidePos;
			bulletTransform.rotation = Quaternion.identity;
		}
		
		/// <summary>
		/// Removal after a hit: restores the InitBullet snapshots and health, resets the visual
		/// scale and missile target, raises EvntBulletDead and parks the bullet.
		/// </summary>
		private void RemoveBulletDead () {
			
			deadWithDelay = false;
			
			startLifeDecreasing = false;
			lifeTime = oldLifeTime;
			
			isAlive = false;
			
			if (EvntBulletDead != null) {
				EvntBulletDead (uniqueID);
			}
			
			speed = oldSpeed;
		
			healthBullet = initialBulletHealth;
			
			if (shotPlaneRender != null) {
				shotPlaneRender.localScale = Vector3.one;
			}
			
			targetFound = true;
			
			foundEnemy = false;
			closestEnemyTrackedByMissile = null;
			closestEnemyTrackedByMissileGO = null;
			
			bulletTransform.position = outsidePos;
			bulletTransform.rotation = Quaternion.identity;
		}
		
		
		/// <summary>
		/// Immediate kill: the hit effect plays at the hit point, then the bullet is reset in the
		/// same call.
		/// </summary>
		public void BulletDead (Vector3 thehitpoint) {
			
	
			TakeActionForBullet (thehitpoint);
			
			RemoveBulletDead ();
		}
		
		/// <summary>
		/// Delayed kill: the effect plays now and the reset runs 0.15 seconds later; the
		/// deadWithDelay guard starts only one timer however many hits arrive in that window.
		/// </summary>
		public void BulletDeadDelayed (Vector3 thehitpoint) {
			
			if (!deadWithDelay) {
				deadWithDelay = true;
				TimerManager.StartTimer (0.15f, RemoveBulletDead);
				TakeActionForBullet (thehitpoint);
			}
		}
		
		/// <summary>
		/// Same as BulletDeadDelayed with a 0.08 second delay.
		/// </summary>
		public void BulletDeadDelayedShort (Vector3 thehitpoint) {
			
			if (!deadWithDelay) {
				deadWithDelay = true;
				TimerManager.StartTimer (0.08f, RemoveBulletDead);
				TakeActionForBullet (thehitpoint);
			}
		}
				
		/// <summary>
		/// Only the four enemy bomb and ship types get the explosion and death sound; for every
		/// other type a hit has no effect here.
		/// </summary>
		private void TakeActionForBullet (Vector3 thehitpoint) {
			switch (BulletType) {
			case _BulletTypes._bombWorm:
			case _BulletTypes._greenShip:
			case _BulletTypes._bombBrainBug:
			case _BulletTypes._enemyMiteBullet:
				
				if (animationComponent != null) {
					animationComponent.Stop ();
				}
				
				ExplosionsManager.instance.EnableExplosion(_typeExplosion.ExplosionSpritesNoText, 0.9f, thehitpoint, thehitpoint, RootGameManager.instance.defaultSpeedForStaticObjects, false);
				SoundManager.instance.PlaySound(SoundsGame.instance.soundEnemyDead);
				break;
			}
		}
		
		/// <summary>
		/// Silent kill: resets and parks the bullet without any explosion or sound.
		/// </summary>
		public void BulletDead () {
			
			RemoveBulletDead ();
		}
}
