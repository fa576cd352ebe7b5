/*
 * Flag enum for input permissions, where NONE is zero so flags combine with bitwise OR.
 */
using UnityEngine;

[System.Flags]
public enum InputMode {
	NONE = 0,
	CAN_MOVE = 1
}
