// Stand-in for the village's game server and its master server (neither is in the repository), on 127.0.0.1, its
// port a setting. It speaks the stand-in engine's legacy networking (stubs/UnityEngine/Network.cs), one JSON object a
// line:
// - as the master server it answers {"type":"hosts","gameType":"Village"} with the one game session it runs;
// - as the game server it lets up to four players join ({"type":"join"} -> {"type":"welcome","player":N}), gives each
//   player in the village its id (its house and role: the lowest free one, or the one it had when it comes back),
//   relays what the players address to each other (RPCs and the avatars' moves), and keeps the players
//   (PlayerDataContainer), the houses' states, the fruits eaten, the rumours, the quest logs, the inventory snapshots
//   and the social-standing answers, each written to its log. It answers from what it holds and makes up no player's
//   decisions: whether to trade, what is traded and which item a thief gets come from the players' programs.
// The RPCs a player sends to the server (mode "Server") are NetworkManager's messages; the server answers with the
// [RPC]s of NetworkManager's last region, on the view the player's messages come from, and with Player.Setup on the
// player's avatar.
// dotnet run --project stubs/VillageServer -- [--port 23466] [--name Village] [--log village-server.log]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

namespace VillageServer {
	public class Server {
		public const string GameType = "Village";
		public const int PlayerLimit = 4;
		// the numbers of the game's enums (VillageEnums.cs) the server writes: SocialWindowType, socialStandingAction,
		// tradeResponseType.decline
		const int SingleWindow = 0, OtherPlayersWindow = 1, ConflictWindow = 2, MoodWindow = 3, Decline = 1;
		enum Deed { Rumour, Stealing, Trade }

		class Connection {
			public int index, view;
			public TcpClient tcp;
			public StreamWriter writer;
			public Villager villager;
		}

		/// <summary>A player of the village, kept when it leaves: its id, names, avatar and what it answered.</summary>
		class Villager {
			public int id, sex, mood = -1, openConflicts;
			public string name = string.Empty, nonLocalizedName = string.Empty;
			public JsonNode avatar;
			public Connection connection;
			public readonly Dictionary<int, int> values = new Dictionary<int, int>();
			public readonly List<int> conflicts = new List<int>();
			public bool conflictRequested, houseWorks, avatarShown;
		}

		readonly TcpListener listener;
		readonly string gameName, logFile;
		readonly object gate = new object();
		readonly List<Connection> connections = new List<Connection>();
		readonly Dictionary<int, Villager> villagers = new Dictionary<int, Villager>();
		readonly Dictionary<int, int> houses = new Dictionary<int, int>();
		readonly List<int> fruits = new List<int>();
		readonly JsonArray rumours = new JsonArray();
		readonly Dictionary<int, string> moves = new Dictionary<int, string>();
		int nextPlayer = 1, nextSituation = 1;
		/// <summary>What the server kept, a line each, as its log holds it.</summary>
		public readonly List<string> Kept = new List<string>();

