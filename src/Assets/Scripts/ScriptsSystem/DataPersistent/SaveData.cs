using UnityEngine;
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Save data.
/// Writes and reads an object as XML in the persistent data folder of the device
/// </summary>
public static class SaveData
{
	/// <summary>
	/// Save the specified object in fileName.
	/// </summary>
	public static void Save(object obj, string fileName)
	{
		XmlSerializer serializer = new XmlSerializer(obj.GetType());
		using (FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, fileName), FileMode.Create))
		{
			serializer.Serialize(stream, obj);
		}
	}

	/// <summary>
	/// Load an object of type t from fileName; null when there is no file.
	/// </summary>
	public static object Load(string fileName, Type t)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(path))
		{
			return null;
		}
		XmlSerializer serializer = new XmlSerializer(t);
		using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
			return serializer.Deserialize(stream);
		}
	}
}
