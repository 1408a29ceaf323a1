/// <summary>
/// Bullet definition.
/// </summary>
public class BulletDefinition
{
	public _BulletTypes  bulletType;
	/// <summary>
	/// Starts as an empty string, not null, until a prefab name is assigned.
	/// </summary>
	public string prefabName = string.Empty;
	public float speed;
	public float lifetime;
	public int damage;
	public float spreadFactor;
    public int healthBullet;
}
