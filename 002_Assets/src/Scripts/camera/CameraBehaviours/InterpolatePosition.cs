/*
 * Places the camera on a line between two captured handle poses, picking the point by where the
 * player projects onto the segment between the offset handle positions. It eases into that shot
 * from start pose fields inherited from CameraBehaviour. The constructors copy position, rotation
 * and field of view from the handles once, so later handle movement has no effect. Each Execute
 * call recomputes the pose, and the storage properties save and restore the captured poses under
 * fixed Hashtable keys.
 */
using UnityEngine;
using System.Collections;

public class InterpolatePosition : CameraBehaviour, IStorable {
	
	// Variables
	protected Vector3 position1 = Vector3.zero;
	protected Vector3 position2 = Vector3.zero;
	protected Quaternion rotation1 = Quaternion.identity;
	protected Quaternion rotation2 = Quaternion.identity;
	protected float fov1 = 47;
	protected float fov2 = 47;
	protected Vector3 offset1 = Vector3.zero;
	protected Vector3 offset2 = Vector3.zero;
	
	// Constructors
	public InterpolatePosition() : base() {}
	public InterpolatePosition(CameraAreaHandle camera1, CameraAreaHandle camera2) :
		this(camera1, Vector3.zero, camera2, Vector3.zero) {}
	public InterpolatePosition(CameraAreaHandle camera1, CameraAreaHandle camera2, float lerpTime) :
		this(camera1, Vector3.zero, camera2, Vector3.zero, lerpTime) {}
	public InterpolatePosition(CameraAreaHandle camera1, Vector3 offset1, CameraAreaHandle camera2, Vector3 offset2) :
		this(camera1, offset1, camera2, offset2, 0f) {}
    
    public InterpolatePosition(CameraAreaHandle camera1, Vector3 offset1,
        CameraAreaHandle camera2, Vector3 offset2, float lerpTime) : base()
	{
		// If either handle is null nothing is copied, so both poses stay at the origin with a 47
		// degree fov and lerpTime keeps its inherited value.
		if (camera1 != null && camera2 != null) {
			this.position1 = camera1.transform.position;
			this.rotation1 = camera1.transform.rotation;
			this.fov1 = camera1.fov;
			this.offset1 = offset1;
			this.position2 = camera2.transform.position;
			this.rotation2 = camera2.transform.rotation;
			this.fov2 = camera2.fov;
			this.offset2 = offset2;
			this.lerpTime = lerpTime;
		}
	}
	
	// The player (on layer 10, as the camera areas know him)
	protected Transform player;
	
	// Methods
	// The shot tracks the player between the points the handles frame (handle + offset), and is blended in from where
	// the camera was over lerpTime
	public override void Execute(CameraController camera) {
		base.Execute(camera);
		if (player == null) {
			// This search runs only while no player is cached, and the first collider found on
			// layer 10 wins; if there is none, the scan repeats on every call.
			foreach (Collider collider in Object.FindObjectsOfType(typeof(Collider))) {
				if (collider.gameObject.layer == 10) {
					player = collider.transform;
					break;
				}
			}
		}
		Vector3 from = position1 + offset1;
		Vector3 track = position2 + offset2 - from;
		// t is the player's projection onto the segment, clamped to 0..1: with from (0,0,0), track
		// (10,0,0) and the player at (4,3,0), t is 40/100 = 0.4; a zero-length track or no player
		// gives 0, the first pose.
		float t = player != null && track.sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(player.position - from, track) / track.sqrMagnitude) : 0;
		// A lerpTime of zero or less skips the division and blends fully to the tracked pose at
		// once.
		float blend = lerpTime > 0 ? Mathf.Clamp01((Time.time - startTime) / lerpTime) : 1;
		// Offsets only shift the segment used to measure t; the pose itself is interpolated
		// between the raw handle positions.
		camera.CutTo(Vector3.Lerp(startPosition, Vector3.Lerp(position1, position2, t), blend),
			Quaternion.Slerp(startRotation, Quaternion.Slerp(rotation1, rotation2, t), blend),
			Mathf.Lerp(startFov, Mathf.Lerp(fov1, fov2, t), blend));
	}
	
	// Implements IStorable
	public override Hashtable storageData {
		get {
			// Keys written here must match those read in the setter and listed in
			// storageDataDefaults.
			Hashtable data = base.storageData;

			data["position1"] = position1;
			data["position2"] = position2;
			data["rotation1"] = rotation1;
			data["rotation2"] = rotation2;
			data["fov1"] = fov1;
			data["fov2"] = fov2;
			data["offset1"] = offset1;
			data["offset2"] = offset2;
			
			return data;
		}
		set {
			base.storageData = value;
			
			// Each key must be present and hold the matching boxed type, because unboxing a null
			// or a different type throws.
			position1 = (Vector3)value["position1"];
			position2 = (Vector3)value["position2"];
			rotation1 = (Quaternion)value["rotation1"];
			rotation2 = (Quaternion)value["rotation2"];
			fov1 = (float)value["fov1"];
			fov2 = (float)value["fov2"];
			offset1 = (Vector3)value["offset1"];
			offset2 = (Vector3)value["offset2"];
		}
	}
	public override Hashtable storageDataDefaults {
		get {
			Hashtable data = base.storageDataDefaults;
			
			data["position1"] = Vector3.zero;
			data["position2"] = Vector3.zero;
			data["rotation1"] = Quaternion.identity;
			data["rotation2"] = Quaternion.identity;
			data["fov1"] = 47;
			data["fov2"] = 47;
			data["offset1"] = Vector3.zero;
			data["offset2"] = Vector3.zero;
			
			return data;
		}
	}
}

public class InterpolatePosition_Storage {
	
}
