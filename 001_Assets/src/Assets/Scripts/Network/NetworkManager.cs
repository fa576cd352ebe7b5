using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.Json;
using SharpConnect;

public delegate void DisconnectEvent();

/// <summary>
/// The village's link to its game session: the lobby (the game sessions the master server lists), the local player
/// and the other players' avatars, the player's save file, the session's timer, and the messages the village sends to
/// the village server and the answers it gets back.
/// 
/// Every message leaves through SendToServer, an RPC to the server; the server's answers and what other players
/// address to this one arrive at the [RPC] methods of the last region. A player who is not connected (the VillageTest
/// scene) is its own server, as the engine has it: its RPCs to the server come to this object, where its general
/// conflict questions are asked and its conflict value is worked out from its own answers.
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Set by Awake as well, so a NetworkManager placed in a scene is the instance once it wakes;
	/// the getter only searches or creates one when it is asked for before that.
	/// </summary>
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

	// the game sessions the lobby asks the master server for
	public string gameType = "Village";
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
	private Dictionary<int, Player> otherPlayers = new Dictionary<int, Player>();
	/// <summary>
	/// IncludeFields makes public fields such as affectPlayerName part of the JSON, and read-only
	/// properties such as getActionSpecificString are left out.
	/// </summary>
	private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };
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
		// The timer runs only after thisPlayer is set, and it stops once it reaches
		// gameSessionTotalTime, so the day's end runs once per session.
		if (thisPlayer != null && gameTimer < gameSessionTotalTime)
		{
			gameTimer += Time.deltaTime;
			// the village day is over: the windows close and the player leaves the game
			if (gameTimer >= gameSessionTotalTime)
			{
				GameGUI.get.CloseBlocksForEnd();
				Network.Disconnect();
			}
		}
	}

	/// <summary>
	/// The player this program plays; the session's timer starts when it joins, and it eats the village's energy fruit.
	/// </summary>
	public Player thisPlayer
	{
		get { return _thisPlayer; }
		// Only the fruit in the scene when the player is set gets the handler, and every
		// assignment restarts the session's timer at zero.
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
		// The fruit is hidden here right away; the message to the server lets the server tell the
		// other players.
		ReceiveEnergyObjectTaken(fruitId);
		thisPlayer.AddEnergy(1);
		SendToServer("EnergyObject", thisPlayer.playerID, fruitId);
	}

	#region lobby window
	// The Hub's doors to other games turn the network off; its village door opens the lobby and turns it on
	public void ShowNetworkManagerGui()
	{
		enabled = true;
		if (networkManagerGuiBlock == null)
		{
			networkManagerGuiBlock = GUIController.get.ShowBlock(DrawNetworkManagerGui);
			networkManagerGuiBlock.depth = 50;
			// The host list is requested once, when the lobby opens; PollHostList reads the latest
			// answer on every frame.
			MasterServer.RequestHostList(gameType);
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

	// turned off by a door to another game: the lobby goes, and the village door opens a new one
	private void OnDisable()
	{
		HideNetworkManagerGui();
	}

	public bool isMouseOverRect
	{
		get
		{
			// Input.mousePosition counts y from the bottom and GUI rectangles from the top. For
			// example, on a 768-high screen a mouse at y 600 is at GUI y 168, above the box, which
			// starts at 184.
			return networkManagerGuiBlock != null
				&& networkManagerRect.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}

	// The game sessions, each with its players and the players it takes; a full one can't be joined
	private void DrawNetworkManagerGui(GUIController.GUIBlock block)
	{
		GUI.Box(networkManagerRect, Local.STR["networkLobbyTitle"]);
		HostData[] games = MasterServer.PollHostList();
		for (int i = 0; i < games.Length; i++)
		{
			// Rows are 40 apart, starting 40 below the box's top. With the box at y 184, row 0 is
			// at 224 and row 1 is at 264.
			Rect row = new Rect(networkManagerRect.x + 20, networkManagerRect.y + 40 + 40 * i, networkManagerRect.width - 40, 30);
			// A full game's button is greyed out. GUI.enabled is set back to true on the next line
			// so that the label and the cancel button stay usable.
			GUI.enabled = games[i].connectedPlayers < games[i].playerLimit;
			if (GUI.Button(new Rect(row.x, row.y, row.width - 80, row.height), games[i].gameName))
			{
				JoinGame(games[i]);
			}
			GUI.enabled = true;
			// The button stops 80 short of the row's end, and this 70-wide label sits in the last
			// 70, leaving a 10-pixel gap.
			GUI.Label(new Rect(row.xMax - 70, row.y, 70, row.height), games[i].connectedPlayers + "/" + games[i].playerLimit);
		}
		if (games.Length == 0)
		{
			GUI.Label(new Rect(networkManagerRect.x + 20, networkManagerRect.y + 40, networkManagerRect.width - 40, 30), Local.STR["networkLobbyNoGames"]);
		}
		if (GUI.Button(new Rect(networkManagerRect.xMax - 110, networkManagerRect.yMax - 40, 100, 30), Local.STR["cancel"]))
		{
			HideNetworkManagerGui();
		}
	}

	// Joining a game: a player whose save file is of this game was in it before, and gets its things back
	private void JoinGame(HostData game)
	{
		latestConnectedGameName = game.gameName;
		// No save file, or one from another game, means a new player.
		isConnectingToNewServer = playerSaveFile == null || playerSaveFile.gameName != game.gameName;
		Network.Connect(game);
	}

	private void OnConnectedToServer()
	{
		HideNetworkManagerGui();
		Application.LoadLevel("Village");
	}

	// In the village of the joined game this player's avatar comes with a view ID of its own; the server gives it its
	// id (the one it had, for a player coming back) through Player.Setup
	private void OnLevelWasLoaded(int level)
	{
		if (Network.isClient && Application.loadedLevelName == "Village")
		{
			Player player = (Player)Instantiate(Resources.Load("Village/Player", typeof(Player)));
			// The view ID is allocated before SpawnPlayer so that the server and other players can
			// bind their copies of this avatar to it.
			player.networkView.viewID = Network.AllocateViewID();
			// -1 asks for a new id. Otherwise playerSaveFile is not null, because the line that
			// set isConnectingToNewServer to false required it.
			SendToServer("SpawnPlayer", player.networkView.viewID, isConnectingToNewServer ? -1 : playerSaveFile.playerID);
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
		// There is one container per id: a player who spawns again replaces its old entry.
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
		SendToServer("UpdatedMood", thisPlayer.playerID, mood);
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
		SendToServer("OtherPlayersRequest", thisPlayer.playerID);
	}

	public void CreateGeneralConflictSocialStandingRequest()
	{
		SendToServer("ConflictRequest", thisPlayer.playerID);
	}

	public void SendGeneralConflictSocialStandingResponseToServer(SocialStandingGeneralConflict answer)
	{
		// The window type's name is used as the RPC method name, for example ConflictIntensity
		// when this program is its own server.
		SendToServer(answer.windowType.ToString(), answer);
	}

	public void RequestPlayerConflictValueFromServer()
	{
		SendToServer("ConflictValue", thisPlayer.playerID);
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
	/// The one place where the village's messages go to the village server: an RPC to the server on this object's view,
	/// an enum value as its number, a game object as its JSON text.
	/// </summary>
	private void SendToServer(string messageType, params object[] content)
	{
		// An enum goes as its int, and a primitive, string or NetworkViewID goes as it is. Any
		// other object goes as JSON text, which the receiving [RPC] method reads back with
		// FromJson. A null argument is not allowed, because c.GetType() throws on it.
		object[] args = Array.ConvertAll(content, c => c is Enum ? Convert.ToInt32(c) : c.GetType().IsPrimitive || c is string || c is NetworkViewID
			? c : JsonSerializer.Serialize(c, c.GetType(), json));
		// messageType is the name of the [RPC] method that runs on the server. When this program
		// is its own server, that method runs on this object.
		networkView.RPC(messageType, RPCMode.Server, args);
	}

	private static T FromJson<T>(string text)
	{
		return JsonSerializer.Deserialize<T>(text, json);
	}

	#region the server of a player alone
	// The player's general conflict question; its conflict value is answered once the open question is answered: the
	// change between its last two answers
	[RPC]
	private void ConflictRequest(int id)
	{
		SocialStandingGeneralConflict question = new SocialStandingGeneralConflict(generalConflictEnum.General);
		question.playerAnsweringId = id;
		// The number of questions asked and not yet answered; a conflict value request waits until
		// this is zero.
		openConflictQuestions++;
		GameGUI.get.AddNewOverAllSS(question);
	}

	[RPC]
	private void ConflictIntensity(string answer)
	{
		// An answer arriving without an open question does not take the count below zero.
		openConflictQuestions = Mathf.Max(openConflictQuestions - 1, 0);
		conflictValues.Add(FromJson<SocialStandingGeneralConflict>(answer).generalConflictValue);
		AnswerConflictValueRequest();
	}

	[RPC]
	private void ConflictValue(int id)
	{
		conflictValueRequested = true;
		AnswerConflictValueRequest();
	}

	private void AnswerConflictValueRequest()
	{
		if (!conflictValueRequested || openConflictQuestions > 0)
			return;

		conflictValueRequested = false;
		int n = conflictValues.Count;
		// This is the change between the last two answers. Answers 3 then 5 give 2 and UP, answers
		// 5 then 3 give 2 and DOWN, and fewer than two answers give 0 and NONE.
		int change = n < 2 ? 0 : conflictValues[n - 1] - conflictValues[n - 2];
		ValueChangeType type = change < 0 ? ValueChangeType.DOWN : change > 0 ? ValueChangeType.UP : ValueChangeType.NONE;
		// The size and the direction are sent apart, and the direction goes by name;
		// ReceiveAdaptationResponse parses it back with Enum.Parse.
		ReceiveAdaptationResponse(Mathf.Abs(change), type.ToString());
	}
	#endregion

	#region what the server sends
	[RPC]
	private void ReceivePlayers(string list)
	{
		players = FromJson<List<PlayerDataContainer>>(list);
		GameGUI.get.UpdatePlayerNameArray(players);
	}

	// Another player in the village: its avatar stands at its house, with the view ID its program gave it
	[RPC]
	private void SetupOtherPlayer(int id, NetworkViewID viewID)
	{
		// The house with this id must exist and have a child named SpawnPoint.
		Transform spawn = HouseManager.get.GetHouseGameObjectFromID(id).transform.FindChild("SpawnPoint");
		Player other = (Player)Instantiate(Resources.Load("Village/Player", typeof(Player)), spawn.position, spawn.rotation);
		other.networkView.viewID = viewID;
		other.SetupLocalPlayers(id);
		// Keyed by player id. RemoveOtherPlayer, ReceiveSex and ReceiveMood look the avatar up
		// here and throw for an id that is missing.
		otherPlayers[id] = other;
	}

	[RPC]
	private void ActivateOtherHouse(int id)
	{
		HouseManager.get.ActivateNewHouseStuff(id);
	}

	[RPC]
	private void RemoveOtherPlayer(int id)
	{
		Destroy(otherPlayers[id].gameObject);
		otherPlayers.Remove(id);
		HouseManager.get.DeactivateHouseStuff(id);
	}

	[RPC]
	private void ReceiveSex(int id, int sex)
	{
		otherPlayers[id].SwitchSexOnLocalPlayers((playerSex)sex);
	}

	[RPC]
	private void ReceiveMood(int id, int mood)
	{
		otherPlayers[id].moodNameBehavior.SetMoodIcon((MoodIconType)mood);
	}

	[RPC]
	private void ReceiveHouseState(int houseId, int state)
	{
		HouseManager.get.ChangeHouseModel(houseId, (villageHouseState)state);
	}

	[RPC]
	private void ReceiveEnergyObjectTaken(int fruitId)
	{
		// Every fruit with this id is turned off, and an unknown id turns off none.
		foreach (EnergyObject fruit in FindObjectsOfType(typeof(EnergyObject)))
		{
			if (fruit.fruitId == fruitId)
			{
				fruit.SetEnergyObjectStatus(false);
			}
		}
	}

	[RPC]
	private void ReceiveTradeRequest(string requesterName, int requesterId)
	{
		GameGUI.get.ReceiveTradeRequest(requesterName, requesterId);
	}

	[RPC]
	private void ReceiveTradeAnswer(int playerId, string playerName, int answer)
	{
		// Answer values outside the three cases are ignored.
		switch ((tradeResponseType)answer)
		{
		case tradeResponseType.accept:
			GameGUI.get.PlayerAcceptedTrading(playerId);
			break;
		case tradeResponseType.decline:
			GameGUI.get.PlayerDeclinedTrading(playerName);
			break;
		case tradeResponseType.busy:
			GameGUI.get.PlayerIsBusyTrading(playerName);
			break;
		}
	}

	[RPC]
	private void ReceiveTradeItemSet()
	{
		GameGUI.get.SetOtherPlayerTradeWindow();
	}

	[RPC]
	private void ReceiveTradeCancelled()
	{
		GameGUI.get.OtherPlayerCancelledTrade();
	}

	[RPC]
	private void ReceiveTrade(int itemType, int amount, string sender)
	{
		thisPlayer.ReceiveTrade(itemType, amount, sender);
	}

	// A thief in this player's house: it takes an item of this player's inventory, if there is one
	[RPC]
	private void ReceiveStealRequest(int thiefId)
	{
		itemTypeEnum item = thisPlayer.GetRandomItemFromPlayer;
		// None means the inventory is empty; then no message is sent and the thief gets nothing.
		if (item != itemTypeEnum.None)
		{
			SendToServer("StolenItem", thisPlayer.playerID, thiefId, item);
		}
	}

	[RPC]
	private void ReceiveStolenItem(int item, string victim)
	{
		thisPlayer.AddStolenItem((itemTypeEnum)item, victim);
	}

	[RPC]
	private void ReceiveRumourList(string rumours)
	{
		GameGUI.get.ReceiveRumourList(FromJson<List<RumourClass>>(rumours));
	}

	[RPC]
	private void ReceiveOnePlayerSS(string question)
	{
		GameGUI.get.AddNewOnePlayerSS(FromJson<SocialStandingOnePlayer>(question));
	}

	[RPC]
	private void ReceiveOtherPlayersSS(string question)
	{
		GameGUI.get.AddNewOtherPlayersSS(FromJson<SocialStandingAllOtherPlayers>(question));
	}

	[RPC]
	private void ReceiveOverAllSS(string question)
	{
		GameGUI.get.AddNewOverAllSS(FromJson<SocialStandingGeneralConflict>(question));
	}

	[RPC]
	private void ReceiveMoodSS(string question)
	{
		GameGUI.get.AddNewMoodSS(FromJson<SocialStandingMood>(question));
	}

	[RPC]
	private void ReceiveAdaptationResponse(float change, string type)
	{
		thisPlayer.questComponent.SetAdaptationResponse(new AdaptationResponse(change, (ValueChangeType)Enum.Parse(typeof(ValueChangeType), type)));
	}
	#endregion

	// Leaving the game (the HUD's quit button disconnects): back to the Hub, with a new GUI, as the Hub's doors leave
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		if (disconnectEvent != null)
		{
			disconnectEvent();
		}
		// The lobby block is closed while the GUIController still exists; after it is destroyed,
		// the Hub gets a new GUI.
		HideNetworkManagerGui();
		players.Clear();
		otherPlayers.Clear();
		Application.LoadLevel("Hub");
		if (GUIController.exist)
			Destroy(GUIController.get.gameObject);
	}
}
