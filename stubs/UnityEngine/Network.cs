// Stand-in for Unity's legacy networking (Network, NetworkView, RPC). Until a connection is made, the game runs as a
// single peer: an RPC addressed to everybody reaches the [RPC] methods of the same view's components here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Internal;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
	public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }

	public struct NetworkViewID {
		internal int id;
		public static NetworkViewID unassigned { get { return new NetworkViewID(); } }
		public bool isMine { get { return true; } }
		public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.id == b.id; }
		public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.id != b.id; }
		public override bool Equals(object o) { return o is NetworkViewID && ((NetworkViewID)o).id == id; }
		public override int GetHashCode() { return id; }
		public override string ToString() { return "NetworkViewID " + id; }
	}

	public struct NetworkPlayer {
		internal int index;
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkMessageInfo {
		public double timestamp;
		public NetworkPlayer sender;
		public NetworkViewID networkView;
	}

	public class BitStream {
		public bool isWriting, isReading;
	}

	public class NetworkView : Behaviour {
		static int nextView = 1;
		public Component observed;
		public NetworkStateSynchronization stateSynchronization;
		internal NetworkViewID id = new NetworkViewID { id = nextView++ };
		public NetworkViewID viewID { get { return id; } set { id = value; } }
		public bool isMine { get { return true; } }
		public void RPC(string name, RPCMode mode, params object[] args) {
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server && !Network.isClient) Deliver(name, args);
		}
		internal void Deliver(string name, object[] args) {
			foreach (Behaviour b in gameObject.Behaviours(false)) {
				MethodInfo m = Engine.FindMethod(b.GetType(), name, args.Length);
				if (m != null && m.IsDefined(typeof(RPC), true)) Engine.Call(b, m, args);
			}
		}
	}

	public static class Network {
		public static bool isServer { get { return false; } }
		public static bool isClient { get { return false; } }
		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static void Disconnect() { Engine.SendToAll("OnDisconnectedFromServer"); }
		public static void Disconnect(int timeout) { Disconnect(); }
		internal static void Pump() { }
	}
}
