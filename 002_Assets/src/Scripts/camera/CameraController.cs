/*
 * Runs one camera rig for the scene. Each LateUpdate it moves the rig by running the secondary
 * CameraBehaviour, or the primary one if no secondary is set. It then layers timed CameraEffects
 * on top and puts the saved position, rotation and field of view back in OnPostRender. It also
 * letter- or pillarboxes every registered camera to a fixed aspect, runs screen fades on a
 * coroutine, and saves or loads its behaviours and camera-area state through IStorable. Init must
 * run before anything that uses cachedTransform; it runs through Awake, or through the static get
 * accessor when that finds the instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


/// <summary>
/// Awake, LateUpdate and OnValidate also run in the editor, which is why the behaviour and effect
/// logic is guarded by Application.isPlaying.
/// </summary>
[ExecuteInEditMode]
public class CameraController : MonoBehaviour, IStorable {
	#region Public fields
	public AspectMode aspectMode;
	
	/// <summary>
	/// Init sets this camera's background colour outside the editor, so it must be assigned in
	/// player builds.
	/// </summary>
	public Camera blackCamera;
	/// <summary>
	/// The raw arrays may hold null slots; the perspectiveCameras and orthographicCameras
	/// properties filter these out.
	/// </summary>
	[HideInInspector]
	public Camera[] _perspectiveCameras = new Camera[0];
	[HideInInspector]
	public Camera[] _orthographicCameras = new Camera[0];
	// Public for editor window cuddly hugs
	[HideInInspector]
	public float _fieldOfView = 47;
	/// <summary>
	/// OnValidate pushes these serialized values to the cameras whenever the inspector changes.
	/// </summary>
	[HideInInspector]
	public float _orthographicSize = 0.6f;
	/// <summary>
	/// These are spherical coordinates around a target, with angles in radians; ClampSpherical
	/// keeps each one inside its min/max pair.
	/// </summary>
	public float distance = 20;
	public float minDistance = 10;
	public float maxDistance = 30;
	public float zenith = 0;
	public float minZenith = 0;
	public float maxZenith = Mathf.PI;
	public float azimuth = 0;
	public float minAzimuth = -Mathf.PI;
	public float maxAzimuth = Mathf.PI;
	/// <summary>
	/// Init copies these from the inspector values, and ResetSpherical restores them.
	/// </summary>
	private float startDistance;
	private float startZenith;
	private float startAzimuth;
	
	//Determines whether the camera controller ignores its current CameraBehaviour.
	//Required for cutscenes!
	public bool cutscene = false;
	#endregion
	
	#region Public properties
	// A reference to the primary camera controller to use in the game.
	// Can be either a behaviour in a hierarchy somewhere or placed somewhere
	private static CameraController instance = null;
	public static CameraController get {
		get {
			// If no controller exists, instance stays null, so every later call searches the scene
			// again and logs the error again.
			if(instance == null) {
				instance = GameObject.FindObjectOfType(typeof (CameraController)) as CameraController;
				if (instance == null)
				{
					Debug.LogError(string.Format("No camera controller found in scene"));
				}
				else
				{
					instance.Init();
				}
			}
			return instance;
		}
	}
	
	// The camera which is used for rendering the scene
	public static Camera sceneCamera {
		get {
			Camera result = null;
			// This returns null when no object has that exact name or the object has no Camera.
			GameObject sceneCameraObject = GameObject.Find("SceneCamera");
			if (sceneCameraObject) {
				result = sceneCameraObject.GetComponent(typeof (Camera)) as Camera;
			}
			return result;
		}
	}
	
	// The camera we're currently rendering the scene for
	public static Camera current {
		get {
			if (Camera.current != null) {
				return Camera.current;
			} else {
				if (Application.isEditor) {
					Debug.LogWarning("Camera.current was null. Probably due to the upgrade to 2.5. Returning Camera.main instead");
				}
				return Camera.main;
			}
		}
	}
	
	// Returns the camera that has the tag MainCamera
	public static Camera main
	{
		get
		{
			return Camera.main;
		}
	}
	
	// Returns a list where the null references are removed
	public Camera[] perspectiveCameras {
		get {
			// Each access allocates a new filtered array.
			return System.Array.FindAll<Camera>(_perspectiveCameras, camera => camera != null);
		}
	}
	public Camera[] orthographicCameras {
		get {
			return System.Array.FindAll<Camera>(_orthographicCameras, camera => camera != null);
		}
	}
	
	// Returns a combined list that is ordered by depth
	public Camera[] allCameras {
		get {
			// Sorting by ascending depth puts the lowest-depth camera at index 0, and aspect and
			// rect read from that camera.
			Camera[] result = new Camera[perspectiveCameras.Length + orthographicCameras.Length];
			perspectiveCameras.CopyTo(result, 0);
			orthographicCameras.CopyTo(result, perspectiveCameras.Length);
			System.Array.Sort(result, new CameraDepthComparer());
			return result;
		}
	}
	
	// Global camera properties
	Transform _cachedTransform;
	public Transform cachedTransform {
		get {
			return _cachedTransform;
		}
		private set {
			_cachedTransform = value;
		}
	}
	public Vector3 position {
		get {
			return cachedTransform.position;
		}
		set {
			cachedTransform.position = value;
		}
	}
	public Quaternion rotation {
		get {
			return cachedTransform.rotation;
		}
		set {
			cachedTransform.rotation = value;
		}
	}
	
	public float fieldOfView {
		get {
			// The getter reads only the first non-null perspective camera, or returns 47 when
			// there is none; the setter writes to every one.
			return perspectiveCameras.Length > 0 ? perspectiveCameras[0].fieldOfView : 47;
		}
		set {
			foreach (Camera cam in perspectiveCameras) {
				cam.fieldOfView = value;
			}
		}
	}
	public float orthographicSize {
		get {
			return orthographicCameras.Length > 0 ? orthographicCameras[0].orthographicSize : 0.6f;
		}
		set {
			foreach (Camera cam in orthographicCameras) {
				cam.orthographicSize = value;
			}
		}
	}
	
	// Screen parameters
	// Here are screen properties that depend on what resolution is being rendered to...
	public float screenWidth {
		get {
			return screenRect.width;
		}
	}
	public float screenHeight {
		get {
			return screenRect.height;
		}
	}
	public Rect screenRect {
		get {
			Rect screenDim = rect;
			// This converts the normalized viewport to pixels, flooring the minimum and ceiling
			// the maximum so partly covered pixels count. For example, xMin 0.125 and xMax 0.875
			// at a width of 1000 give 125 to 875.
			screenDim.xMin = Mathf.Floor(screenDim.xMin * Screen.width);
			screenDim.xMax = Mathf.Ceil(screenDim.xMax * Screen.width);
			screenDim.yMin = Mathf.Floor(screenDim.yMin * Screen.height);
			screenDim.yMax = Mathf.Ceil(screenDim.yMax * Screen.height);
			return screenDim;
		}
	}
	public Rect normalizedScreenRect {
		get {
			Rect result = screenRect;
			// Keeps the pixel size but moves the origin to 0,0.
			result.x = 0;
			result.y = 0;
			return result;
		}
	}
	
	public AudioListener audioListener {
		get {
			return cachedAudioListener;
		}
	}
	
	private AudioListener cachedAudioListener = null;
	
	// Aspect
	public float aspect {
		get {
			return allCameras.Length > 0 ? allCameras[0].aspect : 4/3f;
		}
		set {
			foreach (Camera cam in allCameras) {
				cam.aspect = value;
			}
		}
	}
	public Rect rect {
		get {
			return allCameras.Length > 0 ? allCameras[0].rect : new Rect(0, 0, 1, 1);
		}
		// Only EnforceAspect, ResetAspect and Preview change the viewport, and they do it on all
		// cameras at once.
		private set {
			foreach (Camera cam in allCameras) {
				cam.rect = value;
			}
		}
	}
	#endregion
	
	// This builds a vector of which direction the camera is facing now (when called)
	public Vector3 forward {
		get {
			return cachedTransform.forward;
		}
	}
	
	// This tells the camera to focus (face) on a certain position...
	public void LookAt(Vector3 position) {
		cachedTransform.LookAt(position);
	}
	
	void Reset() {
		fieldOfView = 47;
	}
	private void ResetAspect() {
		// Restores the full viewport and lets each camera recompute its aspect from the screen, so
		// every mode starts from a clean state.
		rect = new Rect(0, 0, 1, 1);
		foreach (Camera cam in allCameras) {
			cam.ResetAspect();
		}
	}
	
	// This is a core function of the Camera Controller that moves the camera as needed...
	void LateUpdate() {
		// In the editor the aspect is re-enforced every frame; in the web player it is re-enforced
		// only when fullscreen toggles.
		if (Application.isEditor) { // Ignore Game Window resolution and (force camera to) enforce the aspect ratio when in the editor.
			EnforceAspect();
		}
		if (Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.WindowsWebPlayer) {
			if (lastFullscreen != Screen.fullScreen) {
				EnforceAspect();
				lastFullscreen = Screen.fullScreen;
			}
		}
		if (Application.isPlaying) {
			// A set secondary behaviour overrides the primary one. Cutscene mode skips both, but
			// effects still apply.
			if (!cutscene) {
				if (secondaryBehaviour != null) {
					secondaryBehaviour.Execute(this);
				} else if (primaryBehaviour != null) {
					primaryBehaviour.Execute(this);
				}
			}
			
			// Backup the camera state
			positionBeforeEffects = position;
			rotationBeforeEffects = rotation;
			fieldOfViewBeforeEffects = fieldOfView;
			
			// Apply the effects to the camera state, and remove them if they're expired
			List<CameraEffect> expiredEffects = new List<CameraEffect>();
			foreach (CameraEffect effect in effects) {
				effect.Apply(this);
				if (effect.isExpired) {
					expiredEffects.Add(effect);
				}
			}
			
			foreach (CameraEffect effectToRemove in expiredEffects) {
				effectToRemove.Done(this);
				effects.Remove(effectToRemove);
			}
		}
		
	}
	
	// The camera position is modified when effects are applied
    // By restoring the position after render - we can make sure the effects doesn't invade the actual game logic at all!
    void OnPostRender() {
		// Puts back the state saved before the effects, so the next frame's behaviour starts from
		// positions without the effects.
		position = positionBeforeEffects;
		rotation = rotationBeforeEffects;
		fieldOfView = fieldOfViewBeforeEffects;
	}
	
	// Camera Resolution
	public void SetResolution(Resolution r) {
		SetResolution(r, Screen.fullScreen);
	}
	public void SetResolution(Resolution r, bool fullscreen) {
		Screen.SetResolution(r.width, r.height, fullscreen, r.refreshRate);
		EnforceAspect();
	}
	public Resolution[] GetResolutions() {
		// mac has only resolutions in fullscreen
		// windows has only resolutions in windowed mode
		return Screen.resolutions;
	}
	
	// Camera aspect
	[ContextMenu ("Enfore Aspect")]
	private void EnforceAspect() {
		
		// Resetting first means FREE leaves the full viewport and every other mode recomputes from
		// it.
		ResetAspect();
		
		switch (aspectMode) {
			case AspectMode.FREE:break;
			case AspectMode.NORMAL: {
				aspect = 4/3f;
				
				// Pillarbox example: at 1920x1080 with 4/3, the ratio is 1.78, which is more than
				// 1.334. actualWidth is 1440, leftover is 480/1920 = 0.25, so the rect is x 0.125,
				// width 0.75. The 0.001 margin leaves ratios that are almost equal untouched.
				if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) > (aspect + 0.001f)) {
					float actualWidth = ((Screen.height * 1.0f) * aspect);
					float leftover = ((Screen.width * 1.0f) - actualWidth) / (Screen.width * 1.0f);	
					rect = new Rect(leftover/2.0f, 0.0f, 1.0f - leftover, 1.0f);
				}
				else if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) < (aspect - 0.001f)) {
					// Letterbox case: the screen is narrower than the target, so the height is cut
					// and the view is centred vertically.
					float actualHeight = ((Screen.width * 1.0f) / aspect);
					float yleftover = ((Screen.height * 1.0f) - actualHeight) / (Screen.height * 1.0f);
					rect = new Rect(0.0f, yleftover/2.0f, 1.0f, 1.0f - yleftover);	
				}
				
				break;
			}
			case AspectMode.WIDE: {
				aspect = 16/9f;
				
				if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) > (aspect + 0.001f)) {
					float actualWidth = ((Screen.height * 1.0f) * aspect);
					float leftover = ((Screen.width * 1.0f) - actualWidth) / (Screen.width * 1.0f);	
					rect = new Rect(leftover/2.0f, 0.0f, 1.0f - leftover, 1.0f);
				}
				else if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) < (aspect - 0.001f)) {
					// Example: at 1280x1024 with 16/9, actualHeight is 720, yleftover is 304/1024
					// ≈ 0.297, so the rect is y ≈ 0.148, height ≈ 0.703.
					float actualHeight = ((Screen.width * 1.0f) / aspect);
					float yleftover = ((Screen.height * 1.0f) - actualHeight) / (Screen.height * 1.0f);
					rect = new Rect(0.0f, yleftover/2.0f, 1.0f, 1.0f - yleftover);	
				}
				break;
			}
			case AspectMode.THREE_TWO: {
				// The same pillarbox and letterbox arithmetic as above, with a 3:2 target.
				aspect = 3/2f;
				
				if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) > (aspect + 0.001f)) {
					float actualWidth = ((Screen.height * 1.0f) * aspect);
					float leftover = ((Screen.width * 1.0f) - actualWidth) / (Screen.width * 1.0f);	
					rect = new Rect(leftover/2.0f, 0.0f, 1.0f - leftover, 1.0f);
				}
				else if (((Screen.width * 1.0f)/(Screen.height * 1.0f)) < (aspect - 0.001f)) {
					float actualHeight = ((Screen.width * 1.0f) / aspect);
					float yleftover = ((Screen.height * 1.0f) - actualHeight) / (Screen.height * 1.0f);
					rect = new Rect(0.0f, yleftover/2.0f, 1.0f, 1.0f - yleftover);	
				}
				
				break;
			}
			default:
				// Any other mode keeps the full viewport set by ResetAspect.
				Debug.LogWarning(string.Format("Aspect mode not supported ({0})", aspectMode));
				break;
		}
	}
	
	// Other screen parameters
	[System.ObsoleteAttribute("use the screenRect property instead")]
	public Rect GetScreenArea() {
		Rect screenDim = rect;
		screenDim.xMin = Mathf.Floor(screenDim.xMin * Screen.width);
		screenDim.xMax = Mathf.Ceil(screenDim.xMax * Screen.width);
		screenDim.yMin = Mathf.Floor(screenDim.yMin * Screen.height);
		screenDim.yMax = Mathf.Ceil(screenDim.yMax * Screen.height);
		return screenDim;
	}
	
	// Camera transformation
	public void CutTo(Vector3 position, float fov) {
		// Keeps the current rotation.
		CutTo(position, rotation, fov);
	}
	
	public void CutTo( Vector3 position, Quaternion rotation ) {
		CutTo(position, rotation, fieldOfView);	
	}
	
	public void CutTo(Vector3 position, Quaternion rotation, float fov) {
		cachedTransform.position = position;
		cachedTransform.rotation = rotation;
		fieldOfView = fov;
	}
	public void CutToSpherical(Vector3 target) {
		// Clamping writes back into the distance, zenith and azimuth fields, so the stored values
		// change, not just the result.
		ClampSpherical();
		cachedTransform.position = target + Utilities.SphericalToVector3(distance, zenith, azimuth);
		cachedTransform.LookAt(target);
	}
	public void CutToSpherical(Vector3 target, float distance, float zenith, float azimuth) {
		// This overload uses the given values unclamped and leaves the fields unchanged.
		cachedTransform.position = target + Utilities.SphericalToVector3(distance, zenith, azimuth);
		cachedTransform.LookAt(target);
	}
	void ClampSpherical() {
		distance = Mathf.Clamp(distance, minDistance, maxDistance);
		zenith = Mathf.Clamp(zenith, minZenith, maxZenith);
		azimuth = Mathf.Clamp(azimuth, minAzimuth, maxAzimuth);
		
		// rotate so that -180 < azimuth <= 180
		while (azimuth > Mathf.PI) {
			azimuth -= 2*Mathf.PI;
		}
		while (azimuth < -Mathf.PI) {
			azimuth += 2*Mathf.PI;
		}
	}
	public void ResetSpherical() {
		distance = startDistance;
		zenith = startZenith;
		azimuth = startAzimuth;
	}
	
	// Screen preview jibberish
	public void Preview(Vector3 position, Quaternion rotation, float fov) {
		Preview(position, rotation, fov, new Vector2(20, 20), 200);
	}
	public void Preview(Vector3 position, Quaternion rotation, float fov, Vector2 screenPosition, float width) {
		// Saves the whole camera state, renders every camera once on the spot into a small
		// viewport, then restores everything.
		Vector3 originalPosition = transform.position;
		Quaternion originalRotation = transform.rotation;
		float originalFov = fieldOfView;
		Rect originalRect = rect;
		
		transform.position = position;
		transform.rotation = rotation;
		fieldOfView = fov;
		// The height is the width divided by the aspect; the defaults of 200 px at 4/3 give a
		// 200x150 inset at pixel (20,20).
		rect = new Rect(screenPosition.x/Screen.width, screenPosition.y/Screen.height, width/Screen.width, width/aspect/Screen.height);
		
		foreach (Camera cam in allCameras) {
			cam.Render();
		}
		
		transform.position = originalPosition;
		transform.rotation = originalRotation;
		fieldOfView = originalFov;
		rect = originalRect;
	}
	
	public void SetPrimaryBehaviour( CameraBehaviour behaviour ) {
		// While a secondary behaviour is set, the primary one is kept but not run.
		primaryBehaviour = behaviour;
	}
	public void ClearPrimaryBehaviour() {
		primaryBehaviour = null;
	}
	protected CameraBehaviour primaryBehaviour = null;
	
	public void SetSecondaryBehaviour(CameraBehaviour behaviour) {
		secondaryBehaviour = behaviour;
	}
	public void ClearSecondaryBehaviour() {
		secondaryBehaviour = null;
	}
	protected CameraBehaviour secondaryBehaviour = null;
	
	// Camera effects
	private List<CameraEffect> effects = new List<CameraEffect>();
	/// <summary>
	/// Vector2.zero converts implicitly to a zero Vector3.
	/// </summary>
	private Vector3 positionBeforeEffects = Vector2.zero;
	private Quaternion rotationBeforeEffects = Quaternion.identity;
	private float fieldOfViewBeforeEffects = 47;
    public void AddEffect(CameraEffect effect, float time) {
		// Setting time fixes the expiry at Time.time plus the given seconds.
		effect.time = time;
		effects.Add(effect);
	}
	public void RemoveEffect(CameraEffect effect) {
		if (effects.Contains(effect)) {
			// Done is called only for effects that have run Init, that is, ones that have been
			// applied at least once.
			if (effect.initialized) {
				effect.Done(this);
			}
			effects.Remove(effect);
		}
	}
	public void RemoveEffect(System.Type effectType) {
		
		// Invoke Done for all items to be removed
		List<CameraEffect> effectsToRemove = effects.FindAll((CameraEffect effect) => {
			return effect.GetType() == effectType;
		});
		
		effects.RemoveAll((CameraEffect effect) => {
			return effect.GetType() == effectType;
		});
		
		foreach (CameraEffect effect in effectsToRemove) {
			if (effect.initialized) {
				effect.Done(this);
			}
		}
	}
	public void ClearEffects() {
		foreach (CameraEffect effect in effects) {
			if (effect.initialized) {
				effect.Done(this);
			}
		}
		effects.Clear();
	}
	public void Clear() {
		// Returns the controller to an idle state: no behaviours, no cutscene, no effects.
		cutscene = false;
		primaryBehaviour = null;
		secondaryBehaviour = null;
		ClearEffects();
	}
	
	// Simple fading effect
	protected bool _drawFade = false;
	public bool drawFade {
		get {
			return _drawFade;
		}
		set {
			_drawFade = value;
		}
	}
	/// <summary>
	/// This class only updates the fade state; drawFade and fadeColor expose it for drawing. The
	/// default is transparent black.
	/// </summary>
	protected Color _fadeColor = new Color(0f,0f,0f,0f);
	public Color fadeColor {
		get {
			return _fadeColor;
		}
	}
	public void FadeOut() {
		FadeOut(2f, new Color(0f,0f,0f,0f));
	}
	public void FadeOut(float fadeTime) {
		FadeOut(fadeTime, new Color(0f,0f,0f,0f));
	}
	public void FadeOut(Color fadeColor) {
		FadeOut(2f, fadeColor);
	}
	public void FadeOut(float fadeTime, Color fadeColor) {
		// Only RGB is copied; the coroutine drives the alpha.
		_fadeColor.r = fadeColor.r;
		_fadeColor.g = fadeColor.g;
		_fadeColor.b = fadeColor.b;
		// Both fades are stopped by name so only one runs at a time. Stopping by name works only
		// because the coroutines are started with a string.
		StopCoroutine("AUXFadeIn");
		StopCoroutine("AUXFadeOut");
		StartCoroutine("AUXFadeOut", fadeTime);
	}
	private IEnumerator AUXFadeOut(float fadeTime) {
		_drawFade = true;
		// Real time is used so fades keep running when Time.timeScale is 0. With a fadeTime of 2,
		// alpha is 0.25 after 0.5 s; a fadeTime of 0 or less jumps straight to 1. drawFade stays
		// true afterwards, so the covered screen remains.
		float startTime = Time.realtimeSinceStartup;
		_fadeColor.a = 0f;
		while (_fadeColor.a < 1.0f) {
			_fadeColor.a = fadeTime > 0f ? 
				Mathf.Clamp01((Time.realtimeSinceStartup-startTime)/fadeTime) :
				1f;
			yield return null;
		}
	}
	public void FadeIn() {
		FadeIn(2f);
	}
	public void FadeIn(float fadeTime) {
		StopCoroutine("AUXFadeIn");
		StopCoroutine("AUXFadeOut");
		StartCoroutine("AUXFadeIn", fadeTime);
	}
	private IEnumerator AUXFadeIn(float fadeTime) {
		_drawFade = true;
		float startTime = Time.realtimeSinceStartup;
		_fadeColor.a = 1f;
		while (_fadeColor.a > 0f) {
			_fadeColor.a = fadeTime > 0f ? 
				Mathf.Clamp01(1-((Time.realtimeSinceStartup-startTime)/fadeTime)) :
				0f;
			yield return null;
		}
		// Only a completed fade-in turns the overlay off again.
		_drawFade = false;
	}
	public void SetFade(Color color) {
		// Replaces the whole colour, alpha included, without stopping a fade that is running.
		_fadeColor = color;
	}
	
	// Editor
	void OnValidate() {
		// Pushes the inspector values to the cameras and clamps the spherical fields after each
		// edit.
		fieldOfView = _fieldOfView;
		orthographicSize = _orthographicSize;
		ClampSpherical();
	}
	
	#region Actual logic
	// Keep track of the current fullscreen state (to know when the player switches between fullscreen and non-fullscreen modes)
	private static bool lastFullscreen;
	private System.DateTime lastCall;
	#endregion
	
	#region Private methods
	void Awake() {
    	 // A second controller destroys its own object, which is deferred until the end of the
    	 // frame, and disables itself and its listener so the existing instance stays the only
    	 // one.
    	 if ( instance != null && instance != this ) {
    		Destroy(gameObject);
    		((AudioListener) GetComponent(typeof(AudioListener))).enabled = false;
    		enabled = false;
    		return;
    	}
    	
    	instance = this;
    	instance.Init();
	}
	
	private void Init() {
		// Position, rotation, LookAt and CutTo all use this cached transform, so they need Init to
		// have run.
		cachedTransform = transform;
		cachedAudioListener = GetComponent(typeof(AudioListener)) as AudioListener;

		if (!Application.isEditor) {
			// At the moment, this is hardcoded to needing a black camera under the first camera.
			blackCamera.backgroundColor = Color.black;
		}
		
		// The start values are taken from the inspector values, so ResetSpherical returns to the
		// scene setup.
		EnforceAspect();
		startDistance = distance;
		startZenith = zenith;
		startAzimuth = azimuth;
	}
	[ContextMenu("TrackPlayer")]
	private void TrackPlayer() {
		// Replaces the primary behaviour with FreeTracking, passing the current field of view.
		primaryBehaviour = new FreeTracking(fieldOfView);
	}
	
	private class CameraDepthComparer : IComparer<Camera> {
		
		public int Compare( Camera x, Camera y ) {
			// Ascending depth, so cameras that render earlier come first.
			return x.depth.CompareTo(y.depth);
		}
		
	}
	#endregion
	
	public string storageID {
		get {
			// GetType returns the runtime type here, so the key is this object's full type name.
			return base.GetType().ToString();
		}
	}
	
	// Implements IStorable
	public Hashtable storageData {
		get {
			Hashtable data = new Hashtable();
			
			if (CameraArea.lastAreaEntered != null) {
				// Areas are stored by name and restored in the setter by looking that name up.
				data["CameraArea.lastAreaEntered"] = CameraArea.lastAreaEntered.name;
			}
			
			data["CameraArea.enteredAreas.Count"] = CameraArea.enteredAreas.Count;
			for (int i = 0; i < CameraArea.enteredAreas.Count; i++) {
				data["CameraArea.enteredAreas[" + i + "]"] = CameraArea.enteredAreas[i].gameObject.name;
			}
			
			SaveBehaviour(primaryBehaviour, 	"primaryBehaviour", ref data);
			SaveBehaviour(secondaryBehaviour, 	"secondaryBehaviour", ref data);

			return data;
		}
		set {
			if (value.ContainsKey("CameraArea.lastAreaEntered")) {
				CameraArea.lastAreaEntered = Utilities.FindComponentByName<CameraArea>((string)value["CameraArea.lastAreaEntered"]);
			} else {
				CameraArea.lastAreaEntered = null;
			}
			
			CameraArea.enteredAreas = new List<CameraArea>();
			// The cast needs the key to exist; storageDataDefaults provides 0 for it.
			int count = (int)value["CameraArea.enteredAreas.Count"];
			for (int i = 0; i < count; i++) {
				CameraArea.enteredAreas.Add( Utilities.FindComponentByName<CameraArea>((string)value["CameraArea.enteredAreas[" + i + "]"] ));
			}
			
			primaryBehaviour = LoadBehaviour("primaryBehaviour", value);
			secondaryBehaviour = LoadBehaviour("secondaryBehaviour", value);
		}
	}
	public Hashtable storageDataDefaults {
		get {
			Hashtable data = new Hashtable();
			
			data["CameraArea.enteredAreas.Count"] = 0;
			
			return data;
		}
	}
	protected void SaveBehaviour(CameraBehaviour behaviour, string behaviourName, ref Hashtable data) {
		if (behaviour != null) {
			// A null behaviour writes no keys, so LoadBehaviour returns null for it.
			data[behaviourName+".type"] = behaviour.GetType().ToString();
			data[behaviourName+".data"] = behaviour.storageData;
		}
	}
	protected CameraBehaviour LoadBehaviour(string behaviourName, Hashtable value) {
		CameraBehaviour behaviour = null;
		
		if (value.ContainsKey(behaviourName+".type")) {
			string typeFullname = (string)value[behaviourName+".type"];
			
			// Instantiate the behaviour
            try
            {
                // CreateInstance needs a parameterless constructor. A type such as ShowSphere,
                // which has only a delegate constructor, throws here; the exception is logged and
                // null is returned. An unresolved name gives a null type and ends the same way.
                System.Type type = System.Type.GetType(typeFullname);
                behaviour = (CameraBehaviour)System.Activator.CreateInstance(type);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Could not instantiate camera behaviour " + typeFullname + ". Exception:\n" + e.ToString());
            }
			
			// Apply the behaviour
			if (behaviour != null) {
				behaviour.storageData = (Hashtable)value[behaviourName+".data"];
			}
		}
		
		return behaviour;
	}
}
