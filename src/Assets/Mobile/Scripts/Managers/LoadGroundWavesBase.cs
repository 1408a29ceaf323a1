/*
 * Loads a JSON wave file by name from Resources under GameConfigFiles/Waves and turns each entry
 * of its "MainWave" array into a WaveGroundData appended to waveGroundDataList. Each call replaces
 * the list's previous contents. The result goes back through the callback: false when the asset is
 * missing, true once every entry is parsed. Each of the five prefab-name arrays in an entry is
 * optional.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LoadGroundWavesBase
{
    public BetterList<WaveGroundData> waveGroundDataList = new BetterList<WaveGroundData>();

    public void InitWaveGroundStats(string statsFileName, System.Action<bool> callback)
    {
        // The list is cleared before the lookup, so a missing file leaves it empty rather than
        // still holding the previous level's waves.
        waveGroundDataList.Clear();
		TextAsset bindata= Resources.Load("GameConfigFiles/Waves/" + statsFileName, typeof(TextAsset)) as TextAsset;
		if ( bindata == null )
		{
            // The callback runs before the error is logged and before returning.
            callback(false);
            Debug.LogError("Could not find stats file for level in Resources GameConfigFiles/Waves folder: " + statsFileName);
			return;
		}
		
		// The casts expect a top-level object holding a "MainWave" array of objects; if that key
		// is absent, mainLevelArray is null and the loop's Count access throws, so the callback is
		// never reached.
		Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);
        
        ArrayList mainLevelArray = (ArrayList)hashTable["MainWave"];
        for (int i = 0; i < mainLevelArray.Count; i++)
        {
            Hashtable tempHashtable = (Hashtable)mainLevelArray[i];

            WaveGroundData datosEnemigos = new WaveGroundData();
            // Going through ToString accepts the level number whether the JSON holds it as a
            // number or as a string, provided its text is a whole number such as 3.
            datosEnemigos.levelNumber = int.Parse(tempHashtable["LevelNumber"].ToString());

            ArrayList waveTurretPrefabNames = (ArrayList)tempHashtable["PrefabTurretNames"];
            // An absent key gives null and that category's list simply stays empty. Each element
            // must be an object with a PrefabName field: [{"PrefabName":"A"},{"PrefabName":"B"}]
            // adds "A" then "B".
            if (waveTurretPrefabNames != null)
            {
                for (int j = 0; j < waveTurretPrefabNames.Count; j++)
                {
                    Hashtable prefabsTurretHastable = (Hashtable)waveTurretPrefabNames[j];
                    datosEnemigos.prefabTurretNames.Add(prefabsTurretHastable["PrefabName"].ToString());
                }
            }

            ArrayList waveGroundPrefabNames = (ArrayList)tempHashtable["PrefabGroundNames"];
            if (waveGroundPrefabNames != null)
            {
                for (int j = 0; j < waveGroundPrefabNames.Count; j++)
                {
                    Hashtable prefabsGroundsHastable = (Hashtable)waveGroundPrefabNames[j];
                    datosEnemigos.prefabGroundNames.Add(prefabsGroundsHastable["PrefabName"].ToString());
                }
            }

            ArrayList waveWaterPrefabNames = (ArrayList)tempHashtable["PrefabWaterNames"];
            if (waveWaterPrefabNames != null)
            {
                for (int j = 0; j < waveWaterPrefabNames.Count; j++)
                {
                    Hashtable prefabsWaterHastable = (Hashtable)waveWaterPrefabNames[j];
                    datosEnemigos.prefabWaterNames.Add(prefabsWaterHastable["PrefabName"].ToString());
                }
            }
            
            ArrayList waveAlienPodPrefabNames = (ArrayList)tempHashtable["PrefabAlienPodNames"];
            if (waveAlienPodPrefabNames != null)
            {
                for (int j = 0; j < waveAlienPodPrefabNames.Count; j++)
                {
                    Hashtable prefabsAlienPodHastable = (Hashtable)waveAlienPodPrefabNames[j];
                    datosEnemigos.prefabAlienPodNames.Add(prefabsAlienPodHastable["PrefabName"].ToString());
                }
            }

            ArrayList waveBrainBugPrefabNames = (ArrayList)tempHashtable["PrefabBrainBugNames"];
            if (waveBrainBugPrefabNames != null)
            {
                for (int j = 0; j < waveBrainBugPrefabNames.Count; j++)
                {
                    Hashtable prefabsBrainBugHastable = (Hashtable)waveBrainBugPrefabNames[j];
                    datosEnemigos.prefabBrainBugNames.Add(prefabsBrainBugHastable["PrefabName"].ToString());
                }
            }

            // Entries are kept in file order, and level numbers are not checked for duplicates.
            waveGroundDataList.Add(datosEnemigos);
        }
        // Reached only after every entry has parsed; any bad cast or parse throws first.
        callback(true);		
	}
}
