using UnityEngine;

/// <summary>
/// Variable changed.
/// </summary>
public delegate void VariableChanged(float before, float after);
