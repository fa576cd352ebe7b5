/*
 * Four states with implicit values: IDLE 0, BUSY 1, SUCCESS 2, ERROR 3.
 */
using UnityEngine;

public enum ProcessState
{
	IDLE,
	BUSY,
	SUCCESS,
	ERROR,
}
