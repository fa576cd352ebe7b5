using UnityEngine;

/// <summary>
/// The first action of a timeline state: where the state starts.
/// </summary>
public class TimelineInitComponent : TimelineComponent
{
	public Vector3 position;

	public override void DrawGizmo(ref Vector3 position)
	{
		Gizmos.DrawCube(this.position, Vector3.one * 0.2f);
		position = this.position;
		dirty = false;
	}
}
