using UnityEngine;
using System.Collections;

public class ShowSphere : CameraBehaviour {
	public delegate Sphere GetEncapsulatingSphere();
	
	// Variables
	private GetEncapsulatingSphere getEncapsulatingSphere;
	
	// Constructors
	public ShowSphere(GetEncapsulatingSphere getEncapsulatingSphere) : base() {
		this.getEncapsulatingSphere = getEncapsulatingSphere;
	}
	
	// Methods
	public override void Execute(CameraController camera) {
		base.Execute(camera);
		
		if (getEncapsulatingSphere != null) {
			Sphere sphere = getEncapsulatingSphere();
			
			// Camera.fieldOfView is the vertical field of view (so we need to apply it for the screen height)
			// See http://en.wikipedia.org/wiki/File:Focal_length_and_angle_of_view.svg
			float distance = sphere.radius / Mathf.Abs(Mathf.Sin(CameraController.get.fieldOfView * Mathf.Deg2Rad / 2f));
			CameraController.get.distance = distance;
			camera.CutToSpherical(sphere.center);
		}
	}
	
	// Implements IStorable
	public override Hashtable storageData {
		get {
			Hashtable data = base.storageData;
			
			Debug.LogError(string.Format("This camera behaviour doesnt support storing!"));
			
			return data;
		}
		set {
			base.storageData = value;
			Debug.LogError(string.Format("This camera behaviour doesnt support storing!"));
		}
	}
}
