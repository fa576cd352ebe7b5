using UnityEngine;

/// <summary>
/// The village camera: it follows its target (the local player) from behind and above, looking at it.
/// </summary>
public class VillageCameraBehaviour : MonoBehaviour
{
	public Vector3 offset = new Vector3(0, 8, -10);

	// set while the player's game is paused
	public bool gamePaused;

	public Transform target { get; set; }

	private void LateUpdate()
	{
		if (target == null)
			return;

		transform.position = target.position + offset;
		transform.LookAt(target.position);
	}
}
