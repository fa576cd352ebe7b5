/*
 * Raises every perspective camera's draw depth so all of them render after every orthographic
 * camera, and Done lowers them again by the same stored offset.
 */
using UnityEngine;

public class DrawPerspectiveInFront : CameraEffect {
	private float depthOffset;

	protected override void Init(CameraController cameraController) {
		base.Init (cameraController);

		if(cameraController.perspectiveCameras.Length > 0 && cameraController.orthographicCameras.Length > 0) {
			float minPersp = Mathf.Infinity;
			float maxOrtho = -Mathf.Infinity;

			foreach(Camera pc in cameraController.perspectiveCameras) {
				minPersp = Mathf.Min(minPersp, pc.depth);
			}

			foreach(Camera oc in cameraController.orthographicCameras) {
				maxOrtho = Mathf.Max(maxOrtho, oc.depth);
			}

			// For example, orthographic depths 0 and 2 with perspective depths -1 and 1 give 2 -
			// (-1) + 1 = 4, moving the perspective cameras to 3 and 5.
			depthOffset = maxOrtho - minPersp + 1;

			foreach(Camera pc in cameraController.perspectiveCameras) {
				pc.depth = pc.depth + depthOffset;
			}
		}
	}

	public override void Done (CameraController cameraController) {
		base.Done (cameraController);
		foreach(Camera pc in cameraController.perspectiveCameras) {
			// If Init skipped the shift, depthOffset is still 0 and the depths stay unchanged.
			pc.depth = pc.depth - depthOffset;
		}
	}
}
