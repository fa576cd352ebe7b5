using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The asset controller is there to help streamline and centralise the asset loading process
/// </summary>
public class AssetController : MonoBehaviour {
	/* PATH LISTS */
	// Lists that are build at edittime so that they can be searched at runtime for assets of their type
	// (Built at edit time as they cannot be searched at runtime)
	// The lists are build with paths given by the names of the files they represent
	// building with instance IDs is not possible as IDs change with the map of assets included at build
	[HideInInspector]
	public string[] textPaths;
	[HideInInspector]
	public string[] texturePaths;
	[HideInInspector]
	public string[] audioPaths;
	
	/* PATH TABLES */
	// Searches need to occur multiple times per browse so it is more efficient to store them in a table
	// that can be searched via hashing every browse
	// The tables store paths with file names as their key
	private Dictionary<string, string> textTable;
	private Dictionary<string, string> textureTable;
	private Dictionary<string, string> audioTable;
	
	#region Singleton
	
	private static AssetController instance = null;
	public static AssetController get {
		get {
			if (instance == null) {
				// The asset is loaded rather than instantiated, so the path arrays it holds are
				// the ones serialised with it by BuildPathLists.
				instance = Resources.Load("Standard/EditMode/AssetController", typeof(AssetController)) as AssetController;
				
				// Build the path lists of the instance only upon first aqqisition 
				if (Application.isEditor) {
					// Directory scanning reads the project folders, so it only runs in the editor;
					// a player relies on the arrays already serialised on the asset.
					instance.BuildPathLists();
				}
				
				// Build the dictionaries upon acquisition just in case an AsetType folder has been edited
				instance.BuildPathDictionary();
			}
			return instance;
		}
	}
	
	// Function use to guarantee initialisation
	public void Touch() {}
	
	#endregion

	#region Path Lists
	// ------------------------PATH LISTS-------------------------
	// Loops through each folder in the SharedAssets structure and 
	// adds it to the correct list based on what files it comain
	[ContextMenu("Rebuild Path Lists")]
	public void BuildPathLists() {
		List<string> tempList = new List<string>();
		
		// All three scans start from the same Resources/Shared Assets folder, and each file is
		// tested against the requested type.
		FindPathsTo<TextAsset>(Application.dataPath + "/Resources/Shared Assets/", ref tempList);
		textPaths = new string[tempList.Count];
		tempList.CopyTo(textPaths);
		
		tempList = new List<string>();
		FindPathsTo<Texture2D>(Application.dataPath + "/Resources/Shared Assets/", ref tempList);
		texturePaths = new string[tempList.Count];
		tempList.CopyTo(texturePaths);
		
		tempList = new List<string>();
		FindPathsTo<AudioClip>(Application.dataPath + "/Resources/Shared Assets/", ref tempList);
		audioPaths = new string[tempList.Count];
		tempList.CopyTo(audioPaths);
		
		// Rebuild the path table whenever the path lists are rebuilt
		BuildPathDictionary();
	}
	
	// Recursive function that takes a list for ease of use
	// Checks a directory and all folders contained in it for files of type T
	private void FindPathsTo<T>(string dir, ref List<string> pathList) where T : UnityEngine.Object {
		foreach (string file in Directory.GetFiles(dir)) {
			// Example: dataPath + "/Resources/Shared Assets/UI/click.wav" becomes "Shared
			// Assets/UI/click.wav", a Resources-relative path.
			string path = file.Replace(Application.dataPath + "/Resources/", string.Empty);
			
			if (Application.platform == RuntimePlatform.WindowsEditor) {
				// On Windows the separators added by Directory.GetFiles are backslashes, and
				// Resources paths use forward slashes.
				path = path.Replace("\\", "/");
			}
			
			// Resources.Load takes paths without extensions, so "UI/click.wav" becomes "UI/click";
			// only the last dot is cut, so "a.b.wav" becomes "a.b".
			if (path.IndexOf(".") != -1) {
				path = path.Substring(0, path.LastIndexOf("."));
				
			}
			
			// Loading is the type test: a .meta file keeps "click.wav" after the cut and loads
			// nothing, so it is skipped.
			T asset = Resources.Load(path, typeof(T)) as T;
			
			if (asset) {
				// Strips the leading "Shared Assets/" ("Shared Assets/UI/click" becomes
				// "UI/click"); LoadAsset adds it back.
				path = path.Remove(0, path.IndexOf("/") + 1);
				// Two files that differ only by extension produce the same path and are kept once.
				if (!pathList.Contains(path)) {
					pathList.Add(path);
				}
			}
		}
		// Files come before subfolders, depth first; this order decides which duplicate name
		// GeneratePathsDictionary keeps.
		foreach (string directory in Directory.GetDirectories(dir)) {
			FindPathsTo<T>(directory, ref pathList);
		}
	}
	#endregion
	#region Path Tables
	// ------------------------PATH TABLES-------------------------
	// Builds the path dictionaries that correspond to their resource type (Text, Texture, Audio)
	// Paths are split up into folders via "/" so that the resource name can be taken out of them
	// The resource name will be the dictionary key, and the rest of the path will be the value
	public void BuildPathDictionary() {
		// The tables are not serialised, so they are rebuilt from the serialised arrays each time.
		textTable = GeneratePathsDictionary<TextAsset>(textPaths);
		textureTable = GeneratePathsDictionary<Texture2D>(texturePaths);
		audioTable = GeneratePathsDictionary<AudioClip>(audioPaths);
	}
	
