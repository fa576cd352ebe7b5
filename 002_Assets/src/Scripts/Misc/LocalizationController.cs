/*
 * Builds per-language tables of text assets, texture paths and audio paths from the folders under
 * Resources/Localization, and swaps assets for the current language by asset name. In the editor,
 * BuildPathLists scans those folders into language-relative path lists, LoadLocalizedResources
 * loads each path for each language into name-keyed tables, and ChangeLanguage saves the choice in
 * PlayerPrefs and reloads Local's strings from stringFiles. Name lookups retry once in the default
 * language. The static get property runs these steps in that order, so the tables exist before any
 * indexer or lookup is used.
 */
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;

public class LocalizationController : MonoBehaviour {
	/// <summary>
	/// These lists are filled by BuildPathLists, which runs only in the editor, so outside it the
	/// values serialized with the prefab are what LoadLocalizedResources reads.
	/// </summary>
	[HideInInspector]
	public string[] languages;
	[HideInInspector]
	public string[] textPaths;
	[HideInInspector]
	public string[] texturePaths;
	[HideInInspector]
	public string[] audioPaths;
	/// <summary>
	/// Only the names of these assets are used; each name selects the same-named text asset in the
	/// current language's table.
	/// </summary>
	public TextAsset[] stringFiles = new TextAsset[0];
	public string _defaultLanguage = "English";
	public string _currentLanguage = "English";
	
	/// <summary>
	/// Outer keys are language folder names and inner keys are asset names; text assets are held
	/// loaded, while textures and audio are held as Resources paths and loaded on each request.
	/// </summary>
	private Dictionary<string, Dictionary<string, TextAsset>> textTables;
	private Dictionary<string, Dictionary<string, string>> textureTables;
	private Dictionary<string, Dictionary<string, string>> audioTables;
	
	private static LocalizationController instance = null;
	
	public static LocalizationController get {
		get {
			if (instance == null) {
				// instance is assigned before the steps below, so the static currentLanguage and
				// defaultLanguage they read re-enter get without recursing. Path lists must exist
				// before the tables are loaded, and the tables before ChangeLanguage, which checks
				// them.
				instance = Resources.Load("Standard/EditMode/LocalizationController", typeof(LocalizationController)) as LocalizationController;
				if (Application.isEditor)
					instance.BuildPathLists();
				instance.LoadLocalizedResources();
				// A matching system language is set directly without loading strings; the call
				// below then always runs ChangeLanguage, preferring the saved language and
				// otherwise the one just chosen.
				if (System.Array.IndexOf(instance.languages, systemLanguage) != -1)
					instance._currentLanguage = systemLanguage;
				else
					instance.ChangeLanguage(defaultLanguage);
				instance.ChangeLanguage(PlayerPrefs.GetString("CurrentTextLanguage", currentLanguage), PlayerPrefs.GetString("CurrentVoiceLanguage", currentLanguage));
			}
			return instance;
		}
	}
	
	// Used only for lazy initializing
	public void Touch() {}
	
	public static string systemLanguage {
		get {
			// Takes the first word of the culture's English name, e.g. "Danish (Denmark)" gives
			// "Danish", which must equal a folder name to be used.
			return CultureInfo.CurrentCulture.EnglishName.Split(new char[]{' '})[0];
		}
	}
	
	public static string currentLanguage {
		get {
			return get._currentLanguage;
		}
		set {
			// The setter applies the same language to text and voice.
			get.ChangeLanguage(value);
		}
	}
	
	public static string defaultLanguage {
		get {
			return get._defaultLanguage;
		}	
	}
	