		public Server(int port, string gameName, string logFile) {
			listener = new TcpListener(IPAddress.Loopback, port);
			this.gameName = gameName;
			this.logFile = logFile;
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		public void Start() {
			listener.Start();
			new Thread(() => {
				try {
					while (true) {
						TcpClient tcp = listener.AcceptTcpClient();
						new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
					}
				} catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
		}

		public void Stop() {
			listener.Stop();
			lock (gate) foreach (Connection c in connections.ToList()) c.tcp.Close();
		}

		void Serve(TcpClient tcp) {
			Connection me = null;
			try {
				using (tcp) {
					StreamReader reader = new StreamReader(tcp.GetStream());
					StreamWriter writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
					string line = reader.ReadLine();
					if (line == null) return;
					JsonObject hello = JsonNode.Parse(line).AsObject();
					lock (gate) {
						if ((string)hello["type"] == "hosts") {
							writer.WriteLine(Hosts((string)hello["gameType"]));
							return;
						}
						if (connections.Count >= PlayerLimit) {
							writer.WriteLine(new JsonObject { ["type"] = "full" }.ToJsonString());
							return;
						}
						me = new Connection { index = nextPlayer++, tcp = tcp, writer = writer };
						connections.Add(me);
						writer.WriteLine(new JsonObject { ["type"] = "welcome", ["player"] = me.index }.ToJsonString());
					}
					while ((line = reader.ReadLine()) != null)
						lock (gate) Handle(me, JsonNode.Parse(line).AsObject());
				}
			} catch (Exception e) {
				if (!(e is IOException || e is SocketException || e is ObjectDisposedException)) Console.WriteLine(e);
			}
			try {
				if (me != null) lock (gate) Leave(me);
			} catch (IOException) { }
		}

		string Hosts(string gameType) {
			JsonArray hosts = new JsonArray();
			if (gameType == GameType)
				hosts.Add(new JsonObject {
					["gameType"] = GameType, ["gameName"] = gameName, ["comment"] = string.Empty, ["ip"] = "127.0.0.1", ["port"] = Port,
					["connectedPlayers"] = connections.Count, ["playerLimit"] = PlayerLimit
				});
			return new JsonObject { ["hosts"] = hosts }.ToJsonString();
		}

		void Handle(Connection from, JsonObject m) {
			string type = (string)m["type"];
			m["sender"] = from.index;
			if (type == "state") {
				// an avatar moved: the others see it, and who joins later sees it where it is
				moves[(int)m["view"]] = m.ToJsonString();
				foreach (Villager v in Present(from.villager)) Write(v.connection, moves[(int)m["view"]]);
			} else if (type == "rpc" && (string)m["mode"] == "Server") {
				from.view = (int)m["view"];
				Answer(from, (string)m["name"], m["args"].AsArray());
			} else if (type == "rpc") {
				string line = m.ToJsonString();
				foreach (Connection c in connections)
					if (c != from && c.villager != null && ((string)m["mode"] != "Player" || c.index == (int)m["target"])) Write(c, line);
			}
		}

		void Answer(Connection from, string name, JsonArray a) {
			Villager me = from.villager;
			if (name == "SpawnPlayer") {
				Spawn(from, a[0], I(a, 1));
				return;
			}
			if (me == null) return;
			switch (name) {
			// the player is set up: the others see its house working and its avatar, everybody gets the new list of players
			case "RoleSpecificStuff":
				me.houseWorks = true;
				ToOthers(me, "ActivateOtherHouse", Int(me.id));
				break;
			case "PlayerId":
				me.avatarShown = true;
				ToOthers(me, "SetupOtherPlayer", Int(me.id), a[0]);
				break;
			case "NewlySpawnedPlayer":
				me.name = S(a, 1);
				me.nonLocalizedName = S(a, 2);
				Keep("player", Container(me, null));
				SendPlayers(null);
				break;
			case "PlayerSex":
				me.sex = I(a, 1);
				ToOthers(me, "ReceiveSex", Int(me.id), Int(me.sex));
				break;
			case "UpdatedMood":
				me.mood = I(a, 1);
				Keep("mood", new JsonObject { ["playerId"] = me.id, ["mood"] = me.mood });
				ToOthers(me, "ReceiveMood", Int(me.id), Int(me.mood));
				break;
			case "EnergyObject":
				fruits.Add(I(a, 1));
				Keep("fruit", new JsonObject { ["playerId"] = me.id, ["fruitId"] = I(a, 1) });
				ToOthers(me, "ReceiveEnergyObjectTaken", Int(I(a, 1)));
				break;
			case "HouseState":
				houses[I(a, 0)] = I(a, 1);
				Keep("house", new JsonObject { ["playerId"] = me.id, ["houseId"] = I(a, 0), ["state"] = I(a, 1) });
				ToOthers(me, "ReceiveHouseState", Int(I(a, 0)), Int(I(a, 1)));
				break;

			// a theft: the victim's program takes the item from its inventory, the thief gets it
			case "Steal":
				Keep("steal", new JsonObject { ["thief"] = me.id, ["houseId"] = I(a, 1) });
				To(I(a, 1), "ReceiveStealRequest", Int(me.id));
				break;
			case "StolenItem": {
				Keep("stolen", new JsonObject { ["victim"] = me.id, ["thief"] = I(a, 1), ["itemType"] = I(a, 2) });
				Villager thief = Find(I(a, 1));
				if (thief == null) break;
				Rpc(thief.connection, "ReceiveStolenItem", Int(I(a, 2)), Str(me.nonLocalizedName));
				Ask(Deed.Stealing, me, thief, true, q => { q["itemType"] = I(a, 2); q["itemAmount"] = 1; });
				break;
			}

			case "Rumour": {
				JsonObject rumour = Parse(a);
				Villager about;
				if (villagers.TryGetValue((int)rumour["affectedPlayerID"], out about)) {
					rumour["playerRumourAbout"] = about.name;
					rumour["unLocalizedPlayerRumourAbout"] = about.nonLocalizedName;
					Ask(Deed.Rumour, about, me, true, q => q["rumourPositive"] = (bool)rumour["positiveRumour"]);
				}
				rumours.Add(rumour);
				Keep("rumour", rumour);
				break;
			}
			case "RumourList":
				Rpc(from, "ReceiveRumourList", Str(rumours.ToJsonString()));
				break;

			// trading: the request, the answer, the items put in the box and what each gives go to the other player
			case "InitiateTrade":
				Keep("trade request", new JsonObject { ["from"] = me.id, ["to"] = I(a, 1) });
				To(I(a, 1), "ReceiveTradeRequest", Str(me.name), Int(me.id));
				break;
			case "TradeAnswer": {
				Keep("trade answer", new JsonObject { ["from"] = me.id, ["to"] = I(a, 1), ["answer"] = I(a, 2) });
				To(I(a, 1), "ReceiveTradeAnswer", Int(me.id), Str(me.name), Int(I(a, 2)));
				Villager requester = Find(I(a, 1));
				if (I(a, 2) == Decline && requester != null) Ask(Deed.Trade, requester, me, false, q => q["tradeResponse"] = Decline);
				break;
			}
			case "TradeItemSet":
				To(I(a, 1), "ReceiveTradeItemSet");
				break;
			case "TradeCancelled":
				Keep("trade cancelled", new JsonObject { ["from"] = me.id, ["to"] = I(a, 1) });
				To(I(a, 1), "ReceiveTradeCancelled");
				break;
			case "Trade": {
				Keep("trade", new JsonObject { ["from"] = me.id, ["to"] = I(a, 1), ["itemType"] = I(a, 2), ["amount"] = I(a, 3) });
				Villager receiver = Find(I(a, 1));
				if (receiver == null) break;
				Rpc(receiver.connection, "ReceiveTrade", Int(I(a, 2)), Int(I(a, 3)), Str(me.nonLocalizedName));
				Ask(Deed.Trade, receiver, me, false, q => { q["itemType"] = I(a, 2); q["itemAmount"] = I(a, 3); });
				break;
			}

			// social standing: the questions come from what the server holds, the answers are kept
			case "OtherPlayersRequest": {
				JsonArray others = new JsonArray();
				foreach (Villager o in Present(me))
					others.Add(new JsonObject { ["playerName"] = o.name, ["playerId"] = o.id, ["playerValue"] = Value(me, o), ["unLocalizedPlayerName"] = o.nonLocalizedName });
				if (others.Count == 0) break;
				JsonObject q = Question(OtherPlayersWindow, me);
				q["affectedPlayers"] = others;
				Rpc(from, "ReceiveOtherPlayersSS", Str(q.ToJsonString()));
				break;
			}
			case "ConflictRequest": {
				me.openConflicts++;
				JsonObject q = Question(ConflictWindow, me);
				q["affectPlayerId"] = -1;
				q["senderPlayerId"] = -1;
				Rpc(from, "ReceiveOverAllSS", Str(q.ToJsonString()));
				break;
			}
			case "ConflictIntensity": {
				JsonObject answer = Parse(a);
				Keep(name, answer);
				me.conflicts.Add((int)answer["generalConflictValue"]);
				me.openConflicts = Math.Max(me.openConflicts - 1, 0);
				AnswerConflictValue(me);
				break;
			}
			case "ConflictValue":
				me.conflictRequested = true;
				AnswerConflictValue(me);
				break;
			case "Single": {
				// a player's feeling about the other one of an action
				JsonObject answer = Parse(a);
				Keep(name, answer);
				int about = (int)answer["affectPlayerId"] == me.id ? (int)answer["senderPlayerId"] : (int)answer["affectPlayerId"];
				me.values[about] = (int)(float)answer["valueForThisAction"];
				SendPlayers(me);
				break;
			}
			case "OtherPlayers": {
				JsonObject answer = Parse(a);
				Keep(name, answer);
				foreach (JsonNode p in answer["affectedPlayers"].AsArray()) me.values[(int)p["playerId"]] = (int)(float)p["playerValue"];
				SendPlayers(me);
				break;
			}
			case "Mood":
			case "InventoryItems":
			case "NewQuest":
				Keep(name, Parse(a));
				break;
			}
		}

		// A player enters the village: it gets its id once it knows the village as it is (the others as far as they have
		// shown themselves; what they show later comes as it comes)
		void Spawn(Connection from, JsonNode avatar, int wanted) {
			if (from.villager != null) return;
			int id = wanted >= 0 && wanted < PlayerLimit && Find(wanted) == null ? wanted : Enumerable.Range(0, PlayerLimit).First(i => Find(i) == null);
			Villager v;
			if (id != wanted || !villagers.TryGetValue(id, out v)) v = new Villager { id = id };
			villagers[id] = v;
			v.connection = from;
			v.avatar = avatar.DeepClone();
			v.sex = 0;
			v.mood = -1;
			v.houseWorks = v.avatarShown = false;
			from.villager = v;
			Keep("join", new JsonObject { ["playerId"] = id, ["player"] = from.index, ["back"] = id == wanted });
			foreach (Villager o in Present(v)) {
				if (o.houseWorks) Rpc(from, "ActivateOtherHouse", Int(o.id));
				if (!o.avatarShown) continue;
				Rpc(from, "SetupOtherPlayer", Int(o.id), o.avatar);
				if (o.sex != 0) Rpc(from, "ReceiveSex", Int(o.id), Int(o.sex));
				if (o.mood >= 0) Rpc(from, "ReceiveMood", Int(o.id), Int(o.mood));
				string move;
				if (moves.TryGetValue((int)o.avatar["view"], out move)) Write(from, move);
			}
			foreach (KeyValuePair<int, int> h in houses) Rpc(from, "ReceiveHouseState", Int(h.Key), Int(h.Value));
			foreach (int f in fruits) Rpc(from, "ReceiveEnergyObjectTaken", Int(f));
			RpcTo(from, (int)v.avatar["view"], "Setup", Int(id));
		}

		void Leave(Connection c) {
			connections.Remove(c);
			Villager v = c.villager;
			if (v == null) return;
			v.connection = null;
			moves.Remove((int)v.avatar["view"]);
			Keep("leave", new JsonObject { ["playerId"] = v.id });
			foreach (Villager o in Present(null)) Rpc(o.connection, "RemoveOtherPlayer", Int(v.id));
			SendPlayers(null);
		}

		// The conflict value is answered once the player's open conflict questions are answered: the change between its
		// last two answers
		void AnswerConflictValue(Villager v) {
			if (!v.conflictRequested || v.openConflicts > 0) return;
			v.conflictRequested = false;
			int n = v.conflicts.Count, change = n < 2 ? 0 : v.conflicts[n - 1] - v.conflicts[n - 2];
			Keep("conflict value", new JsonObject { ["playerId"] = v.id, ["change"] = change });
			Rpc(v.connection, "ReceiveAdaptationResponse", new JsonObject { ["f"] = Math.Abs(change) }, Str(change < 0 ? "DOWN" : change > 0 ? "UP" : "NONE"));
		}

		// After an action the players in it are asked how they feel about it, and the one it was done to about its mood
		void Ask(Deed deed, Villager affected, Villager sender, bool askSender, Action<JsonObject> details) {
			foreach (Villager v in askSender ? new[] { affected, sender } : new[] { affected }) {
				if (v.connection == null) continue;
				JsonObject q = Parties(Question(SingleWindow, v), affected, sender);
				q["socialAction"] = (int)deed;
				details(q);
				Rpc(v.connection, "ReceiveOnePlayerSS", Str(q.ToJsonString()));
			}
			if (affected.connection != null)
				Rpc(affected.connection, "ReceiveMoodSS", Str(Parties(Question(MoodWindow, affected), affected, sender).ToJsonString()));
		}

		JsonObject Question(int windowType, Villager answering) {
			return new JsonObject { ["windowType"] = windowType, ["situationId"] = nextSituation++, ["playerAnsweringId"] = answering.id };
		}

		static JsonObject Parties(JsonObject q, Villager affected, Villager sender) {
			q["affectPlayerName"] = affected.name;
			q["unLocalizedAffectedPlayerName"] = affected.nonLocalizedName;
			q["affectPlayerId"] = affected.id;
			q["senderPlayerName"] = sender.name;
			q["unLocalizedSenderPlayerName"] = sender.nonLocalizedName;
			q["senderPlayerId"] = sender.id;
			return q;
		}

		// The players as one of them knows them: with the social standing it gave each
		void SendPlayers(Villager only) {
			foreach (Villager v in Present(null).Where(v => only == null || v == only)) {
				JsonArray list = new JsonArray(Present(null).Where(o => o.name.Length > 0).Select(o => (JsonNode)Container(o, v)).ToArray());
				Rpc(v.connection, "ReceivePlayers", Str(list.ToJsonString()));
			}
		}

		JsonObject Container(Villager v, Villager viewer) {
			return new JsonObject { ["playerId"] = v.id, ["name"] = v.name, ["nonLocalizedName"] = v.nonLocalizedName, ["socialStandingValue"] = viewer == null ? 0 : Value(viewer, v) };
		}

		static int Value(Villager viewer, Villager about) {
			int value;
			return viewer.values.TryGetValue(about.id, out value) ? value : 0;
		}

		IEnumerable<Villager> Present(Villager except) {
			return villagers.Values.Where(v => v.connection != null && v != except).OrderBy(v => v.id).ToList();
		}

		Villager Find(int id) {
			Villager v;
			return villagers.TryGetValue(id, out v) && v.connection != null ? v : null;
		}

		void To(int id, string name, params JsonNode[] args) {
			Villager v = Find(id);
			if (v != null) Rpc(v.connection, name, args);
		}

		void ToOthers(Villager me, string name, params JsonNode[] args) {
			foreach (Villager v in Present(me)) Rpc(v.connection, name, args);
		}

		void Rpc(Connection to, string name, params JsonNode[] args) {
			RpcTo(to, to.view, name, args);
		}

		static void RpcTo(Connection to, int view, string name, params JsonNode[] args) {
			JsonArray list = new JsonArray(args.Select(x => x.DeepClone()).ToArray());
			Write(to, new JsonObject { ["type"] = "rpc", ["view"] = view, ["name"] = name, ["args"] = list, ["sender"] = 0 }.ToJsonString());
		}

		static void Write(Connection to, string line) {
			try { to.writer.WriteLine(line); } catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
		}

		void Keep(string kind, JsonNode what) {
			string line = DateTime.Now.ToString("HH:mm:ss") + " " + kind + " " + what.ToJsonString();
			Kept.Add(line);
			File.AppendAllText(logFile, line + "\n");
		}

		static int I(JsonArray a, int i) { return (int)a[i]["i"]; }
		static string S(JsonArray a, int i) { return (string)a[i]["s"]; }
		static JsonObject Parse(JsonArray a) { return JsonNode.Parse(S(a, 0)).AsObject(); }
		static JsonObject Int(int i) { return new JsonObject { ["i"] = i }; }
		static JsonObject Str(string s) { return new JsonObject { ["s"] = s }; }

		public static void Main(string[] args) {
			int port = 23466;
			string name = GameType, log = "village-server.log";
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--name") name = args[i + 1];
				else if (args[i] == "--log") log = args[i + 1];
			}
			Server server = new Server(port, name, log);
			server.Start();
			Console.WriteLine("Village game '" + name + "' and its master server at 127.0.0.1:" + server.Port + ", keeping what it is sent in " + log);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
