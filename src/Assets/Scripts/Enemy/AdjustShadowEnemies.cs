using UnityEngine;

// the shadow of an enemy: hidden while the enemy is dead or out of the game
public class AdjustShadowEnemies : MonoBehaviour
{
	public GameObject shadowObject;		// the shadow of this enemy

	public void DisableShadow(bool hide)
	{
		if (shadowObject != null)
		{
			shadowObject.SetActive(!hide);
		}
	}
}
