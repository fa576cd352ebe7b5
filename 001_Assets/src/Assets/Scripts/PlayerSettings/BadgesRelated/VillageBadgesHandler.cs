using System;
using System.Collections.Generic;

public delegate void UnlockedAchivement(playerAchivement achivement);

/// <summary>
/// The badges a player earns in the village, each once: CreativeThinkingThree once the player has harvested, produced
/// and traded, CreativeThinkingFour for a quest that needed the items of every other role. A signed-in player keeps them.
/// </summary>
public class VillageBadgesHandler
{
	public event UnlockedAchivement unlockedAchivement;

	private List<playerAchivement> unlocked;
	private List<playerActionEnum> actionsDone = new List<playerActionEnum>();

	public VillageBadgesHandler() : this(new List<playerAchivement>()) { }

	public VillageBadgesHandler(List<playerAchivement> alreadyUnlocked)
	{
		unlocked = new List<playerAchivement>(alreadyUnlocked);
	}

	public void CheckCreativeThinkingThree(playerActionEnum action)
	{
		if (!actionsDone.Contains(action))
		{
			actionsDone.Add(action);
		}
		if (actionsDone.Count == Enum.GetValues(typeof(playerActionEnum)).Length)
		{
			Unlock(playerAchivement.CreativeThinkingThree);
		}
	}

	public void CheckCreativeThinkingFour()
	{
		Unlock(playerAchivement.CreativeThinkingFour);
	}

	private void Unlock(playerAchivement achivement)
	{
		if (unlocked.Contains(achivement))
			return;

		unlocked.Add(achivement);
		if (PlayerHandler.get.isPlayerLoggedIn)
		{
			PlayerHandler.get.UnlockAchivement(achivement);
		}
		if (unlockedAchivement != null)
		{
			unlockedAchivement(achivement);
		}
	}
}
