/*
 * A door whose click shows the NetworkManager GUI.
 */
using UnityEngine;

public class VillageGameDoor : Door
{
	public override void ClickedDoor ()
	{
		NetworkManager.get.ShowNetworkManagerGui();
	}
}
