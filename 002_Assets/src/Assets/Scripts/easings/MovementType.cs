/*
 * Three movement options with implicit values: NORMAL 0, FAST 1, CUSTOM 2.
 */
using UnityEngine;

public enum MovementType {
	NORMAL,
	FAST,
	CUSTOM
}
