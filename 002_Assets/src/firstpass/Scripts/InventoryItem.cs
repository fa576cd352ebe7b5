/*
 * Inventory item that uses codeName as its id and looks up its description in Local.STR.
 */
using UnityEngine;
using System;

[Serializable]
public class InventoryItem : BaseItem, IPreviewable {
	#region Private
	public Texture2D _largeImage;
	protected override string classifierID { get { return "Inventory"; } }
	#endregion

	#region IItem
	public string id {
		get {
			return codeName;
		}
	}
	#endregion
	#region IPreviewable
	public Texture2D previewImage {
		get {
			// Falls back to the base image while no large image is assigned.
			return _largeImage != null ? _largeImage : image;
		}
		set {
			_largeImage = value;
		}
	}

	public string description {
		get {
			return Local.STR[codeName + "_Description"];
		}
	}
	#endregion
}
