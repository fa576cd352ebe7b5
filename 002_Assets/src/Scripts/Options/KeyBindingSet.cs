using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A set of keyboard bindings, configured for the Options system. 
/// Contains methods for checking if keys are held or released, comparing instances and utilising the storage system.
/// Used for all keyboard input in a game.
/// </summary>
[Serializable]
public class KeyBindingSet : IStorable
{
	#region Variables

	/// <summary>
	/// The list keeps order for equality and storage. The table holds the same objects by name, so
	/// edits made through either show in both.
	/// </summary>
	private KeyBinding[] keyBindingList = new KeyBinding[0];
	private Dictionary<string, KeyBinding> keyBindingTable = new Dictionary<string, KeyBinding>();

	#region Collections and structs

	/// <summary> A binding to a unity input keyname (eg. Input.GetKeyDown(binding)) with options to have a shift/ctrl/alt modifier </summary>
	[Serializable]
	public class KeyBinding
	{
		public bool shift;
		public bool ctrl;
		public bool alt;
		
		public string name = string.Empty;
		public string binding = string.Empty;

		public KeyBinding Copy()
		{
			KeyBinding copy = new KeyBinding();
			copy.name = this.name;
			copy.binding = this.binding;
			copy.shift = this.shift;
			copy.ctrl = this.ctrl;
			copy.alt = this.alt;
			return copy;
		}

