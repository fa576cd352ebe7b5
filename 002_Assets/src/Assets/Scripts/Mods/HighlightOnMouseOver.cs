/*
 * Tints every material on this object and its children that has a _Color property while the mouse
 * is over it, then restores the colours captured in Start. Start must run first, because both
 * mouse handlers read only the map it fills.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighlightOnMouseOver : MonoBehaviour {

    public Color highlightColor = new Color(1f, 1f, 1f, 1f);
    public Vector3 modifier = new Vector3(2f, 2f, 2f);
    
    private Dictionary<Material, Color> materials = new Dictionary<Material, Color>();

    private void Start() {
        foreach (Renderer renderer in GetComponentsInChildren(typeof(Renderer), true)) {
            foreach (Material material in renderer.materials) {
                if (material && material.HasProperty("_Color")) {
                    materials.Add(material, material.color);
                }
            }
        }
    }

    private void OnMouseEnter() {
        foreach (Material material in this.materials.Keys) {
            // Each channel is scaled by modifier, so the default white with (2,2,2) becomes
            // (2,2,2,1), beyond the usual 0–1 range, while alpha is left unscaled.
            material.color = new Color(this.highlightColor.r * this.modifier.x, this.highlightColor.g * this.modifier.y, this.highlightColor.b * this.modifier.z, this.highlightColor.a);
        }
    }

    private void OnMouseExit() {
        foreach (KeyValuePair<Material, Color> pair in this.materials) {
            pair.Key.color = pair.Value;
        }
    }
}
