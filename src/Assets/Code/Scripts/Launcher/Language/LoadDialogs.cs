/*
 * Loads localized speech dialogs from a JSON text asset in Resources and serves them by index.
 * ReadDialogFromFile adds a language suffix taken from the global language setting, decodes the
 * text with MiniJSON and builds a three-level tree: DialogPerLevel entries hold DialogData
 * sections, which hold DataLine lines. The query methods index that tree by list position, so they
 * need a prior read and in-range indices. Reading appends entries, so ClearDialogs must run before
 * a second read or the old entries stay ahead of the new ones.
 */
using System;
using System.Collections;
using UnityEngine;


/// <summary>
/// One dialog line: dialogLine1 takes the value of the Pilot, Command or Actor key and dialogLine2
/// the matching description key.
/// </summary>
public class DataLine{
	//1 pilot dialog
	public bool isPilot = false;
	public string dialogLine1 = String.Empty;
	public string dialogLine2 = string.Empty;
}

/// <summary>
/// One section of a dialog, with its lines in file order.
/// </summary>
public class DialogData{
	public BetterList<DataLine> dialogLines = new BetterList<DataLine>();
}

/// <summary>
/// One SpeechDialog entry: its parsed Number, its DialogSpeed and its sections.
/// </summary>
public class DialogPerLevel{
	public short idNumber;
	public float dialogSpeed;
	public BetterList<DialogData> dialogLevel = new BetterList<DialogData>();
}

public class LoadDialogs
{	
	public BetterList<DialogPerLevel> dialogData = new BetterList<DialogPerLevel>();
	
	public void ClearDialogs(){
		dialogData.Clear();
	}

	
	/// <summary>
	/// levelNum is a position in dialogData in load order, not an idNumber value; if entries were
	/// listed out of number order, the two differ.
	/// </summary>
	public int GetTotalDialogsNumberForLevelAndSection(int levelNum, int subDialog){
		return dialogData[levelNum].dialogLevel[subDialog].dialogLines.size;
	}
	
	public bool IsDialogPilotForNumberForLevelAndSection(int levelNum, int subDialogSection, int dialogLine){
		return dialogData[levelNum].dialogLevel[subDialogSection].dialogLines[dialogLine].isPilot;
	}
	
	//datafilename
	public void ReadDialogFromFile(string statsFileName){
		// A language with no case here leaves the name unchanged. For example "Level1" in Spanish
		// becomes "Level1_ES", loaded from GameConfigFiles/Dialogs/Level1_ES.
		switch(RootGameManager.instance.globalLanguage){
			case LanguageType._ENGLISH: statsFileName += "_EN"; break;
			case LanguageType._SPANISH: statsFileName += "_ES"; break;
			case LanguageType._CATALAN: statsFileName += "_CAT"; break;
			case LanguageType._ITALIAN: statsFileName += "_IT"; break;
			case LanguageType._DEUTSCH: statsFileName += "_DE"; break;
		}
		TextAsset statsAsset = Resources.Load("GameConfigFiles/Dialogs/" + statsFileName, typeof(TextAsset)) as TextAsset;
		// A missing asset only logs an error, and dialogData keeps whatever it already held.
		if (statsAsset==null){
			Debug.LogError("Could not find stats file for level in Resources GameConfigFiles/Dialogs folder: " + statsFileName);
		}else{
			var dict = MiniJSON.jsonDecode(statsAsset.text) as Hashtable;
			ArrayList values = dict["SpeechDialog"] as ArrayList;
			// Expects a root object whose SpeechDialog array holds objects with Number,
			// DialogSpeed and Dialog, where Dialog is an array of arrays of line objects.
			for (int i = 0; i < values.Count; i ++){
				var dictData = values [i] as Hashtable;
				DialogPerLevel ld = new DialogPerLevel();
				//get dialog number
				ld.idNumber = short.Parse (dictData ["Number"].ToString ());
				//get dialogSpeed
				ld.dialogSpeed = float.Parse (dictData ["DialogSpeed"].ToString ());
				//get all dialog
				var getDialogs = dictData ["Dialog"] as ArrayList;
				for(int j = 0; j < getDialogs.Count; j++){
					DialogData dd = new DialogData();
					var getDialogData = getDialogs[j] as ArrayList;
					for(int x = 0; x < getDialogData.Count;x++){
						var getDialogLines = getDialogData[x] as Hashtable;
						DataLine dataLine = new DataLine();
						// Keys are checked in a fixed order and later ones overwrite earlier ones,
						// so isPilot ends true only when PilotDescription is present and neither
						// CommandDescription nor ActorDescription is.
						if(getDialogLines.ContainsKey("Pilot")){
							dataLine.dialogLine1 = getDialogLines["Pilot"].ToString();
						}
						if(getDialogLines.ContainsKey("PilotDescription")){
							dataLine.dialogLine2 = getDialogLines["PilotDescription"].ToString();
							dataLine.isPilot = true;
						}
						if(getDialogLines.ContainsKey("Command")){
							dataLine.dialogLine1 = getDialogLines["Command"].ToString();
						}
						if(getDialogLines.ContainsKey("CommandDescription")){
							dataLine.dialogLine2 = getDialogLines["CommandDescription"].ToString();
							dataLine.isPilot = false;
						}
						if(getDialogLines.ContainsKey("Actor")){
							dataLine.dialogLine1 = getDialogLines["Actor"].ToString();
						}
						if(getDialogLines.ContainsKey("ActorDescription")){
							dataLine.dialogLine2 = getDialogLines["ActorDescription"].ToString();
							dataLine.isPilot = false;
						}
						dd.dialogLines.Add(dataLine);
					}
					ld.dialogLevel.Add(dd);
				}
				// Entries are appended, never replaced.
				dialogData.Add(ld);	
			}
		}
	}
}
