// Stand-in for Unity's legacy networking (Network, NetworkView, RPC, MasterServer), over TCP on 127.0.0.1: the game
// connects as a client to a server program (stubs/VillageServer). Each message is one line of JSON. An RPC reaches the
// [RPC] methods of the view with the same view ID in every process it is addressed to (All includes the sender,
// Server goes to the server). A view of this player that observes a Transform sends its moves ({"type":"state"}) and
// the other processes' view of that ID follows them. Until a connection is made the game runs as a single peer, which
// is its own server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine.Internal;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
	public enum NetworkConnectionError { NoError = 0, ConnectionFailed = 15, AlreadyConnectedToAnotherServer = -1, InvalidPassword = 23, TooManyConnectedPlayers = 18 }
	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
	public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

	public struct NetworkViewID {
		internal int id, owner;
		public bool isMine { get { return owner == Network.player.index; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "NetworkViewID " + id; }
	}

	public struct NetworkPlayer {
		internal int index;
		/// <summary>
		/// Always the loopback address here, unlike Unity, which gives the player's real address.
		/// </summary>
		public string ipAddress { get { return "127.0.0.1"; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkMessageInfo {
		public double timestamp;
		public NetworkPlayer sender;
		public NetworkViewID networkView;
	}

	/// <summary>
	/// Holds only isWriting, while Unity's BitStream also has isReading and the Serialize methods.
	/// </summary>
	public class BitStream {
		public bool isWriting;
	}

	public sealed class HostData {
		public string gameType = string.Empty, gameName = string.Empty, comment = string.Empty;
		public string[] ip = new string[0];
		public int port, connectedPlayers, playerLimit;
	}

	public class NetworkView : Behaviour {
		public Component observed;
		public NetworkStateSynchronization stateSynchronization;
		internal NetworkViewID view = Network.SceneViewID();
		public NetworkViewID viewID { get { return view; } set { view = value; } }
		public bool isMine { get { return view.isMine; } }
		public NetworkPlayer owner { get { return new NetworkPlayer { index = view.owner }; } }
		internal Vector3 sentPosition;
		internal Quaternion sentRotation;

		public void RPC(string name, RPCMode mode, params object[] args) {
			if (!Network.connected) {
				if (mode != RPCMode.Others && mode != RPCMode.OthersBuffered) Deliver(name, args, Network.player);
				return;
			}
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered) Deliver(name, args, Network.player);
			Network.Send(new JsonObject { ["type"] = "rpc", ["view"] = view.id, ["name"] = name, ["mode"] = mode.ToString(), ["args"] = Network.Encode(args) });
		}
		public void RPC(string name, NetworkPlayer target, params object[] args) {
			if (target == Network.player && !Network.isServer) { Deliver(name, args, Network.player); return; }
			Network.Send(new JsonObject { ["type"] = "rpc", ["view"] = view.id, ["name"] = name, ["mode"] = "Player", ["target"] = target.index, ["args"] = Network.Encode(args) });
		}

		internal void Deliver(string name, object[] args, NetworkPlayer sender) {
			foreach (Behaviour b in gameObject.Behaviours(false)) {
				MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.IsDefined(typeof(RPC), true) && (x.GetParameters().Length == args.Length
						|| x.GetParameters().Length == args.Length + 1 && x.GetParameters().Last().ParameterType == typeof(NetworkMessageInfo)));
				if (m == null) continue;
				object[] call = args;
				if (m.GetParameters().Length == args.Length + 1)
					call = args.Concat(new object[] { new NetworkMessageInfo { sender = sender, networkView = view, timestamp = Time.time } }).ToArray();
				ParameterInfo[] ps = m.GetParameters();
				for (int i = 0; i < args.Length; i++)
					if (call[i] != null && !ps[i].ParameterType.IsInstanceOfType(call[i])) call[i] = Convert.ChangeType(call[i], ps[i].ParameterType);
				Engine.Call(b, m, call);
			}
		}
	}

	public static class Network {
		static TcpClient client;
		static StreamWriter writer;
		static readonly ConcurrentQueue<JsonObject> inbox = new ConcurrentQueue<JsonObject>();
		static int nextSceneView = 1, nextAllocated;
		static NetworkPlayer self;
		static readonly List<NetworkPlayer> others = new List<NetworkPlayer>();
		static bool lost;

		internal static bool connected { get { return client != null; } }
		public static bool isServer { get { return false; } }
		public static bool isClient { get { return connected; } }
		public static NetworkPeerType peerType { get { return connected ? NetworkPeerType.Client : NetworkPeerType.Disconnected; } }
		public static NetworkPlayer player { get { return self; } }
		public static NetworkPlayer[] connections { get { return connected ? new[] { new NetworkPlayer() } : new NetworkPlayer[0]; } }
		public static bool isMessageQueueRunning = true;

		// Views made with a scene or a prefab share their ID in every process; views allocated at run time are numbered by player.
		internal static NetworkViewID SceneViewID() { return new NetworkViewID { id = Engine.creatingAsset ? 0 : nextSceneView++, owner = self.index }; }
		internal static void SceneLoaded() { nextSceneView = 1; }
		public static NetworkViewID AllocateViewID() { return new NetworkViewID { id = (self.index + 1) * 100000 + ++nextAllocated, owner = self.index }; }

		public static NetworkConnectionError Connect(HostData host) { return Connect(host.ip, host.port); }
		public static NetworkConnectionError Connect(string[] ips, int port) { return Connect(ips.Length > 0 ? ips[0] : "127.0.0.1", port); }
		public static NetworkConnectionError Connect(string ip, int port) { return Connect(ip, port, string.Empty); }
		/// <summary>
		/// Blocks until the server's first line arrives and returns ConnectionFailed directly.
		/// Unity's Connect returns at once and reports a failure only through OnFailedToConnect;
		/// the stub raises the events as well, deferred.
		/// </summary>
		public static NetworkConnectionError Connect(string ip, int port, string password) {
			if (connected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			JsonObject welcome = Open(ip, port, new JsonObject { ["type"] = "join", ["password"] = password });
			if (welcome == null || (string)welcome["type"] != "welcome") {
				Close();
				Engine.Defer(() => Engine.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
				return NetworkConnectionError.ConnectionFailed;
			}
			self = new NetworkPlayer { index = (int)welcome["player"] };
			Engine.Defer(() => Engine.SendToAll("OnConnectedToServer"));
			return NetworkConnectionError.NoError;
		}

		// Opens the connection and waits for the server's first answer (the server is on this machine).
		static JsonObject Open(string ip, int port, JsonObject hello) {
			try {
				client = new TcpClient();
				client.Connect(ip, port);
				NetworkStream stream = client.GetStream();
				writer = new StreamWriter(stream) { AutoFlush = true };
				StreamReader reader = new StreamReader(stream);
				writer.WriteLine(hello.ToJsonString());
				string first = reader.ReadLine();
				if (first == null) return null;
				lost = false;
				TcpClient mine = client;
				new Thread(() => Read(reader, mine)) { IsBackground = true }.Start();
				return JsonNode.Parse(first).AsObject();
			} catch (Exception e) when (e is SocketException || e is IOException) {
				return null;
			}
		}

		static void Read(StreamReader reader, TcpClient mine) {
			try {
				string line;
				while ((line = reader.ReadLine()) != null && client == mine) inbox.Enqueue(JsonNode.Parse(line).AsObject());
			} catch (Exception) { }
			if (client == mine) lost = true;
		}

		static void Close() {
			if (client != null) client.Close();
			client = null;
			writer = null;
			others.Clear();
		}

		public static void Disconnect() { Disconnect(200); }
		/// <summary>
		/// The timeout is ignored here; the connection closes at once, whereas Unity uses it to
		/// wait for the disconnect message to go out.
		/// </summary>
		public static void Disconnect(int timeout) {
			bool was = connected;
			Close();
			self = new NetworkPlayer();
			if (was) Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
		}

		internal static void Send(JsonObject message) {
			if (writer == null) return;
			try { writer.WriteLine(message.ToJsonString()); } catch (IOException) { lost = true; }
		}

		/// <summary>Carries out what the server sent since the last frame.</summary>
		internal static void Pump() {
			JsonObject m;
			while (isMessageQueueRunning && inbox.TryDequeue(out m)) {
				if ((string)m["type"] == "state") {
					object[] state = Decode(m["args"].AsArray());
					foreach (NetworkView v in Object.FindObjectsOfType<NetworkView>()) {
						Transform t = v.observed as Transform;
						if (v.view.id == (int)m["view"] && t != null) { t.position = (Vector3)state[0]; t.rotation = (Quaternion)state[1]; }
					}
				}
				if ((string)m["type"] != "rpc") continue;
				int view = (int)m["view"];
				NetworkPlayer sender = new NetworkPlayer { index = m["sender"] == null ? 0 : (int)m["sender"] };
				object[] args = Decode(m["args"].AsArray());
				foreach (NetworkView v in Object.FindObjectsOfType<NetworkView>())
					if (v.view.id == view) v.Deliver((string)m["name"], args, sender);
			}
			foreach (NetworkView v in connected ? Object.FindObjectsOfType<NetworkView>() : new NetworkView[0]) {
				Transform t = v.observed as Transform;
				if (t == null || !v.isMine || v.stateSynchronization == NetworkStateSynchronization.Off || t.position == v.sentPosition && t.rotation == v.sentRotation) continue;
				v.sentPosition = t.position;
				v.sentRotation = t.rotation;
				Send(new JsonObject { ["type"] = "state", ["view"] = v.view.id, ["args"] = Encode(new object[] { t.position, t.rotation }) });
			}
			if (lost && client != null) {
				Close();
				self = new NetworkPlayer();
				Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.LostConnection);
			}
		}

		internal static void Reset() { Close(); self = new NetworkPlayer(); nextSceneView = 1; nextAllocated = 0; JsonObject m; while (inbox.TryDequeue(out m)) { } }

		// RPC arguments: the types Unity's RPCs carry, each tagged with its kind.
		internal static JsonArray Encode(object[] args) {
			JsonArray a = new JsonArray();
			foreach (object o in args) {
				if (o is int) a.Add(new JsonObject { ["i"] = Convert.ToInt32(o) });
				else if (o is float || o is double) a.Add(new JsonObject { ["f"] = Convert.ToSingle(o) });
				else if (o is bool) a.Add(new JsonObject { ["b"] = (bool)o });
				else if (o is string) a.Add(new JsonObject { ["s"] = (string)o });
				else if (o is NetworkViewID) a.Add(new JsonObject { ["view"] = ((NetworkViewID)o).id, ["owner"] = ((NetworkViewID)o).owner });
				else if (o is NetworkPlayer) a.Add(new JsonObject { ["player"] = ((NetworkPlayer)o).index });
				else if (o is Vector3) { Vector3 v = (Vector3)o; a.Add(new JsonObject { ["v3"] = new JsonArray(v.x, v.y, v.z) }); }
				else if (o is Quaternion) { Quaternion q = (Quaternion)o; a.Add(new JsonObject { ["q"] = new JsonArray(q.x, q.y, q.z, q.w) }); }
				else throw new ArgumentException("Unsupported type in RPC: " + (o == null ? "null" : o.GetType().Name));
			}
			return a;
		}
		internal static object[] Decode(JsonArray a) {
			return a.Select(n => {
				JsonObject o = n.AsObject();
				if (o["i"] != null) return (object)(int)o["i"];
				if (o["f"] != null) return (float)o["f"];
				if (o["b"] != null) return (bool)o["b"];
				if (o["s"] != null) return (string)o["s"];
				if (o["view"] != null) return new NetworkViewID { id = (int)o["view"], owner = (int)o["owner"] };
				if (o["player"] != null) return new NetworkPlayer { index = (int)o["player"] };
				if (o["v3"] != null) { JsonArray v = o["v3"].AsArray(); return new Vector3((float)v[0], (float)v[1], (float)v[2]); }
				JsonArray q = o["q"].AsArray();
				return new Quaternion((float)q[0], (float)q[1], (float)q[2], (float)q[3]);
			}).ToArray();
		}

		/// <summary>Asks a server (the master server) something and waits for its one answer, on a connection of its own.</summary>
		internal static JsonObject Ask(string ip, int port, JsonObject question) {
			try {
				using (TcpClient c = new TcpClient()) {
					c.Connect(ip, port);
					StreamReader reader = new StreamReader(c.GetStream());
					StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
					w.WriteLine(question.ToJsonString());
					string line = reader.ReadLine();
					return line == null ? null : JsonNode.Parse(line).AsObject();
				}
			} catch (Exception e) when (e is SocketException || e is IOException) {
				return null;
			}
		}
	}

	/// <summary>The master server lists the game sessions; its address is a setting.</summary>
	public static class MasterServer {
		public static string ipAddress = "127.0.0.1";
		public static int port = 23466;
		static HostData[] hosts = new HostData[0];

		public static void RequestHostList(string gameType) {
			// Blocks until the master server answers, where Unity's request returns at once; the
			// stub then defers the same events Unity sends.
			JsonObject answer = Network.Ask(ipAddress, port, new JsonObject { ["type"] = "hosts", ["gameType"] = gameType });
			hosts = answer == null ? new HostData[0] : answer["hosts"].AsArray().Select(h => new HostData {
				gameType = (string)h["gameType"], gameName = (string)h["gameName"], comment = (string)h["comment"] ?? string.Empty,
				ip = new[] { (string)h["ip"] }, port = (int)h["port"], connectedPlayers = (int)h["connectedPlayers"], playerLimit = (int)h["playerLimit"]
			}).ToArray();
			if (answer != null) Engine.Defer(() => Engine.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived));
			else Engine.Defer(() => Engine.SendToAll("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed));
		}
		public static HostData[] PollHostList() { return hosts; }
	}
}