		public override bool Equals(object other)
		{
			// Needs the exact type, so subclasses never compare equal.
			if (other.GetType() == typeof(KeyBinding))
			{
				KeyBinding otherKeys = (KeyBinding) other;
				if (this.name == otherKeys.name &&
				    this.binding == otherKeys.binding &&
				    this.shift == otherKeys.shift &&
				    this.ctrl == otherKeys.ctrl &&
				    this.alt == otherKeys.alt)
				{
					return true;
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			// << binds tighter than ^, so only binding's hash is shifted, by 0–7 bits. Example:
			// shift and alt shift it left by 5.
			return name.GetHashCode() ^ binding.GetHashCode() << (shift ? 1 : 0) << (ctrl ? 2 : 0) << (alt ? 4 : 0);
		}
	}
	#endregion

	#endregion

	#region Constructor

	/// <summary> Creates a new instance of a KeyBindingSet </summary>
	public KeyBindingSet(KeyBinding[] keyBindings)
	{
		// Bindings are copied, so the caller's array is never shared.
		this.keyBindingList = new KeyBinding[keyBindings.Length];
		for (int i = 0; i < keyBindings.Length; i++)
		{
			keyBindingList[i] = keyBindings[i].Copy();
		}
		GenerateBindingsDictionary ();
	}

	#endregion

	#region Public Methods

	/// <summary> Returns the keybinding for a particular name/keycode </summary>
	public KeyBinding this[string name]
	{
		get 
		{
			if (keyBindingTable.ContainsKey(name))
			{
				return keyBindingTable[name];
			}
			else
			{
				// An unknown name yields a fresh, unstored binding; changes to it are lost.
				return new KeyBinding();
			}
		}
	}

	/// <summary> Returns a copy of the bindings in use on this instance, as an array of KeyBinding objects </summary>
	public KeyBinding[] listOfBindings
	{
		// A shallow clone: the array is new but its elements are the live KeyBinding objects.
		get { return keyBindingList.Clone() as KeyBinding[]; }
	}

	/// <summary> Changes the default bindings for an input field. Also sets the modifier keys (ctrl/shift/alt) to the passed values </summary>
	/// <param name="name"> The name of the input field </param>
	/// <param name="binding"> The name of the new key as would be used in Input.GetKeyDown, etc. </param>
	/// <param name="shift"> Whether shift must also be held down with the binding being used </param>
	/// <param name="ctrl"> Whether ctrl must also be held down with the binding being used </param>
	/// <param name="alt"> Whether alt must also be held down with the binding being used </param>
	public void ChangeKeyBinding(string name, string binding, bool shift, bool ctrl, bool alt)
	{
		if (keyBindingTable.ContainsKey(name))
		{
			KeyBinding oldKeys = keyBindingTable[name];
			// If another name already uses the new combination, it receives the old one, so no two
			// names share a combination. Example: Jump=space, Use=e; rebinding Jump to e gives Use
			// space. oldKeys is copied into the conflict before it is overwritten.
			KeyBinding conflictKeys = FindBinding(binding, shift, ctrl, alt);
			if (conflictKeys != null && conflictKeys != oldKeys)
			{
				conflictKeys.binding = oldKeys.binding;
				conflictKeys.shift = oldKeys.shift;
				conflictKeys.ctrl = oldKeys.ctrl;
				conflictKeys.alt = oldKeys.alt;
			}
			oldKeys.binding = binding;
			oldKeys.shift = shift;
			oldKeys.ctrl = ctrl;
			oldKeys.alt = alt;
		}
		else 
		{
			Debug.LogWarning(string.Format("{0} not found in KeyBindings", name));
		}
	}

	/// <summary>
	/// Is true where keyname and modifier are held down (button down event)
	/// </summary>
	/// <returns><c>true</c>, if key down was gotten, <c>false</c> otherwise.</returns>
	/// <param name="name">The name of the InputField</param>
	public bool GetKeyDown(string name)
	{
		KeyBinding keys;
		if (keyBindingTable.TryGetValue(name, out keys))
		{
			if (Input.GetKeyDown(keys.binding))
			{
				// Modifiers must match exactly: a binding without shift does not fire while shift
				// is held. Either the left or the right key counts.
				if (keys.shift == (Input.GetKey("left shift") || Input.GetKey("right shift")))
				{
					if (keys.ctrl == (Input.GetKey("left ctrl") || Input.GetKey("right ctrl")))
					{
						if (keys.alt == (Input.GetKey("left alt") || Input.GetKey("right alt")))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("No key binding found for {0}", name));
		}
		return false;
	}

	/// <summary>
	/// Is true where keyname and modifier are released (button up event)
	/// </summary>
	/// <returns><c>true</c>, if key up was gotten, <c>false</c> otherwise.</returns>
	/// <param name="name">The name of the InputField</param>
	public bool GetKeyUp(string name)
	{
		KeyBinding keys;
		if (keyBindingTable.TryGetValue(name, out keys))
		{
			if (Input.GetKeyUp(keys.binding))
			{
				if (keys.shift == (Input.GetKey("left shift") || Input.GetKey("right shift")))
				{
					if (keys.ctrl == (Input.GetKey("left ctrl") || Input.GetKey("right ctrl")))
					{
						if (keys.alt == (Input.GetKey("left alt") || Input.GetKey("right alt")))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("No key binding found for {0}", name));
		}
		return false;
	}

	/// <summary>
	/// Is true where keyname and modifier are held
	/// </summary>
	/// <returns><c>true</c>, if key down was gotten, <c>false</c> otherwise.</returns>
	/// <param name="name">The name of the InputField</param>
	public bool GetKey(string name)
	{
		KeyBinding keys;
		if (keyBindingTable.TryGetValue(name, out keys))
		{
			if (Input.GetKey(keys.binding))
			{
				if (keys.shift == (Input.GetKey("left shift") || Input.GetKey("right shift")))
				{
					if (keys.ctrl == (Input.GetKey("left ctrl") || Input.GetKey("right ctrl")))
					{
						if (keys.alt == (Input.GetKey("left alt") || Input.GetKey("right alt")))
						{
							return true;
						}
					}
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("No key binding found for {0}", name));
		}
		return false;
	}
	
	/// <summary>
	/// Compares the bindings of both sets in order
	/// </summary>
	/// <param name="other">Other.</param>
	public override bool Equals(object other)
	{
		// Order-sensitive: the same bindings in another order are not equal.
		if (other.GetType() == typeof(KeyBindingSet))
		{
			KeyBindingSet otherKeys = (KeyBindingSet) other;
			if (this.keyBindingList.Length == otherKeys.keyBindingList.Length)
			{
				for (int i = 0; i < this.keyBindingList.Length; i++)
				{
					if (!this.keyBindingList[i].Equals(otherKeys.keyBindingList[i]))
					{
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Combines the hash codes of all bindings
	/// </summary>
	/// <returns>The hash code.</returns>
	public override int GetHashCode()
	{
		int code = 0;
		for (int i = 0; i < keyBindingList.Length; i++)
		{
			// % binds tighter than <<, so entry i shifts by i mod 16; entry 17 shifts by 1.
			code ^= keyBindingList[i].GetHashCode() << i % 16;
		}
		return code;
	}

	#endregion

	#region Private Methods

	private void GenerateBindingsDictionary()
	{
		keyBindingTable = new Dictionary<string, KeyBinding>();
		
		foreach (KeyBinding binding in keyBindingList)
		{
			// Empty names and duplicate names stay out of the table (the first wins) but remain in
			// the list, so they are still saved and compared.
			if (binding.name != string.Empty && !keyBindingTable.ContainsKey(binding.name))
			{
				keyBindingTable.Add(binding.name, binding);
			}
			else
			{
				Debug.LogWarning(string.Format("The key {0} already has a binding", binding.name));
			}
		}
	}

	private KeyBinding FindBinding(string binding, bool shift, bool ctrl, bool alt)
	{
		// Searches only named table entries and returns the first match.
		foreach(KeyValuePair<string, KeyBinding> item in keyBindingTable)
		{
			if (item.Value.binding == binding && 
			    item.Value.shift == shift &&
			    item.Value.ctrl == ctrl &&
			    item.Value.alt == alt)
			{
				return item.Value;
			}
		}
		return null;
	}
	
	#endregion
	
	#region Storage Properties
	
	public string storageID { get { return this.GetType().ToString(); } }
	
	public Hashtable storageData
	{
		get
		{
			Hashtable ht = new Hashtable();

			// save all the keybindings
			ht["keyBindingList.Length"] = keyBindingList.Length;
			for (int i = 0; i < keyBindingList.Length; i++)
			{
				string prefix = "keyBindingList[" + i + "]";
				ht[prefix + ".name"] = keyBindingList[i].name;
				ht[prefix + ".binding"] = keyBindingList[i].binding;
				ht[prefix + ".shift"] = keyBindingList[i].shift;
				ht[prefix + ".ctrl"] = keyBindingList[i].ctrl;
				ht[prefix + ".alt"] = keyBindingList[i].alt;
			}

			return ht;
		}
		set
		{
			// load all the key bindings
			int numBindings = (int)value["keyBindingList.Length"];
			keyBindingList = new KeyBinding[numBindings];
			for (int i = 0; i < numBindings; i++)
			{
				KeyBinding newBinding = new KeyBinding();
				string prefix = "keyBindingList[" + i + "]";
				newBinding.name =   (string) value[prefix + ".name"];
				newBinding.binding =(string) value[prefix + ".binding"];
				newBinding.shift =  (bool) value[prefix + ".shift"];
				newBinding.ctrl =   (bool) value[prefix + ".ctrl"];
				newBinding.alt =    (bool) value[prefix + ".alt"];
				keyBindingList[i] = newBinding;
			}

			// Rebuilt after loading so name lookups point at the loaded objects.
			GenerateBindingsDictionary();
		}
	}
	
	public Hashtable storageDataDefaults
	{
		get
		{
			Hashtable ht = new Hashtable();
			
			ht["keyBindingList.Length"] = 0;
			ht["keyBindingTable.Keys.Count"] = 0;
			
			return ht;
		}
	}
	#endregion
}

public class KeyBindingSet_Storage
{
}
