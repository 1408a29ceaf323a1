/*
 * Pools explosion effects so they are created once and reused. InitManager instantiates a fixed
 * set of prefab instances and parks them at one distant position. EnableExplosion hands the first
 * idle effect of the requested type a position, direction, speed and duration.
 * UpdateExplosionsManager ticks only the active effects. The static instance marks the pool as
 * filled, so a second InitManager call does not spawn again. DestroyManager clears that marker but
 * leaves the list and the objects as they are.
 */
using System.Collections.Generic;

/// <summary>
/// Explosions manager.
/// </summary>
using UnityEngine;

public class ExplosionsManager
{
	public List<ExplosionEffect> explosionsList = new List<ExplosionEffect>();
	/// <summary>
	/// Pool sizes per prefab are 30 with text, 30 without, 7 acid with text and 7 acid without,
	/// which makes 74 effects in total.
	/// </summary>
	private int numberOfExplosions = 30;
	private int numberOfExplosionsAcid = 7;
	
	private int numberOfExplosionsNoText = 30;
	private int numberOfExplosionsAcidNoText = 7;
	
	public static ExplosionsManager instance = null;
	
	/// <summary>
	/// Inits the manager.
	/// </summary>
	public void InitManager()
	{
		// Only the first InitManager call while instance is null fills the pool; later calls leave
		// the list untouched.
		if(instance == null)
		{
			instance = this;
            for (int i = 0; i < numberOfExplosions; i++)
            {
                // Every pooled effect is created at the same fixed distant position;
                // EnableExplosion later passes it the position to use.
                GameObject explosionGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/ExplosionEffects/ExplosionSprites"), new Vector3(9000, -5000, 3000), Quaternion.identity);
                explosionsList.Add(explosionGO.GetComponent<ExplosionEffect>());
            }
            for (int i = 0; i < numberOfExplosionsNoText; i++)
            {
                GameObject explosionGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/ExplosionEffects/ExplosionSpritesNoText"), new Vector3(9000, -5000, 3000), Quaternion.identity);
                explosionsList.Add(explosionGO.GetComponent<ExplosionEffect>());
            }


            for (int acid = 0; acid < numberOfExplosionsAcid; acid++)
            {
                GameObject explosionAcidGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/ExplosionEffects/ExplosionAcidWithText"), new Vector3(9000, -5000, 3000), Quaternion.identity);
                explosionsList.Add(explosionAcidGO.GetComponent<ExplosionEffect>());
            }
            for (int i = 0; i < numberOfExplosionsAcidNoText; i++)
            {
                GameObject explosionAcidGO = (GameObject)MonoBehaviour.Instantiate(Resources.Load("Prefabs/ExplosionEffects/ExplosionAcid"), new Vector3(9000, -5000, 3000), Quaternion.identity);
                explosionsList.Add(explosionAcidGO.GetComponent<ExplosionEffect>());
            }
		}	
	}
	
	/// <summary>
	/// Destroys the manager.
	/// </summary>
	public void DestroyManager()
	{
		// Only the static reference is cleared; the list and spawned objects remain, so a later
		// InitManager on any manager spawns another full pool.
		instance = null;
	}
	
	
	/// <summary>
	/// Enables the explosion.
	/// </summary>
	/// <param name="explosionType">Explosion type.</param>
	/// <param name="explosionTime">Explosion time.</param>
	/// <param name="newPosition">New position.</param>
	/// <param name="directionPosition">Direction position.</param>
	/// <param name="newSpeed">New speed.</param>
	/// <param name="followTheDirection">If set to <c>true</c> follow the direction.</param>
	public void EnableExplosion(_typeExplosion explosionType, float explosionTime, Vector3 newPosition, Vector3 directionPosition, float newSpeed, bool followTheDirection = false)
	{
		// Takes the first inactive effect whose typeExplosion matches. If every pooled effect of
		// that type is busy, the request is dropped: if a type has 7 effects and all 7 are active,
		// an eighth call returns without effect.
		for (int i = 0; i < explosionsList.Count; i++) 
		{
			if(explosionsList[i].GetActive() == false && explosionType == explosionsList[i].typeExplosion)
			{
				explosionsList[i].EnableDeathEffect(explosionTime,newPosition,directionPosition, newSpeed,followTheDirection);
				// Stops after one effect, so each call triggers exactly one explosion.
				break;
			}
		}
	}
	
    /// <summary>
    /// Updates the explosions manager.
    /// </summary>
	public void UpdateExplosionsManager()
	{
		// Inactive pooled effects are skipped, so an idle one costs only the GetActive check.
		for (int i = 0; i < explosionsList.Count; i++) 
		{
			if(explosionsList[i].GetActive() == true)
			{
				explosionsList[i].UpdateExplosion();
			}
		}
	}
}
