/*
 * Holds Mission templates on a prefab loaded from Resources and clones one by name to be the
 * current mission, kept across scene loads. The static get property loads the prefab on first use
 * and calls Init whenever refresh is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionController : MonoBehaviour {
	/// <summary>
	/// Set on first load and by AddNewMission; nothing here sets it back, so once true every get
	/// call runs Init.
	/// </summary>
	public static bool refresh = false;
	public Mission[] missions = new Mission[0];
	private Mission _currentMission;
	
	private static MissionController instance = null;
	public static MissionController get {
		get {
			if (instance == null) {
				instance = Resources.Load("Standard/EditMode/MissionController", typeof(MissionController)) as MissionController;
				refresh = true;
			}
			if (refresh)
				instance.Init();
			return instance;
		}
	}
	

	private void Init() {
	
	}
	
	public Mission currentMission {
		get {
			return _currentMission;
		}
	}
	
	public bool MissionExist(string missionName) {
		// Compares the Unity object name, not missionName; null entries are skipped by the
		// object's bool check.
		foreach(Mission m in missions)
			if(m && m.name == missionName)
				return true;
		return false;
	}
	
	public Mission GetMissionTemplate(string missionName) {
		foreach(Mission m in missions)
			if(m && m.name == missionName)
				return m;
		Debug.LogWarning(string.Format("No mission named {0} found in mission controller", missionName));
		// An unknown name returns a new Mission rather than null.
		return new Mission();
	}
	
	public void SpawnMission(string missionName) {	
		Mission template = GetMissionTemplate(missionName);
		// Cloning happens only for a known name, so the placeholder from an unknown name is never
		// instantiated and the current mission stays as it was.
		if(MissionExist(missionName)) {
			_currentMission = Instantiate(template) as Mission;
			// The clone survives scene loads; the template stays untouched.
			DontDestroyOnLoad(_currentMission);
			_currentMission.Init();
		}
	}
	
	public List<Mission> GetMissionList() {
		return new List<Mission>(missions);
	}
	
	public string[] GetMissionNames() {
		string[] tmp = new string[missions.Length];
		for(int i = 0; i < missions.Length; i++) {
			// Null entries become empty strings so indices match missions; this uses missionName,
			// unlike the name-based lookups.
			tmp[i] = missions[i] ? missions[i].missionName : string.Empty;
		}
		return tmp;
	}
	
	[ContextMenu("Add New Mission")]
	void AddNewMission() {
		// Adds a Mission component to this object; the missions array is not extended.
		gameObject.AddComponent(typeof(Mission));
		refresh = true;
	}
}
