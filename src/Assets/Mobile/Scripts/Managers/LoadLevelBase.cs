/*
 * Parses a level configuration JSON asset from Resources/GameConfigFiles/Levels into levelData,
 * one LevelData per MainLevel item. Each level carries tile settings, boss flags and two lists of
 * tile sections: the start-of-level list and the normal-play list. The callback receives false
 * when the file is missing and true after parsing.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class LoadLevelBase
{
    public BetterList<LevelData> levelData = new BetterList<LevelData>();

    /// <summary>
    /// Cleared before loading, so a failed load leaves the list empty rather than holding data from
    /// an earlier file.
    /// </summary>
    public void InitStats(string statsFileName, System.Action<bool> callback)
    {
        levelData.Clear();
		TextAsset bindata= Resources.Load("GameConfigFiles/Levels/" + statsFileName, typeof(TextAsset)) as TextAsset;
		if ( bindata == null )
		{
		    callback(false);
            Debug.LogError("Could not find stats file for level in Resources GameConfigFiles/Levels folder: " + statsFileName);
			return;
		}
		
		Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);
        ArrayList mainLevelArray = (ArrayList)hashTable["MainLevel"];
        for (int i = 0; i < mainLevelArray.Count; i++)
        {
            Hashtable tempHashtable = (Hashtable)mainLevelArray[i];

            LevelData levelDataTemp = new LevelData();
            // Keys read without a ContainsKey check are required, and a missing one throws.
            levelDataTemp.levelNumber = int.Parse(tempHashtable["LevelNumber"].ToString());
            levelDataTemp.tileSize = int.Parse(tempHashtable["TileSize"].ToString());
            levelDataTemp.stopLevelOnBoss = bool.Parse(tempHashtable["StopLevelOnBoss"].ToString());
            levelDataTemp.bossIsGroundedBased = bool.Parse(tempHashtable["BossIsGroundBased"].ToString());
            // Optional key; when it is absent the field keeps LevelData's default.
            if (tempHashtable.ContainsKey("TileNumberToBeSpawnned"))
            {
                levelDataTemp.tileNumberToBeSpawnned = int.Parse(tempHashtable["TileNumberToBeSpawnned"].ToString());
            }

            ArrayList levelStartPrefabList = (ArrayList)tempHashtable["LevelStartPrefabList"];
            for (int j = 0; j < levelStartPrefabList.Count; j++)
            {
                TileSectionData tileSectionDataTemp = new TileSectionData();
                Hashtable tileSectionHashtable = (Hashtable)levelStartPrefabList[j];
                tileSectionDataTemp.prefabTileSectionName = tileSectionHashtable["PrefabName"].ToString();
                tileSectionDataTemp.sectionNumber = int.Parse(tileSectionHashtable["SectionNumber"].ToString());
                tileSectionDataTemp.nextSection = int.Parse(tileSectionHashtable["NextSectionNumber"].ToString());
                
                // NotAllowedSectionNumber is a comma-separated string of section numbers, so "2,5"
                // becomes 2 and 5. It must hold at least one integer: an empty value splits into a
                // single empty string, which int.Parse rejects with an exception.
                string[] notAllowedPrefabs = tileSectionHashtable["NotAllowedSectionNumber"].ToString().Split(',');
                for (int k = 0; k < notAllowedPrefabs.Length; k++)
                {
                    tileSectionDataTemp.notAllowedSection.Add(int.Parse(notAllowedPrefabs[k]));
                }
                
                levelDataTemp.tileStartLevel.Add(tileSectionDataTemp);
            }

            // Uses the same section format as the start list, but fills tileNormalLevel.
            ArrayList levelPrefabList = (ArrayList)tempHashtable["LevelPrefabList"];
            for (int j = 0; j < levelPrefabList.Count; j++)
            {
                TileSectionData tileSectionDataTemp = new TileSectionData();
                Hashtable tileSectionHashtable = (Hashtable)levelPrefabList[j];
                tileSectionDataTemp.prefabTileSectionName = tileSectionHashtable["PrefabName"].ToString();
                tileSectionDataTemp.sectionNumber = int.Parse(tileSectionHashtable["SectionNumber"].ToString());
                tileSectionDataTemp.nextSection = int.Parse(tileSectionHashtable["NextSectionNumber"].ToString());
                
                string[] notAllowedPrefabs = tileSectionHashtable["NotAllowedSectionNumber"].ToString().Split(',');
                for (int k = 0; k < notAllowedPrefabs.Length; k++)
                {
                    tileSectionDataTemp.notAllowedSection.Add(int.Parse(notAllowedPrefabs[k]));
                }
                
                levelDataTemp.tileNormalLevel.Add(tileSectionDataTemp);
            }

            levelData.Add(levelDataTemp);
        }
        callback(true);		
	}
}
