using UnityEngine;

public static class Utilities
{
	#region Utilities_Color
	/// <summary>
	/// Converts a color defined with the Hue-Satuation-Lightness (HSL) color space to the RGB color space.
	/// </summary>
	/// <param name='hue'>The Hue value of the HSY color space in the range [0.0f, 360.0f].</param>
	/// <param name='saturation'>The satuation value of the HSL color space in the range [0.0f, 1.0f].</param>
	/// <param name='lightness'>The lightness value of the HSL color space in the range [0.0f, 1.0f].</param>
	/// <returns>The equivalent color in th RGB color space</returns>
	public static Color HSL2Color (float hue, float satuation, float lightness)
	{
		return HSL2Color (hue, satuation, lightness, 1);
	}
	
	/// <summary>
	/// Converts a color defined with the Hue-Satuation-Lightness (HSL) color space to the RGB color space.
	/// </summary>
	/// <param name='hue'>The Hue value of the HSY color space in the range [0.0f, 360.0f].</param>
	/// <param name='saturation'>The satuation value of the HSL color space in the range [0.0f, 1.0f].</param>
	/// <param name='lightness'>The lightness value of the HSL color space in the range [0.0f, 1.0f].</param>
	/// <param name='alpha'>The alpha value in the range [0.0f, 1.0f].</param>
	/// <returns>The equivalent color in th RGB color space</returns>
	public static Color HSL2Color (float hue, float satuation, float lightness, float alpha)
	{
		//If hue is 360 result is equal to 0
		hue = Mathf.Repeat (hue, 360f);
		satuation = Mathf.Clamp01 (satuation);
		lightness = Mathf.Clamp01 (lightness);
		alpha = Mathf.Clamp01 (alpha);
		
		float q = 0f;
		if (lightness < 0.5f)
		{
			q = lightness * (1f + satuation);
		}
		else
		{
			q = (lightness + satuation) - (lightness * satuation);
		}
		
		float p = 2f * lightness - q;
		float hk = hue / 360.0f;
		float tr = hk + 0.33333334f;
		float tg = hk;
		float tb = hk - 0.33333334f;
		tr = Mathf.Repeat (tr, 1f);
		tg = Mathf.Repeat (tg, 1f);
		tb = Mathf.Repeat (tb, 1f);
		
		float r = ComputeColorComponent (q, p, tr);
		float g = ComputeColorComponent (q, p, tg);
		float b = ComputeColorComponent (q, p, tb);
		
		return new Color (r, g, b, alpha);
	}
	
	private static float ComputeColorComponent (float q, float p, float tC)
	{
		if (tC < 0.16666667f)
		{
			return p + ((q - p) * 6f * tC);
		}
		if (tC < 0.5f)
		{
			return q;
		}
		if (tC < 0.6666667f)
		{
			return p + ((q - p) * 6f * (0.6666667f - tC));
		}
		return p;
	}
	
	/// <summary>
	/// Converts a color defined with the Hue-Satuation-Value (HSV) color space to the RGB color space.
	/// </summary>
	/// <param name='hue'>The Hue value of the HSY color space in the range [0.0f, 360.0f].</param>
	/// <param name='saturation'>The satuation value of the HSV color space in the range [0.0f, 1.0f].</param>
	/// <param name='value'>The value of the HSV color space in the range [0.0f, 1.0f].</param>
	/// <returns>The equivalent color in th RGB color space.</returns>
	public static Color HSV2Color (float hue, float satuation, float value)
	{
		return HSV2Color (hue, satuation, value, 1);
	}
	
	/// <summary>
	/// Converts a color defined with the Hue-Satuation-Value (HSV) color space to the RGB color space.
	/// </summary>
	/// <param name='hue'>The Hue value of the HSY color space in the range [0.0f, 360.0f].</param>
	/// <param name='saturation'>The satuation value of the HSV color space in the range [0.0f, 1.0f].</param>
	/// <param name='value'>The value of the HSV color space in the range [0.0f, 1.0f].</param>
	/// <param name='alpha'>The alpha value in the range [0.0f, 1.0f].</param>
	/// <returns>The equivalent color in th RGB color space.</returns>
	public static Color HSV2Color (float hue, float satuation, float value, float alpha)
	{
		int hi = (int)(Mathf.Floor (hue / 60) % 6);
		float f = (hue / 60) - Mathf.Floor (hue / 60);
		
		float p = value * (1 - satuation);
		float q = value * (1 - (f * satuation));
		float t = value * (1 - ((1 - f) * satuation));
		
		Color output;
		
		switch (hi)
		{
		case 0:
			output = new Color (r: value, g: t, b: p, a: alpha);
			break;
		case 1:
			output = new Color (r: q, g: value, b: p, a: alpha);
			break;
		case 2:
			output = new Color (r: p, g: value, b: t, a: alpha);
			break;
		case 3:
			output = new Color (r: p, g: q, b: value, a: alpha);
			break;
		case 4:
			output = new Color (r: t, g: p, b: value, a: alpha);
			break;
		case 5:
			output = new Color (r: value, g: p, b: q, a: alpha);
			break;
		default:
			output = Color.white;
			Debug.LogWarning (string.Format ("Invalid hue Index {0}", hi));
			break;
		}
		
		return output;
	}
	
	#endregion
	
	#region Utilities_Vector

	/// <summary>
	/// Multiplies v1 by v2.
	/// </summary>
	/// <returns>
	/// The result of v1*v2.
	/// </returns>
	/// <param name='v1'>
	/// First Vector.
	/// </param>
	/// <param name='v2'>
	/// Second Vector.
	/// </param>
	public static Vector3 Multiply (Vector3 v1, Vector3 v2)
	{
		return new Vector3 (x: v1.x * v2.x, y: v1.y * v2.y, z: v1.z * v2.z);
	}
	
	#endregion
	
	#region Utilities_Math

	//Donno where to put this function
	public static bool IsPointInsideRect (Vector2 point, Rect rect)
	{
		if ((point.x > rect.x) && (point.x < rect.x + rect.width))
		{
			//we are inside x, verifying y
			if ((point.y > rect.y) && (point.y < rect.y + rect.height))
			{
				return true;
			}
		}
		
		return false;
	}
	
	#endregion
	
}
