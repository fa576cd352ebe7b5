/*
 * Holds one fixed camera pose given at construction and cuts to it instantly on every Execute,
 * with no blending. The storage properties save and restore that pose under the keys position,
 * rotation and fov.
 */
using UnityEngine;
using System.Collections;

public class ShowAngle : CameraBehaviour, IStorable {
	
	// Variables
	private Vector3 position = Vector3.zero;
	private Quaternion rotation = Quaternion.identity;
	private float fov = 47;
	
	// Constructors
	public ShowAngle(Vector3 position, Quaternion rotation, float fov) : base() {
		this.position = position;
		this.rotation = rotation;
		this.fov = fov;
	}
	
	// Methods
	public override void Execute(CameraController camera) {
		base.Execute(camera);
		// Cuts on the shared CameraController.get instance and not on the camera argument.
		CameraController.get.CutTo(position, rotation, fov);
	}
	
	// Implements IStorable
	public override Hashtable storageData {
		get {
			Hashtable data = base.storageData;

			data["position"] = position;
			data["rotation"] = rotation;
			data["fov"] = fov;
			
			return data;
		}
		set {
			base.storageData = value;
			
			// Restoring replaces the pose given to the constructor.
			position = (Vector3)value["position"];
			rotation = (Quaternion)value["rotation"];
			fov = (float)value["fov"];
		}
	}
	public override Hashtable storageDataDefaults {
		get {
			Hashtable data = base.storageDataDefaults;
			
			data["position"] = Vector3.zero;
			data["rotation"] = Quaternion.identity;
			data["fov"] = 47;
			
			return data;
		}
	}
}

public class ShowAngle_Storage {
	
}
