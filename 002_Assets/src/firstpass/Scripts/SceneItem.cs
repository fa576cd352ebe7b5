using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SceneItem : MonoBehaviour, IItem, IClickable {
	#region Private static variables
	// All existing scene items
	private static List<SceneItem> sceneItemsInScene = new List<SceneItem>();
	// Framecount of last OnLevelWasLoaded
	private static int lastFrame = -1;
	#endregion

	#region Private static methods
	// Scene item getter
	private static void RegisterSceneItem(SceneItem item) {
		sceneItemsInScene.Add(item);
	}

	private static List<SceneItem> GetSceneItemsWithName(string name) {
		return sceneItemsInScene.FindAll(delegate(SceneItem current) {return current.name == name;});
	}

	// Level load reset
	private void OnLevelWasLoaded() {
		if(Time.frameCount != lastFrame) {
			// Reset
			lastFrame = Time.frameCount;
			sceneItemsInScene.RemoveAll(delegate(SceneItem current) {return current == null;});
		}
	}
	#endregion

	#region Private and protected variables
	public bool canBePickedUp = false;
	#endregion

	#region Serialized variables
	// Cursor if item is 'useable'
	public MouseCursor _cursor;
	#endregion
	#region Public variables - serialized
	public string _name = string.Empty;
	#endregion

	#region IClickable
	// Handle a click in the game world
	public abstract bool Click();
	#endregion
	#region IItem
	// Name of item
	public string name {
		get { return _name; }
		private set { _name = value; }
	}
	#endregion
	#region Properties
	// Lh cursor - used as icon when cursored located over item
	public virtual MouseCursor cursor { get { return _cursor; } }
	#endregion
	#region IInteractiveObject
	public bool showCursor { get { return true; } }
	#endregion

	#region Unity methods
	void Awake () {
		// Make sure of correct layer
		if(gameObject.layer != 0 && gameObject.layer != 11) {
			Debug.LogWarning(string.Format("The layer of {0} was {1}, but has been changed to Clickable", name, LayerMask.LayerToName(gameObject.layer)), this);
		}
		gameObject.layer = 11;

		// Register
		RegisterSceneItem(this);
	}
	#endregion

	#region Public methods
	// Remove the SceneItem from scene (e.g. after the player has used it)
	public void DestroyItem() {
		DeactivateObject d = new DeactivateObject(name);
		d.ApplyEffect();
		InfoController.get.RegisterEffect(d,
		                                  delegate(InfoController.TypeDataPair tdp) {
											if(tdp.type == GetType() && tdp.data.ContainsKey("name") && tdp.data["name"] is string && (string)tdp.data["name"] == name) {
												return true;
											} else {
												return false;
											}
										});
	}
	bool IClickable.enabled {
	    get { return base.enabled; }
	    set { base.enabled = value; }
	}

	#endregion

	#region Effect classes
	private class DeactivateObject : IHasAtomicEffect, IStorable {
		// Name of item to deactivate
		protected string name = string.Empty;
		// Constructor used for serialization
		public DeactivateObject() : this(string.Empty) {}

		// Constructor
		public DeactivateObject(string name) {
			this.name = name;
		}

		// Make sure the name, ie the item, is deactivated
		public void ApplyEffect() {
			foreach(SceneItem si in GetSceneItemsWithName(name)) {
				si.gameObject.active = false;
			}
		}

		// Implementation of IStorable
		#region IStorable
		public string storageID {
            get {
                return GetType().ToString();
            }
        }

		public Hashtable storageData {
			get {
				Hashtable value = new Hashtable();
				value["name"] = name;
				return value;
			}
			set {
				name = (string)value["name"];
			}
		}

		public Hashtable storageDataDefaults {
			get {
				Hashtable value = new Hashtable();
				value["name"] = string.Empty;
				return value;
			}
		}
		#endregion
	}
	#endregion
}
