/*
 * Runs a reusable explosion effect that survives scene loads and waits disabled and off-screen
 * until EnableDeathEffect places it. EnableDeathEffect shows sprite-sheet or particle visuals
 * according to typeExplosion and schedules RemoveExplosion through TimerManager. While the effect
 * is active, its owner must call UpdateExplosion every frame to advance the sprite animation and
 * move the object. GetActive reports whether the effect is currently in use.
 */
using UnityEngine;

public class ExplosionEffect : MonoBehaviour {
	
	public  _typeExplosion typeExplosion;
	
	public GameObject particlesExplosionEffect;
	public ParticleSystem boomEffectParticleSystem;
	public GameObject deathAnimationGO;
	public int uvAnimTileX = 4;
	public int uvAnimTileY = 1;
	public float framesPerSecond = 5.0f;
	public bool stopAtEnd;
	
	private AnimationSpriteSheets deathAnimationExplosion;
	private Vector3 movementDirection = Vector3.zero;
	private float movementSpeed;
	
	/// <summary>
	/// Parking spot far from the playfield, used whenever the effect is idle.
	/// </summary>
	private Vector3 outsideScreenPosition = new Vector3 (-3000.0f, -3000.0f, -4000.0f);
	
	private bool deathActive;
	private bool followDirection;
	private Transform thisTransform;
	private GameObject thisGO;
	
	private void Awake () {
		thisTransform = transform;
		thisGO = gameObject;
		DontDestroyOnLoad (thisGO);
	}
	
	private void Start () {
		deathActive = false;
		
		
		if (particlesExplosionEffect != null) {
			particlesExplosionEffect.SetActive (false);
		}
		// Detached so that no former parent moves its world position.
		thisTransform.parent = null; 
		thisTransform.position = outsideScreenPosition;
		
		
		if (boomEffectParticleSystem != null) {
			boomEffectParticleSystem.Stop ();
		}
		
		thisGO.SetActive (false);
		
	}
	
	private void OnDestroy () {
	
		particlesExplosionEffect = null;
	
		if (deathAnimationExplosion != null) {
			deathAnimationExplosion.DestroyAnimation ();
			deathAnimationExplosion = null;
		}
		boomEffectParticleSystem = null;

	}
	
	public bool GetActive () {
		return deathActive;
	}
	
	public void EnableDeathEffect (float explosionTime, Vector3 newPosition, Vector3 directionPosition, float newSpeed, bool followTheDirection) {
		movementSpeed = newSpeed;
		
		followDirection = followTheDirection;
		
		thisTransform.position = newPosition;
		
			// The direction is recomputed only when the spawn position is nonzero; at the origin,
			// the previous direction is kept. It points from directionPosition toward newPosition,
			// so (2,0,0) minus (0,0,0) normalizes to (1,0,0).
			if (newPosition != Vector3.zero) {
				movementDirection = newPosition - directionPosition;
			}
		
		movementDirection.Normalize ();
		
		thisGO.SetActive (true);
		
		deathActive = true;
		
		switch (typeExplosion) {
		case _typeExplosion.ExplosionSpritesNoText:
			// The sprite animation is built on first use and reused afterwards; later enables only
			// reset it to its first frame.
			if (deathAnimationExplosion == null) {
				deathAnimationExplosion = new AnimationSpriteSheets ();
				deathAnimationExplosion.InitAnimation (deathAnimationGO, deathAnimationGO.renderer, uvAnimTileX, uvAnimTileY, framesPerSecond, stopAtEnd);
			}
			
			if (deathAnimationGO != null) {
				deathAnimationExplosion.ResetAnimation ();
			}
			break;
		case _typeExplosion.ExplosionSprites:
			
			if (deathAnimationExplosion == null) {
				deathAnimationExplosion = new AnimationSpriteSheets ();
				deathAnimationExplosion.InitAnimation (deathAnimationGO, deathAnimationGO.renderer, uvAnimTileX, uvAnimTileY, framesPerSecond, stopAtEnd);
			}
			
			if (deathAnimationGO != null) {
				deathAnimationExplosion.ResetAnimation ();
			}
			
			if (boomEffectParticleSystem != null) {
				boomEffectParticleSystem.enableEmission = true;
			}
			break;
		case _typeExplosion.ParticlesAcid:
			
			if (particlesExplosionEffect != null) {
				particlesExplosionEffect.SetActive (true);
			}
			break;
		case _typeExplosion.ParticlesAcidWithText:
			
			if (particlesExplosionEffect != null) {
				particlesExplosionEffect.SetActive (true);
			}

			if (boomEffectParticleSystem != null) {
				boomEffectParticleSystem.enableEmission = true;
			}
			break;
			
		}
		
		// After explosionTime seconds, the timer calls RemoveExplosion to hide the effect and park
		// it again.
		TimerManager.StartTimer (explosionTime, RemoveExplosion);
		
	}
	
	/// <summary>
	/// Undoes EnableDeathEffect: it stops emission, hides the particles and the object, moves it
	/// off-screen and clears the flag read by GetActive.
	/// </summary>
	public void RemoveExplosion () {
	
		if (boomEffectParticleSystem != null) {
			boomEffectParticleSystem.enableEmission = false;
		}
		
		if (particlesExplosionEffect != null) {
			particlesExplosionEffect.SetActive (false);
		}
		
		thisGO.SetActive (false);
		
		thisTransform.position = outsideScreenPosition;
		
		deathActive = false;
	}
	
	/// <summary>
	/// This is not a Unity message, so it must be driven externally. The particle types skip the
	/// animation step and only move.
	/// </summary>
	public void UpdateExplosion () {
		if (deathActive) {
			switch (typeExplosion) {
			case _typeExplosion.ExplosionSpritesNoText:
				if (deathAnimationGO != null) {
					deathAnimationExplosion.UpdateAnimation ();
				}
				break;
			case _typeExplosion.ExplosionSprites:
				if (deathAnimationGO != null) {
					deathAnimationExplosion.UpdateAnimation ();
				}
				break;
			}
			
			if (followDirection) {
				// The effect moves against movementDirection, back toward directionPosition, at
				// half of movementSpeed; a speed of 4 covers 2 units per second.
				thisTransform.position -= movementDirection * movementSpeed*0.5f * Time.deltaTime;
			}
			else {
				// Without followDirection, the effect drifts along its own local forward axis,
				// also at half speed.
				Vector3 movdir = thisTransform.TransformDirection (Vector3.forward);
				movdir *= movementSpeed*0.5f;
				movdir *= Time.deltaTime;
				thisTransform.position += movdir;
				
			}
			
			
		}
	}
	

}
