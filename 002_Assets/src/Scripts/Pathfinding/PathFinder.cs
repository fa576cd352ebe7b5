/*
 * Keeps one NavMesh per scene name, gathered from child objects, and hands them out by scene. The
 * get accessor finds the PathFinder in the scene on first use, builds the table through Init and
 * keeps the object across level loads. Lookups by Scene go through its ToString name, and calls
 * without an argument use the loaded level's name.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder : MonoBehaviour
{
	private Dictionary<string, NavMesh> navMeshes;

	private static PathFinder instance = null;
	public static PathFinder get
	{
		get
		{
			if(instance == null)
			{
				instance = FindObjectOfType(typeof(PathFinder)) as PathFinder;
				if(instance != null)
				{
					instance.Init();
					DontDestroyOnLoad(instance);
				}
				else
				{
					Debug.LogError(string.Format("No path finder found in scene {0}", Application.loadedLevelName));
				}
			}
			return instance;
		}
	}
	
	public static bool exist
	{
		get
		{
			return instance != null;
		}
	}

	public Scene draw;
	public float triangleScale = 1.0f;

	void Awake()
	{
		// A second PathFinder removes itself so only the stored instance serves lookups.
		if(instance != null && instance != this)
		{
			Destroy(this.gameObject);
			this.enabled = false;
			return;
		}
	}

	[ContextMenu("Recalculate all navMeshes")]
	private void Init()
	{
		NavMesh m;
		navMeshes = new Dictionary<string, NavMesh>();
		foreach(Component cmp in GetComponentsInChildren(typeof(NavMesh)))
		{
		 	// Layer 2 is Unity's built-in Ignore Raycast layer.
		 	cmp.gameObject.layer = 2;
			m = (NavMesh)cmp;
			// The first mesh per scene name wins; later duplicates are logged and never
			// initialized.
			if(!navMeshes.ContainsKey(m.scene.ToString()))
			{
				m.Init();
				navMeshes.Add(m.scene.ToString(), m);
			}
			else
			{
				Debug.LogWarning(string.Format("A navMesh for {0} already found, ignoring", m.scene.ToString()));
			}
		}
		
	}

	public NavMesh GetMesh()
	{
		return GetMesh(Application.loadedLevelName);
	}

	public NavMesh GetMesh(Scene scene)
	{
		return GetMesh(scene.ToString());
	}

	public NavMesh GetMesh(string sceneName)
	{
		if(navMeshes.ContainsKey(sceneName))
		{
			return navMeshes[sceneName];
		}

		// An unknown name logs every available key and returns null, so callers can test HasMesh
		// first.
		Debug.LogError(string.Format("No walk mesh found for {0}\nAvailable scenes are:", sceneName));
		foreach(KeyValuePair<string, NavMesh> pair in navMeshes)
		{
			Debug.LogError(pair.Key + "\n");
		}

		return null;
	}

	public bool HasMesh()
	{
		return HasMesh(Application.loadedLevelName);
	}

	public bool HasMesh(Scene scene)
	{
		return HasMesh(scene.ToString());
	}

	public bool HasMesh(string sceneName)
	{
		return navMeshes.ContainsKey(sceneName);
	}

	[System.Obsolete("PathFinder.HasMeshFor is obsolete, use PathFinder.HasMesh instead")]
	public bool HasMeshFor(Scene scene)
	{
		return navMeshes.ContainsKey(scene.ToString());
	}

	[ContextMenu("Create new navMesh")]
	private void CreateNewMesh()
	{
		if(gameObject.active)
		{
			GameObject gameObject		= new GameObject();
			gameObject.name				= Application.loadedLevelName;
			gameObject.transform.parent = this.transform;
			gameObject.AddComponent(typeof(NavMesh));
		}
		else
		{
			Debug.LogWarning("New meshes can only be added to a path finder instance");
		}
	}

	void OnDrawGizmos()
	{
		// Going through get builds the table during editor drawing if it is not built yet.
		if(draw != Scene.No_scene && get.navMeshes.ContainsKey(draw.ToString()))
		{
			get.navMeshes[draw.ToString()].Draw(triangleScale);
		}
	}
}
