/*
 * Lets a player steal from a house: a confirmation prompt sends a steal request to the server, and
 * stolen items are added to the player's inventory with a count of 1.
 */
using UnityEngine;

public class Steal : MonoBehaviour {		
	
	private Player player;

	/// <summary>
	/// Must run before adding stolen items, because the inventory is reached through this player.
	/// </summary>
	public void SetupSteal(Player p)
	{
		player = p;
	}

	public void AddStolenItemToInventory(VillageItem vi)
	{
		inventoryComponent.AddItemToInventory(vi,1);
	}

	public void StartStealingItem(int houseId)
	{
		GUIController.get.ShowNotification(Local.STR["confirmStealing"], Notification.OKButton(Local.STR["accept"], StealItem, houseId), Notification.OKButton(Local.STR["cancel"]));
	}

	private void StealItem(int affectedHouseId)
	{
		NetworkManager.get.SendStealRequestToServer(affectedHouseId);
	}

	private VillageInventory inventoryComponent
	{
		get{return player.playerInventory;}
		set{player.playerInventory = value;}
	}
}
