/*
 * Base camera behaviour that records the camera's start position, rotation, field of view and time
 * on first execution, so subclasses can interpolate from them. Its state is saved and restored
 * through a Hashtable, with storageID taken from the runtime type name.
 */
using UnityEngine;
using System.Collections;

public class CameraBehaviour : IStorable {
	protected bool started = false;
	public float startTime;
	protected float lerpTime;
	protected Vector3 startPosition = Vector3.zero;
	protected Quaternion startRotation = Quaternion.identity;
	protected float startFov = 47f;
	
	protected virtual void Init(CameraController camera) {
		started = true;
		startPosition = camera.position;
		startRotation = camera.rotation;
		startFov = camera.fieldOfView;
		startTime = Time.time;
	}
	
	public virtual void Execute(CameraController camera) {
		// Init runs lazily here, so the start values reflect the camera when the behaviour first
		// runs, not when it was constructed.
		if (!started) { Init(camera); }
	}
	
	#region IStorable implementation
	public string storageID {
		get {
			return this.GetType().ToString();
		}
	}
	public virtual System.Collections.Hashtable storageData {
		get {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			
			hash["started"] = started;
			hash["startPosition"] = startPosition;
			hash["startRotation"] = startRotation;
			hash["startFov"] = startFov;
			if (started) {
				// Elapsed time is saved instead of startTime: startTime 8 at Time.time 10 saves 2,
				// and restoring at Time.time 3 sets startTime to 1.
				hash["timeElapsed"] = Time.time - startTime;
			}
			
			hash["lerpTime"] = lerpTime;
			
			return hash;
		}
		set {
			started = (bool)value["started"];
			startPosition = (Vector3)value["startPosition"];
			startRotation = (Quaternion)value["startRotation"];
			startFov = (float)value["startFov"];
			if (started) {
				startTime = Time.time - (float)value["timeElapsed"];
			}
			
			lerpTime = (float)value["lerpTime"];
		}
	}
	public virtual System.Collections.Hashtable storageDataDefaults {
		get {
			System.Collections.Hashtable hash = new System.Collections.Hashtable();
			
			hash["started"] = false;
			hash["startPosition"] = Vector3.zero;
			hash["startRotation"] = Quaternion.identity;
			hash["startFov"] = 47;
			hash["lerpTime"] = 0;
			
			return hash;
		}
	}
	#endregion
}
