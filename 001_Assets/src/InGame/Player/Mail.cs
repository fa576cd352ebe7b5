using UnityEngine;

/// <summary>
/// Mailing an item to another player: the item leaves the mail window and goes to that player as a traded item does.
/// </summary>
public class Mail : MonoBehaviour
{
	private Player player;

	public void SetupMail()
	{
		player = GetComponent<Player>();
	}

	public void SendMail(VillageInventoryItem item, int playerId)
	{
		player.SendTradeToServer(playerId, item.ITenum, item.stackSize);
		GameGUI.get.itemToSend = null;
	}
}
