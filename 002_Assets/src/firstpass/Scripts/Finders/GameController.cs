using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour, IStorable {
	#region Static properties
	private static bool _isApplicationQuitting = false;
    #endregion

	#region Private and protected variables
	private static GameController instance = null;
	private bool levelJustLoaded = false;
	protected bool triggered = false;
	// Isloading set to true whenever the game controller is loading data somewhere else than here
	private bool _isLoading = false;
	#endregion

	#region Public variables
	// This is the mission that will be spawned when the next level is loaded. This property should not
	// be altered directly, but rather be set through the missino controller
	public string spawnMissionName = string.Empty;
	#endregion

	#region Private variables
	private string _currentMissionName = string.Empty;
	private List<string> loadedLevels = new List<string>();
	private int lastCall = -1;
	#endregion

	#region Protected variables
	protected int signalFrame = -1;	// Frame of last sent signal, used for signal rnegistration

	protected List<string> sentSignals = new List<string>();	// Signals sent during the current frame, used to check if a signal was sent
	#endregion

	#region Public variables
	public string signal = string.Empty;
	#endregion

	#region Singleton
	// The property providing access to the GameController
	public static GameController get {
		get {
			// Only allow access in play mode
			if(Application.isPlaying) {
				// Create instance of not yet created
				if(instance == null && !isApplicationQuitting) {
					// Prefab loaded from Resources. Nothing is created after OnApplicationQuit, so
					// calls during shutdown return null instead of spawning a new controller.
					instance = Instantiate(Resources.Load("Standard/InScene/GameController", typeof(GameController))) as GameController;
					instance.Init();
				}
				return instance;
			} else {
				Debug.LogError("GameController not available in edit mode");
				return null;
			}
		}
	}

	// The property to check if the GameController exist before accessing it
	public static bool exist {
		get {
			return instance != null;
		}
	}
	#endregion

	#region Public methods
	public static void QuitApplication() {
		// The web player cannot quit, so the page is sent elsewhere through JavaScript.
		if(Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer) {	// WebPlayer cannot quit or open URLs
	        Application.ExternalEval("function CloseQuitExit() { document.location = 'http://portal.example'; }");
	        Application.ExternalCall("CloseQuitExit");
	    } else {
			// Ignored in the editor, hence the log below.
			Application.Quit();
	    }

		if(Application.isEditor) {
	        Debug.Log("If this was a real build, the application had now been closed.");
		}
	}
	#endregion

	#region Unity methods
	// Sets itself as the instance, or destroys itself if there is already an instance
	private void Awake() {
		// Destroy takes effect at the end of the frame; disabling stops this duplicate's Update in
		// the meantime.
		if(instance != null && instance != this) {
			Destroy(gameObject);
			enabled = false;
		} else {
			// Set instance
			instance = this;

			// Have it not destroyed on load
			DontDestroyOnLoad(this);

			Init();
		}
	}

	// Initializes controller
	private void Init() {
		// The localization controller is touched before the language is set on it.
		LocalizationController.get.Touch();
		LocalizationController.currentLanguage = "Danish";
		AssetController.get.Touch();

		MissionController.get.GetMissionList();

		// Unity does not send OnLevelWasLoaded for the first scene, so it is run here. lastCall
		// keeps a second call in the same frame from repeating it.
		OnLevelWasLoaded(Application.loadedLevel);
	}
	#endregion
	#region Private and/or protected properties
	// Property to indicate if the application is shutting down, and thereby wheter the GameController
	// is allowed to be created anew
	public static bool isApplicationQuitting {
		get {
			return _isApplicationQuitting;
		}
		private set {
			_isApplicationQuitting = value;
		}
	}

	// Mark the application as shutting down
	private void OnApplicationQuit() {
		isApplicationQuitting = true;
	}

	public string currentMissionName {
		get {
			return _currentMissionName;
		}
	}

	// Property to check if application is run as webplayer
	public static bool isWebPlayer {
		get {
			return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
		}
	}

	// Helper property for accessing loadedLevels (arrays are easier to handle in storage dictionaries than Lists)
	private string[] loadedLevelsArray {
		get {
			string[] value = new string[loadedLevels.Count];
			loadedLevels.CopyTo(value);
			return value;
		}
		set {
			// Rebuilt as a new List; a null value throws in the loop.
			loadedLevels = new List<string>();	// For compatability issues
			foreach(string i in value) {
				loadedLevels.Add(i);
			}
		}
	}
	#endregion

	#region Unity methods
	// Method to handle a level being loaded
	void OnLevelWasLoaded(int level) {
		// Check that current game controller is the one in the scene (a new instance is spawned otherwise)
		// and that the method is not invoked more than once per frame
		if(instance == this && lastCall != Time.frameCount) {

			// Consumed once: it is cleared so a later load does not spawn the mission again.
			if(spawnMissionName != string.Empty) {
				MissionController.get.SpawnMission(spawnMissionName);
				_currentMissionName = spawnMissionName;
				spawnMissionName = string.Empty;
			}

			// The level has been loaded
			levelJustLoaded = true;

			lastCall = Time.frameCount;
		}
	}

	// Resets per-frame state and updates the mouse controller
	private void Update() {
		// Reset 'just loaded' status
		if(levelJustLoaded) {
			// levelJustLoaded stays true from the load until this Update.
			levelJustLoaded = false;
		}

		// Cleared every frame, so code needing cutscene mode must set it again each frame.
		CameraController.get.cutscene = false;

		// In case mouse controller wasn't loaded, when Awake on all objects was called
		if(MouseController.exist) {
			MouseController.get.DoUpdate();
		}
	}
	#endregion
	#region Public methods
	public void PauseGame() {
		// Stops time-scaled motion only; Update still runs.
		Time.timeScale = 0;
		if(pauseEvent != null) {
			pauseEvent();
		}
	}

	public void UnpauseGame() {
		Time.timeScale = 1;
		if(unpauseEvent != null) {
			unpauseEvent();
		}
	}
	#endregion

	#region Event handling
	public event SignalHandler signalEvent;

	public event Callback pauseEvent;
	public event Callback unpauseEvent;

	// Sends a signal to the scene - and logs it in the signal registry
	public void SendSignal(string signal) {
		// Empty signals are neither registered nor sent. Registration comes first, so handlers can
		// query SignalSentThisFrame for this signal.
		if(signal != string.Empty) {
			// Register signal
			RegisterSignal(signal);

			// Send signal
			if(signalEvent != null) {
				signalEvent(signal);
			}
		}
	}

	// Checks if a particular signal was sent during the frame it was registered
	public bool SignalSentThisFrame(string signal) {
		// The list is cleared only when the next signal is registered, so the frame check keeps
		// older signals from matching.
		return signalFrame == Time.frameCount && sentSignals.Contains(signal);
	}

	// Registers a signal, so it can be checked by SignalSentThisFrame
	protected void RegisterSignal(string signal) {
		if(signalFrame != Time.frameCount) {
			signalFrame = Time.frameCount;
			sentSignals.Clear();
		}
		sentSignals.Add(signal);
	}
	#endregion
	#region Protected methods
	// Handle agents
	private void ExecuteAgents() {

	}

	// Handle puppets
	private void UpdatePuppets() {
	}
	#endregion

	#region Scene methods
	// Clear the current level - destroy all interactive objects, agents and sensos etc
	public void ClearScene() {
		// These objects and their descendants survive the clear.
		GameObject[] ignore = new GameObject[] {
			gameObject,
			GUIController.get.gameObject,
			CameraController.get.gameObject,
			AudioController.get.gameObject,
			VoiceController.get.gameObject,
			LevelLoader.get.gameObject
		};

		foreach(GameObject go in FindObjectsOfType(typeof(GameObject))) {
			if(!Utilities.isDescendentOf(go, ignore)) {
				foreach(MonoBehaviour mb in go.GetComponents(typeof(MonoBehaviour))) {
					// Destroy is deferred to the end of the frame, so coroutines are stopped now.
					mb.StopAllCoroutines();
				}
				Destroy (go);
			}
		}

		// Drops every subscriber, including those on the kept objects.
		signalEvent = null;
		loadedLevels = new List<string>();

		_currentMissionName = string.Empty;

		InfoController.get.Clear();
		GUIController.get.Clear();
		CameraController.get.Clear();
		InGameGUI.get.Clear();
	}
	#endregion

	#region Editor methods
	[ContextMenu("SendSignal")]
	private void DoSend() {
		if(Application.isPlaying) {
			SendSignal(signal);
		}
	}
	#endregion

	#region Implementation of IStorable
	public bool isLoading {
		get {
			return _isLoading;
		}
		private set {
			_isLoading = value;
		}
	}

    public string storageID {
        get {
            // Type name, so a subclass stores under its own ID.
            return GetType().ToString();
        }
    }

	public Hashtable storageData {
		get {
			Hashtable value = new Hashtable();
			value["loadedLevelName"] = Application.loadedLevelName;
			// Saved under the spawn key, so restoring respawns the current mission when the level
			// loads.
			value["spawnMissionName"] = currentMissionName;
			value["loadedLevels"] = loadedLevelsArray;
			value["cameraController"] = CameraController.get.storageData;
			value["infoController"] = InfoController.get.storageData;
			return value;
		}
		set {
			// Order matters: the scene is cleared before the level loads, and spawnMissionName is
			// set before it, so OnLevelWasLoaded spawns the mission. isLoading stays true until
			// LoadTheRest ends.
			isLoading = true;
			ClearScene();
			spawnMissionName = (string)value["spawnMissionName"];
			loadedLevelsArray = (string[])value["loadedLevels"];
			LevelLoader.get.Load((string)value["loadedLevelName"]);

			StartCoroutine("LoadTheRest", value);
		}
    }
	public Hashtable storageDataDefaults {
		get {
			Hashtable value = new Hashtable();
			value["spawnMissionName"] = string.Empty;
			value["variables"] = new Hashtable();
			value["loadedLevels"] = new string[0];
			value["agents.Count"] = 0;
			// Side effect: reading the defaults resets the info and camera controllers.
			InfoController.get.storageData = InfoController.get.storageDataDefaults;
			CameraController.get.storageData = CameraController.get.storageDataDefaults;
			return value;
		}
	}
	#endregion

	#region Private methods
	// Helper method for setting storageData values that are only usable after the level has been loaded
	private IEnumerator LoadTheRest(Hashtable value) {
		// Wait for scene to be ready (needed for cameraController)
		while(LevelLoader.get.isLoading) {
			// 0 to only return at next frame
			yield return 0;
		}

		// Set values
		InfoController.get.storageData = (Hashtable)value["infoController"];
		// Camera data needs the loaded scene, hence the wait above.
		CameraController.get.storageData = (Hashtable)value["cameraController"];

		// Wait for next frame (needed for scene objects to be killed)
		yield return 0;

		// Set the GameController status
		isLoading = false;
	}
	#endregion
}
