using UnityEngine;

public class TurretBossChilds : MonoBehaviour {
	public delegate void EvntEnemyDead();				// Create a delegate for return to Turret boss a notification when this enemy machine gun child is dead.
	public EvntEnemyDead E_EvntEnemyDead;				// The notification called when this child is dead.

	public _typeExplosion explosionType = _typeExplosion.ExplosionSprites;		// Determines the effect we spawn when this object dies.
	public float timeToDisableExplosion = 0.8f;			// Time until we disable this particle effect.

	public Transform renderMesh;						// The parent mesh of all the childs of this enemy.

	public Color colorhits = new Color(1.0f, 0.0f, 0.0f, 1.0f);	// The color of the enemy when is hit by a bullet, with this is more sensitive on the render enemy.
	public float hitTime = 0.08f;						// Time for the first hit effect.
	public Renderer hitPartRenderer;					// The parts of the enemy that will apply the color of the hit.
	public Transform hitBox;							// The enemy hitbox transform, which will calculate the hit of the weapons in this enemy.
	
	MaterialPropertyBlock materialProperty = new MaterialPropertyBlock();		// The block to set the color into the material of the enemy when is hit.
	MaterialPropertyBlock materialPropertyWhite = new MaterialPropertyBlock();	// The block to set the color into the material of the enemy when is not hit.
	bool hasBeenHit;									// True if the object has been hit.
	
	Transform thisTR;									// The transform cached of this enemy.
	Health healthEnemy;									// The health script of this enemy.
	bool isAlive;										// True when the enemy is active.
	Vector3 initialPosition;							// Initial position of this enemy.
	Vector3 initialPositionOnParent;					// The initial position of this enemy on the parent enemy which is attached.
	Camera the3DCamera;									// The current camera in the game.
	PlayerManager thePlayer;							// The player script.
	int tagID;											// The ID to set on the material block and set on the shader material, for get the correct hit color.

	// For set the delegate ( notification and call this function UP to the parent object ).
	public void setDelegateDead ( EvntEnemyDead newcallback ) 
	{
		E_EvntEnemyDead = newcallback;
	}
	
	// The current hitbox position of the enemy.
	public Vector3 GetEnemyPosition ()
	{
		// Return the hit point position.
		return hitBox.position;
	}
	
	// The enemy is alive and active.
	public bool GetAlive ()
	{
		// Return if this object is alive or not.
		return isAlive;
	}

	void Awake ()
	{
		// Cache the transform of this object.
		thisTR = transform;

		healthEnemy = GetComponent<Health> ();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Assign the color of the hits with the findID of the shader, to avoid mistakes.
		tagID = Shader.PropertyToID ( "_Color" );
		materialProperty.AddColor ( tagID, colorhits );
		// Also add the color white to the other material block, used to reset the color of the hits.
		materialPropertyWhite.AddColor ( tagID, Color.white );

		thePlayer = RootGameManager.instance.thePlayer;
		the3DCamera = Camera.main;
		
		// Assign the function on the delegate of the health component.
		healthEnemy.setDelegateNoHealth ( ( EnemyIsDead ) );

		// Cache the initial position of the child of the turret.
		initialPositionOnParent = thisTR.localPosition;
	}

	// When this frame is destroyed, assign all references to null.
	void OnDestroy ()
	{
		// Destroy all references.
		materialProperty = null;
		materialPropertyWhite = null;
		healthEnemy.setDelegateNoHealth( null );
		healthEnemy = null;
	}

	// The "Remove health" function.
	void RemoveHealth ( int _valueHit )
	{
		// Extract the hitpoints of the enemy.
		if ( healthEnemy != null )
			healthEnemy.RemoveHealth ( _valueHit );
	}

	// If the health component no have health point for this enemy, then activate the "No health" function.
	public void EnemyIsDead ()
	{
		// Send the function that the enemy is dead.
		EnableDeathEffect ();

		// Let the turret mother enemy know that this turret has been destroyed.
		if ( E_EvntEnemyDead != null )
			E_EvntEnemyDead ();
		
		// Restore the original position of this enemy and also restore their properties ( life, hit value ).
		TimerManager.StartTimer ( 0.1f, ( RemoveDeadEnemyFromScreen ) );
	}
	
	void RemoveDeadEnemyFromScreen ()
	{
		isAlive = false;
		thisTR.position = new Vector3 ( -3000, -3000, -3000 );
	}

	// Restart all the needed variables for restart all the enemies and have them in their default status.
	public void RestoreEnemyForNextWave ()
	{
		// If we have a healthEnemy component, restore the health.
		if ( healthEnemy != null )
			healthEnemy.RestoreHealth();

		// Move the enemy outside of screen, clear the hit point set and disable this object.
		isAlive = false;
		hasBeenHit = false;
		thisTR.localPosition = initialPositionOnParent;
	}

