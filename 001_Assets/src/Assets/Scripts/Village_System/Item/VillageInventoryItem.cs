/*
 * Holds one inventory stack made from a VillageItem scene object: its count, cap, stackability,
 * icon, item type, GUI styles and a link back to that item. All three constructors fill the same
 * fields. The one-argument constructor takes its count from HarvestResource and fixes the cap at
 * 5. The two-argument constructor takes the given amount and the item's maxStack.
 */
using UnityEngine;

public class VillageInventoryItem {

	int _stackSize;
	bool _stackable;
	int _maxStackSize;
	Texture2D _representation;
	VillageItem _fatherObj;
	
	itemTypeEnum _ITenum;
	GUIStyle _stackStyle;
	GUIStyle _inventoryItemStyle;
	
	public VillageInventoryItem (int stacksize, int maxstack, bool canbestacked, Texture2D tex, itemTypeEnum ittype, GUIStyle sStyle, VillageItem creator) {
		stackSize = stacksize;
		maxStackSize = maxstack;
		stackable = canbestacked;
		representation = tex;
		ITenum = ittype;
		stackStyle = sStyle;
		fatherObj = creator;
		// The style comes from creator here rather than from a parameter, so creator must not be
		// null.
		inventoryItemStyle = creator.itemInventoryStyle;
	
	}

	//Default inventory obj constructor

	public VillageInventoryItem (VillageItem creator) {
		// HarvestResource gives 1 when the item's stackSize is above zero, else 0, so this stack
		// starts with one unit or none.
		stackSize = creator.HarvestResource();
		maxStackSize = 5;
		stackable = creator.stackable;
		representation = creator.icon;
		ITenum = creator.itemType;
		stackStyle = creator.sizeStyle;
		fatherObj = creator;
		inventoryItemStyle = creator.itemInventoryStyle;

	}

	// non Default overloaded
	public VillageInventoryItem (VillageItem creator, int amount) {
		stackSize = amount;
		maxStackSize = creator.maxStack;
		stackable = creator.stackable;
		representation = creator.icon;
		ITenum = creator.itemType;
		stackStyle = creator.sizeStyle;
		fatherObj = creator;
		inventoryItemStyle = creator.itemInventoryStyle;
	}

	public string itemName {

		get {
			// The lookup key is the enum member's name as text.
			return Local.STR[ITenum.ToString()];
		}
	}

	public int stackSize {
		get {
			return _stackSize;
		}
		set {
			_stackSize = value;
		}
	}

	public int maxStackSize {
		get {
			return _maxStackSize;
		}
		set {
			_maxStackSize = value;
		}
	}

	public bool stackable {
		get {
			return _stackable;
		}
		set {
			_stackable = value;
		}
	}

	public Texture2D representation {

		get {
			return _representation;
		}
		set {
			_representation = value;
		}
	}

	public itemTypeEnum ITenum {

		get {
			return _ITenum;
		}
		set {
			_ITenum = value;
		}
	}

	public GUIStyle stackStyle {
		get {
			return _stackStyle;
		}
		set {
			_stackStyle = value;
		}
	}

	public GUIStyle inventoryItemStyle {
		get {
			return _inventoryItemStyle;
		}
		set {
			_inventoryItemStyle = value;
		}
	}

	public VillageItem fatherObj {
		get {
			return _fatherObj;
		}
		set {
			_fatherObj = value;
		}
	}
}
