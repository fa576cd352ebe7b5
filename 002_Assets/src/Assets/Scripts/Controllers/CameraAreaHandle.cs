using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Camera/Area/Camera Area Handle")]
public class CameraAreaHandle : MonoBehaviour {
	// The fov is used to smoothly transition between different horizontal and vertical fields of fov
	public float fov = 47f;
	
	// The position and rotation of the parent is used to position the camera's position and rotation
	// this allows easy editting of the camera's positioning based on the game scene view to emulate framing
	[HideInInspector]
	public Vector3 position = Vector3.zero;
	[HideInInspector]
	public Quaternion rotation = Quaternion.identity;
	
	// While the camera is locked the handle's position and rotation are forced netural to them being their
	// parents while still allowing manual adjustment of their model and other properties on the handle
	public bool locked = true;
	
	public void Init(Vector3 position, Quaternion rotation, CameraArea area) {
		this.area = area;
		this.transform.position = this.position = position;
		this.transform.rotation = this.rotation = rotation;
	}
	
	public CameraArea area;
	// Offset is the distance that the player has to be from the origin of each camera handle when playing in build
	public Vector3 offset = Vector3.zero;
	
	private void Awake() {
		if (!Application.isEditor) {
			this.enabled = false;
		}
	}
	private void Update() {
		if (locked) {
			transform.position = position;
			transform.rotation = rotation;
		} else {
			position = transform.position;
			rotation = transform.rotation;
		}
	}
	
	#region ContextMenus
	
	[ContextMenu("Snap handle to view")]
	protected void SnapToView() {
		this.transform.position = this.position = CameraController.sceneCamera.transform.position;
		this.transform.rotation = this.rotation = CameraController.sceneCamera.transform.rotation;
	}
	
	[ContextMenu("Snap offset to heightMesh")]
	protected void SnapOffsetToHeightMesh()
	{
		Vector3 point;
		
		if (HeightFinder.get.HasMesh() && HeightFinder.get.GetMesh().GetPointFromRay(new Ray(transform.position, transform.forward), out point)) {
			offset = point - transform.position;
		}
	}
	[ContextMenu("Snap offset.y to heightMesh")]
	protected void SnapOffsetYToHeightMesh()
	{
		Vector3 point;
		
		if (HeightFinder.get.HasMesh() && HeightFinder.get.GetMesh().GetPointFromRay(new Ray(transform.position + offset + Vector3.up * 1000, Vector3.down), out point)) {
			offset.y = (point - transform.position).y;
		}
	}
	#endregion
}
