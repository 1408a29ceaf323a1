/// <summary>
/// Level data.
/// </summary>
public class LevelData
{
	public float tileSize;
	public int levelNumber;
	public bool stopLevelOnBoss;
	public bool bossIsGroundedBased;
	/// <summary>
	/// Both tile lists start as empty BetterList instances rather than null, so callers can add to
	/// them directly.
	/// </summary>
	public BetterList<TileSectionData> tileStartLevel = new BetterList<TileSectionData> ();
	public BetterList<TileSectionData> tileNormalLevel = new BetterList<TileSectionData>();
	public int tileNumberToBeSpawnned;
}
