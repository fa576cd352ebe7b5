using UnityEngine;

/// <summary>
/// Partial variable changed.
/// </summary>
public delegate void PartialVariableChanged(string variable, float before, float after);
