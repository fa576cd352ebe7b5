using System;
using System.Collections.Generic;

/// <summary>
/// What a player has in the game session it joined: its energy, the amounts of its items and its quests. The
/// NetworkManager keeps it, so a player who reconnects to the same game gets them back.
/// </summary>
[Serializable]
public class PlayerSaveFile
{
	public int playerID;
	public string gameName;
	public int playerEnergyLevel;
	public List<LogItemElement> playerItems = new List<LogItemElement>();
	public QuestSaveElement questSaveElement = new QuestSaveElement();

	public PlayerSaveFile() { }

	public PlayerSaveFile(int playerID, string gameName, int energy)
	{
		this.playerID = playerID;
		this.gameName = gameName;
		this.playerEnergyLevel = energy;
	}

	public void SetPlayerEnergyLevel(int energy)
	{
		playerEnergyLevel = energy;
	}

	public void SetPlayerItems(List<LogItemElement> items)
	{
		playerItems = items.ConvertAll(i => new LogItemElement(i.item, i.amount));
	}

	public void SetNewQuest(int questCounter, List<QuestContainer> quests)
	{
		questSaveElement = new QuestSaveElement(questCounter, quests);
	}
}

/// <summary>The quests of a save file: copies of the active quests and the quest counter.</summary>
[Serializable]
public class QuestSaveElement
{
	public int questCounter;
	public List<QuestContainer> quests = new List<QuestContainer>();

	public QuestSaveElement() { }

	public QuestSaveElement(int questCounter, List<QuestContainer> quests)
	{
		this.questCounter = questCounter;
		this.quests = quests.ConvertAll(q => new QuestContainer(q));
	}
}
