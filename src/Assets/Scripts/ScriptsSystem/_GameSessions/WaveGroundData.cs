/// <summary>
/// Wave ground data.
/// </summary>
public class WaveGroundData
{
	public int levelNumber;
	/// <summary>
	/// Each prefab name list starts as an empty BetterList rather than null, so an unfilled
	/// category can be iterated without a null check.
	/// </summary>
	public BetterList<string> prefabTurretNames = new BetterList<string> ();
	public BetterList<string> prefabGroundNames = new BetterList<string> ();
    public BetterList<string> prefabWaterNames = new BetterList<string>();
	public BetterList<string> prefabAlienPodNames = new BetterList<string> ();
	public BetterList<string> prefabBrainBugNames = new BetterList<string> ();
}
