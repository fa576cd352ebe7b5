using UnityEngine;

// Script for drawing a full-screen fade to black
public class CameraModifier : MonoBehaviour {
    public Material black;

    void Awake() {
        // Alpha blending, so fadeColor's alpha sets how dark the overlay is.
        black = new Material("Shader \"\" { SubShader { Pass { Blend SrcAlpha OneMinusSrcAlpha Fog { Mode Off } BindChannels { Bind \"vertex\", vertex Bind \"color\", color } } } }");	// Default fade shader in here, because it's short
    }

    // The drawing is done in OnPostRender to ensure it's in front of everything
    void OnPostRender() {
		// OnPostRender is only called for a component on a camera.
		if (CameraController.get.drawFade) {
	        GL.PushMatrix();
	        GL.LoadIdentity();
	        // Pixel matrix: the quad below spans 0..Screen.width by 0..Screen.height, covering the
	        // whole screen.
	        GL.LoadPixelMatrix();
			black.SetPass(0);

	        GL.Color(CameraController.get.fadeColor);
	        float width = Screen.width;
	        float height = Screen.height;

	        GL.Begin(GL.QUADS);

	        GL.Vertex3(0, height, 1);
	        GL.Vertex3(width, height, 1);
	        GL.Vertex3(width, 0, 1);
	        GL.Vertex3(0, 0, 1);
	        GL.End();

	        GL.PopMatrix();
		}
    }
}