	// Generates a dictionary tied to the corresponding type given an array of paths
	// Dictionaries will not accept duplicate keys, as such a warning is thrown if a duplicate is encountered
	private Dictionary<string, string> GeneratePathsDictionary<T>(string[] paths) where T : UnityEngine.Object {
		Dictionary<string, string> pathTable = new Dictionary<string, string>();
		
		foreach (string path in paths) {
			// The key is the last segment: "UI/click" gives "click"; a path with no "/" is used
			// whole.
			string resourceName = path.Remove(0, path.LastIndexOf("/") + 1); // name of the resource (last bit of path)
			
			if (resourceName != string.Empty)
			{
				// The first path wins; a later file with the same name in another folder cannot be
				// reached by name.
				if (!pathTable.ContainsKey(resourceName)) {
					pathTable.Add(resourceName, path); // key: resource name, value: path
				} else {
					Debug.LogWarning(string.Format("The path dictionary for '{0}' already contains a resource named '{1}'.\n Please rename the resource at '{2}'", typeof(T), resourceName, path));
				}
			}
			else
				Debug.LogWarning(String.Format("Asset name was empty for {0} at {1}", typeof(T), "Shared Assets/" + path));
		}
		
		return pathTable;
	}
	#endregion
	#region Get Resource Types
	// ------------------RESOURCE / DICTIONARY METHODS-------------------
	// As all of the calls to the different resource types share a lot of code,
	// and the different resource tables are categorised based on the paths in memory
	// the overall structure of the 3 get methods are very similar.
	// They search their dictionary for the parameter given as the key, if the key exist
	// the path to the resource is given to a common loading agent, which returns the resource.
	// If the resource hasn't been found, the appropriate error is thrown.
	
	/// <summary>
	/// Gets a TextAsset based on the given name.
	/// </summary>
	/// <returns>
	/// Returns the resource, returns null if not found.
	/// </returns>
	/// <param name='name'>
	/// The name of the resource minus file extension
	/// </param>
	public TextAsset GetTextAssetByName(string name) {
		// The name must not be null, since Dictionary.ContainsKey throws on a null key.
		if (textTable.ContainsKey(name)) {
			return LoadAsset<TextAsset>(textTable[name]);
		}
		
		Debug.LogWarning(string.Format("{0} not found in text table", name));
		return null;
	}
	/// <summary>
	/// Determines if the asset controller has the text asset with the given name.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has text asset.
	/// </returns>
	/// <param name='name'>
	/// name of the text asset minus extension
	/// </param>
	public bool HasTextAsset(string name) {
		return textTable.ContainsKey(name);
	}
	/// <summary>
    /// Gets a Texture given the resource name if a Texture under path Standard/Shared Assets/ has been found.
    /// </summary>
    /// <returns>
    /// Returns the resource, returns null if not found.
    /// </returns>
    /// <param name='name'>
    /// The name of the resource minus file extension
    /// </param>
	public Texture2D GetTexture2DByName(string name) {
		if (textureTable.ContainsKey(name)) {
			return LoadAsset<Texture2D>(textureTable[name]);
		}
		
		Debug.LogWarning(string.Format("{0} not found in texture table", name));
		return null;
	}
	/// <summary>
	/// Determines if the asset controller has the Texture2D with the given name.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has a texture asset.
	/// </returns>
	/// <param name='name'>
	/// name of the Texture2D minus extension
	/// </param>
	public bool HasTexture2D(string name) {
		return textureTable.ContainsKey(name);
	}
	/// <summary>
    /// Gets an AudioClip based on the given name.
    /// </summary>
    /// <returns>
    /// Returns the resource, returns null if not found.
    /// </returns>
    /// <param name='name'>
    /// The name of the resource minus file extension
    /// </param>
	public AudioClip GetAudioClipByName(string name) {
		if (audioTable.ContainsKey(name)) {
			return LoadAsset<AudioClip>(audioTable[name]);
		}
		
		// Unlike the text and texture lookups, a miss here logs nothing; callers such as
		// AudioController.Init log their own warning.
		return null;
	}
	/// <summary>
	/// Determines if the asset controller has the AudioClip with the given name.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance has an audio clip.
	/// </returns>
	/// <param name='name'>
	/// name of the AudioClip minus extension
	/// </param>
	public bool HasAudioClip(string name) {
		return audioTable.ContainsKey(name);
	}
	private T LoadAsset<T>(string path) where T : UnityEngine.Object 
    {
		// Adds back the "Shared Assets/" prefix removed in FindPathsTo.
		T asset = Resources.Load(string.Format("Shared Assets/{0}", path), typeof(T)) as T;
		
		// Stray files such as desktop.ini can end up in the asset folders and mess up builds,
		// they are caught by their empty name.
		if (asset == null || asset.name == string.Empty) {
			Debug.LogWarning(string.Format("No resource of type {0} found for path Shared Assets/{1}", typeof(T), path));
		}
			
    	return asset;
   	}
	#endregion
	/// <summary>
	/// Lists only the keys; the stored paths are not printed.
	/// </summary>
	[ContextMenu("Print All Tables")]
	private void PrintAllTables()
	{
		string debugString = string.Empty;
		
		debugString += "TEXT ASSETES\n";;
		foreach (KeyValuePair<string, string> node in textTable)
		{
			debugString += node.Key + "\n";
		}
		
		debugString += "TEXTURE ASSETES\n";;
		foreach (KeyValuePair<string, string> node in textureTable)
		{
			debugString += node.Key + "\n";
		}
		
		debugString += "AUDIO ASSETES\n";;
		foreach (KeyValuePair<string, string> node in audioTable)
		{
			debugString += node.Key + "\n";
		}
		
		Debug.Log(debugString);
	}
}
