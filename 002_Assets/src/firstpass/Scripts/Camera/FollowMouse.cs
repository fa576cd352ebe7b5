/*
 * Turns the controller's camera by accumulated mouse movement on each Apply, with the vertical and
 * horizontal totals clamped to plus or minus their limits; Init zeroes both totals, and Done does
 * nothing.
 */
using UnityEngine;

public class FollowMouse : CameraEffect {
	protected float verticalRotation = 0;
	protected float horizontalRotation = 0;
	protected float maxVerticalRotation = 45;
	protected float maxHorizontalRotation = 45;

	public FollowMouse(float maxVerticalRotation, float maxHorizontalRotation) {
		this.maxVerticalRotation = maxVerticalRotation;
		this.maxHorizontalRotation = maxHorizontalRotation;
	}

	protected override void Init(CameraController camera) {
		base.Init(camera);
		verticalRotation = 0;
		horizontalRotation = 0;
	}

	public override void Apply(CameraController camera) {
		base.Apply (camera);

		// Mouse Y is subtracted, so moving the mouse up lowers the vertical total.
		verticalRotation -= Input.GetAxis("Mouse Y");
		horizontalRotation += Input.GetAxis("Mouse X");

		verticalRotation = Mathf.Clamp(verticalRotation, -maxVerticalRotation, maxVerticalRotation);
		horizontalRotation = Mathf.Clamp(horizontalRotation, -maxHorizontalRotation, maxHorizontalRotation);

		// Rotate turns relative to the current orientation, so the clamped totals are applied as a
		// further turn on every call.
		camera.cachedTransform.Rotate(verticalRotation, horizontalRotation, 0);
	}

	public override void Done (CameraController camera) {

	}
}
