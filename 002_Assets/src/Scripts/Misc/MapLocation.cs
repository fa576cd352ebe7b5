/*
 * A named 2D point that Unity can serialize inside other objects.
 */
using UnityEngine;

[System.Serializable]
public class MapLocation {
	public string label = string.Empty;
	public Vector2 position = Vector2.zero;
}
