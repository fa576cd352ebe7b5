/*
 * A serializable bounding sphere with volume and area properties that set the radius by inverting
 * their formulas. Encapsulate grows a sphere in place to enclose another one. Copy gives an
 * independent instance.
 */
using UnityEngine;
using System;

[Serializable]
public class Sphere
{
	
	public Vector3 center;
	public float radius;
	
	public Sphere (Vector3 center, float radius)
	{
		this.center = center;
		this.radius = radius;
	}
	
	/// <summary>
	/// Changes sphere1 and returns the same object. Pass a Copy to keep the original.
	/// </summary>
	public static Sphere Encapsulate (Sphere sphere1, Sphere sphere2)
	{
		sphere1.Encapsulate (sphere2);
		return sphere1;
	}
	
	public float volume {
		get{ 
			//V = 4/3 * pi * r^3
			return (4f / 3f) * Mathf.PI * Mathf.Pow (radius, 3);
		}
		
		set{ radius = Mathf.Pow (value * 3f / (4f * Mathf.PI), 1f / 3f);}
	}
	
	public float area {
		get{return 4 * Mathf.PI * Mathf.Pow (radius, 2);}
		set{ radius = Mathf.Pow (value / (4 * Mathf.PI), 0.5f);}
	}
	
	public void Encapsulate (Sphere other)
	{
		Vector3 c = Vector3.zero;
		float r = 0;
		
		if (Inside (other)) {
			c = other.center;
			r = other.radius;
		} else if (other.Inside (this)) {
			c = center;
			r = radius;
		} else {
			// The new diameter runs from the far edge of this sphere to the far edge of other.
			// Centres 0 and 4 with radius 1 each give centre 2 and radius 3.
			Vector3 diff = other.center - center;
			//Where are the edges of these spheres going along the vector between their centers
			c = center + .5f * (other.radius + diff.magnitude - radius) / diff.magnitude * diff;
			//What's the new radius
			r = .5f * (radius + diff.magnitude + other.radius);
		}
		
		center = c;
		radius = r;
	}
	
	public bool Inside (Sphere other)
	{
		// True when this sphere lies wholly within other, touching surfaces included.
		return (other.center - center).magnitude + radius <= other.radius;
	}
	
	public Sphere Copy ()
	{
		return new Sphere (center, radius);
	}
}