	#region Generating the resource table
	[ContextMenu("Build Path Lists")]
	public void BuildPathLists() {
		// Every immediate subfolder counts as one language.
		languages = Directory.GetDirectories(Application.dataPath + "/Resources/Localization/");
		for(int i = 0; i < languages.Length; i++)
			languages[i] = Utilities.GetDirectoryName(languages[i]);
		
		// Paths are collected across all languages into one list, so a file present in any one
		// language folder becomes a path tried for every language.
		List<string> textPathBuilder = new List<string>();
		foreach(string lang in languages)
			FindPathsTo<TextAsset>(Application.dataPath + "/Resources/Localization/" + lang, ref textPathBuilder);
		textPaths = new string[textPathBuilder.Count];
		textPathBuilder.CopyTo(textPaths);
		
		List<string> texturePathBuilder = new List<string>();
		foreach(string lang in languages)
			FindPathsTo<Texture2D>(Application.dataPath + "/Resources/Localization/" + lang, ref texturePathBuilder);
		texturePaths = new string[texturePathBuilder.Count];
		texturePathBuilder.CopyTo(texturePaths);
		
		List<string> audioPathBuilder = new List<string>();
		foreach(string lang in languages)
			FindPathsTo<AudioClip>(Application.dataPath + "/Resources/Localization/" + lang, ref audioPathBuilder);
		audioPaths = new string[audioPathBuilder.Count];
		audioPathBuilder.CopyTo(audioPaths);
	}
	
	private void FindPathsTo<T>(string dir, ref List<string> pathList) where T : Object {
		foreach (string path in Directory.GetFiles(dir)) {
			// Makes the path Resources-relative and drops the extension for Resources.Load, e.g.
			// ".../Resources/Localization/English/Sounds/hi.wav" becomes
			// "Localization/English/Sounds/hi".
			string newPath = path.Replace(Application.dataPath + "/Resources/", string.Empty);
			if (Application.platform == RuntimePlatform.WindowsEditor)
				newPath = newPath.Replace("\\", "/");
			if (newPath.IndexOf(".") != -1)
				newPath = newPath.Substring(0, newPath.LastIndexOf("."));
			T asset = Resources.Load(newPath, typeof(T)) as T;
			// Files that don't load as T, such as .meta files or other asset types, are skipped.
			if (asset) {
				// The two Removes strip "Localization/" and then the language name but keep its
				// slash, so "Localization/English/Sounds/hi" becomes "/Sounds/hi"; the loaders
				// rely on that leading slash when they prepend "Localization/" plus a language.
				newPath = newPath.Remove(0, newPath.IndexOf("/") + 1);
				newPath = newPath.Remove(0, newPath.IndexOf("/"));
				// The same relative path found under several languages is listed once.
				if (!pathList.Contains(newPath))
					pathList.Add(newPath);
			}
		}
		
		foreach (string subDir in Directory.GetDirectories(dir))
			FindPathsTo<T>(subDir, ref pathList);
	}
	#endregion
	
	#region Indexers
	/// <summary>
	/// Returns the current-language asset with the given name, or the default-language one; if both
	/// miss, the passed asset is stored in the current table so later lookups by that name find it.
	/// </summary>
	public TextAsset this[TextAsset text] {
		get {
			if (text != null) {
				TextAsset newText = GetTextAssetByName(text.name);
				if (newText)
					return newText;
				textTables[currentLanguage][text.name] = text;
				return text;
			} else {
				return null;
			}
		}
	}
	
	/// <summary>
	/// Unlike text, an unmatched texture is returned unchanged and nothing is stored.
	/// </summary>
	public Texture2D this[Texture2D texture] {
		get {
			if (texture != null) {
				Texture2D newTexture = GetTexture2DByName(texture.name);
				if (newTexture)
					return newTexture;
				return texture;
			} else {
				return null;
			}
		}
	}
	
