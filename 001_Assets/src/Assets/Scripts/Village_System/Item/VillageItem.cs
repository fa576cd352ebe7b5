/*
 * Scene component carrying an item's stack data, icon, type and styles, which VillageInventoryItem
 * copies when it builds a stack.
 */
using UnityEngine;

public class VillageItem:MonoBehaviour{

	public bool stackable;
	public int stackSize;
	public int maxStack;
	public Texture2D icon;
	public itemTypeEnum itemType;
	public GUIStyle sizeStyle;
	public GUIStyle itemInventoryStyle;
	
	public float channelTime;

	// Use this for initialization
	protected virtual void Start () {
		
	}

	/// <summary>
	/// Returns 1 if stackSize is positive, otherwise 0. stackSize itself is left unchanged.
	/// </summary>
	public int HarvestResource () {
		int stackDepletion = 0;
		
		if (stackSize > 0) {
			stackDepletion = 1;
		} 
		return stackDepletion;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
