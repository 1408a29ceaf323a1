/*
 * Loads the text strings for one language from a JSON text asset under
 * Resources/GameConfigFiles/Dialogs into a key-to-text dictionary, and keeps track of the selected
 * language. ReadJsonFileWithStrings sets the language before loading because the loader picks the
 * file suffix from it. SetNewLanguage only changes the selection and raises the static
 * EvntLanguageChanged event; the strings stay as they are until ReadJsonFileWithStrings is called
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LanguageManager
{

	public Dictionary<string, string> TextStrings;

	LanguageType LanguageSelected;

	public static System.Action EvntLanguageChanged;
	
	
	public void ReadJsonFileWithStrings(string filename, LanguageType _mylanguage)
	{
		LanguageSelected = _mylanguage;
		TextStrings = loadTextFileJSON(filename);
	}


	/// <summary>
	/// Maps the selected language to a suffix such as "_ES". Any language without a case here gets
	/// "_EN".
	/// </summary>
	public string ReturnLanguageExtension()
	{
		string extension = string.Empty;
		switch (LanguageSelected)
		{

		case LanguageType._ENGLISH:
			extension = "_EN";
			break;
		case LanguageType._SPANISH:
			extension = "_ES";
			break;
		case LanguageType._ITALIAN:
			extension = "_IT";
			break;
		case LanguageType._DEUTSCH:
			extension = "_DE";
			break;
		case LanguageType._FRENCH:
			extension = "_FR";
			break;
		case LanguageType._CATALAN:
			extension = "_CAT";
			break;
		default:
			extension = "_EN";
			break;
		}

		return extension;
	}


	/// <summary>
	/// The asset name is the given base name plus a language suffix, so "Menu" with Spanish becomes
	/// "Menu_ES". If that asset is not found, the English one is tried instead.
	/// </summary>
	private Dictionary<string, string> loadTextFileJSON(string filename)
	{	
		Dictionary<string, string> stringMap = new Dictionary<string, string>();

		string MessagePackName = string.Empty;
		switch (LanguageSelected)
		{
		case LanguageType._ENGLISH:
			MessagePackName = filename + "_EN";
			break;
		case LanguageType._SPANISH:
			MessagePackName = filename + "_ES";
			break;
		case LanguageType._ARABIC:
			MessagePackName = filename + "_AR";
			break;
		case LanguageType._CATALAN:
			MessagePackName = filename + "_CAT";
			break;
		case LanguageType._DEUTSCH:
			MessagePackName = filename + "_DE";
			break;
		case LanguageType._ITALIAN:
			MessagePackName = filename + "_IT";
			break;
		default:
			break;
		}

		TextAsset loadedFile = Resources.Load("GameConfigFiles/Dialogs/" + MessagePackName, typeof(TextAsset)) as TextAsset;

		if (loadedFile == null)
		{
			MessagePackName = filename + "_EN";

			loadedFile = Resources.Load("GameConfigFiles/Dialogs/" + MessagePackName, typeof(TextAsset)) as TextAsset;

			if (loadedFile == null)
			{
				Debug.LogError ("Could not find file in Resources GameConfigFiles/Dialogs/: " + MessagePackName);
			}
		}

		string jsonContents = loadedFile.text;

		// The JSON needs a "TranslatedStrings" object whose members each hold their text under
		// "StringToRead". Each member's name becomes the dictionary key.
		var jsonTable = (Hashtable)MiniJSON.jsonDecode(jsonContents);

		System.Collections.Hashtable translatedStrings = (System.Collections.Hashtable)jsonTable["TranslatedStrings"];
		
		foreach (System.Collections.DictionaryEntry entry in translatedStrings)
		{
			var stringTable = (System.Collections.Hashtable)entry.Value;				
			
			var stringContent = (string)stringTable["StringToRead"];
			
			stringMap.Add(entry.Key.ToString(), stringContent.ToString());
		}
		// Asks Unity to unload assets that are no longer referenced, once the strings have been
		// copied into the map.
		Resources.UnloadUnusedAssets();

		return stringMap;
	}


	public void ClearAllStrings()
	{
		if (TextStrings != null)
		{
			TextStrings.Clear();
		}
	}


	public void SetNewLanguage(LanguageType _newlanguage)
	{
		LanguageSelected = _newlanguage;

		if (EvntLanguageChanged != null)
		{
			EvntLanguageChanged();
		}
	}


	public LanguageType GetLanguage()
	{
		return LanguageSelected;
	}
}
