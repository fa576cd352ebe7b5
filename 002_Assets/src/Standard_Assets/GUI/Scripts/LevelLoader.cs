/*
 * Keeps one persistent loader object that switches Unity levels behind a loading screen with an
 * audio fade. Every Load overload stores either a scene name or an index, plus an optional
 * background, then starts DoLoad. DoLoad waits until the GUI stops waiting on the user, pauses,
 * cuts short any running fade, fades the master volume out, unpauses and loads. OnLevelWasLoaded
 * then hides the screen and fades the volume back to the level captured at fade-out.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour {
	public Font font;
	public float fadeDuration;
	public Texture2D defaultBackground;
	
	private string levelName = string.Empty;
	private int levelIndex = -1;
	private int previousLevelIndex = -1;
	private float originalMasterVolume = 1;
	private bool loading = false;
	private bool showGUI = false;
	private bool fading = false;
	private Texture2D background = null;
	private bool stopFade = false;
	
	private static LevelLoader instance = null;
	
	public bool isLoading {
		get { return loading; }
	}
	public bool isFading {
		get { return fading; }
	}
	
	/// <summary>
	/// Created on first access from a Resources prefab and kept across level loads, which
	/// OnLevelWasLoaded depends on to fire after the switch.
	/// </summary>
	public static LevelLoader get {
		get {
			if(instance == null) {
				instance = (Instantiate(Resources.Load("Standard/Instantiated/LevelLoader", typeof(LevelLoader))) as LevelLoader);
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}
	
	public void Load(string levelName) {
		Load (levelName, null);
	}

	public void Load(string levelName, Texture2D background) {
		if(levelName != string.Empty) {
			this.levelName = levelName;
			this.levelIndex = -1;
			this.background = background;
			StartCoroutine(DoLoad());
		} else {
			UnityEngine.Debug.LogError("Cannot load a level without a level name");
		}
	}
	
	public void Load(Scene level) {
		// MainMenu loads by index 0; any other value loads the scene named like the enum member.
		if(level == Scene.MainMenu) {
			Load(0);	// The main menu is the first level
		} else {
			Load(level.ToString());
		}
	}
	
	public void Load(int levelIndex) {
		Load(levelIndex, this.background);
	}
	
	public void Load(int levelIndex, Texture2D background) {
		if(levelIndex > -1 && levelIndex < Application.levelCount) {
			this.levelName = string.Empty;
			this.levelIndex = levelIndex;
			this.background = background;
			StartCoroutine(DoLoad());
		} else {
			UnityEngine.Debug.LogError("Cannot load a level when the level index is out of bounds: " + levelIndex);
		}
	}
	
	public void LoadPreviously() {
		if(previousLevelIndex != -1) {
			Load(previousLevelIndex);
		} else {
			UnityEngine.Debug.LogWarning("No previous level has been loaded");
		}
	}
	
	private IEnumerator DoLoad() {
		this.loading = true;
		while(GUIController.get.waitingForUser) {
			yield return 0;
		}
		this.showGUI = true;
		GameController.get.PauseGame();
		// Held true for exactly one frame so that a fade-in still running from the previous load
		// breaks out before the fade-out starts.
		this.stopFade = true;
		yield return 0;
		this.stopFade = false;
		yield return StartCoroutine("Fade", FadeType.FADE_OUT);
		GameController.get.UnpauseGame();
		// Recorded just before switching so that LoadPreviously can come back here.
		previousLevelIndex = Application.loadedLevel;
		if(levelName != string.Empty) {
			Application.LoadLevel(levelName);
		} else {
			Application.LoadLevel(levelIndex);
		}
	}

	public void SetBackground(Texture2D background) {
		this.background = background;
	}
	
	private void OnLevelWasLoaded(int index) {
		this.loading = false;
		this.showGUI = false;
		this.background = null;
		StopCoroutine("Fade");
		StartCoroutine("Fade", FadeType.FADE_IN);
	}
	
	private IEnumerator Fade(FadeType fadeType) {
		this.fading = true;
		if(fadeType == FadeType.FADE_OUT) {
			originalMasterVolume = AudioController.get.masterVolume;
		}
		// Timed in real time, which Time.timeScale does not affect. With a duration of 2 and 1
		// second elapsed, the volume sits halfway between start and target; a duration of 0 or
		// less jumps straight to the target.
		float duration = fadeDuration;
		float startTime = Time.realtimeSinceStartup;
		float startValue = AudioController.get.masterVolume;
		float targetValue = fadeType == FadeType.FADE_IN ? originalMasterVolume : 0;
		while(true) {
			float elapsedTime = Time.realtimeSinceStartup -  startTime;
			AudioController.get.masterVolume = duration > 0 ? Mathf.Lerp(startValue, targetValue, elapsedTime / duration) : targetValue;
			if(elapsedTime > duration || stopFade) {
				AudioController.get.masterVolume = targetValue;
				break;
			} else {
				yield return 0;
			}
		}
		this.fading = false;
	}

	public void OnGUI () {
		if(this.showGUI) {
			Rect screenRect = CameraController.get.screenRect;
			// A lower depth draws on top, so the loading screen covers GUI drawn at higher depths.
			GUI.depth = -101;
			GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
			labelStyle.font = font;
			GUI.BeginGroup(screenRect);
				// The default image fills and crops the screen; a per-load background is drawn
				// over it scaled to fit, and the label sits at the bottom right.
				if(defaultBackground) {
					GUI.DrawTexture(CameraController.get.normalizedScreenRect, defaultBackground, ScaleMode.ScaleAndCrop);
				}
				if(background) {
					GUI.DrawTexture(CameraController.get.normalizedScreenRect, background, ScaleMode.ScaleToFit);
				}
				GUILayout.BeginArea(CameraController.get.normalizedScreenRect);
					GUILayout.FlexibleSpace();
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						GUILayout.Label(Local.STR["Loading"] + "...", labelStyle.SetStretchWidthHeight(false, false));
						GUILayout.Space(15);
					GUILayout.EndHorizontal();
					GUILayout.Space(10);
				GUILayout.EndArea();
			GUI.EndGroup();
		}
	}	
}
