/*
 * Reads wave definitions from a JSON asset under Resources/GameConfigFiles/Waves into
 * waveDataList, one WaveData per MainWave item. Each wave holds optional flags, enemy prefab
 * names, scene waypoint paths and per-prefab enemy counts. The callback receives false for a
 * missing file and true after parsing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LoadWavesBase
{
    public BetterList<WaveData> waveDataList = new BetterList<WaveData>();

    public void InitWaveStats(string statsFileName, System.Action<bool> callback)
    {
        waveDataList.Clear();

		TextAsset bindata= Resources.Load("GameConfigFiles/Waves/" + statsFileName, typeof(TextAsset)) as TextAsset;
		if ( bindata == null )
		{
            callback(false);
            Debug.LogError("Could not find stats file for level in Resources GameConfigFiles/Waves folder: " + statsFileName);
			return;
		}
		
		Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);
        
        ArrayList mainLevelArray = (ArrayList)hashTable["MainWave"];
        for (int i = 0; i < mainLevelArray.Count; i++)
        {
            Hashtable tempHashtable = (Hashtable)mainLevelArray[i];

            WaveData datosEnemigos = new WaveData();
            // These four keys are optional, and absent ones leave WaveData's defaults.
            if (tempHashtable.ContainsKey("IsEventWave")) {
                datosEnemigos.IsEventWave =  bool.Parse(tempHashtable["IsEventWave"].ToString());
            }
            if (tempHashtable.ContainsKey("delayBetweenEnemies")) {
                datosEnemigos.delayBetweenEnemies =  float.Parse(tempHashtable["delayBetweenEnemies"].ToString());
            }
            if (tempHashtable.ContainsKey("WaveWithBonus")) {
                datosEnemigos.waveWithBonus =  bool.Parse(tempHashtable["WaveWithBonus"].ToString());
            }
            if (tempHashtable.ContainsKey("ThisEnemyIsABoss"))
            {
                datosEnemigos.EnemyIsABoss = bool.Parse(tempHashtable["ThisEnemyIsABoss"].ToString());
            }

            ArrayList wavePrefabNames = (ArrayList)tempHashtable["PrefabEnemiesNames"];
            for (int j = 0; j < wavePrefabNames.Count; j++)
            {
                Hashtable prefabHashtable = (Hashtable)wavePrefabNames[j];

                datosEnemigos.prefabEnemiesNames.Add(prefabHashtable["PrefabName"].ToString());
                
                // Each prefab name gets an enemy ID of 0 at the same position.
                datosEnemigos.enemyIDs.Add(0);
                // PathWaypoints names a GameObject looked up in the loaded scene, so waves must be
                // read after the scene holding the paths is loaded. A value of "0" or a missing
                // key sets the wave's path list to null. Because adding a path requires a non-null
                // list, no later prefab in that wave adds one.
                if (prefabHashtable.ContainsKey("PathWaypoints"))
                {
                    if (prefabHashtable["PathWaypoints"].ToString() != "0" && datosEnemigos.PathWaypoints != null)
                    {
                        GameObject pathObject = GameObject.Find(prefabHashtable["PathWaypoints"].ToString());
                        if (pathObject != null)
                        {
                            datosEnemigos.PathWaypoints.Add(pathObject.GetComponent<WaypointsManager>());
                        }
                        else
                        {
                            Debug.LogError("path not found, check wavelist");
                        }
                    }
                    else
                    {
                        datosEnemigos.PathWaypoints = null;
                    }
                }
                else
                {
                    datosEnemigos.PathWaypoints = null;
                }
            }

            // One TotalEnemies count is appended per ListEnemiesPrefab item, in file order.
            ArrayList enemiesPerPrefab = (ArrayList)tempHashtable["ListEnemiesPrefab"];
            for (int j = 0; j < enemiesPerPrefab.Count; j++)
            {
                Hashtable prefabHashtable = (Hashtable)enemiesPerPrefab[j];
                datosEnemigos.listOfEnemiesPerPrefab.Add(int.Parse(prefabHashtable["TotalEnemies"].ToString()));
            }
            
            waveDataList.Add(datosEnemigos);
        }
        callback(true);		
	}
}
