using UnityEngine;

/// <summary>
/// On sound started.
/// </summary>
public delegate void OnSoundStarted(string ID, float timeAtRequest);
