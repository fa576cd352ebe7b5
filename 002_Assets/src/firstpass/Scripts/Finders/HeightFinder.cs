using UnityEngine;
using System.Collections.Generic;

// The HeightFinder keeps track of the various HeightMeshes at scene in the game.
// It is used for place to place movement
// When present in a scene a HeightFinder should also be located there
public class HeightFinder : MonoBehaviour {
	#region Private variables
	// The dictionary of all height meshes
	private Dictionary<string, HeightMesh> heightMeshes;
	#endregion

	#region Public variables
	// Scene to draw if several are available
	public Scene draw;

	// Length landmark only used for debugging triangles
	public float triangleScale = 1;
	#endregion

	#region Singleton
	// The cached instance of the HeightFinder
	private static HeightFinder instance = null;

	// The public property get accessor
	// NOTE: Much simpler accessor than the one in GameController, since query for height positions
	// should be relatively fast
	public static HeightFinder get {
		get {
			if(instance == null) {
				// Find in the scene
				instance = FindObjectOfType(typeof(HeightFinder)) as HeightFinder;

				// Set DontDestroyOnLoad
				if(instance != null) {
					instance.Init();

					DontDestroyOnLoad(instance);
				} else {
					Debug.LogError(string.Format("No height finder found in scene"));
				}
			}
			return instance;
		}
	}

	public static bool exist {
		get {
			return instance != null;
		}
	}
	#endregion

	#region Unity methods
	// Unity method to handle several HeightFinder being present in the scene
	private void Awake() {
		if(instance != null && instance != this) {
			Destroy(gameObject);
			enabled = false;
		}
	}
	#endregion

	// Initialize the height finder by making the dictionary of height meshes
	// It is done like this to facilitate editor initialization
	[ContextMenu("Recalculate all height meshes")]
	private void Init() {
		heightMeshes = new Dictionary<string, HeightMesh>();
		foreach(HeightMesh hm in GetComponentsInChildren(typeof(HeightMesh))) {
			hm.gameObject.layer = 2;
			// Add only if not previously added
			if(!heightMeshes.ContainsKey(hm.scene.ToString())) {
				hm.Init();
				heightMeshes.Add(hm.scene.ToString(), hm);
			} else {
				Debug.LogWarning(string.Format("A height mesh for {0} already found, ignoring", hm.scene.ToString()));
			}
		}
	}

	// Get the scene's corresponding HeightMesh - default if none is specified
	public HeightMesh GetMesh() {
		return GetMesh(Application.loadedLevelName);
	}

	// Get the HeightMesh corresponding to the particular scene passed
	public HeightMesh GetMesh(Scene scene) {
		return GetMesh(scene.ToString());
	}

	// Get the HeightMesh corresponding to the scene with the passed name
	public HeightMesh GetMesh(string sceneName) {
		if(heightMeshes.ContainsKey(sceneName)) {
			return heightMeshes[sceneName];
		}

		Debug.LogError(string.Format("No height mesh found for {0}\nAvailable scenes are:", sceneName));
		foreach(KeyValuePair<string, HeightMesh> entry in heightMeshes) {
			Debug.LogError(entry.Key + "\n");
		}
		return null;
	}

	// Easy check of presence of current height mesh
	public bool HasMesh() {
		return HasMesh(Application.loadedLevelName);
	}

	// Easy check with typesafety
	public bool HasMesh(Scene scene) {
		return HasMesh(scene.ToString());
	}

	// Easy check
	public bool HasMesh(string sceneName) {
		return heightMeshes.ContainsKey(sceneName);
	}

	#region Editor methods
	// Editor only method to instantiate a new heightmesh
	[ContextMenu("Create new heightMesh")]
	private void CreateNewMesh() {
		if(gameObject.active) {
			GameObject go = new GameObject()
			{
				name = Application.loadedLevelName,
			    transform = {
					parent = transform
			    }
			};
			go.AddComponent(typeof(HeightMesh));
		} else {
			Debug.LogWarning(string.Format("New meshes can only be added to a height finder instance"));
		}
	}

	// Editor only drawing method to show triangles in current scene that the height finder knows of
	private void OnDrawGizmos() {
		if(draw != Scene._Empty && get.heightMeshes.ContainsKey(draw.ToString())) {
			get.heightMeshes[draw.ToString()].Draw(triangleScale);
		}
	}
	#endregion
}
