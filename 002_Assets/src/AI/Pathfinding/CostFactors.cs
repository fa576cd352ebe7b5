/*
 * Holds four serializable weights, each 1 by default, that convert both ways to a Vector4, with
 * red, green, blue and black mapped to x, y, z and w.
 */
using UnityEngine;

[System.Serializable]
public class CostFactors
{
	public CostFactors() {}

	public CostFactors(Vector4 v)
	{
		red   = v.x;
		green = v.y;
		blue  = v.z;
		black = v.w;
	}

	public float red    = 1.0f;
	public float green  = 1.0f;
	public float blue   = 1.0f;
	public float black  = 1.0f;

	public CostFactors	Copy()
	{
		return new CostFactors(new Vector4(red, green, blue, black));
	}

	public static implicit operator Vector4(CostFactors f)
	{
		return new Vector4(f.red, f.green, f.blue, f.black);
	}

	public static implicit operator CostFactors(Vector4 v)
	{
		return new CostFactors(v);
	}
}
