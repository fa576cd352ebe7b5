/*
 * Declares a memberless plain class; not being a MonoBehaviour, it cannot be attached as a
 * component.
 */
using UnityEngine;

public class AudioController_Autonomous {
	
}
