/*
 * Keeps one static table of key-to-string pairs parsed from text assets and serves it through the
 * STR indexer. LoadStrings replaces the table, LoadStringsAdditive merges into it and ClearStrings
 * empties it. Reading STR first forces LocalizationController to initialise, and that calls
 * ChangeLanguage, which fills this table before lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class Local {
	/// <summary>
	/// Static and shared by every access through STR; null until the first load or clear.
	/// </summary>
	private static Dictionary<string, string> localizedStrings;
	
	private static Local instance;
	
	public static Local STR {
		get {
			if (instance == null) {
				instance = new Local();
			}
			
			// Touch does nothing; evaluating LocalizationController.get is what builds the
			// controller and loads strings on first use.
			LocalizationController.get.Touch();
			
			return instance;
		}
	}
	
	public static void ClearStrings() {
		localizedStrings = new Dictionary<string, string>();
	}
	
	public static void LoadStrings(TextAsset stringTable, string language) {
		DoLoadStrings(stringTable, language, true);
	}
	
	public static void LoadStringsAdditive(TextAsset stringTable, string language) {
		DoLoadStrings(stringTable, language, false);
	}
	
	private static void DoLoadStrings(TextAsset stringTable, string language, bool clearOldTable) {
		if (clearOldTable || localizedStrings == null) {
			localizedStrings = new Dictionary<string, string>();
		}
		// CRLF is normalised first so it isn't split into two lines; a lone '\r' still ends a
		// line.
		string[] lines = stringTable.text.Replace("\r\n", "\n").Split(new char[] {'\n', '\r'});
		
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			int commentPos = line.IndexOf("//");
			if(commentPos != -1)
		   		line = line.Remove(commentPos, line.Length - commentPos);
			Utilities.Prune(ref line);
			if(line != string.Empty) {
				// A count of 2 means only the first colon separates, e.g. "time: 10:30" gives key
				// "time" and value "10:30" once pruned.
				string[] keyValue = line.Split(new char[] { ':' }, 2);
				
				if(keyValue.Length > 1) {
					Utilities.Prune(ref keyValue[0]);
					Utilities.Prune(ref keyValue[1]);
					// The first definition of a key wins; later ones are only logged, with a
					// zero-based line index.
					if(!localizedStrings.ContainsKey(keyValue[0]))
						localizedStrings.Add(keyValue[0], keyValue[1].Replace("\\n", "\n").Replace("\\t", "\t"));
					else
						Debug.LogWarning(string.Format("{0} - Duplicate key {1} on line {2} in {3}. A key must be unique", language, keyValue[0], i, stringTable.name));
				}
				else
					Debug.LogWarning(string.Format("{0} - No ':' found in {1} on line {2} in {3}", language, stringTable.name, i, stringTable.name));
			}
		}
	}
	
	public string this[string index] {
		get {
			if(localizedStrings == null)
				Debug.LogError(string.Format("LocalizedString not loaded. The LocalizationController should have set the language by now."));
			if(!localizedStrings.ContainsKey(index)) {
				Debug.LogWarning(string.Format("\"{0}\" not found in STR table, perhaps it isn't added to the Strings.txt file or the file isn't added to the strings file array", index));
				// A missing key is stored with a placeholder, so it warns once per load and then
				// returns e.g. "_MISSING (Title)_" for "Title".
				localizedStrings.Add(index, string.Format("_MISSING ({0})_", index));
			}
			return localizedStrings[index];
		}
	}
	
	public bool ContainsKey(string key) {
		return localizedStrings.ContainsKey(key);
	}
}
