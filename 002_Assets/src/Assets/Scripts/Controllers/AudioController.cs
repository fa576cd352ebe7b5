using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Audio controller.
/// Handles the playing of GUI clips and all audio based values like volume
/// </summary>
public class AudioController : MonoBehaviour, IStorable {
	#region loaded
	/* AUDIO GUI CLIPS */
	// A list of the gui sounds loaded into the project
	public Dictionary<SoundEffect, string[]> guiClips = new Dictionary<SoundEffect, string[]>();
	#endregion
	#region onLoad
	/* ENVIRONMENT */
	// Both the camera and the listner need to be aqquired for proper sound play
	public Transform _listener;
	public Transform listener
	{
		get {
			// Binds lazily to the camera through the setter, so later reads skip the lookup.
			if (_listener == null && CameraController.get) {
				listener = CameraController.get.transform;
			}
			return _listener;
		}
		protected set
		{
			_listener = value;
		}
	}
	// The sounds that are currently playing to allow multiple sounds to play at once
	private List<SoundClip> sounds = new List<SoundClip>();
	#endregion
	#region Singleton
	/* SINGLETON */
	// Reference to the singleton object
	private static AudioController instance = null;
	/// <summary>
    /// Gets the AudioController instance, loads it if it isn't found.
    /// </summary>
    /// <returns>
    /// The AudioController script.
    /// </returns>
	public static AudioController get
	{
		get
		{
			// Load the object if it isn't loaded already
			if (instance == null && !GameController.isApplicationQuitting) {
				// Unlike AssetController this is instantiated and kept across scene loads; once
				// the application is quitting it returns null, and callers must allow for that.
				instance = Instantiate(Resources.Load("Standard/Instantiated/AudioController", typeof(AudioController))) as AudioController;
				instance.Init();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}
	}
	
	// In the editor, checks the gui clips for missing sounds and fills in sound effects without clips
	private void Init()
	{
		if (Application.isEditor) {
			// Casting the index to SoundEffect assumes the enum values run 0 to n-1 without gaps.
			for (int i = 0; i < System.Enum.GetValues(typeof(SoundEffect)).Length; i++) {
				SoundEffect thisSE = (SoundEffect)i;
				if (guiClips.ContainsKey(thisSE)) {
					foreach (string clipName in guiClips[thisSE]) {
						if (AssetController.get.GetAudioClipByName(clipName) == null) {
							Debug.LogWarning("Sound effect " + thisSE + ": Sound clip is missing \"" + clipName + "\"");
						}
					}
				} else {
					// An empty array gives Play(SoundEffect) a key to find, so it reaches the
					// empty-array warning in Play(string[]). Outside the editor, a missing key
					// plays nothing and logs nothing.
					guiClips[thisSE] = new string[0];
				}
			}
		}
	}
	#endregion

	private void Awake()
	{
		// sets the volume to 100%
		masterVolume = 1;
	}
	
	#region Public Data Properties
		// ------------------PUBLIC PRPOERTIES---------------
		// These are the variables that can be accessed on the audio object, they all have a public facing
		// property that allows easy access, and some validation to ensure that they are within their bounds
	
	// Backing fields for the properties below
	private float _masterVolume;
	private float _environmentalVolume = 1f;
	
	/// <summary>
    /// Gets or sets the master volume, all sounds are affected by this.
    /// </summary>
    /// <value>
    /// The master volume between 0.0 and 1.0.
    /// </value>
	public float masterVolume 
	{
		get { return _masterVolume; }
		// Clamped to 0..1 (1.5 becomes 1, -0.2 becomes 0) and applied globally through
		// AudioListener.volume.
		set { _masterVolume = Mathf.Clamp01(value); AudioListener.volume = _masterVolume; }
	}
	/// <summary>
    /// Gets or sets the environmental volume, any sound directly bound to the environment is affected by this.
    /// </summary>
    /// <value>
    /// The environmental volume between 0.0 and 1.0.
    /// </value>
	public float environmentalVolume 
	{
		get { return _environmentalVolume; }
		set { _environmentalVolume = Mathf.Clamp01(value); }
	}
	/// <summary>
    /// Gets the listener position if found.
    /// </summary>
    /// <value>
    /// The listener position, Vector2.zero if not found.
    /// </value>
	public Vector2 listenerPosition
	{
		get {
			// Reading listener may bind _listener to the camera first, so _listener is set by the
			// time it is used.
			if (listener != null) {
				return _listener.position.Vector3ToVector2();
			}
			if (CameraController.get) {
				return CameraController.get.position.Vector3ToVector2();
			}
			
			return Vector2.zero;
		}
	}
	#endregion
	
	#region On Enable/Disable
	// Audio needs access to its pause and unpause methods, it registers with the pause events in GameController
	// while it is enabled
	protected virtual void OnEnable() {
		// The flag stops a second subscription. If GameController does not exist when this is
		// enabled, nothing is subscribed until the next enable.
		if (GameController.exist && !registered) {
			GameController.get.pauseEvent += OnPause;
			GameController.get.unpauseEvent += OnUnpause;
			registered = true;
		}
	}
	protected virtual void OnDisable() {
		if (GameController.exist) {
			GameController.get.pauseEvent -= OnPause;
			GameController.get.unpauseEvent -= OnUnpause;
			registered = false;
		}
	}
	private bool registered = false;
	#endregion
	
	#region AudioSource
	// Adds an audio source to a game object and connects it to a clip
	// This can be used to add environmental sounds to gameobjects
	public AudioSource AddAudio(SoundClip soundClip, GameObject gameObject) {
		// The child object is placed on the target so the sound follows it.
		GameObject soundObject = new GameObject("SoundClip");
		soundObject.transform.parent = gameObject.transform;
		soundObject.transform.position = gameObject.transform.position;
		
		AudioSource src = soundObject.AddComponent(typeof(AudioSource)) as AudioSource;
		src.playOnAwake = false;
		
		// An empty name leaves the clip null for the caller to assign.
		if (soundClip.clipName != string.Empty) {
			src.clip = AssetController.get.GetAudioClipByName(soundClip.clipName);
		}
		
		return src;
	}
	#endregion

	#region Play Clips
	/// <summary>
    /// Plays a sound clip from an enum, if it is found.
    /// </summary>
    /// <param name='sound'>
    /// enum for the sound clip.
    /// </param>
	public void Play(SoundEffect sound) {
		if (guiClips.ContainsKey(sound)) {
			Play(guiClips[sound]);
		}
	}
	/// <summary>
    /// Plays a sound from an array of Sound Clips.
    /// </summary>
    /// <param name='clipNames'>
    /// The Sound Clips to pick from, will play a random clip if more than one is passed.
    /// </param>
    public void Play(string[] clipNames) {
        if (clipNames != null && clipNames.Length > 0) {
            Play(clipNames[UnityEngine.Random.Range(0, clipNames.Length)]);
        } else {
            Debug.LogWarning("Unable to play a random sound clip when the array of clip names is " + (clipNames == null ? "null" : "empty"));
        }
    }
	/// <summary>
    /// Plays a sound clip from a string, will create a new Sound Clip if all existing clips are active,
    /// this is most likely to occur with UI sound.
    /// </summary>
    /// <param name='clipName'>
    /// Clip name.
    /// </param>
	public void Play(string clipName) 
	{
		SoundClip playable = null;
		
		// Checks each clip to see if it is not playing and uses the first clip it finds
		// that isn't playing, if all clips are active a new one is instantiated.
		for (int i = 0; playable == null && i < sounds.Count; i++) {
			if (!sounds[i].isPlaying) {
				playable = sounds[i];
			}
		}
		
		// Generates and initialises a new sound clip if no clips are available 
		if (playable == null) {
			playable = new SoundClip();
			playable.Init(gameObject);
		}
		
		// Plays the clip if a clip is now available
		if (playable != null) {
			playable.Play(clipName);
			sounds.Add(playable);
		}
	}
	#endregion

	public void ToggleSoundMute()
	{
		// A set variable means it is currently muted, so this call unmutes; mute == 1 means it is
		// now muted.
		int mute = InfoController.get.IsVariableSet("SoundMute") ? 0 : 1;
		
		InfoController.get.SetVariable("SoundMute", mute);
		
		if (mute > 0) {
			// The volume is saved before it is zeroed so unmuting can restore it.
			InfoController.get.SetVariable("PreviousVolume", get.masterVolume);
			
			masterVolume = 0;
		} else {
			masterVolume = Mathf.Clamp01(InfoController.get.GetVariable<float>("PreviousVolume"));
		}
	}
	
	#region SceneController.PlaySound
	// All parameters in the presented methods are optional, many types are thus not present
	// Volume is thus always initalised to its maximum and this number 1 is passed into the
	// final method is the keyword parameters are not used.
	// All methods that lead up to the final method via subdividing allow indermediate parameters
	// to be added with the new key parameter keywords
	public static Option Pauseable(bool value) {
		return new Option(Option.Type.PAUSE){bValue=value};
	}
	public static Option Loop(bool value) {
		return new Option(Option.Type.LOOP){bValue=value};
	}
	public static Option Volume(float value) {
		return new Option(Option.Type.VOLUME){fValue=value};
	}
	
	public bool HasSound(string clipName)
	{
		return AssetController.get.HasAudioClip(clipName);
	}
	public void PlaySound(AudioClip clip, params Option[] options) {
		// A null clip gives an empty ID, and PlaySound then does nothing because the clip is null.
		PlaySound(clip ? clip.name : string.Empty, clip, options);
	}
	public void PlaySound(string ID, AudioClip clip, params Option[] options) {
		PlaySound(ID, clip, null, options);
	}
	public void PlaySound(string clipName, params Option[] options) {
		// The clip name doubles as the ID used by StopSound, SetSoundVolume and IsPlaying.
		PlaySound(clipName, clipName, options);
	}
	public void PlaySound(string ID, string clipName, params Option[] options) {
		PlaySound(ID, clipName, null, options);
	}
	public void PlaySound(string ID, string clipName, OnSoundStarted callBack, params Option[] options) {
		PlaySound(ID, AssetController.get.GetAudioClipByName(clipName), callBack, options);
	}
	public void PlaySound(string ID, AudioClip clip, OnSoundStarted callBack, params Option[] options) {
		if (clip) {
			StartCoroutine(DoPlaySound(ID, clip, callBack, options));
		}
	}
	
	private IEnumerator DoPlaySound(string ID, AudioClip clip, OnSoundStarted callBack, params Option[] options) {
		if (clip) {
			// Taken before the load wait, so the callback receives the request time, not the time
			// play starts.
			float startTime = Time.time;
			
			SourceInfo info = new SourceInfo ();
			info.ID = ID;
			info.global = false;
			ApplyOptions(ref info, options);
			
			// Registered before the wait so IsPlaying(ID) is true while loading. If StopSound(ID)
			// runs during the wait, the check below skips playback.
			autonomousSources.Add(info);
			
			while (!clip.isReadyToPlay) {
				yield return 0;
			}
			
			if (IsPlaying(ID)) {
				AudioSource source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				
				source.clip = clip;
				source.loop = info.loop;
				source.volume = info.volume;
				source.playOnAwake = false;
				
				// A pan level of 0 plays the sound as 2D, unaffected by listener position.
				source.panLevel = 0;
				
				source.Play();
				
				info.source = source;
				
				if (callBack != null) {
					callBack(ID, startTime);
				}
				
				// Non-looping sounds clean up after clip.length. Looping ones stay until
				// StopSound(ID) or a level load.
				if (!source.loop) {
					StartCoroutine(StopSound (info, clip.length));
				}
			}
		}
	}
	private void ApplyOptions(ref SourceInfo sourceInfo, params Option[] options) {
		// Options are applied in order, so a later option of the same type overrides an earlier
		// one; null entries are skipped.
		foreach(Option option in options) {
			if (option != null) {
				switch (option.type) {
					case Option.Type.LOOP:
						sourceInfo.loop = option.bValue;
						break;
					case Option.Type.PAUSE:
						sourceInfo.pauseable = option.bValue;
						break;
					case Option.Type.VOLUME:
						sourceInfo.volume = option.fValue;
						break;
					default:
						// Type.NONE also lands here.
						Debug.LogWarning (string.Format ("Unknow Audio options type {0}", option.type));
						break;
				}
			}
		}
	}
	private IEnumerator StopSound(SourceInfo info, float time) {
		yield return new WaitForSeconds(time);
		
		if (info != null) {
			if (info.source) {
				Destroy (info.source);
			}
			// Removal is by reference; if StopSound(ID) already removed this entry, nothing
			// changes.
			autonomousSources.Remove (info);
		}
	}
	
	public void StopSound(string ID) {
		// Iterates over a copy because removing from autonomousSources inside its own ForEach
		// would throw.
		new List<SourceInfo>(autonomousSources).ForEach((info) => {
			if (info.ID == ID) {
				if (info.source) {
					Destroy (info.source);
				}
				autonomousSources.Remove (info);
			}
		});
	}
	
	public void SetSoundVolume(string ID, float volume) {
		autonomousSources.ForEach((info) => {
			if (info.ID == ID && info.source) {
				info.source.volume = Mathf.Clamp01(volume);
			}
		});
	}
	
	public void SetSoundTime(string ID, float time) {
		autonomousSources.ForEach((info) => {
			if (info.ID == ID && info.source) {
				// Wraps into the clip length: time 12 on a 5 s clip gives 2.
				info.source.time = Mathf.Repeat(time, info.source.clip.length);
			}
		});
	}
	
	/// <summary>
	/// Also true while the clip is still loading, before a source exists.
	/// </summary>
	public bool IsPlaying(string ID) {
		foreach(SourceInfo info in autonomousSources) {
			if (info != null && info.ID == ID) {
				return true;
			}
		}
		return false;
	}
	protected class SourceInfo {
		public string ID = string.Empty;
		public AudioSource source;
		public float volume = 1f;
		public bool global;
		public bool loop;
		public bool pauseable;
	}
	
	public class Option {
		public enum Type {NONE, PAUSE, LOOP, VOLUME}
		public Option (Type type) {
			this.type = type;
		}
		
		public Type type;
		public bool bValue;
		public string sValue = string.Empty;
		public float fValue = 1f;
		public Callback callBack;
	}
	
	protected List<SourceInfo> autonomousSources = new List<SourceInfo>();
	#endregion

	void OnPause() {
		foreach(SourceInfo info in autonomousSources) {
			if (info != null && info.pauseable && info.source) {
				info.source.Pause ();
			}
		}
	}
	void OnUnpause() {
		foreach(SourceInfo info in autonomousSources) {
			if (info != null && info.pauseable && info.source) {
				// Calling Play on a paused source resumes it.
				info.source.Play ();
			}
		}
	}

	void OnLevelWasLoaded() {
		// Entries are collected first and removed afterwards, because removing inside ForEach
		// would throw. DoPlaySound always sets global to false, so every sound it starts is
		// cleared here.
		List<SourceInfo> toBeRemoved = new List<SourceInfo>();
		autonomousSources.ForEach((info) => {
			if (!info.global) {
				if (info.source) {
					Destroy (info.source);
				}
				toBeRemoved.Add(info);
			}
		});
		foreach (SourceInfo info in toBeRemoved) {
			autonomousSources.Remove (info);
		}
	}

	#region IStorable implementation

	public string storageID {
		get {
			// The key is the runtime type name, so a subclass is stored under its own key.
			return this.GetType().ToString();
		}
	}

	public virtual System.Collections.Hashtable storageData {
		get {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			
			hash["masterVolume"] = masterVolume;
			
			hash["environmental"] = environmentalVolume;
			
			return hash;
		}
		set {
			// Both keys must be present and hold boxed floats; a missing key or a double value
			// makes the unboxing cast throw.
			masterVolume = (float)value["masterVolume"];
			environmentalVolume = (float)value["environmental"];
		}
	}

	public virtual System.Collections.Hashtable  storageDataDefaults {
		get {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			
			// These defaults match the volume set in Awake and the environmental field
			// initialiser.
			hash["masterVolume"] = 1f;
			
			hash["environmental"] = 1f;
			
			return hash;
		}
	}

	#endregion
}
