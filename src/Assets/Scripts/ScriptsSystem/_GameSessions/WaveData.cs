/// <summary>
/// Wave data.
/// </summary>
using UnityEngine;

public class WaveData
{
	/// <summary>
	/// Every list here starts empty rather than null.
	/// </summary>
	public BetterList<string> prefabEnemiesNames = new BetterList<string>();
	public BetterList<int> listOfEnemiesPerPrefab = new BetterList<int>();
	public BetterList<int> enemyIDs = new BetterList<int>();
	public float delayBetweenEnemies;
	public bool waveWithBonus;
	public bool EnemyIsABoss;
	public bool IsEventWave;
	public int enemyDead;
    public BetterList<WaypointsManager> PathWaypoints = new BetterList<WaypointsManager>();
    /// <summary>
    /// Defaults to true, so a new wave counts as ready for launch until something clears the flag.
    /// </summary>
    public bool waveReadyForLaunch = true;
}
