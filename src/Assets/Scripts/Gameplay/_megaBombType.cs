// the mega bomb effect: sprite explosions or high quality particles
public enum _megaBombType
{
	/// <summary>
	/// Values are implicit: Explosion is 0 and ExplosionHighQuality is 1, so reordering changes
	/// them.
	/// </summary>
	Explosion,
	ExplosionHighQuality
}
