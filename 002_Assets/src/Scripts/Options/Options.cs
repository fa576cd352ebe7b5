using UnityEngine;
using System.Collections;

/// <summary>
/// Stores settings that the user can change. (graphics, resolution, keybindings, etc.)
/// </summary>
[System.Serializable]
public class Options : MonoBehaviour, IStorable
{

	#region Collections and structs

	/// <summary> A package of options that the game uses </summary>
	public class OptionsSet
	{
		public Resolution resolution;
		public int qualityLevel;
		public bool softwareCursor;
		public KeyBindingSet keyBindings;

		public OptionsSet()
		{
			this.resolution = Screen.currentResolution;
			this.qualityLevel = QualitySettings.GetQualityLevel();
			this.softwareCursor = Options.get.defaultSoftwareCursor;
			this.keyBindings = new KeyBindingSet(Options.get.defaultKeyBindings);
		}

		
		public OptionsSet Copy()
		{
			OptionsSet copy = new OptionsSet();
			copy.resolution = this.resolution;
			copy.qualityLevel = this.qualityLevel;
			copy.softwareCursor = this.softwareCursor;
			copy.keyBindings = new KeyBindingSet(keyBindings.listOfBindings);
			return copy;
		}

		public override bool Equals(object other)
		{
			if (other.GetType() == typeof(OptionsSet))
			{
				OptionsSet otherSet = (OptionsSet) other;
				
				return (Utilities.IsEqual(this.resolution, otherSet.resolution) &&
				        this.keyBindings.Equals(otherSet.keyBindings) &&
				        this.qualityLevel == otherSet.qualityLevel &&
				        this.softwareCursor == otherSet.softwareCursor
				        );
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return Mathf.RoundToInt(Mathf.Pow(this.keyBindings.GetHashCode() ^ 
			                                  this.resolution.GetHashCode(), 
			                                  this.qualityLevel + 2)) << (
			                                  	this.softwareCursor ? 1 : 0);
		}
	}

	#endregion

	#region Variables

	/// <summary> The version number </summary>
	public readonly string version = "1.0.5";

	// Values users can't modify
	/// <summary> The default bindings used for input </summary>
	public KeyBindingSet.KeyBinding[] defaultKeyBindings = new KeyBindingSet.KeyBinding[0];
	public bool defaultSoftwareCursor = true;

	// Options that are actually used
	private static OptionsSet _shadow = null;
	private static OptionsSet _current = null;

	#endregion

	#region Singleton
	private static Options instance = null;
	public static Options get
	{
		get
		{
			if (instance == null)
			{
				instance = Resources.Load("Standard/EditMode/Options", typeof(Options)) as Options;
			}
			return instance;
		}
	}

	#endregion

	#region Public Properties

	/// <summary> Options that can be modified without affecting the current configuration </summary>
	public static OptionsSet shadow
	{
		get
		{
			if (_shadow == null)
			{
				_shadow = current.Copy();
			}
			return _shadow;
		}
	}

	/// <summary> The current configuration </summary>
	private static OptionsSet current
	{
		get
		{
			if (_current == null)
			{
				_current = new OptionsSet();
			}
			return _current;
		}
	}


	public static Resolution resolution
	{
		get {return current.resolution;}
		set {
				current.resolution = value;
				Apply(current);
			}
	}


	public static int qualityLevel
	{
		get { return current.qualityLevel; }
		set {
				current.qualityLevel = value;
				Apply(current);
			}
	}


	public static bool softwareCursor
	{
		get { return current.softwareCursor; }
		set { current.softwareCursor = value; }
	}


	public static bool hasChanges
	{
		get { return current.Equals(shadow) == false; }
	}

	#endregion

	#region Public Methods

	public static void ResetKeyBindings()
	{
		current.keyBindings = new KeyBindingSet(get.defaultKeyBindings);
	}

	/// <summary> Same as Input.GetKeyDown, but the actual key is defined by Options.keyBindings </summary>
	public static bool GetKeyDown(string name)
	{
		return current.keyBindings.GetKeyDown(name);
	}
	/// <summary> Same as Input.GetKeyUp, but the actual key is defined by Options.keyBindings </summary>
	public static bool GetKeyUp(string name)
	{
		return current.keyBindings.GetKeyUp(name);
	}
	/// <summary> Same as Input.GetKey, but the actual key is defined by Options.keyBindings </summary>
	public static bool GetKey(string name)
	{
		return current.keyBindings.GetKey(name);
	}

	/// <summary> Applies the given settings and makes a copy of them the current options </summary>
	public static void Apply(OptionsSet options)
	{
		if (!Utilities.IsEqual(Screen.currentResolution, options.resolution))
		{
			CameraController.get.SetResolution(options.resolution, Screen.fullScreen);
		}
		QualitySettings.SetQualityLevel(Mathf.Clamp(options.qualityLevel, 0, 5), true);
		
		_current = options.Copy();
	}

	/// <summary>
	/// Copies current options to shadow. This should be used after saving the modified options, so that "hasChanges" turns to false.
	/// However, this shadow should absolutely NOT become the current options.
	/// </summary>
	public static void ResetShadow()
	{
		_shadow = current.Copy();
	}

	#endregion

	#region Storage Properties

	public string storageID
	{
		get{return this.GetType().ToString();}
	}
	
	public Hashtable storageData
	{
		get
		{	
			Hashtable ht = new Hashtable();
			
			// video
			ht["qualityLevel"] 			= qualityLevel;
			ht["resolution.width"]     	= resolution.width;
			ht["resolution.height"]    	= resolution.height;
			ht["resolution.refreshRate"]= resolution.refreshRate;
			ht["softwareCursor"]		= softwareCursor;

			// key bindings
			ht["keyBindings"] = current.keyBindings.storageData;
			
			return ht;
		}
		set
		{
			// video
			shadow.qualityLevel = (int) value["qualityLevel"];
			Resolution tmp = new Resolution();
			tmp.width = (int) value["resolution.width"];
			tmp.height = (int) value["resolution.height"];
			tmp.refreshRate = (int) value["resolution.refreshRate"];
			shadow.resolution = tmp;
			shadow.softwareCursor = (bool) value["softwareCursor"];

			// key bindings
			shadow.keyBindings.storageData = (Hashtable) value["keyBindings"];

			Apply(shadow);
		}
	}
	
	public Hashtable storageDataDefaults
	{
		get
		{
			Hashtable ht = new Hashtable();

			ht["qualityLevel"] 			= QualitySettings.GetQualityLevel();
			ht["resolution.width"]     	= Screen.currentResolution.width;
			ht["resolution.height"]    	= Screen.currentResolution.height;
			ht["resolution.refreshRate"]= Screen.currentResolution.refreshRate;

			ht["softwareCursor"]		= true;
			
			return ht;
		}
	}
	#endregion
}

public class Options_Storage
{
}
