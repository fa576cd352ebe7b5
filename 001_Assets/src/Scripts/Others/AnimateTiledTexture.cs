using UnityEngine;
using System.Collections;

class AnimateTiledTexture : MonoBehaviour {
	int index=0;

	// Uniform horizontal scale of sprite sheet. The texture occupies the full range of UV.
	public int columns=2;
	public int rows=2;
	
	// Speed of animation
	public float framesPerSecond = 10.0f;
	
    void Start()
    {	
		StartCoroutine(updateTiling());
		// Set the tile size of the texture (in UV units), based on the rows and columns
		Vector2 size = new Vector2 (1.0f/columns,1.0f/rows);
		renderer.material.SetTextureScale ("_MainTex", size);
    }
	
	IEnumerator updateTiling()
	{
		
		while(true)
		{
			// Calculate index
			index = index+1;
			if (index >= rows*columns)
				index = 0;
			
			// Build offset
			Vector2 offset = new Vector2 (((float)index / columns) - index / columns, (float)(index / columns) / rows);
			renderer.material.SetTextureOffset ("_MainTex", offset);
			yield return new WaitForSeconds(1.0f/framesPerSecond);	
		}
	}
}
