/*
 * Plays the village over the network inside the test process. Each test starts the village server
 * on a free port, and this process's game joins it from the Hub lobby as player A. OtherPlayer
 * connects over TCP as player B, sends the server JSON lines as the game's network code does, and
 * reads the RPCs the server passes on. Tests drive A through host commands and direct calls and
 * drive B through Rpc, Move and Expect. They wait with Until or Expect, both of which keep running
 * game frames so that A's replies go out. They check A's game state, B's received arguments and
 * the server's kept log. Dispose stops the server, then closes B, then resets the engine.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests {
	/// <summary>
	/// The village over the network: the village server stand-in runs in the test; this process's game joins through
	/// the Hub's lobby (player A), and a scripted program speaking the server's protocol is the other player (B). One test a
	/// job, then the rules the server keeps.
	/// </summary>
	public class NetworkTests : GameTest {
		/// <summary>
		/// Created with port 0, so its real port is only known after Start and is copied into
		/// Prefabs for the lobby.
		/// </summary>
		readonly VillageServer.Server server;
		/// <summary>
		/// Null until a test connects B; some tests replace it after disposing the first
		/// connection.
		/// </summary>
		OtherPlayer bo;

		public NetworkTests() {
			XMLLogger.logDirectory = temp;
			// Setting this private static event to null drops handlers added earlier in the
			// process, since statics outlive each test instance.
			typeof(Channeling).GetField("craftingEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			server = new VillageServer.Server(0, "Test village", Path.Combine(temp, "server.log"));
			server.Start();
			Prefabs.VillageServerPort = server.Port;
		}

		public override void Dispose() {
			server.Stop();
			if (bo != null) bo.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Null until NetworkManager has set up this game's own player.
		/// </summary>
		Player anna { get { return NetworkManager.get.thisPlayer; } }

		/// <summary>The other player's avatar in this game.</summary>
		Player Avatar(int id) {
			// Picks the only Player that this game does not own and that has the given id; Single
			// throws for zero or several.
			return UnityEngine.Object.FindObjectsOfType<Player>().Single(p => !p.networkView.isMine && p.playerID == id);
		}

		/// <summary>B joins first (the blacksmith, id 0), then A from the lobby (the carpenter, id 1), who closes the pop-up.</summary>
		void BothJoin() {
			// B connects before A, so B takes id 0 and A id 1.
			bo = new OtherPlayer(server.Port, "Blacksmith");
			Join();
			// This click closes the pop-up shown on joining, and the wait then lasts until the
			// name list holds B alone.
			Do("clickat 592 259");
			Until(() => GameGUI.get.playerNameElements.Count == 1);
		}

		void Join() {
			Start("Hub", "anna");
			// Do returns what the commands printed, so "" means joining printed nothing.
			Assert.Equal("", Do("frames 2", "click Test village"));
			Until(() => anna != null && anna.doneSettingUpPlayer);
		}

		/// <summary>Runs frames until the server's answers have come.</summary>
		static void Until(Func<bool> done) {
			// At most 500 frames, sleeping 2 ms each, so at least a second of sleeping before the
			// final assert fails.
			for (int i = 0; i < 500 && !done(); i++) {
				Session.Frames(1);
				Thread.Sleep(2);
			}
			Assert.True(done());
		}

		int Count(itemTypeEnum type) {
			// Sums stack sizes over every slot of that type, skipping empty slots.
			return anna.playerInventory.itemAtPos.Where(i => i != null && i.ITenum == type).Sum(i => i.stackSize);
		}

		void Give(itemTypeEnum type, int amount) {
			// itemPrefabs is indexed by the enum's numeric value.
			anna.playerInventory.AddItemToInventory(anna.itemPrefabs[(int)type], amount);
		}

		string ClickObject(string name) {
			// The collider's centre is projected to screen space and rounded to whole pixels for
			// clickat.
			Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find(name).collider.bounds.center);
			return Do(string.Format("clickat {0:0} {1:0}", p.x, p.y), "frames 2");
		}

		/// <summary>A's house menu of the blacksmith's house, from beside it.</summary>
		void AtBlacksmithsHouse() {
			// A is placed beside the blacksmith's house first, and two frames run before the
			// click.
			anna.transform.position = new Vector3(3, 0, 7);
			Do("frames 2");
			ClickObject("House0Blacksmith");
		}

		// ------------------------------------------------------------------ the jobs

		[Fact]
		public void JoiningFromTheLobbyGivesEachPlayerAHouseAndShowsTheOthersAvatars() {
			bo = new OtherPlayer(server.Port, "Blacksmith");
			// The first connection gets id 0.
			Assert.Equal(0, bo.id);
			Start("Hub", "anna");
			Do("frames 2");
			Assert.Contains("[Button] \"Test village\"", Screen);
			// The lobby shows the server's button and its player count before A joins.
			Assert.Contains("[Label] \"1/4\"", Screen);
			Join();
			Assert.Equal("Village", Application.loadedLevelName);
			Assert.Equal(1, anna.playerID);
			Assert.Equal(RoleEnum.Carpenter, anna.playerRole.thisRole);
			Assert.Equal("House1Carpenter", anna.house.name);
			Player other = Avatar(0);
			Assert.Equal(RoleEnum.Blacksmith, other.playerRole.thisRole);
			Assert.Equal(new Vector3(0, 0, 6), other.transform.position);
			// The name list holds only the other players, here just B.
			Until(() => GameGUI.get.playerNameElements.Select(e => e.text).SequenceEqual(new[] { "Blacksmith" }));
			// B sees A: its house works, its avatar has A's view, both are in the list of players
			Assert.Equal(1, bo.Expect("ActivateOtherHouse").Int(0));
			JsonArray setup = bo.Expect("SetupOtherPlayer");
			// The view id B receives for A's avatar matches A's own network view.
			Assert.Equal("NetworkViewID " + (int)setup[1]["view"], anna.networkView.viewID.ToString());
			Assert.Contains("\"nonLocalizedName\":\"Carpenter\"", bo.Expect("ReceivePlayers").Str(0));
			// B walks: A sees its avatar move
			bo.Move(new Vector3(2, 0, 8));
			// B's state message moves its avatar to the same point in A's game.
			Until(() => other.transform.position == new Vector3(2, 0, 8));
		}

		[Fact]
		public void TradeIsAskedAnsweredAndTheItemsChangeHands() {
			BothJoin();
			Give(itemTypeEnum.ResourceWOOD, 2);
			// The arguments are the sender's id then the receiver's, B (0) to A (1).
			bo.Rpc("InitiateTrade", 0, 1);
			Until(() => Screen.Contains("\"Blacksmith wants to trade with you. Do you accept?\""));
			Assert.Equal("", Do("click Yes", "frames 2"));

			// The array is built left to right: the first Expect reads the next answer, and the
			// second, with false, reads argument 2 of that same message.
			Assert.Equal(new[] { 1, 0 }, new[] { bo.Expect("ReceiveTradeAnswer").Int(0), bo.Expect("ReceiveTradeAnswer", false).Int(2) });
			// A puts its wood in the box (the first slot of the inventory, then the box), B puts its ore in
			Do("clickat 188 475", "clickat 640 294");
			bo.Expect("ReceiveTradeItemSet");
			bo.Rpc("TradeItemSet", 0, 1);
			// B receives the item A put in the box: two pieces of wood, with the carpenter as its
			// sender.
			JsonArray trade = bo.Expect("ReceiveTrade");
			Assert.Equal(new[] { (int)itemTypeEnum.ResourceWOOD, 2 }, new[] { trade.Int(0), trade.Int(1) });
			Assert.Equal("Carpenter", trade.Str(2));
			bo.Rpc("Trade", 0, 1, (int)itemTypeEnum.ResourceORE, 1);
			// B's reply hands A one ore, and A's wood is gone.
			Until(() => Count(itemTypeEnum.ResourceORE) == 1);
			Assert.Equal(0, Count(itemTypeEnum.ResourceWOOD));
			Until(() => Screen.Contains("\"The blacksmith traded you 1 piece of ore.\\nHow do you feel about this?\""));
			// The server logs the trade from A to B with the item type and amount.
			Assert.Contains(server.Kept, l => l.Contains("trade {\"from\":1,\"to\":0,\"itemType\":1,\"amount\":2}"));
		}

		[Fact]
		public void StealingTakesAnItemOfTheVictimAndDestroyingAndRepairingReachEverybody() {
			BothJoin();
			AtBlacksmithsHouse();
			Do("click destroy", "frames 2");
			JsonArray state = bo.Expect("ReceiveHouseState");
			// Destroying sends B the house id and the Ruined state; B's Normal state then repairs
			// the house in A's game.
			Assert.Equal(new[] { 0, (int)villageHouseState.Ruined }, new[] { state.Int(0), state.Int(1) });
			House house = HouseManager.get.GetHouseFromID(0);
			Assert.True(house.isHouseDestroyed);
			bo.Rpc("HouseState", 0, (int)villageHouseState.Normal);
			Until(() => !house.isHouseDestroyed);

			AtBlacksmithsHouse();
			Do("click steal", "frames 2", "click Accept", "frames 2");
			// The steal request names A as the thief.
			Assert.Equal(1, bo.Expect("ReceiveStealRequest").Int(0));
			bo.Rpc("StolenItem", 0, 1, (int)itemTypeEnum.ProduceORE);
			Until(() => Count(itemTypeEnum.ProduceORE) == 1);
			Until(() => Screen.Contains("\"You have stolen 1 iron tool from the blacksmith.\\nHow do you feel about this?\""));
			// the victim's program takes the item: here A is robbed of its only item
			bo.Rpc("Steal", 0, 1);
			// A robbed of its only item ends with no ore left.
			Until(() => Count(itemTypeEnum.ProduceORE) == 0);
			JsonArray stolen = bo.Expect("ReceiveStolenItem");
			Assert.Equal((int)itemTypeEnum.ProduceORE, stolen.Int(0));
			Assert.Equal("Carpenter", stolen.Str(1));
		}

		[Fact]
		public void ARumourStartedAboutAnotherPlayerIsOnTheServersRumourBoard() {
			BothJoin();
			Do("click rumour", "frames 2", "click rumourNegative", "frames 1", "click is lazy.", "frames 1", "click Spread", "frames 2");
			// The first argument is itself a JSON string, parsed again here.
			JsonNode question = JsonNode.Parse(bo.Expect("ReceiveOnePlayerSS").Str(0));
			Assert.Equal(new[] { 1, 0 }, new[] { (int)question["senderPlayerId"], (int)question["affectPlayerId"] });
			Assert.False((bool)question["rumourPositive"]);
			Until(() => Screen.Contains("\"You posted a negative rumour about the blacksmith.\\nHow do you feel about this?\""));
			Do("click OK", "frames 2");
			// A is moved beside the rumour board before it is clicked.
			anna.transform.position = new Vector3(4, 0, 6);
			Do("frames 2");
			ClickObject("RumourBoard");
			Until(() => Screen.Contains("[Button] \"The carpenter about the blacksmith\""));
			Do("click The carpenter about the blacksmith", "frames 2");
			Assert.Contains("\"is lazy.\"", Screen);
		}

		[Fact]
		public void SocialStandingAnswersGoToTheServerAndTheMoodIsSeenByEverybody() {
			BothJoin();
			// The rumour is sent as one JSON string; affectedPlayerID 1 makes A its subject.
			bo.Rpc("Rumour", new JsonObject {
				["positiveRumour"] = true, ["rumourDescription"] = "is very helpful.", ["affectedPlayerID"] = 1, ["playerStartingRumour"] = "Blacksmith",
				["unLocalizedPlayerStartingRumour"] = "Blacksmith", ["unLocalizedRumourDescription"] = "rumourPositive1", ["rumourTimeStamp"] = "10:00 AM"
			}.ToJsonString());
			Until(() => Screen.Contains("\"The blacksmith posted a positive rumour about you.\\nHow do you feel about this?\""));
			// The last smiley control is taken as the happiest, and its top-based GUI y is turned
			// into the bottom-based y clickat uses by subtracting it from the screen height.
			GuiControl happiest = GUI.Controls.Where(c => c.style == "smileyButton").Last();
			Do(string.Format("clickat {0:0} {1:0}", happiest.rect.center.x, UnityEngine.Screen.height - happiest.rect.center.y), "click OK", "frames 2");
			// The answer sets the standing A keeps for B (id 0) to 4.
			Until(() => NetworkManager.get.GetPlayerContainerFromID(0).socialStandingValue == 4);
			Assert.Contains(server.Kept, l => l.Contains("Single {\"socialAction\":0,\"valueForThisAction\":4"));
			// then the mood: A's head icon goes to B, B's comes to A's view of B
			Assert.Contains("\"How are you feeling?\"", Screen);
			Do("click moodHappy", "frames 2");
			Assert.True(anna.moodNameBehavior.happyObject.active);
			// B receives A's id and mood icon, read from one message.
			Assert.Equal(new[] { 1, (int)MoodIconType.Happy }, new[] { bo.Expect("ReceiveMood").Int(0), bo.Expect("ReceiveMood", false).Int(1) });
			bo.Rpc("UpdatedMood", 0, (int)MoodIconType.Angry);
			Until(() => Avatar(0).moodNameBehavior.angryObject.active);
			// after a quest the server asks about the other players, with the values A gave them
			NetworkManager.get.PlayerRequestAllOtherPlayerSS();
			Until(() => Screen.Contains("\"How do you feel about the other villagers?\""));
			Assert.Contains("\"Blacksmith\"", Screen);
		}

		[Fact]
		public void MailSendsAnItemToTheChosenPlayer() {
			BothJoin();
			Give(itemTypeEnum.ResourceWOOD, 3);
			// Mail takes the whole stack from the first slot and sends it to player 0.
			anna.mailComponent.SendMail(anna.playerInventory.RemoveItemFromInventory(0), 0);
			JsonArray mail = bo.Expect("ReceiveTrade");
			Assert.Equal(new[] { (int)itemTypeEnum.ResourceWOOD, 3 }, new[] { mail.Int(0), mail.Int(1) });
			Assert.Equal(0, Count(itemTypeEnum.ResourceWOOD));
			// in the mail window: the second player of the list, the innkeeper
			OtherPlayer innkeeper = new OtherPlayer(server.Port, "Innkeeper");
			Until(() => GameGUI.get.playerNameElements.Count == 2);
			Give(itemTypeEnum.ResourceWOOD, 1);
			GameGUI.get.itemToSend = anna.playerInventory.RemoveItemFromInventory(0);
			GameGUI.get.ShowMailGui();
			// Send mail, choose the blacksmith, then the innkeeper: the last choice receives the
			// item.
			Assert.Equal("", Do("click Send mail", "click Blacksmith", "click Innkeeper", "click Send"));
			Assert.Equal((int)itemTypeEnum.ResourceWOOD, innkeeper.Expect("ReceiveTrade").Int(0));
			innkeeper.Dispose();
		}

		[Fact]
		public void QuittingDisconnectsAndTheOtherPlayersSeeTheAvatarGo() {
			BothJoin();
			Player other = Avatar(0);
			bo.Dispose();
			// Unity's equality makes a destroyed avatar compare equal to null.
			Until(() => other == null);
			Assert.Empty(GameGUI.get.playerNameElements);
			bo = new OtherPlayer(server.Port, "Blacksmith");
			// B reconnects, so A's avatar and B's avatar are in the scene again.
			Until(() => UnityEngine.Object.FindObjectsOfType<Player>().Length == 2);
			bool disconnected = false;
			NetworkManager.disconnectEvent += () => disconnected = true;
			// This click leaves the village: disconnectEvent fires, the Hub loads, and B is told
			// to remove player 1.
			Do("clickat 1005 730", "frames 2");
			Assert.True(disconnected);
			Assert.Equal("Hub", Application.loadedLevelName);
			Assert.Equal(1, bo.Expect("RemoveOtherPlayer").Int(0));
		}

		// ------------------------------------------------------------------ the rules they rest on

		[Fact]
		public void ADecliningOrBusyPlayerAndACancelEndTheTrade() {
			BothJoin();
			Do("click trade", "frames 2");
			// The first person control in the trade list is the blacksmith, the only other player.
			GuiControl blacksmith = GUI.Controls.First(c => c.style == "tradeSelectPerson");
			Do(string.Format("clickat {0:0} {1:0}", blacksmith.rect.center.x, UnityEngine.Screen.height - blacksmith.rect.center.y), "click Yes", "frames 2");
			JsonArray request = bo.Expect("ReceiveTradeRequest");
			Assert.Equal("Carpenter", request.Str(0));
			// while A waits for an answer, another request is answered busy by A's program
			bo.Rpc("InitiateTrade", 0, 1);
			// While A waits for an answer, a new request from B is answered busy.
			Assert.Equal((int)tradeResponseType.busy, bo.Expect("ReceiveTradeAnswer").Int(2));
			bo.Rpc("TradeAnswer", 0, 1, (int)tradeResponseType.decline);
			Until(() => Screen.Contains("\"Blacksmith does not want to trade.\""));
			Assert.DoesNotContain("\"Choose who to trade with\"", Screen);
			Until(() => Screen.Contains("\"The blacksmith did not want to trade with you.\\nHow do you feel about this?\""));
			Do("click OK", "frames 2", "click moodNeutral", "frames 2");

			// accepted, A's item in the box, then B cancels: A gets its item back
			Give(itemTypeEnum.ResourceWOOD, 1);
			bo.Rpc("InitiateTrade", 0, 1);
			Until(() => Screen.Contains("Do you accept?"));
			Do("click Yes", "frames 2", "clickat 188 475", "clickat 640 294");
			Assert.Equal(0, Count(itemTypeEnum.ResourceWOOD));
			bo.Rpc("TradeCancelled", 0, 1);
			Until(() => Count(itemTypeEnum.ResourceWOOD) == 1);
		}

		[Fact]
		public void TheConflictValueIsTheChangeBetweenTheServersLastTwoAnswersOnceTheQuestionIsAnswered() {
			Join();
			Do("clickat 592 259");
			int quests = anna.questComponent.activeQuestContainers.Count;
			// Answers 2 then 9 give a change of 9 − 2 = 7; no quest is added until each question
			// is answered.
			foreach (int answer in new[] { 2, 9 }) {
				NetworkManager.get.CreateGeneralConflictSocialStandingRequest();
				NetworkManager.get.RequestPlayerConflictValueFromServer();
				Until(() => GUI.Controls.Any(c => c.kind == "Slider"));
				Assert.Equal(quests, anna.questComponent.activeQuestContainers.Count);
				GuiControl slider = GUI.Controls.Single(c => c.kind == "Slider");
				// The slider is clicked at a fraction answer/10 of its width less one; for a width
				// of 101, answer 9 lands 90 pixels in.
				Do(string.Format("clickat {0:0} {1:0}", slider.rect.x + (slider.rect.width - 1) * answer / 10f, UnityEngine.Screen.height - slider.rect.center.y), "click OK");
				quests++;
				Until(() => anna.questComponent.activeQuestContainers.Count == quests);
			}
			// The server logs the change of 7 for player 0.
			Assert.Contains(server.Kept, l => l.Contains("conflict value {\"playerId\":0,\"change\":7}"));
			// up by 7: level eight asks for the own produce and three goods of the other roles
			Assert.Equal(4, anna.questComponent.activeQuestContainers.Last().questConditions.Count);
		}

		[Fact]
		public void WhoJoinsLaterSeesTheVillageAsItIs() {
			bo = new OtherPlayer(server.Port, "Blacksmith");
			// These changes reach the server before A joins, and Sync waits for them to be done.
			bo.Rpc("HouseState", 2, (int)villageHouseState.Ruined);
			bo.Rpc("EnergyObject", 0, 1);
			bo.Rpc("PlayerSex", 0, (int)playerSex.Female);
			bo.Rpc("UpdatedMood", 0, (int)MoodIconType.Sad);
			bo.Move(new Vector3(-3, 0, 9));
			bo.Sync();
			Join();
			Player other = Avatar(0);
			Assert.True(HouseManager.get.GetHouseFromID(2).isHouseDestroyed);
			// Energy object 1 is already taken, so its fruit is missing while fruit 2 remains.
			Assert.Null(GameObject.Find("EnergyFruit1"));
			Assert.NotNull(GameObject.Find("EnergyFruit2"));
			Assert.Equal(playerSex.Female, other.playerRole.playersex);
			Assert.True(other.moodNameBehavior.sadObject.active);
			Until(() => other.transform.position == new Vector3(-3, 0, 9));
		}

		[Fact]
		public void APlayerComingBackGetsItsIdAndSaveFileBackAndTheDayEndsTheGame() {
			BothJoin();
			Give(itemTypeEnum.ResourceWOOD, 2);
			// B leaves first, so id 0 is free when A comes back.
			bo.Dispose();
			Do("clickat 1005 730", "frames 2");
			Assert.Equal("Hub", Application.loadedLevelName);
			// the lowest id is free, but A comes back to its own house with its things
			Assert.Equal("", Do("frames 2", "click Test village"));

			// A gets id 1, its wood and its single first quest again, and the server logs a
			// return.
			Until(() => anna != null && anna.doneSettingUpPlayer);
			Assert.False(NetworkManager.get.isConnectingToNewServer);
			Assert.Equal(1, anna.playerID);
			Assert.Equal(2, Count(itemTypeEnum.ResourceWOOD));
			Assert.Equal("questCarpenter1Title", anna.questComponent.activeQuestContainers.Single().questTitle);
			Do("frames 2");
			Assert.Contains("\"Welcome back to the village!", Screen);
			Assert.Contains(server.Kept, l => l.Contains("join {\"playerId\":1,\"player\":3,\"back\":true}"));

			// Setting the total time just past the timer ends the day, which sends A back to the
			// Hub within 31 frames.
			NetworkManager.get.gameSessionTotalTime = NetworkManager.get.gameTimer + 1;
			Do("click inventory", "frames 31");
			Assert.Equal("Hub", Application.loadedLevelName);
		}

		[Fact]
		public void AFullGameCanNotBeJoined() {
			// Four connections with no role fill the server's places without spawning avatars.
			OtherPlayer[] others = Enumerable.Range(0, 4).Select(i => new OtherPlayer(server.Port, null)).ToArray();
			Start("Hub", "anna");
			Do("frames 2");
			Assert.Contains("[Button] \"Test village\" style=button  at 472 529  (disabled)", Screen);
			// A direct connect is refused as well as the lobby button being disabled.
			Assert.Equal(NetworkConnectionError.ConnectionFailed, Network.Connect("127.0.0.1", server.Port));
			foreach (OtherPlayer o in others) o.Dispose();
		}

		/// <summary>
		/// Another player's program, scripted: it joins as the game's NetworkManager does, sends the server the game's
		/// messages and reads what the server sends it (this process's game runs while it waits).
		/// </summary>
		sealed class OtherPlayer : IDisposable {
			readonly TcpClient tcp;
			readonly StreamWriter writer;
			/// <summary>
			/// Filled by the reader thread and taken by Expect, so the two threads share no other
			/// state.
			/// </summary>
			readonly BlockingCollection<JsonNode> inbox = new BlockingCollection<JsonNode>();
			readonly int index;
			public readonly int id = -1;
			/// <summary>
			/// The arguments of the last message Expect matched, returned again when called with
			/// next false.
			/// </summary>
			JsonArray last;

			public OtherPlayer(int port, string role) {
				tcp = new TcpClient("127.0.0.1", port);
				StreamReader reader = new StreamReader(tcp.GetStream());
				writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
				// The server's first line answers the join with this connection's index.
				writer.WriteLine("{\"type\":\"join\",\"password\":\"\"}");
				index = (int)JsonNode.Parse(reader.ReadLine())["player"];
				// A background thread parses each incoming line into the inbox; it ends when the
				// stream closes or Dispose breaks it with an IOException.
				new Thread(() => {
					try {
						string line;
						while ((line = reader.ReadLine()) != null) inbox.Add(JsonNode.Parse(line));
					} catch (IOException) { }
				}) { IsBackground = true }.Start();
				// Without a role the connection only occupies a place in the server.
				if (role == null) return;
				// Spawning, then Setup with the id, role setup, the id for the avatar, and the
				// announcement of the new player; it ends when the player list arrives.
				Rpc("SpawnPlayer", avatar, -1);
				id = Expect("Setup").Int(0);
				Rpc("RoleSpecificStuff", id);
				Rpc("PlayerId", avatar, id);
				Rpc("NewlySpawnedPlayer", id, role, role, avatar);
				Expect("ReceivePlayers");
			}

			/// <summary>
			/// The avatar's view id derives from the index: index 0 gives 100001.
			/// </summary>
			JsonObject avatar { get { return new JsonObject { ["view"] = (index + 1) * 100000 + 1, ["owner"] = index }; } }

			public void Rpc(string name, params object[] args) {
				// Ints are wrapped as {"i":n} and strings as {"s":...}; any other argument must
				// already be a JsonNode.
				JsonArray list = new JsonArray(args.Select(a => (JsonNode)(a is int ? new JsonObject { ["i"] = (int)a } : a is string ? new JsonObject { ["s"] = (string)a } : (JsonNode)a)).ToArray());
				writer.WriteLine(new JsonObject { ["type"] = "rpc", ["view"] = 1, ["name"] = name, ["mode"] = "Server", ["args"] = list }.ToJsonString());
			}

			public void Move(Vector3 p) {
				// Sends a position with the identity rotation for B's avatar view.
				writer.WriteLine("{\"type\":\"state\",\"view\":" + avatar["view"] + ",\"args\":[{\"v3\":[" + p.x + "," + p.y + "," + p.z + "]},{\"q\":[0,0,0,1]}]}");
			}

			/// <summary>Waits until the server has done what this player sent it.</summary>
			public void Sync() {
				// The server answers in order, so receiving the rumour list means everything sent
				// before it is done.
				Rpc("RumourList", id);
				Expect("ReceiveRumourList");
			}

			/// <summary>The arguments of the next RPC of that name the server sends (or of the last one read).</summary>
			public JsonArray Expect(string name, bool next = true) {
				// Messages with other names are taken and dropped; while the inbox is empty, game
				// frames run, and after 5 seconds the assert fails.
				DateTime end = DateTime.Now.AddSeconds(5);
				JsonNode m;
				while (next) {
					if (!inbox.TryTake(out m)) {
						Assert.True(DateTime.Now < end, "the server sent no " + name);
						Session.Frames(1);
						Thread.Sleep(2);
					} else if ((string)m["name"] == name) {
						last = m["args"].AsArray();
						break;
					}
				}
				// With next false nothing is read, and last is returned, null if nothing has
				// matched yet.
				return last;
			}

			public void Dispose() { tcp.Close(); }
		}
	}

	static class RpcArgs {
		/// <summary>
		/// Reads the int or string wrapped by Rpc's encoding from argument i.
		/// </summary>
		public static int Int(this JsonArray args, int i) { return (int)args[i]["i"]; }
		public static string Str(this JsonArray args, int i) { return (string)args[i]["s"]; }
	}
}
