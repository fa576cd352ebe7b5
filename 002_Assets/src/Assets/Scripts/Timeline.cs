/*
 * Base behaviour for scene objects that hold named states, each with a list of TimelineComponent
 * actions; subclasses decide what entering a state does through ChangeState, which Signal calls
 * only when a state of that name exists. A static list of all Timeline objects in the scene is
 * rebuilt when it is empty or holds a destroyed entry. Constructing any Timeline clears that list,
 * so the next read finds the new object. Adding a state attaches an init component as its first
 * action, and deleting a state destroys its actions. Gizmos draw the current state's actions in
 * order.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public abstract class Timeline : MonoBehaviour {

	private static Timeline[] cachedTimelines;
	public static Timeline[] timelines {
	  get {
	    bool dirty = false;
	    if (cachedTimelines == null) {
	      dirty = true;
	    } else {
	      foreach (Timeline t in cachedTimelines) {
	        // Destroyed Unity objects compare equal to null, so one destroyed timeline forces a
	        // fresh scene search.
	        if (t == null) {
	          dirty = true;
	          break;
	        }
	      }
	    }
	    if (dirty) {
	      cachedTimelines = FindObjectsOfType(typeof(Timeline)) as Timeline[];
	      Array.Sort(timelines, new TimelineNameComparer());
	    }
	    return cachedTimelines;
	  }
	}
	
	public class TimelineNameComparer : System.Collections.IComparer {
	  int System.Collections.IComparer.Compare(object x, object y) {
	    if (x is Timeline && y is Timeline) {
	      Timeline t1 = x as Timeline;
	      Timeline t2 = y as Timeline;
	      // A timeline whose currentState names one of its states sorts before one whose
	      // currentState does not, whatever their names.
	      bool b1 = t1.HasState(t1.currentState);
	      bool b2 = t2.HasState(t2.currentState);
	      if (b1 && !b2) {
	        return -1;
	      } else if (!b1 && b2) {
	        return 1;
	      }
	      // When names differ only in case, hash codes decide the order, so two distinct objects
	      // still get an order.
	      if (t1.name.ToLower() == t2.name.ToLower()) {
	        return new System.Collections.CaseInsensitiveComparer().Compare(t1.GetHashCode(), t2.GetHashCode());
	      } else {
	        return new System.Collections.CaseInsensitiveComparer().Compare(t1.name, t2.name);
	      }
	    } else {
	      Debug.LogError("Object x and/or y isn't a timeline!");
	    }
	    return 0;
	  }
	}

	[HideInInspector]
	public TimelineState[] 	states = new TimelineState[0];
	[NonSerialized]
	[HideInInspector]
	public bool drawInstantaneousComponents = true;
	[NonSerialized]
	[HideInInspector]
	public string 			currentState = string.Empty;

	protected Timeline() {
	  cachedTimelines = null;
	  TimelineComponent.SetAllDirty();
	}

	public virtual void Signal(string signal) {
		if(HasState(signal)) {
			ChangeState(signal);
		}
	}

	protected abstract void ChangeState(string state);

	public void AddState(string name) {
		if(!HasState(name)) {
			// Grows the array by one slot and puts the new state last; a duplicate name is only
			// logged.
			Array.Resize(ref states, states.Length+1);
			states[states.Length-1] = new TimelineState(name);
			TimelineInitComponent comp = gameObject.AddComponent(typeof(TimelineInitComponent)) as TimelineInitComponent;
			comp.position = transform.position;
			states[states.Length-1].AddAction(comp, null);
		}else{
			Debug.Log(gameObject.name + " already contains a state named " + name, this);
		}
	}
	
	public void DeleteState(string name) {
		if(HasState(name)) {
			for(int i = 0; i < states.Length; i++) {
				if(states[i].name == name) {
					foreach(TimelineComponent action in states[i].actions) {
						DestroyImmediate(action);
					}
					// The slot is nulled here, and the array is passed to TrimArray once the loop
					// ends.
					states[i] = null;
				}            
			}
			Utilities.TrimArray(ref states);
			TimelineComponent.SetAllDirty();
		} else {
			Debug.Log(gameObject.name + " doesn't contain a state named " + name, this);
		}
	}
	
	/// <summary>
	/// Returns the first state with exactly this name, or null when none matches.
	/// </summary>
	public TimelineState GetState(string name) {
		TimelineState result = null;
		foreach(TimelineState state in states) {
			if(state.name == name) {
				result = state;
				break;
			}
		}
		return result;
	}
	
	public bool HasState(string name) {
		foreach(TimelineState state in states) {
			if(state.name == name) {
				return true;
			}
		}
		return false;
	}

	public virtual void OnDrawGizmos() {
	 DrawActionGizmos();
	}
	
	public void DrawActionGizmos() {
		if(HasState(currentState)) {
			Vector3 position = Vector3.zero;
			// The same position is passed by reference to each action in turn, so one action can
			// change where the next one draws.
			foreach(TimelineComponent action in GetState(currentState).actions) {
				action.DrawGizmo(ref position);
			}
		}
	}
	
	public virtual void DrawPreview(Vector3 position, float rotation, bool forcePosition, bool forceRotation) {
		// Override me
		if(forcePosition) {
		
		}
		
		if(forceRotation) {
		
		}
	}
}
