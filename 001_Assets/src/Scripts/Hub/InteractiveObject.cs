/*
 * Marks a clickable poster and the HubCameraState that clicking it selects.
 */
using UnityEngine;

public class InteractiveObject : MonoBehaviour {

	public HubCameraState objectState;
}
