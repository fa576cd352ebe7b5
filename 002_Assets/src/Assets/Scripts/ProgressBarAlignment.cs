/*
 * Two alignment options with implicit values: LEFT is 0, RIGHT is 1.
 */
using UnityEngine;

public enum ProgressBarAlignment {
	LEFT, RIGHT
}
