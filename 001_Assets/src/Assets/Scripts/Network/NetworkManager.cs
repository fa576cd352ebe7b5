using UnityEngine;
using System.Collections.Generic;
using SharpConnect;

public delegate void DisconnectEvent();

/// <summary>
/// The village's link to its game session: the local player, its save file, the session's timer, the lobby window,
/// and the messages the village sends to the village server and the answers it gets back.
/// 
/// There is no village server yet (the multiplayer issue brings it). Every message leaves through SendToServer, the
/// one place where it will be sent; until then SendToServer sends nothing, and each Send/Request method does only what
/// this player can do alone: the house of the player changes, the player's own conflict answers give its conflict
/// value, the players it knows of are the ones it was told about.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	private static NetworkManager instance = null;
	public static NetworkManager get
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(NetworkManager)) as NetworkManager;
				if (instance == null)
				{
					instance = new GameObject("NetworkManager").AddComponent<NetworkManager>();
				}
			}
			return instance;
		}
	}

	public static event DisconnectEvent disconnectEvent;

	// the length of a game session (a village day), in seconds
	public float gameSessionTotalTime = 900;
	// the lobby window
	public Rect networkManagerRect = new Rect(312, 184, 400, 400);

	// false when the player reconnects to the game it was in: it then gets its things back from the save file
	public bool isConnectingToNewServer = true;
	public string latestConnectedGameName = string.Empty;

	public PlayerSaveFile playerSaveFile { get; set; }
	public GUIController.GUIBlock networkManagerGuiBlock { get; private set; }
	public float gameTimer { get; private set; }

	private Player _thisPlayer;
	private List<PlayerDataContainer> players = new List<PlayerDataContainer>();
	private List<int> conflictValues = new List<int>();
	private int openConflictQuestions;
	private bool conflictValueRequested;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		if (thisPlayer != null)
		{
			gameTimer += Time.deltaTime;
		}
	}

	/// <summary>
	/// The player this program plays; the session's timer starts when it joins, and it eats the village's energy fruit.
	/// </summary>
	public Player thisPlayer
	{
		get { return _thisPlayer; }
		set
		{
			_thisPlayer = value;
			gameTimer = 0;
			foreach (EnergyObject fruit in FindObjectsOfType(typeof(EnergyObject)))
			{
				fruit.collision += EatEnergyObject;
			}
		}
	}

	// The player walked into a fruit while it needed energy: it gains the energy and the fruit is gone for every player
	private void EatEnergyObject(int fruitId)
	{
		foreach (EnergyObject fruit in FindObjectsOfType(typeof(EnergyObject)))
		{
			if (fruit.fruitId == fruitId)
			{
				fruit.SetEnergyObjectStatus(false);
			}
		}
		thisPlayer.AddEnergy(1);
		SendToServer("EnergyObject", thisPlayer.playerID, fruitId);
	}

	#region lobby window
	public void ShowNetworkManagerGui()
	{
		if (networkManagerGuiBlock == null)
		{
			networkManagerGuiBlock = GUIController.get.ShowBlock(DrawNetworkManagerGui);
			networkManagerGuiBlock.depth = 50;
		}
	}

	public void HideNetworkManagerGui()
	{
		if (networkManagerGuiBlock != null && GUIController.exist)
		{
			GUIController.get.CloseBlock(networkManagerGuiBlock);
		}
		networkManagerGuiBlock = null;
	}

	public bool isMouseOverRect
	{
		get
		{
			return networkManagerGuiBlock != null
				&& networkManagerRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}

	private void DrawNetworkManagerGui(GUIController.GUIBlock block)
	{
		GUI.Box(networkManagerRect, Local.STR["networkLobbyTitle"]);
		if (GUI.Button(new Rect(networkManagerRect.xMax - 110, networkManagerRect.yMax - 40, 100, 30), Local.STR["cancel"]))
		{
			HideNetworkManagerGui();
		}
	}
	#endregion

	#region players
	public PlayerDataContainer GetPlayerContainerFromID(int id)
	{
		return players.Find(p => p.playerId == id);
	}

	public void SendNewlySpawnedPlayerFromClient(int id, string name, string nonLocalizedName, NetworkViewID viewID)
	{
		players.RemoveAll(p => p.playerId == id);
		players.Add(new PlayerDataContainer(id, name, nonLocalizedName));
		GameGUI.get.UpdatePlayerNameArray(players);
		SendToServer("NewlySpawnedPlayer", id, name, nonLocalizedName, viewID);
	}

	public void SetPlayerIdFromPlayerToClients(NetworkViewID viewID, int id)
	{
		SendToServer("PlayerId", viewID, id);
	}

	public void SetupRoleSpecificStuff(int id)
	{
		HouseManager.get.ActivateNewHouseStuff(id);
		SendToServer("RoleSpecificStuff", id);
	}

	public void SendPlayerSexToServer(playerSex sex)
	{
		SendToServer("PlayerSex", thisPlayer.playerID, sex);
	}

	public void SendUpdatedMood(MoodIconType mood)
	{
		SendToServer("Mood", thisPlayer.playerID, mood);
	}

	public void SendInventorySnapshotToServer(InventorySnapShot snapshot)
	{
		SendToServer(snapshot.windowType, snapshot);
	}

	public void SendNewQuestLogToServer(QuestLogItem questLogItem)
	{
		SendToServer(questLogItem.windowType, questLogItem);
	}
	#endregion

	#region houses, stealing, rumours
	public void SendHouseStateToServer(int houseId, villageHouseState state)
	{
		HouseManager.get.ChangeHouseModel(houseId, state);
		SendToServer("HouseState", houseId, state);
	}

	public void SendStealRequestToServer(int houseId)
	{
		SendToServer("Steal", thisPlayer.playerID, houseId);
	}

	public void SendRumourFromPlayerToServer(RumourClass rumour)
	{
		SendToServer("Rumour", rumour);
	}

	public void RequestRumourListFromMasterServer()
	{
		SendToServer("RumourList", thisPlayer.playerID);
	}
	#endregion

	#region trade
	public void InitiateTradeWithPlayer(int id)
	{
		SendToServer("InitiateTrade", thisPlayer.playerID, id);
	}

	public void TradeRequestAnswer(int requesterId, tradeResponseType answer)
	{
		SendToServer("TradeAnswer", thisPlayer.playerID, requesterId, answer);
	}

	public void SendSetItemInTradeBoxResponse(int id)
	{
		SendToServer("TradeItemSet", thisPlayer.playerID, id);
	}

	public void SendCancelledTrade(int id)
	{
		SendToServer("TradeCancelled", thisPlayer.playerID, id);
	}

	public void SendTradeFromPlayerToServer(int receiverId, int itemType, int amount)
	{
		SendToServer("Trade", thisPlayer.playerID, receiverId, itemType, amount);
	}
	#endregion

	#region social standing and conflict value
	public void PlayerRequestAllOtherPlayerSS()
	{
		List<SocialStandingPlayerContainer> others = new List<SocialStandingPlayerContainer>();
		foreach (PlayerDataContainer pdc in players)
		{
			if (pdc.playerId != thisPlayer.playerID)
			{
				others.Add(new SocialStandingPlayerContainer(pdc));
			}
		}
		if (others.Count > 0)
		{
			GameGUI.get.AddNewOtherPlayersSS(new SocialStandingAllOtherPlayers(others, thisPlayer.playerID));
		}
	}

	public void CreateGeneralConflictSocialStandingRequest()
	{
		SocialStandingGeneralConflict question = new SocialStandingGeneralConflict(generalConflictEnum.General);
		question.playerAnsweringId = thisPlayer.playerID;
		openConflictQuestions++;
		GameGUI.get.AddNewOverAllSS(question);
	}

	public void SendGeneralConflictSocialStandingResponseToServer(SocialStandingGeneralConflict answer)
	{
		openConflictQuestions = Mathf.Max(openConflictQuestions - 1, 0);
		conflictValues.Add(answer.generalConflictValue);
		SendToServer(answer.windowType.ToString(), answer);
		AnswerConflictValueRequest();
	}

	/// <summary>
	/// The player's conflict value is its answer to the general conflict question. The answer to the request comes
	/// once the open question is answered: the change between the player's last two answers.
	/// </summary>
	public void RequestPlayerConflictValueFromServer()
	{
		conflictValueRequested = true;
		SendToServer("ConflictValue", thisPlayer.playerID);
		AnswerConflictValueRequest();
	}

	private void AnswerConflictValueRequest()
	{
		if (!conflictValueRequested || openConflictQuestions > 0)
			return;

		conflictValueRequested = false;
		int n = conflictValues.Count;
		int change = n < 2 ? 0 : conflictValues[n - 1] - conflictValues[n - 2];
		ValueChangeType type = change < 0 ? ValueChangeType.DOWN : change > 0 ? ValueChangeType.UP : ValueChangeType.NONE;
		thisPlayer.questComponent.SetAdaptationResponse(new AdaptationResponse(Mathf.Abs(change), type));
	}

	public void SendOnePlayerSocialStandingResponseToServer(SocialStandingOnePlayer answer)
	{
		SendToServer(answer.windowType.ToString(), answer);
	}

	public void SendAllPlayerSocialStandingResponseToServer(SocialStandingAllOtherPlayers answer)
	{
		SendToServer(answer.windowType.ToString(), answer);
	}

	public void SendMoodSocialStandingResponseToServer(SocialStandingMood answer)
	{
		SendToServer(answer.windowType.ToString(), answer);
	}
	#endregion

	/// <summary>
	/// The one place where the village's messages go to the village server. There is none yet: nothing is sent.
	/// </summary>
	private void SendToServer(string messageType, params object[] content)
	{
	}

	// Leaving the game (the HUD's quit button disconnects): back to the Hub, with a new GUI, as the Hub's doors leave
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (disconnectEvent != null)
		{
			disconnectEvent();
		}
		HideNetworkManagerGui();
		Application.LoadLevel("Hub");
		if (GUIController.exist)
			Destroy(GUIController.get.gameObject);
	}
}
