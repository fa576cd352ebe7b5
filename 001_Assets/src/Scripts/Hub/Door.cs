/*
 * Base for clickable hub doors; Hub_Manager calls ClickedDoor on raycast hits.
 */
using UnityEngine;

public abstract class Door : MonoBehaviour
{

	public abstract void ClickedDoor();
	
}
