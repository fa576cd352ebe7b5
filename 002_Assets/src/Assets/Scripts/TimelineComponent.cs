using UnityEngine;

/// <summary>
/// An action of a timeline state. Dirty components have their previews redrawn.
/// </summary>
public class TimelineComponent : MonoBehaviour
{
	[HideInInspector]
	public bool dirty = true;

	public static void SetAllDirty()
	{
		foreach (TimelineComponent component in FindObjectsOfType(typeof(TimelineComponent)))
		{
			component.dirty = true;
		}
	}

	/// <summary>
	/// Draws the action from the position the previous one left off, and moves the position on.
	/// </summary>
	public virtual void DrawGizmo(ref Vector3 position)
	{
		Gizmos.DrawLine(position, transform.position);
		position = transform.position;
		dirty = false;
	}
}
