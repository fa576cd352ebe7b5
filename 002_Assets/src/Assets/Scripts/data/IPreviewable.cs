/*
 * Implementers expose read-only id and description strings plus a Texture2D preview.
 */
using UnityEngine;

public interface IPreviewable {
	string id {get;}
	Texture2D previewImage {get;}
	string description {get;}
}
