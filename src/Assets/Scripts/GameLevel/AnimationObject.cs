using UnityEngine;

// an animated object placed on a level tile: its animation starts again from the beginning
// when its tile comes into the level, so the pose does not jump while it is seen
public class AnimationObject : MonoBehaviour
{
	public int idTile = -1;					// the section number of the tile this object is on
	public Animation animationComponent;

	private LevelManager levelManager;

	void Awake()
	{
		if (animationComponent == null)
		{
			animationComponent = GetComponent<Animation>();
		}
	}

	void Start()
	{
		levelManager = (LevelManager)FindObjectOfType(typeof(LevelManager));
		if (levelManager != null)
		{
			levelManager.E_EvntLevelTileSpawned += TileSpawned;
		}
	}

	void OnDestroy()
	{
		if (levelManager != null)
		{
			levelManager.E_EvntLevelTileSpawned -= TileSpawned;
		}
		levelManager = null;
		animationComponent = null;
	}

	private void TileSpawned(int tileID)
	{
		if (tileID == idTile && animationComponent != null)
		{
			animationComponent.Stop();
			animationComponent.Play();
		}
	}
}
