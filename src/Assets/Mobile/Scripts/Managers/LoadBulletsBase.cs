using UnityEngine;
using System.Collections;

public class LoadBulletsBase
{
    public BetterList<BulletDefinition> bulletDefinitionsList = new BetterList<BulletDefinition>();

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
        
        ArrayList mainLevelArray = (ArrayList)hashTable["BulletProperties"];
        for (int i = 0; i < mainLevelArray.Count; i++)
        {
            Hashtable tempHashtable = (Hashtable)mainLevelArray[i];

            BulletDefinition datosEnemigos = new BulletDefinition();
            
            datosEnemigos.bulletType = (_BulletTypes)System.Enum.Parse(typeof(_BulletTypes), tempHashtable["BulletType"].ToString());
            datosEnemigos.speed = float.Parse(tempHashtable["Speed"].ToString());
            datosEnemigos.lifetime = float.Parse(tempHashtable["LifeTime"].ToString());
            datosEnemigos.damage = int.Parse(tempHashtable["Damage"].ToString());
            datosEnemigos.spreadFactor = float.Parse(tempHashtable["SpreadFactor"].ToString());
            datosEnemigos.prefabName = tempHashtable["PrefabName"].ToString();
            datosEnemigos.healthBullet = int.Parse(tempHashtable["BulletHealth"].ToString());
            

            bulletDefinitionsList.Add(datosEnemigos);
        }
        callback(true);		
	}
}
