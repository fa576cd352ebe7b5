using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The research log of one player in one game session: each event the player takes part in is an element of an XML
/// file in Village-Logs/, named after the player and the time the session began. The file is written again after each
/// event, so it always holds a whole document.
/// </summary>
public class XMLLogger
{
	public static string logDirectory = "./Village-Logs/";

	private XmlDocument document = new XmlDocument();
	private XmlElement root;
	private string filePath;

	public XMLLogger(string playerName)
	{
		if (!Directory.Exists(logDirectory))
		{
			Directory.CreateDirectory(logDirectory);
		}
		filePath = Path.Combine(logDirectory, playerName + String.Format("_{0:yyyyMMdd-HHmmss}", DateTime.Now) + ".xml");

		document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
		root = document.CreateElement("VillageLog");
		root.SetAttribute("player", playerName);
		root.SetAttribute("started", DateTime.Now.ToString("s"));
		document.AppendChild(root);
		document.Save(filePath);
	}

	public void BeganQuestEvent(float time, string player, string questTitle)
	{
		Write(Event("BeganQuest", time, "player", player, "quest", questTitle));
	}

	public void CompletedQuestEvent(float time, string player, string questTitle)
	{
		Write(Event("CompletedQuest", time, "player", player, "quest", questTitle));
	}

	public void FinishedQuestEvent(float time, List<QuestRequirement> requirements, string player)
	{
		XmlElement e = Event("FinishedQuest", time, "player", player);
		foreach (QuestRequirement qr in requirements)
		{
			XmlElement item = document.CreateElement("Requirement");
			item.SetAttribute("item", qr.itemRequiredForQuest.ToString());
			item.SetAttribute("amount", qr.requiredAmountOfItem.ToString());
			e.AppendChild(item);
		}
		Write(e);
	}

	public void HarvestedResource(float time, string itemType, int amount, string player)
	{
		Write(Event("HarvestedResource", time, "player", player, "item", itemType, "amount", amount.ToString()));
	}

	public void CreatedProduce(float time, string itemType, int amount, string player)
	{
		Write(Event("CreatedProduce", time, "player", player, "item", itemType, "amount", amount.ToString()));
	}

	public void TradeInitiateEvent(float time, string sender, string receiver)
	{
		Write(Event("TradeInitiated", time, "sender", sender, "receiver", receiver));
	}

	public void TradeRejectedEvent(float time, string sender, string receiver)
	{
		Write(Event("TradeRejected", time, "sender", sender, "receiver", receiver));
	}

	public void TradeEvent(float time, string sender, string receiver, string itemType, int amount)
	{
		Write(Event("Trade", time, "sender", sender, "receiver", receiver, "item", itemType, "amount", amount.ToString()));
	}

	public void StealEvent(float time, string thief, string itemType, int amount, string victim)
	{
		Write(Event("Steal", time, "thief", thief, "victim", victim, "item", itemType, "amount", amount.ToString()));
	}

	public void RumourEvent(float time, string sender, string receiver, bool positive, string rumour)
	{
		Write(Event("Rumour", time, "sender", sender, "receiver", receiver, "positive", positive.ToString(), "rumour", rumour));
	}

	// An element named after the event, with the game time and the given attribute names and values
	private XmlElement Event(string name, float time, params string[] attributes)
	{
		XmlElement e = document.CreateElement(name);
		e.SetAttribute("time", time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		for (int i = 0; i + 1 < attributes.Length; i += 2)
		{
			e.SetAttribute(attributes[i], attributes[i + 1] ?? string.Empty);
		}
		return e;
	}

	private void Write(XmlElement e)
	{
		root.AppendChild(e);
		document.Save(filePath);
	}
}
