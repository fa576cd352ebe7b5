using UnityEngine;

/// <summary>
/// Moves the local player with the movement keys (W A S D or the arrows), relative to the way its camera looks,
/// and keeps it on the ground. Nothing moves while the game is paused.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
	public float speed = 4;
	public Camera playerCamera;
	public bool gamePaused;

	private void Update()
	{
		if (gamePaused || playerCamera == null)
			return;

		Vector3 forward = playerCamera.transform.forward;
		forward.y = 0;
		forward = forward.normalized;
		Vector3 right = new Vector3(forward.z, 0, -forward.x);
		Vector3 move = forward * Input.GetAxis("Vertical") + right * Input.GetAxis("Horizontal");

		if (move.sqrMagnitude > 0)
		{
			transform.position += move.normalized * speed * Time.deltaTime;
			transform.rotation = Quaternion.LookRotation(move);
		}
	}

	/// <summary>
	/// Puts the player on the ground below (or above) the spawn point.
	/// </summary>
	public void IntialAdjustHeight(Vector3 spawnPosition)
	{
		RaycastHit hit;
		if (Physics.Raycast(spawnPosition + Vector3.up * 50, Vector3.down, out hit, 100))
		{
			transform.position = hit.point;
		}
	}
}
