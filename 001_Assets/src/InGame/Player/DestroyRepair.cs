using UnityEngine;

/// <summary>
/// Destroying another player's house and repairing one's own: the house's new state goes to every player.
/// </summary>
public class DestroyRepair : MonoBehaviour
{
	private Player player;

	public void SetupDestroy(Player p)
	{
		player = p;
	}

	public void StartDestroying(int houseId)
	{
		NetworkManager.get.SendHouseStateToServer(houseId, villageHouseState.Ruined);
	}

	public void StartRepairHouse(int houseId)
	{
		NetworkManager.get.SendHouseStateToServer(houseId, villageHouseState.Normal);
	}
}
