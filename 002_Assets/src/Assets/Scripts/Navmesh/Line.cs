using UnityEngine;

/// <summary>
/// A line segment. Two lines are equal when they join the same two points, in either direction.
/// </summary>
public class Line
{
	public Vector3 start;
	public Vector3 end;

	public Line(Vector3 start, Vector3 end)
	{
		this.start = start;
		this.end = end;
	}

	public Vector3 center
	{
		get { return (start + end) / 2; }
	}

	/// <summary>
	/// The squared distance from the point to the nearest point of the segment.
	/// </summary>
	public float SqrDistance(Vector3 point)
	{
		Vector3 direction = end - start;
		float length = direction.sqrMagnitude;
		float t = length > 0 ? Mathf.Clamp01(Vector3.Dot(point - start, direction) / length) : 0;
		return (start + direction * t - point).sqrMagnitude;
	}

	/// <summary>
	/// Whether the two segments cross or touch on the ground plane (x, z).
	/// </summary>
	public static bool LineIntersects(Line a, Line b)
	{
		float d1 = Side(b.start, b.end, a.start);
		float d2 = Side(b.start, b.end, a.end);
		float d3 = Side(a.start, a.end, b.start);
		float d4 = Side(a.start, a.end, b.end);
		if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
		{
			return true;
		}
		return (d1 == 0 && OnSegment(b, a.start)) || (d2 == 0 && OnSegment(b, a.end)) || (d3 == 0 && OnSegment(a, b.start)) || (d4 == 0 && OnSegment(a, b.end));
	}

	private static float Side(Vector3 a, Vector3 b, Vector3 p)
	{
		return (b.x - a.x) * (p.z - a.z) - (b.z - a.z) * (p.x - a.x);
	}

	private static bool OnSegment(Line l, Vector3 p)
	{
		return p.x >= Mathf.Min(l.start.x, l.end.x) && p.x <= Mathf.Max(l.start.x, l.end.x) && p.z >= Mathf.Min(l.start.z, l.end.z) && p.z <= Mathf.Max(l.start.z, l.end.z);
	}

	public override bool Equals(object other)
	{
		Line line = other as Line;
		return line != null && ((start.Equals(line.start) && end.Equals(line.end)) || (start.Equals(line.end) && end.Equals(line.start)));
	}

	public override int GetHashCode()
	{
		return start.GetHashCode() ^ end.GetHashCode();
	}

	public override string ToString()
	{
		return start + " - " + end;
	}
}
