using UnityEngine;
using System.Collections.Generic;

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

	/// <summary>
	/// The volume of a box of the given size.
	/// </summary>
	public static float Volume (Vector3 size)
	{
		return Mathf.Abs (size.x * size.y * size.z);
	}

	/// <summary>
	/// The point at the given distance, zenith (from the up axis) and azimuth, in radians.
	/// </summary>
	public static Vector3 SphericalToVector3 (float distance, float zenith, float azimuth)
	{
		return new Vector3 (distance * Mathf.Sin (zenith) * Mathf.Cos (azimuth), distance * Mathf.Cos (zenith), distance * Mathf.Sin (zenith) * Mathf.Sin (azimuth));
	}

	/// <summary>
	/// The position on the ground plane (x, z).
	/// </summary>
	public static Vector2 Vector3ToVector2 (this Vector3 v)
	{
		return new Vector2 (v.x, v.z);
	}

	/// <summary>
	/// The colour whose red, green, blue and alpha are the vector's components.
	/// </summary>
	public static Color VectorToColor (Vector4 v)
	{
		return new Color (v.x, v.y, v.z, v.w);
	}
	
	#endregion
	
	#region Utilities_Collections

	/// <summary>
	/// Removes the null entries of an array.
	/// </summary>
	public static void TrimArray<T> (ref T[] array) where T : class
	{
		List<T> kept = new List<T> ();
		foreach (T item in array)
		{
			if (item != null && !item.Equals (null))
			{
				kept.Add (item);
			}
		}
		array = kept.ToArray ();
	}

	/// <summary>
	/// Removes an item from anywhere in a stack, keeping the order of the others.
	/// </summary>
	public static void Remove<T> (T item, ref Stack<T> stack)
	{
		List<T> items = new List<T> (stack);
		items.Remove (item);
		items.Reverse ();
		stack = new Stack<T> (items);
	}

	/// <summary>
	/// Whether the list is in the comparer's order.
	/// </summary>
	public static bool IsSorted<T> (List<T> list, IComparer<T> comparer)
	{
		for (int i = 1; i < list.Count; i++)
		{
			if (comparer.Compare (list[i - 1], list[i]) > 0)
			{
				return false;
			}
		}
		return true;
	}

	#endregion

	#region Utilities_String

	/// <summary>
	/// Trims the white space around a string.
	/// </summary>
	public static void Prune (ref string text)
	{
		text = text.Trim ();
	}

	/// <summary>
	/// The name of the last folder of a path.
	/// </summary>
	public static string GetDirectoryName (string path)
	{
		return System.IO.Path.GetFileName (path.TrimEnd ('/', '\\'));
	}

	#endregion

	#region Utilities_Unity

	public static bool IsEqual (Resolution a, Resolution b)
	{
		return a.width == b.width && a.height == b.height && a.refreshRate == b.refreshRate;
	}

	/// <summary>
	/// Finds the component of type T on the game object of the given name.
	/// </summary>
	public static T FindComponentByName<T> (string name) where T : Component
	{
		GameObject go = GameObject.Find (name);
		return go != null ? go.GetComponent<T> () : null;
	}

	/// <summary>
	/// Whether the game object is one of the ancestors or a descendent of one of them.
	/// </summary>
	public static bool isDescendentOf (GameObject go, GameObject[] ancestors)
	{
		foreach (GameObject ancestor in ancestors)
		{
			if (ancestor != null && go.transform.IsChildOf (ancestor.transform))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sets whether the style stretches to fill the width and height it is given.
	/// </summary>
	public static GUIStyle SetStretchWidthHeight (this GUIStyle style, bool width, bool height)
	{
		style.stretchWidth = width;
		style.stretchHeight = height;
		return style;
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
