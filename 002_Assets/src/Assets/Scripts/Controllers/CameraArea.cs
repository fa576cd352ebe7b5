using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Camera/Area/Camera Area")]
public class CameraArea : MonoBehaviour {
	[System.Serializable]
	public class Neighbor {
		public CameraArea area;
		public float lerpTime = 2f;
	}
	public Neighbor[] neighbors = new Neighbor[0];
	
	// The current handles being used live, they can be off screen, switching the
	// camera's behaviour, they cannot be edited live, they can be edited in editmode
	// to get the preview updated when required
	public CameraAreaHandle camera1;
	public CameraAreaHandle camera2;
	
	// Allows the user to position the camera to see what it would look like on a tracking camera shot,
	// so that they don't have to enter and move around the area
	public enum PreviewMode {NONE, FLOAT, POSITION}
	public PreviewMode previewMode;
	public float previewFloat;
	public Vector3 previewPosition = Vector3.zero;
	
	// The last area that was entered, defines the current and previous camera's
	// position / rotation while an interpolation is occuring, makes a lot of 
	// videographical sense to always have to take the most concentrated area
	// to be the camera's space of action.
	public static CameraArea lastAreaEntered = null;
	public static List<CameraArea> enteredAreas = new List<CameraArea>();
	
	private Collider cachedCollider;	// Collider cannot be aquired in edit mode, hence the cache
	public new Collider collider {		// Allows for collider to be aquired when editing
		get {
			if (Application.isEditor) {
				return base.collider;
			}
			return cachedCollider;
		}
	}
	private static float lastFrameEntered = -1;
	
	private void Start() {
		cachedCollider = base.collider;
		
		if (collider) {
			collider.isTrigger = true;
			gameObject.layer = 2;
			enteredAreas.RemoveAll(ca => ca == null);
		} else {
			Debug.LogWarning(string.Format("No collider found on {0}, all areas should have a collider attached", gameObject.name));
		}
	}
	
	private void OnTriggerEnter(Collider other) {
		if (!GameController.get.isLoading && other.gameObject.layer == 10 && !enteredAreas.Contains(this)) {
			if (lastFrameEntered == Time.frameCount && !IsInvoking ("SortAreaList")) {
				Invoke("SortAreaList", 0);
			}
			SwitchTo();
			lastAreaEntered = this;
			lastFrameEntered = Time.frameCount;
			enteredAreas.Add(this);
		}
	}
	
	private void SortAreaList() {
		enteredAreas.Sort(new CameraAreaSizeComparer());
		enteredAreas.Reverse();
		lastAreaEntered = enteredAreas[enteredAreas.Count - 1];
		lastAreaEntered.SwitchTo();
	}
	
	public class CameraAreaSizeComparer : IComparer<CameraArea> {
		public int Compare(CameraArea x, CameraArea y) {
			float xVal = x.collider ? Utilities.Volume(x.collider.bounds.size) : 0;
			float yVal = y.collider ? Utilities.Volume(y.collider.bounds.size) : 0;
			
			if (xVal < yVal) {
				return -1;
			} else if (xVal > yVal) {
				return 1;
			}
			return 0;
		}
	}
	
	private void OnTriggerExit(Collider other) {
		if (!GameController.get.isLoading && other.gameObject.layer == 10) {
			DoOnTriggerExit();
		}
	}

	private void DoOnTriggerExit() {
		if (enteredAreas.Contains (this)) {
			enteredAreas.Remove(this);
			if (lastAreaEntered == this && enteredAreas.Count > 0) {
				CameraArea area = enteredAreas[enteredAreas.Count - 1];
				area.SwitchTo();
				lastAreaEntered = area;
			}
		} else {
			Debug.LogWarning(string.Format("The player left an area ({0}) he didn't enter, this shouldn't be possible", name));
		}
	}
	
	public static void CheckPlayerPosition(Vector3 position) {
		foreach (CameraArea area in enteredAreas) {
			if (area != null) {
				if (!area.collider.bounds.Contains (position)) {
					area.Invoke ("DoOnTriggerExit", 0);
				}
			}
		}
	}
	
	// Switches the camera to the current area, taking into account the last area being switched to
	public void SwitchTo() {
		float lerpTime = 0f;
		foreach (Neighbor neighbor in neighbors) {
			if (neighbor != null && neighbor.area != null && neighbor.area == lastAreaEntered) {
				lerpTime = neighbor.lerpTime;
			}
		}
		
		CameraController.get.SetPrimaryBehaviour(
			new InterpolatePosition(camera1, camera1.offset, camera2, camera2.offset, lerpTime));
	}
	
	#region Editor Methods
	private void OnValidate() {
		if (Application.isEditor) {
			// Make sure the collider is set up correctly
			collider.isTrigger = true;
			gameObject.layer = 2;
			
			// Make sure the preview float value is within the required bounds
			previewFloat = Mathf.Clamp01(previewFloat);
		}
	}
	
	[ContextMenu("Create camera handles")]
	private void CreateHandles()
	{
		// Creates a child object and adds a camera handle to that object
		// Based off the current transform position and rotation of the camera if it isn't null
		if (camera1 == null) {
			GameObject o = new GameObject("Camera 1");
			o.transform.parent = this.transform;
			
			camera1 = o.AddComponent(typeof(CameraAreaHandle)) as CameraAreaHandle;
			
			camera1.Init(CameraController.current.transform.position, CameraController.current.transform.rotation, this);
		} else {
			Debug.Log("Handle for camera 1 already exist");
		}

		//Creates a child object and adds a camera handle to that object for camera 2
		if (camera2 == null) {
			GameObject o = new GameObject("Camera 2");
			o.transform.parent = this.transform;
				
			camera2 = o.AddComponent(typeof(CameraAreaHandle)) as CameraAreaHandle;
				
			camera2.Init(CameraController.current.transform.position, CameraController.current.transform.rotation, this);
		} else {
			Debug.Log("Handle for camera 2 already exist");
		}
	}
	
	[ContextMenu("Debug")]
	private void DoDebug() {
		Debug.Log(this.name);
		Debug.Log(lastAreaEntered != null ? lastAreaEntered.name : "No last area");
		
		foreach (CameraArea area in enteredAreas) {
			Debug.Log(area.name, area);
		}
	}
	#endregion
}
