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
		string path = Path.Combine(Application.persistentDataPath, fileName);
		try
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			using (FileStream stream = new FileStream(path, FileMode.Create))
			{
				serializer.Serialize(stream, obj);
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Could not save " + path + ": " + e.Message);
		}
	}

	/// <summary>
	/// Load an object of type t from fileName; null when there is no file or it can't be read.
	/// </summary>
	public static object Load(string fileName, Type t)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(path))
		{
			return null;
		}
		try
		{
			XmlSerializer serializer = new XmlSerializer(t);
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				return serializer.Deserialize(stream);
			}
		}
		catch (Exception e)
		{
			Debug.Log("Could not read " + path + ": " + e.Message);
			return null;
		}
	}
}
