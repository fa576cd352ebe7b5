using System;
using UnityEngine;

// Parent class for Inventory and Cursor controllers, which both use and hold similar data. Could probably still be inherited from an ItemController
public abstract class ItemController<T> : MonoBehaviour where T: BaseItem, new() {
	#region Protected variables
	protected T _selectedItem = null;
	#endregion

	#region Variables - serialized
	// All the InventoryItems that this InventoryController keeps track
	public T[] _items = new T[0];
	#endregion

	#region Unity methods
	protected virtual void Init() {

		// Remove selected item
		_selectedItem = null;
	}
	#endregion
	#region Properties

	// The currently selected item
	public T selectedItem {
		get { return _selectedItem; }
		set { _selectedItem = value; }
	}

	// A shadowed copy of GivenItems, created to avoid affecting the actual array whilst the object that calls this
	// might be enumerating the array itself
	public T[] itemsCopy {
		get {
			return _items.Clone() as T[];
		}
	}

	// Quick access to a given item by name
	public T this[string name] {
		get {
			return GetItem(name);
		}
	}

	public T GetItem(string name) {
		// Return the item with the supplied name
		return Array.Find(items, delegate(T item) { return item.name == name && name != string.Empty; });
	}

	// Simple check if item is in itemArray
	public bool HasItem(string name) {
		return Array.Find(items, delegate(T item) { return item.name == name; }) != null;
	}

	// All the items that this controller keeps track of
	public T[] items {
		get { return _items; }
		protected set { _items = value; }
	}
	#endregion

	#region Public methods
    public void CreateNewItem() {
        Array.Resize(ref _items, items.Length + 1);
		items[items.Length - 1] = new T();
    }

    public void DeleteItem(T item) {
        items = Array.FindAll(items, delegate(T current) { return current != item; });
    }

	[ContextMenu("Reset")]
	protected void Reset() {
		_items = new T[0];
	}
	#endregion
}