	public AudioClip this[AudioClip clip] {
		get {
			if (clip != null) {
				AudioClip newClip = GetAudioClipByName(clip.name);
				if (newClip)
					return newClip;
				return clip;
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// Copies the style and swaps the backgrounds of four states; a null background stays null
	/// because the texture indexer returns null for null.
	/// </summary>
	public GUIStyle this[GUIStyle originalStyle] {
		get {
			GUIStyle newStyle;
			newStyle = new GUIStyle(originalStyle);

			newStyle.normal.background = this[originalStyle.normal.background];
			newStyle.hover.background = this[originalStyle.hover.background];
			newStyle.active.background = this[originalStyle.active.background];
			newStyle.focused.background = this[originalStyle.focused.background];
			return newStyle;
		}
	}
	#endregion
	
	#region Text Table
	public TextAsset GetTextAssetByName(string name) {
		return GetTextAssetByName(name, currentLanguage);
	}
	
	public TextAsset GetTextAssetByName(string name, string language) {
		return GetTextAssetByName(name, language, true);
	}
	
	/// <summary>
	/// The retry uses the default language with fallback off, so there is at most one extra lookup;
	/// when the language already is the default it searches the same table twice and logs twice,
	/// and returns null if both miss.
	/// </summary>
	private TextAsset GetTextAssetByName(string name, string language, bool fallback) {
		if (textTables.ContainsKey(language)) {
			Dictionary<string, TextAsset> table = textTables[language];
			if (table != null) {
				if (table.ContainsKey(name))
					return table[name];
				else
					Debug.LogWarning(string.Format("{0} not found in text table for the language ({1})", name, language));
			} else {
				Debug.LogWarning(string.Format("There doesn't exist a text table for the language ({0})", language));
			}
		} else {
			Debug.LogWarning(string.Format("There are no entry for {0} in the test assets table", language));
		}
		return fallback ? GetTextAssetByName(name, defaultLanguage, false) : null;
	}
	
	/// <summary>
	/// Checks only the current language, with no fallback and no warning.
	/// </summary>
	public bool HasTextAsset(string name) {
		if (textTables.ContainsKey(currentLanguage)) {
			Dictionary<string, TextAsset> table = textTables[currentLanguage];
			if (table != null && table.ContainsKey(name))
				return true;
		}
		return false;
	}
	#endregion
	
	#region Texture2D Table
	public Texture2D GetTexture2DByName(string name) {
		return GetTexture2DByName(name, currentLanguage);
	}

	public Texture2D GetTexture2DByName(string name, string language) {
		return GetTexture2DByName(name, language, true);
	}
	
	private Texture2D GetTexture2DByName(string name, string language, bool fallback) {
		if (textureTables.ContainsKey(language)) {
			Dictionary<string, string> table = textureTables[language];
			if (table != null) {
				if (table.ContainsKey(name))
					return Resources.Load(table[name]) as Texture2D;
				else
					Debug.LogWarning(string.Format("{0} not found in texture table for the language ({1})", name, language));
			} else {
				Debug.LogWarning(string.Format("There doesn't exist a texture table for the language ({0})", language));
			}
		} else {
			Debug.LogWarning(string.Format("There are no entry for {0} in the texture tables", language));
		}
		return fallback ? GetTexture2DByName(name, defaultLanguage, false) : null;
	}
	
	public bool HasTexture2D(string name) {
		if (textureTables.ContainsKey(currentLanguage)) {
			Dictionary<string, string> table = textureTables[currentLanguage];
			if (table != null && table.ContainsKey(name))
				return true;
		}
		return false;
	}
	#endregion
	
	#region AudioClip Table
	public AudioClip GetAudioClipByName(string name) {
		return GetAudioClipByName(name, currentLanguage);
	}
	
	public AudioClip GetAudioClipByName(string name, string language) {
		return GetAudioClipByName(name, language, true);
	}
	
	/// <summary>
	/// Same flow as the texture lookup, with the one default-language retry.
	/// </summary>
	private AudioClip GetAudioClipByName(string name, string language, bool fallback) {
		if (audioTables.ContainsKey(language)) {
			Dictionary<string, string> table = audioTables[language];
			if (table != null) {
				if (table.ContainsKey(name))
					return Resources.Load(table[name]) as AudioClip;
				else
					Debug.LogWarning(string.Format("{0} not found in audio table for the language ({1})", name, language));
			} else {
				Debug.LogWarning(string.Format("There doesn't exist a audio table for the language ({0})", language));
			}
		} else {
			Debug.LogWarning(string.Format("There are no entry for {0} in the audio tables", language));
		}
		return fallback ? GetAudioClipByName(name, defaultLanguage, false) : null;
	}
	
	public bool HasAudioClip(string name) {
		if (audioTables.ContainsKey(currentLanguage)) {
			Dictionary<string, string> table = audioTables[currentLanguage];
			if (table != null && table.ContainsKey(name))
				return true;
		}
		return false;
	}
	#endregion
	
	/// <summary>
	/// Replaces all three tables; each language folder gets an entry, even an empty one, so
	/// ChangeLanguage accepts every listed language.
	/// </summary>
	public void LoadLocalizedResources() {
		textTables = new Dictionary<string, Dictionary<string, TextAsset>> ();
		textureTables = new Dictionary<string, Dictionary<string, string>> ();
		audioTables = new Dictionary<string, Dictionary<string, string>> ();
		
		foreach(string lang in languages) {
			textTables.Add(lang, LoadAssets<TextAsset>(lang, textPaths));
			textureTables.Add(lang, LoadReferences(lang, texturePaths));
			audioTables.Add(lang, LoadReferences(lang, audioPaths));
		}
	}
	
	private Dictionary<string, string> LoadReferences(string language, string[] paths) {
		Dictionary<string, string> assetTable = new Dictionary<string, string> ();
		foreach (string path in paths) {
			// Loads as any Object and keeps only name and path, so the actual asset is loaded
			// later on request.
			Object temp = Resources.Load("Localization/" + language + path, typeof(Object));
			if (temp != null && temp.name != string.Empty) {
				// Keyed by asset name, so files with the same name in different subfolders of one
				// language collide and the first one kept wins.
				if (!assetTable.ContainsKey(temp.name))
					assetTable.Add(temp.name, "Localization/" + language + path);
				else
					Debug.LogWarning(string.Format("The '{0}' resource table for '{1}' already contains a resource named '{2}'.\n Please rename the resource at '{0}/{3}'", language, "AudioClip Reference", temp.name, path));
			} else {
				Debug.LogWarning(string.Format("No resource of type {0} found for path {1}", "AudioClip Reference", "Localization/" + language + path));
			}
		}
		return assetTable;
	}
	
	private Dictionary<string, T> LoadAssets<T>(string language, string[] paths) where T : Object {
		Dictionary<string, T> assetTable = new Dictionary<string, T>();
		foreach (string path in paths) {
			// Text assets are loaded now and kept in the table.
			T temp = Resources.Load("Localization/" + language + path, typeof(T)) as T;
			if (temp != null && temp.name != string.Empty) {
				if (!assetTable.ContainsKey(temp.name))
					assetTable.Add(temp.name, temp);
				else
					Debug.LogWarning(string.Format("The '{0}' resource table for '{1}' already contains a resource named '{2}'.\n Please rename the resource at '{0}/{3}'", language, typeof(T), temp.name, path));
			} else {
				Debug.LogWarning(string.Format("No resource of type {0} found for path {1}", typeof(T), "Localization/" + language + path));
			}
		}
		return assetTable;
	}
	
	public void ChangeLanguage(string language) {
		ChangeLanguage(language, language);
	}
	
	public void ChangeLanguage(string textLanguage, string voiceLanguage) {
		// A language is accepted only if all three tables list it; otherwise nothing changes and a
		// warning is logged.
		if (textTables.ContainsKey(textLanguage) && textureTables.ContainsKey(textLanguage) && audioTables.ContainsKey(textLanguage)) {
			PlayerPrefs.SetString("CurrentTextLanguage", textLanguage);
			_currentLanguage = textLanguage;
			
			// Strings are cleared, then each file loaded additively, so keys from several files
			// merge and a key repeated across files keeps the first file's value.
			Local.ClearStrings();
			foreach(TextAsset stringFile in stringFiles) {
				if (stringFile != null) {
					if (textTables[currentLanguage].ContainsKey(stringFile.name)) {
						Local.LoadStringsAdditive(textTables[currentLanguage][stringFile.name], currentLanguage);
					} else {
						Debug.LogWarning(string.Format("{1} doesn't exist for current language ({0})", currentLanguage, stringFile.name));
						// A file missing in the current language falls back to the default
						// language's copy; the current language name passed along only labels
						// Local's warnings.
						if (textTables[defaultLanguage].ContainsKey(stringFile.name))
							Local.LoadStringsAdditive(textTables[defaultLanguage][stringFile.name], currentLanguage);
					}
				}
			}
		} else {
			Debug.LogWarning(string.Format("Could not change to {0} as it isn't supported", textLanguage));
		}
	}
	
	/// <summary>
	/// Logs, per pair of languages, file names present in one table and missing from the other.
	/// </summary>
	public void Validate() {
		Debug.Log("Validating text tables");
		ValidateTable(textTables);
		
		Debug.Log("Validating texture tables");
		ValidateReferenceTable(textureTables);
		
		Debug.Log("Validating audio tables");
		ValidateReferenceTable(audioTables);
	}
	
	private void ValidateReferenceTable(Dictionary<string, Dictionary<string, string>> table) {
		List<string> keys = new List<string>();
		List<Dictionary<string, string>> values = new List<Dictionary<string, string>>();
		
		foreach (KeyValuePair<string, Dictionary<string, string>> entry in table) {
			keys.Add(entry.Key);
			values.Add(entry.Value);
		}
		
		// Each unordered pair is visited once (i < j) and checked in both directions; three
		// languages give three pairs.
		for(int i = 0; i < table.Count; i++) {
			for(int j = i + 1; j < table.Count; j++) {
				Dictionary<string, string> first = values[i];
				Dictionary<string, string> second = values[j];
				foreach(KeyValuePair<string, string> entry in first) {
					if (!second.ContainsKey(entry.Key)) { 
						Debug.LogWarning(string.Format("{0} doesn't have the file {1} that {2} has", keys[j], entry.Key, keys[i]));
					}
				}
				foreach(KeyValuePair<string, string> entry in second) {
					if (!first.ContainsKey(entry.Key)) { 
						Debug.LogWarning(string.Format("{0} doesn't have the file {1} that {2} has", keys[i], entry.Key, keys[j]));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Same pairwise comparison as ValidateReferenceTable for tables of loaded assets.
	/// </summary>
	private void ValidateTable<T>(Dictionary<string, Dictionary<string, T>> table) where T : Object {
		List<string> keys = new List<string>();
		List<Dictionary<string, T>> values = new List<Dictionary<string, T>>();
		
		foreach (KeyValuePair<string, Dictionary<string, T>> entry in table) {
			keys.Add(entry.Key);
			values.Add(entry.Value);
		}
		
		for(int i = 0; i < table.Count; i++) {
			for(int j = i + 1; j < table.Count; j++) {
				Dictionary<string, T> first = values[i];
				Dictionary<string, T> second = values[j];
				foreach(KeyValuePair<string, T> entry in first) {
					if (!second.ContainsKey(entry.Key)) { 
						Debug.LogWarning(string.Format("{0} doesn't have the file {1} that {2} has", keys[j], entry.Key, keys[i]));
					}
				}
				foreach(KeyValuePair<string, T> entry in second) {
					if (!first.ContainsKey(entry.Key)) { 
						Debug.LogWarning(string.Format("{0} doesn't have the file {1} that {2} has", keys[i], entry.Key, keys[j]));
					}
				}
			}
		}
	}
	
	[ContextMenu("Print All Tables")]
	private void PrintAllTables() {
		string result = string.Empty;
		result += "TEXT ASSETES\n";
		foreach (KeyValuePair<string, Dictionary<string, TextAsset>> entry in textTables) {
			result += entry.Key + ":\n";
			foreach (KeyValuePair<string, TextAsset> item in entry.Value)
				result += item.Key + "\n";
		}
		result += "TEXTURE ASSETES\n";
		foreach (KeyValuePair<string, Dictionary<string, string>> entry in textureTables) {
			result += entry.Key + ":\n";
			foreach (KeyValuePair<string, string> item in entry.Value)
				result += item.Key + "\n";
		}
		result += "AUDIO ASSETES\n";
		foreach (KeyValuePair<string, Dictionary<string, string>> entry in audioTables) {
			result += entry.Key + ":\n";
			foreach (KeyValuePair<string, string> item in entry.Value)
				result += item.Key + "\n";
		}
		Debug.Log(result);
	}
	
	[ContextMenu("Use Danish")]
	private void UseDanish() {
		// Goes through get, so the call builds the controller's tables first if needed.
		LocalizationController.get.ChangeLanguage("Danish");
	}
	
	[ContextMenu("Use English")]
	private void UseEnglish() {
		LocalizationController.get.ChangeLanguage("English");
	}
}
