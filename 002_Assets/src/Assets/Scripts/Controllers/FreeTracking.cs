/*
 * Camera behaviour that leaves the camera at its current position and rotation, since Execute only
 * triggers the base start capture. It adds a fov entry to the stored data.
 */
using UnityEngine;
using System.Collections;

// The free tracking keeps the camera at is is current position and rotation
public class FreeTracking : CameraBehaviour, IStorable {
	public FreeTracking() : this (47f) {}
	public FreeTracking(float fov) {
		this.fov = fov;
	}
	
	private float fov = 47;
	public override void Execute (CameraController camera)
	{
		base.Execute (camera);
	}
	
	
	#region IStorable implementation
	
	public override System.Collections.Hashtable  storageData {
		get {
			System.Collections.Hashtable hash = base.storageData;
			
			hash["fov"] = this.fov;
			
			return hash;
		}
		set {
			// Base keys are restored first, then fov is read from the same table.
			base.storageData = value;
			
			fov = (float)value["fov"];
		}
	}
	public override System.Collections.Hashtable  storageDataDefaults {
		get {
			System.Collections.Hashtable hash = base.storageDataDefaults;
			
			hash["fov"] = 47;
			
			return hash;
		}
	}
	
	#endregion
}
