/*
 * Provides editor context-menu actions that copy position and rotation between this handle's
 * transform and CameraController.sceneCamera, in one direction or the other. Neither action uses
 * fov.
 */
using UnityEngine;

[AddComponentMenu("Camera/Cutscene/Camera Handle")]
public class CameraHandle : MonoBehaviour {
	public float fov = 47.0f;

	[ContextMenu("Snap handle to View")]
	private void SnapToView() {
		transform.position = CameraController.sceneCamera.transform.position;
		transform.rotation = CameraController.sceneCamera.transform.rotation;
	}

	[ContextMenu("Snap view to handle")]
	private void SnapToHandle() {
		CameraController.sceneCamera.transform.position = transform.position;
		CameraController.sceneCamera.transform.rotation = transform.rotation;
	}
}
