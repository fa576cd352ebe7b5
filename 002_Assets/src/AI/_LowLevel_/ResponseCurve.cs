using UnityEngine;

/// <summary>
/// A response curve: points (input, output) in rising input order, evaluated between them in straight lines.
/// </summary>
[System.Serializable]
public class ResponseCurve
{
	public Vector2[] points = new Vector2[0];

	public float Evaluate(float t)
	{
		if (points.Length == 0)
		{
			return t;
		}
		if (t <= points[0].x)
		{
			return points[0].y;
		}
		for (int i = 1; i < points.Length; i++)
		{
			if (t <= points[i].x)
			{
				Vector2 a = points[i - 1];
				Vector2 b = points[i];
				return Mathf.Lerp(a.y, b.y, (t - a.x) / (b.x - a.x));
			}
		}
		return points[points.Length - 1].y;
	}
}