	public void ActivateEnemy ()
	{
		thisTR.localPosition = initialPositionOnParent;
		isAlive = true;
	}
	
	// When we receive harm ( value ).
	public void EnableHitEffect ( int _value )
	{
		// If the enemy is active and the shield has been destroyed.
		if ( isAlive ) {
			// Remove the hitpoints of the enemy turret child.
			RemoveHealth ( _value );
		}
	}
	
	// Call the new function with more parameters.
	public void EnableHitEffect ( int _valueHit, Vector3 hitPoint, _BulletTypes bulletType )
	{
		// If the enemy is active and the shield has been destroyed ( the original external piece, which will be the destructible piece ).
		if ( isAlive ) {
			// Remove the hitpoints.
			RemoveHealth ( _valueHit );
			
			// If exists a health component in this child ( the machine gun of the turret or his own shields ) and the health is equal or less than 0, then this enemy is dead.
			if ( healthEnemy.GetHealth() <= 0 ) {
				// Play the sound of dead.
				SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitOrganic2 );
			} else {
				// Play the sound of hit and the particles of the effect of hit.
				if ( bulletType == _BulletTypes._missileBullet ) {
					// Play the sound of a big rocket dig.
					SoundManager.instance.PlaySound ( SoundsGame.instance.soundExplosionPlayerMissile );
					
					// Make a small hole on the surface with the hit.
					ExplosionsManager.instance.EnableExplosion ( explosionType, timeToDisableExplosion, renderMesh.position, Vector3.zero, 0.5f, true );
				}
				
				// Hit colors.
				if ( !hasBeenHit ) {
					// Assign the color of the hit elements.
					hasBeenHit = true;
					hitPartRenderer.SetPropertyBlock ( materialProperty );
					// After some seconds, restore the original color.
					TimerManager.StartTimer ( hitTime, ( ResetHitColor ) );
					
					// Play sound
					SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyHitMetallic );
				}
			}
		}
	}
	
	// Reset the hited colors.
	void ResetHitColor ()
	{
		// Set to false the hit state.
		hasBeenHit = false;
		
		// Reset the material color of the hit parts.
		hitPartRenderer.SetPropertyBlock ( materialPropertyWhite );
	}

	// Fx of when this alien is destroyed.
	void EnableDeathEffect ()
	{
		// Active the explosion prefab.
		ExplosionsManager.instance.EnableExplosion ( explosionType, timeToDisableExplosion, renderMesh.position, Vector3.zero, 0.5f, true );
		// Play sound of the enemy being killed.
		SoundManager.instance.PlaySound ( SoundsGame.instance.soundEnemyDead );
	}

	// Restore the position of this enemy with the camera movement.
	void Update ()
	{
		// Check if this object is alive for update their position.
		if ( isAlive ) {
			// Cache the position of this enemy in the screen.
			Vector3 thePos = the3DCamera.WorldToViewportPoint ( renderMesh.position );
			// Recalculate the colliders of this enemy when the camera move or rotate.
			RecalculateColliderBounds ( ref thePos );
		}
	}
	
	// When the camera rotates, the boss enemy hitbox position and angle also need to rotate.
	void RecalculateColliderBounds ( ref Vector3 thePos ) {
		// Calculate the x distance of the enemy from the player.
		float distance = renderMesh.position.x - thePlayer.GetPlayerPosition ().x;
		// The distance with the parallaxing effect when the camera moves.
		float parallax = 0.0f;
		
		// Calculate the parallax collision of the machine gun with two machine guns.
		if ( distance <= 11.5f ) {
			parallax = 0.8f;
		} else if ( distance <= 16.5f ) {
			parallax = 0.9f;
		} else if ( distance <= 22.5f ) {
			parallax = 1.0f;
		} else if ( distance <= 25.5f ) {
			parallax = 1.1f;
		} else {
			parallax = 1.2f;
		}

		// Calculate position dependf of the viewport point ( the hitbox has a cylinder shape, and need a rotation from the camera, and it depends of the viewport value ).
		if ( thePos.x > 0.0f && thePos.x < 0.3f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z - ( thePos.x + 0.3f ) );
		} else if ( thePos.x > 0.3f && thePos.x < 0.5f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z - ( thePos.x ) );
		} else if ( thePos.x > 0.502f && thePos.x < 0.61f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z );
		} else if ( thePos.x > 0.61f && thePos.x < 0.81f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z + ( thePos.x - 0.1f ) );
		} else if ( thePos.x > 0.81f && thePos.x < 0.91f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z + ( thePos.x - 0.25f ) );
		} else if ( thePos.x > 0.91f ) {
			hitBox.position = new Vector3 ( renderMesh.position.x - ( thePlayer.GetPlayerPosition().y - renderMesh.position.y ) * parallax, 0.0f, renderMesh.position.z + ( thePos.x - 0.3f ) );
		}
	}
}
