/*
 * Loads bullet definitions from a JSON text asset under Resources/GameConfigFiles/Bullets into
 * bulletDefinitionsList, and reports success or a missing file through the callback.
 */
using UnityEngine;
using System.Collections;

public class LoadBulletsBase
{
    public BetterList<BulletDefinition> bulletDefinitionsList = new BetterList<BulletDefinition>();

    /// <summary>
    /// The list is cleared first, so a missing file leaves it empty. Every BulletProperties item
    /// must hold each key read below. A missing key, an unparsable number, or a BulletType that is
    /// not a _BulletTypes name throws instead of reaching the callback.
    /// </summary>
    public void InitBulletsDefinition(string statsFileName, System.Action<bool> callback)
    {
        bulletDefinitionsList.Clear();
		TextAsset bindata= Resources.Load("GameConfigFiles/Bullets/" + statsFileName, typeof(TextAsset)) as TextAsset;
		if ( bindata == null )
		{
            callback(false);
            Debug.LogError("Could not find stats file for level in Resources GameConfigFiles/Bullets folder: " + statsFileName);
			return;
		}

		Hashtable hashTable = (Hashtable)MiniJSON.jsonDecode(bindata.text);
        
        ArrayList bulletPropertiesArray = (ArrayList)hashTable["BulletProperties"];
        for (int i = 0; i < bulletPropertiesArray.Count; i++)
        {
            Hashtable bulletProperties = (Hashtable)bulletPropertiesArray[i];

            BulletDefinition bulletDefinition = new BulletDefinition();
            
            bulletDefinition.bulletType = (_BulletTypes)System.Enum.Parse(typeof(_BulletTypes), bulletProperties["BulletType"].ToString());
            bulletDefinition.speed = float.Parse(bulletProperties["Speed"].ToString());
            bulletDefinition.lifetime = float.Parse(bulletProperties["LifeTime"].ToString());
            bulletDefinition.damage = int.Parse(bulletProperties["Damage"].ToString());
            bulletDefinition.spreadFactor = float.Parse(bulletProperties["SpreadFactor"].ToString());
            bulletDefinition.prefabName = bulletProperties["PrefabName"].ToString();
            bulletDefinition.healthBullet = int.Parse(bulletProperties["BulletHealth"].ToString());
            

            bulletDefinitionsList.Add(bulletDefinition);
        }
        callback(true);		
	}
}
