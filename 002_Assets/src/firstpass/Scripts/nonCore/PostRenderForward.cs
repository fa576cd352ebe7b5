/*
 * A MonoBehaviour whose OnPostRender hook, which Unity calls after a camera renders, has an empty
 * body.
 */
using UnityEngine;

public class PostRenderForward : MonoBehaviour {
	
	private void OnPostRender() {

	}
}
