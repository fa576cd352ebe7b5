using System.Collections.Generic;
using UnityEngine;

public class Mission : MonoBehaviour {
	[System.Serializable]
	public class ScenePrefabCollection {
		public Scene scene;
		public string escapeSignal = string.Empty;
		public GameObject[] prefabs = new GameObject[0];
	}
		
	/// <summary>
	/// Sorts null missions first and compares the rest by order; the difference is clamped to -1, 0
	/// or 1, so orders 5 and 2 give 1.
	/// </summary>
	public class OrderComparer : IComparer<Mission> {
	    public int Compare(Mission x, Mission y) {
			if(x == null)
				return -1;
			if(y == null)
				return 1;
	        return Mathf.Clamp(x.order - y.order, -1, 1);
	    }
	}
	
	public string missionName = string.Empty;
	public int order;
	public GameObject[] globalPrefabs = new GameObject[0];
	public ScenePrefabCollection[] scenePrefabs = new ScenePrefabCollection[0];
	public Scene startScene;
	
	/// <summary>
	/// Frame number of the last scene setup, or -1 if none has run yet.
	/// </summary>
	private int lastCall = -1;
	/// <summary>
	/// Keeps OnEnable from subscribing Signal to the controller's event more than once.
	/// </summary>
	private bool registered = false;
	
	/// <summary>
	/// Spawns the global prefabs as children of this mission that survive scene loads, then runs
	/// setup for the scene already loaded and the spawn hook.
	/// </summary>
	public void Init() {
		foreach(GameObject prefab in globalPrefabs) {
			if(prefab) {
				GameObject go = Instantiate(prefab) as GameObject;
				go.transform.parent = transform;
				DontDestroyOnLoad(go);
			}
		}
		
		OnLevelWasLoaded(Application.loadedLevel);
		OnMissionSpawn();
	}
	
	protected virtual void OnEnable() {
		if (GameController.exist && !registered) {
			GameController.get.signalEvent += Signal;
			registered = true;
		}
	}
	
	/// <summary>
	/// Clears the flag so that a later OnEnable subscribes again.
	/// </summary>
	protected virtual void OnDisable() {
		if (GameController.exist) {
			GameController.get.signalEvent -= Signal;
			registered = false;
		}
	}
	
	public virtual void Signal(string signal) {
		if (signal == "_ShowDebrief") {
			Debug.Log("GOTO DEBRIEF");
		}
	}
	
	void OnLevelWasLoaded(int level) {
		// Due to the lazy initialize above this will sometimes get loaded twice
		// Cancel the second initializing
		if (lastCall != Time.frameCount) {
			foreach(GameObject prefab in GetCurrentScenePrefabCollection().prefabs) {
				if(prefab)
					Instantiate(prefab);
			}
			// Queues the stored object states with a zero delay instead of applying them in this
			// call.
			Invoke("DoApplyStoredObjectStates", 0);
			lastCall = Time.frameCount;
			
			LevelWasLoaded();
		}
	}
	
	private void DoApplyStoredObjectStates() {
		InfoController.get.ApplyStoredObjectStates();
	}
	
	protected virtual void LevelWasLoaded() {}
	protected virtual void OnMissionSpawn() {}
	
	/// <summary>
	/// Runs when the component is edited: it marks the mission list for refresh and trims the
	/// global prefab array.
	/// </summary>
	void OnValidate() {
		MissionController.refresh = true;
		Utilities.TrimArray<GameObject>(ref globalPrefabs);
	}
	
	public ScenePrefabCollection GetCurrentScenePrefabCollection() {
		return GetPrefabCollection(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Matches by the scene value's string form; an unknown name gets an empty collection rather
	/// than null, so the spawn loop has no prefabs to create.
	/// </summary>
	public ScenePrefabCollection GetPrefabCollection(string scene) {
		foreach(ScenePrefabCollection pc in scenePrefabs)
			if(scene == pc.scene.ToString())
				return pc;
		return new ScenePrefabCollection();
	}
}
