/*
 * Smooths camera motion by moving a stored pose a fixed fraction, lerpFactor, toward the
 * controller's target on each Apply, then writing that pose back. For example, with a factor of
 * 0.5, a stored fov of 40 and a target of 60 become 50 and then 55. A factor of 1 snaps to the
 * target at once.
 */
using UnityEngine;

public class SmoothCamera : CameraEffect {
	private float fieldOfView;

	private Vector3 position = Vector3.zero;
	private Quaternion rotation = Quaternion.identity;

	private float lerpFactor = 1;

	public SmoothCamera(float lerpFactor) {
		this.lerpFactor = Mathf.Clamp01(lerpFactor);
	}

	protected override void Init(CameraController camera) {
		base.Init(camera);
		// Seeding from the current pose stops the first Apply from jumping from zero or identity.
		position = camera.position;
		rotation = camera.rotation;
		fieldOfView = camera.fieldOfView;
	}

	public override void Apply(CameraController camera) {
		base.Apply (camera);

		position = Vector3.Lerp(position, camera.position, lerpFactor);
		rotation = Quaternion.Slerp(rotation, camera.rotation, lerpFactor);
		fieldOfView = Mathf.Lerp(fieldOfView, camera.fieldOfView, lerpFactor);

		camera.position = position;
		camera.rotation = rotation;
		camera.fieldOfView = fieldOfView;
	}
}
