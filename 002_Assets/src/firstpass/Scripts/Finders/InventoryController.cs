/*
 * Singleton inventory controller, loaded on first access from the Resources asset at
 * Standard/EditMode/InventoryController and then initialised, which clears its selected item.
 */
using UnityEngine;

public class InventoryController : ItemController<InventoryItem> {
	#region Singleton
	private static InventoryController instance = null;

	// Property to access singleton
	public static InventoryController get {
		get {
			if(instance == null) {
				instance = Resources.Load ("Standard/EditMode/InventoryController", typeof(InventoryController)) as InventoryController;
				instance.Init();
			}
			return instance;
		}
	}
	#endregion
	#region ItemController implementation
	protected override void Init () {
		base.Init ();
	}
	#endregion
}
