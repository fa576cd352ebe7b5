/*
 * Scene item the player picks up by clicking within range. The player is looked up by the Player
 * tag on every access. Distance is measured to the nearest point on the bounds of the required box
 * collider. A pickup sets an Inventory_ variable named after the item and then removes the item
 * from the scene.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
[AddComponentMenu("Wiring/Inventory Scene Item")]
public class InventorySceneItem : SceneItem {
	#region Private
	protected BoxCollider _cachedCollider;
	#endregion

	#region Public - serialized
	public float range = 1.5f;
	#endregion

	#region Properties
	public new BoxCollider collider {
		get {
			if(_cachedCollider == null) {
				_cachedCollider = base.collider as BoxCollider;
			}
			return _cachedCollider;
		}
	}

	public bool inRange {
		get {
			bool inRange = false;
			if(player != null) {
				inRange = Vector3.Distance(player.position, accessPoint) <= range;
			}
			return inRange;
		}
	}

	protected Vector3 accessPoint {
		get {
			Vector3 point = Vector3.zero;
			if(player != null) {
				point = collider.ClosestPointOnBounds(player.position);
			}
			return point;
		}
	}

	// The player, who picks the item up when in range of it
	protected Transform player {
		get {
			GameObject go = GameObject.FindWithTag("Player");
			return go != null ? go.transform : null;
		}
	}
	#endregion

	#region SceneItem implementation
	/// <summary>
	/// Returns true when out of range or after a pickup, and false only when in range but not
	/// pickable.
	/// </summary>
	public override bool Click () {
		if(inRange) {
			if(canBePickedUp) {
				DoClick ();
				return true;
			}
		} else {
			return true;
		}
		return false;
	}
	#endregion

	#region Private methods
	protected void DoClick() {
		if(canBePickedUp) {
			InfoController.get.SetVariable("Inventory_" + name);
			DestroyItem();
		}
	}
	#endregion
}
