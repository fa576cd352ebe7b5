/*
 * Keeps named game variables in a Hashtable, lets callers subscribe to changes by exact name or by
 * name fragment, and records per-level effects as a type plus its storage data. Callbacks fire
 * before the new value is stored, and only for float-to-float changes; a missing value counts as
 * 0. The storageData getter flattens variables and effects into one table. Its setter rebuilds
 * them and at once recreates and applies the effects registered for the loaded level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InfoController : MonoBehaviour, IStorable
{
	/// <summary>
	/// Keyed by exact variable name; each value is a multicast delegate called with the old and new
	/// float.
	/// </summary>
	protected Dictionary<string, VariableChanged> variableSubscriptions;
	/// <summary>
	/// Keyed by a name fragment: any variable whose name contains the key triggers the callback,
	/// e.g. key "door" matches "door_open".
	/// </summary>
	protected Dictionary<string, PartialVariableChanged> partialVariableSubscriptions;

	public InfoController()
	{
		registeredEffects = new Dictionary<string, List<TypeDataPair>>();
		variableSubscriptions = new Dictionary<string, VariableChanged>();
		partialVariableSubscriptions = new Dictionary<string, PartialVariableChanged>();

		_variables = new Hashtable();
	}

	//----------

	private static InfoController instance = null;
	public static InfoController get
	{
		get
		{
			if(instance == null)
				instance = Resources.Load("Standard/EditMode/InfoController", typeof(InfoController)) as InfoController;

			return instance;
		}
	}

	/// <summary>
	/// Reports whether get has already cached an instance, without triggering a load.
	/// </summary>
	public static bool exist
	{
		get
		{
			return instance != null;
		}
	}
	
	public void Clear()
	{
		_variables = new Hashtable();
		registeredEffects.Clear();
		variableSubscriptions.Clear();
		partialVariableSubscriptions.Clear();
	}
	//----------
	private Hashtable _variables;
	protected Hashtable variables
	{
		get
		{
			return _variables;
		}
	}
	
	/// <summary>
	/// New table with the same entries, so later sets on the controller don't change it.
	/// </summary>
	public Hashtable variablesCopy
	{
		get
		{
			return new Hashtable(_variables);
		}
	}
	
	//----------
	public void SubscribeToVariable(string variable, VariableChanged callBack)
	{
		// Checked first because += on a missing Dictionary key would throw KeyNotFoundException.
		if(variableSubscriptions.ContainsKey(variable))
			variableSubscriptions[variable] += callBack;
		else
			variableSubscriptions[variable] = callBack;
	}

	public void SubscribeToPartialVariable(string variable, PartialVariableChanged callBack)
	{
		if(partialVariableSubscriptions.ContainsKey(variable))
			partialVariableSubscriptions[variable] += callBack;
		else
			partialVariableSubscriptions[variable] = callBack;
	}

	public void UnsubscribeFromVariable(string variable, VariableChanged callBack)
	{
		// Removing the last callback leaves a null delegate under the key, which NotifySubscribers
		// tolerates.
		if(variableSubscriptions.ContainsKey(variable))
			variableSubscriptions[variable] -= callBack;
	}

	public void UnsubscribeFromVariable(string variable, PartialVariableChanged callBack)
	{
		if(partialVariableSubscriptions.ContainsKey(variable))
			partialVariableSubscriptions[variable] -= callBack;
	}

	protected void NotifySubscribers(string variable, object before, object after)
	{
		// A missing variable reads as null, so a first float set notifies from 0; e.g.
		// SetVariable("x", 1) gives callbacks (0, 1).
		if(before == null) before = 0.0f;

		if(before is float && after is float)
			NotifySubscribers(variable, (float)before, (float)after);
	}
	
	protected void NotifySubscribers(string variable, float before, float after)
	{
		if(variableSubscriptions.ContainsKey(variable) && variableSubscriptions[variable] != null)
			variableSubscriptions[variable](before, after);

		foreach(KeyValuePair<string, PartialVariableChanged> pair in partialVariableSubscriptions)
		{
			if(variable.Contains(pair.Key) && pair.Value != null)
				pair.Value(variable, before, after);
		}
	}

	//----------
	public void SetVariable(string var)
	{
		SetVariable(var, 1.0f);
	}
	
	//----------
	public void ClearVariable(string var)
	{
		SetVariable(var, 0.0f);
	}
	
	//----------
	public bool IsVariableSet(string var)
	{
		bool ret = false;
		
		// True only for a nonzero float or a true bool; missing keys and other types give false.
		if(variables.ContainsKey(var) && variables[var] is float)
		{
			float v = (float)variables[var];
			ret = v != 0.0f;
		}
		else if(variables.ContainsKey(var) && variables[var] is bool)
		{
			bool v = (bool)variables[var];
			ret = v;
		}
		
		return ret;
	}
	
	//------------
	public bool HasVariable(string var)
	{
		// True even when the stored value is 0.
		return variables.Contains(var);
	}
	
	//------------
	public void SetVariable(string var, object value)
	{
		// Ints are stored as floats so float reads and notifications see them; e.g.
		// SetVariable("x", 3) stores 3.0f, and GetVariable<int>("x") then returns 0.
		if(value is int)
		{
			int intValue = (int)value;
			value = (float)intValue;
		}
		
		// Notifies before storing, so a callback that reads the variable still sees the old value.
		NotifySubscribers(var, variables[var], value);
		variables[var] = value;
	}
	
	//------------
	public T GetVariable<T>(string var)
	{
		if(variables.ContainsKey(var) && variables[var] is T)
		{
			return (T)variables[var];
		}
		else
			return default(T);
	}
	
	//------------
	public T GetVariable<T>(string var, T defaultValue)
	{
		if(variables.ContainsKey(var) && variables[var] is T)
		{
			return (T)variables[var];
		}
		else
			return defaultValue;
	}

	//------------
	public object GetVariable(string var)
	{
		// A missing variable reads as a boxed 0.0f rather than null.
		if(variables.ContainsKey(var))
			return variables[var];
		else
			return 0.0f;
	}
	
	//------------
	public void ModifyVariable(string var, float value)
	{
		ModifyVariable(var, value, float.NegativeInfinity, float.PositiveInfinity);
	}
	
	//------------
	public void ModifyVariable(string var, float value, float min, float max)
	{
		// An existing non-float value is left unchanged. Example: value 5, delta 3, max 6 gives 6,
		// and subscribers get (5, 6).
		if(variables.Contains(var))
		{
			object o = variables[var];
			if(o is float)
			{
				float newValue = Mathf.Clamp((float)o + value, min, max);
				NotifySubscribers(var, (float)o, newValue);
				
				variables[var] = Mathf.Clamp((float)o + value, min, max);
			}
		}
		else
		{
			// A new variable goes through SetVariable, so subscribers see a change from 0.
			SetVariable(var, Mathf.Clamp(value, min, max));
		}
	}
	
	//------------
	public void ModifyVariable(string var, string value)
	{
		// Appends to an existing string, ignores other types, and stores the value as-is for a new
		// key.
		if(variables.Contains(var))
		{
			object o = variables[var];
			if(o is string)
			{
				string newValue = (string)o + value;
				NotifySubscribers(var, value, newValue);
				variables[var] = newValue;
			}
		}
		else
		{
			SetVariable(var, value);
		}
	}

	//-------------------
	// Registered Effect
	//-------------------
	public class TypeDataPair
	{
		public Type type;
		public Hashtable data;

		public TypeDataPair(Type type, Hashtable data)
		{
			this.type = type;
			this.data = data;
		}
	}

	protected Dictionary<string, List<TypeDataPair>> registeredEffects;

	public void RegisterEffect<T>(T instance) where T : IStorable, IHasAtomicEffect
	{
		RegisterEffect<T>(instance, null);
	}
	
	public void RegisterEffect<T>(T instance, Predicate<TypeDataPair> isSuperfluous) where T : IStorable, IHasAtomicEffect
	{
		RegisterEffect<T>(instance, Application.loadedLevelName, isSuperfluous);
	}

	/// <summary>
	/// isSuperfluous first removes older entries for that level, for example an earlier state of
	/// the same object. The instance's type and its current storageData table are then recorded.
	/// </summary>
	public void RegisterEffect<T>(T instance, string levelName, Predicate<TypeDataPair> isSuperfluous) where T : IStorable, IHasAtomicEffect
	{
		if(!registeredEffects.ContainsKey(levelName))
			registeredEffects.Add(levelName, new List<TypeDataPair>());

		if(isSuperfluous != null)
			registeredEffects[levelName].RemoveAll(isSuperfluous);

		TypeDataPair pair = new TypeDataPair(instance.GetType(), instance.storageData);
		registeredEffects[levelName].Add(pair);
	}

	public void ApplyStoredObjectStates()
	{
		if(!registeredEffects.ContainsKey(Application.loadedLevelName)) return;

		foreach(TypeDataPair pair in registeredEffects[Application.loadedLevelName])
		{
			// Each registered type needs a public parameterless constructor for
			// Activator.CreateInstance.
			object instance = Activator.CreateInstance(pair.type);

			if(instance != null && instance is IHasAtomicEffect && instance is IStorable)
			{
				((IStorable)instance).storageData = pair.data;
				((IHasAtomicEffect)instance).ApplyEffect();
			}
			else
			{
				Debug.LogError(string.Format("registered effect didn't fulfill precondictions"));
			}
		}
	}

	//--------------
	// IStorable
	//--------------
	public string storageID
	{
		get
		{
			return this.GetType().ToString();
		}
	}
	
	/// <summary>
	/// Flattens effects into string keys; e.g. level "A" with two effects gives
	/// "registeredEffects[A].Count" = 2 and keys "registeredEffects[A][0].type" through "[1].data".
	/// </summary>
	public Hashtable storageData
	{
		get
		{
			Hashtable ret = new Hashtable();
			
			// Stores the live table itself, not a copy.
			ret["variables"] = _variables;

			string[] keys = new string[registeredEffects.Keys.Count];
			uint count = 0;
			foreach(string levelName in registeredEffects.Keys)
			{
				keys[count++] = levelName; //added to remember what levels contains registered effects
				ret[string.Format("registeredEffects[{0}].Count", levelName)] = registeredEffects[levelName].Count;

				for(int i = 0; i < registeredEffects[levelName].Count; i++)
				{
					// The type is saved as its name and resolved again with Type.GetType in the
					// setter.
					ret[string.Format("registeredEffects[{0}][{1}].type", levelName, i)] = registeredEffects[levelName][i].type.ToString();
					ret[string.Format("registeredEffects[{0}][{1}].data", levelName, i)] = registeredEffects[levelName][i].data;
				}
			}

			ret["registeredEffects.Keys"] = keys;

			return ret;
		}
		set
		{
			// Replaces variables and effects but keeps subscriptions; the count and key entries
			// must match the getter's format or the casts throw.
			_variables = (Hashtable)value["variables"];

			registeredEffects = new Dictionary<string, List<TypeDataPair>>();
			string[] keys = (string[])value["registeredEffects.Keys"];
			foreach(string levelName in keys)
			{
				registeredEffects.Add(levelName, new List<TypeDataPair>());

				int elemCount = (int)value[string.Format("registeredEffects[{0}].Count", levelName)];

				for(int i = 0; i < elemCount; i++)
				{
					TypeDataPair pair = new TypeDataPair(
						Type.GetType((string)value[string.Format("registeredEffects[{0}][{1}].type", levelName, i)]),
						(Hashtable)value[string.Format("registeredEffects[{0}][{1}].data", levelName, i)]
						);

					registeredEffects[levelName].Add(pair);
				}
			}

			ApplyStoredObjectStates();
		}
	}
	
	/// <summary>
	/// An empty variable table and no levels, in the shape the setter reads.
	/// </summary>
	public Hashtable storageDataDefaults
	{
		get
		{
			Hashtable ret = new Hashtable();
			
			ret["variables"] = new Hashtable();
			ret["registeredEffects.Keys"] = new string[0];

			return ret;
		}
	}
}
