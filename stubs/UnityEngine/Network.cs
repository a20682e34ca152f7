// Stand-in for Unity's engine (UnityEngine): legacy networking (Network) in one process. This process is one peer (server or
// client); the other peers are played by the host API (Host*), and network messages reach all objects in the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Models Unity's legacy Network class inside one process, keeping this peer's state in static
	/// fields while other peers act only through the Host methods. Connection, player and
	/// registration events are queued with Later, run from a hidden runner's Update, and broadcast
	/// by SendToAll to every GameObject; outgoing calls are only recorded in HostSent and
	/// HostBuffered.
	/// </summary>
	public enum NetworkConnectionError { NoError, ConnectionFailed, AlreadyConnectedToServer, TooManyConnectedPlayers, InvalidPassword, CreateSocketOrThreadFailure }
	public enum NetworkDisconnection { LostConnection, Disconnected }
	public enum ConnectionTesterStatus
	{
		Error, Undetermined, PublicIPIsConnectable, PublicIPPortBlocked, PublicIPNoServerStarted, LimitedNATPunchthroughPortRestricted,
		LimitedNATPunchthroughSymmetric, NATpunchthroughFullCone, NATpunchthroughAddressRestrictedCone, PrivateIPNoNATPunchthrough, PrivateIPHasNATPunchThrough
	}

	// A call this peer sent to the other peers, or keeps buffered for players who join later (host API).
	public class NetworkRPCRecord
	{
		public NetworkViewID viewID;
		public string name;
		public RPCMode mode;
		public object[] args;
		public NetworkPlayer sender;
	}

	public static class Network
	{
		enum Peer { Disconnected, Connecting, Server, Client }
		static Peer peer;
		static NetworkPlayer me;
		static readonly List<NetworkPlayer> links = new List<NetworkPlayer>();
		static HostData server;
		static int nextPlayer, nextViewID, nextSceneID, levelPrefix;
		static bool disconnecting, queueRunning, secure;
		static float testStarted;
		static readonly List<Action> held = new List<Action>();
		static readonly List<KeyValuePair<int, Action>> due = new List<KeyValuePair<int, Action>>();
		static Runner runner;
		static int frameStarted;

		// Host API: what this peer sent to the others, and what it keeps buffered for late joiners.
		public static readonly List<NetworkRPCRecord> HostSent = new List<NetworkRPCRecord>();
		public static readonly List<NetworkRPCRecord> HostBuffered = new List<NetworkRPCRecord>();

		static Network() { ResetHost(); }

		public static bool isServer { get { return peer == Peer.Server; } }
		public static bool isClient { get { return peer == Peer.Client; } }
		public static NetworkPlayer player { get { return me; } }
		public static NetworkPlayer[] connections { get { return links.ToArray(); } }
		public static int maxConnections { get; set; }
		/// <summary>
		/// Real time since startup, unlike Unity, where this is a network time synchronized with
		/// the server.
		/// </summary>
		public static double time { get { return Time.realtimeSinceStartup; } }
		/// <summary>
		/// Only stored: nothing sends state updates on a schedule, unlike Unity, which serializes
		/// observed views this many times a second.
		/// </summary>
		public static float sendRate { get; set; }
		public static string natFacilitatorIP { get; set; }
		public static int natFacilitatorPort { get; set; }
		internal static int listenPort { get; private set; }
		public static bool isMessageQueueRunning
		{
			get { return queueRunning; }
			set
			{
				queueRunning = value;
				while (queueRunning && held.Count > 0) { Action a = held[0]; held.RemoveAt(0); a(); }
			}
		}

		// Host API: back to a fresh, disconnected peer with an empty master server.
		public static void ResetHost()
		{
			peer = Peer.Disconnected; me = default; links.Clear(); server = null;
			nextPlayer = 1; nextViewID = 0; nextSceneID = 0; levelPrefix = 0; listenPort = 0;
			disconnecting = false; queueRunning = true; secure = false; testStarted = -1f; frameStarted = -1;
			held.Clear(); due.Clear(); HostSent.Clear(); HostBuffered.Clear();
			maxConnections = 32; sendRate = 15f; natFacilitatorIP = "127.0.0.1"; natFacilitatorPort = 50005;
			MasterServer.ResetHost(); global::Dns.ResetHost();
		}

		/// <summary>
		/// Only sets a flag that nothing reads, unlike Unity, where it turns on encryption of the
		/// traffic.
		/// </summary>
		public static void InitializeSecurity() { secure = true; }

		// This peer's address in the model is 127.0.0.1, a private one.
		public static bool HavePublicAddress() { return false; }

		// The test runs for a second after the first call (Undetermined until then); it needs the master server's services.
		public static ConnectionTesterStatus TestConnection()
		{
			if (testStarted < 0f || Time.realtimeSinceStartup < testStarted) testStarted = Time.realtimeSinceStartup;
			if (Time.realtimeSinceStartup - testStarted < 1f) return ConnectionTesterStatus.Undetermined;
			if (!MasterServer.HostReachable) return ConnectionTesterStatus.Error;
			return HavePublicAddress() ? (isServer ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.PublicIPNoServerStarted)
				: ConnectionTesterStatus.PrivateIPHasNATPunchThrough;
		}

		/// <summary>
		/// The useNat argument is ignored here, unlike Unity, where it enables NAT punchthrough
		/// through the facilitator.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (peer != Peer.Disconnected)
			{
				Debug.LogError("Failed to initialize network interface: this peer is already " + peer);
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			peer = Peer.Server; me = new NetworkPlayer(0); nextPlayer = 1; links.Clear();
			maxConnections = connections;
			Network.listenPort = listenPort;
			Later(() => { if (peer == Peer.Server) SendToAll("OnServerInitialized", null); });
			return NetworkConnectionError.NoError;
		}

		public static NetworkConnectionError Connect(HostData host)
		{
			if (peer != Peer.Disconnected)
			{
				Debug.LogError("Failed to connect: this peer is already " + peer);
				return NetworkConnectionError.AlreadyConnectedToServer;
			}
			peer = Peer.Connecting;
			Later(() => Join(host));
			return NetworkConnectionError.NoError;
		}

		static void Join(HostData host)
		{
			if (peer != Peer.Connecting) return;
			HostData target = host == null ? null : MasterServer.Remote(host);
			NetworkConnectionError error = target == null ? NetworkConnectionError.ConnectionFailed
				: target.passwordProtected ? NetworkConnectionError.InvalidPassword
				: target.connectedPlayers >= target.playerLimit ? NetworkConnectionError.TooManyConnectedPlayers
				: NetworkConnectionError.NoError;
			if (error != NetworkConnectionError.NoError)
			{
				peer = Peer.Disconnected;
				SendToAll("OnFailedToConnect", error);
				return;
			}
			peer = Peer.Client; server = target;
			me = new NetworkPlayer(MasterServer.NextPlayer(target));
			target.connectedPlayers++;
			links.Clear(); links.Add(new NetworkPlayer(0));
			SendToAll("OnConnectedToServer", null);
		}

		// The message goes out while the peer is still connected (handlers can read isServer/isClient), then the peer resets.
		public static void Disconnect()
		{
			if (peer == Peer.Connecting) { peer = Peer.Disconnected; return; }
			if (peer == Peer.Disconnected || disconnecting) return;
			Disconnected(NetworkDisconnection.Disconnected);
		}

		static void Disconnected(NetworkDisconnection how)
		{
			disconnecting = true;
			try { SendToAll("OnDisconnectedFromServer", how); }
			finally { disconnecting = false; }
			if (peer == Peer.Server) MasterServer.UnregisterHost();
			if (peer == Peer.Client && server != null) server.connectedPlayers--;
			peer = Peer.Disconnected; me = default; server = null;
			links.Clear(); held.Clear(); HostBuffered.Clear();
		}

		internal static void ServerGone(HostData host)
		{
			Later(() => { if (peer == Peer.Client && server == host && !disconnecting) Disconnected(NetworkDisconnection.LostConnection); });
		}

		// Host API: a client of another process joins or leaves this server.
		public static NetworkPlayer HostConnectPlayer()
		{
			if (peer != Peer.Server) throw new InvalidOperationException("No server is running in this process.");
			if (links.Count >= maxConnections)
			{
				Debug.Log("Network: a player was refused, the server is full");
				return new NetworkPlayer(-1);
			}
			var p = new NetworkPlayer(nextPlayer++);
			links.Add(p);
			MasterServer.Refresh();
			Later(() => { if (peer == Peer.Server && links.Contains(p)) SendToAll("OnPlayerConnected", p); });
			return p;
		}

		public static void HostDisconnectPlayer(NetworkPlayer p)
		{
			if (peer != Peer.Server || !links.Remove(p)) return;
			MasterServer.Refresh();
			Later(() => { if (peer == Peer.Server) SendToAll("OnPlayerDisconnected", p); });
		}

		// Host API: an RPC or a state update from another peer arrives at a view of this process (held while the queue is stopped).
		public static void HostDeliverRPC(NetworkView view, string name, NetworkPlayer sender, params object[] args)
		{
			if (peer != Peer.Server && peer != Peer.Client) throw new InvalidOperationException("This peer is not connected.");
			Receive(() => view.Deliver(name, args ?? new object[0], sender));
		}

		public static BitStream HostWriteState(NetworkView view)
		{
			var stream = new BitStream { timestamp = time };
			if (view.enabled) view.Serialize(stream, new NetworkMessageInfo(me, time, view));
			return stream;
		}

		public static void HostReadState(NetworkView view, BitStream stream, NetworkPlayer sender)
		{
			Receive(() =>
			{
				if (view == null || !view.enabled) return;
				stream.StartReading();
				view.Serialize(stream, new NetworkMessageInfo(sender, stream.timestamp, view));
			});
		}

		static void Receive(Action a) { if (queueRunning) a(); else held.Add(a); }

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (peer != Peer.Server && peer != Peer.Client)
			{
				Debug.LogError("Failed Network.Instantiate because we are not connected.");
				return null;
			}
			GameObject source = prefab as GameObject ?? (prefab as Component)?.gameObject;
			if (source == null || source.GetComponent<NetworkView>() == null)
			{
				Debug.LogError("Network.Instantiate: the prefab " + (prefab == null ? "is null" : "'" + prefab.name + "' has no NetworkView"));
				return null;
			}
			Object copy = Object.Instantiate(prefab, position, rotation);
			GameObject go = copy as GameObject ?? ((Component)copy).gameObject;
			foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>(true))
			{
				v.Assign(new NetworkViewID { id = ++nextViewID, owner = me });
				v.group = group;
			}
			NetworkView view = go.GetComponent<NetworkView>();
			Sent(view, "Network.Instantiate", RPCMode.OthersBuffered, new object[] { source.name, position, rotation, group });
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(me, time, view), SendMessageOptions.DontRequireReceiver);
			return copy;
		}

		// Host API: another peer's Network.Instantiate arrives here: a copy owned by that peer, sent OnNetworkInstantiate.
		public static GameObject HostInstantiate(GameObject prefab, Vector3 position, Quaternion rotation, NetworkPlayer owner)
		{
			if (peer != Peer.Server && peer != Peer.Client) throw new InvalidOperationException("This peer is not connected.");
			var go = (GameObject)Object.Instantiate(prefab, position, rotation);
			foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>(true)) v.Assign(new NetworkViewID { id = ++nextViewID, owner = owner });
			go.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo(owner, time, go.GetComponent<NetworkView>()), SendMessageOptions.DontRequireReceiver);
			return go;
		}

		public static void Destroy(GameObject go)
		{
			if (go == null) return;
			NetworkView view = go.GetComponent<NetworkView>();
			if (view != null && (peer == Peer.Server || peer == Peer.Client)) Sent(view, "Network.Destroy", RPCMode.Others, new object[0]);
			Object.Destroy(go);
		}

		public static void DestroyPlayerObjects(NetworkPlayer p)
		{
			foreach (NetworkView v in Object.FindObjectsOfType<NetworkView>())
				if (!v.viewID.scene && v.viewID.owner == p) Object.Destroy(v.gameObject);
		}

		public static void RemoveRPCs(NetworkPlayer p) { HostBuffered.RemoveAll(r => r.sender == p); }
		public static void RemoveRPCs(NetworkViewID viewID) { HostBuffered.RemoveAll(r => r.viewID == viewID); }

		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

		internal static NetworkViewID NewSceneID()
		{
			return new NetworkViewID { id = ++nextSceneID, scene = true, owner = new NetworkPlayer(0), levelPrefix = levelPrefix };
		}

		internal static void Sent(NetworkView view, string name, RPCMode mode, object[] args)
		{
			var r = new NetworkRPCRecord { viewID = view.viewID, name = name, mode = mode, args = args, sender = me };
			if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) HostBuffered.Add(r);
			if (mode == RPCMode.Server ? peer == Peer.Client : links.Count > 0) HostSent.Add(r);
		}

		internal static void SendToAll(string message, object value)
		{
			foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
				go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}

		// Runs `a` in the next frame (in this one when the frame hasn't reached its FixedUpdate yet, e.g. from the host between frames).
		internal static void Later(Action a)
		{
			due.Add(new KeyValuePair<int, Action>(frameStarted == Time.frameCount ? Time.frameCount + 1 : Time.frameCount, a));
			if (runner == null)
			{
				var go = new GameObject("(network)") { hideFlags = HideFlags.HideAndDontSave };
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
		}

		sealed class Runner : MonoBehaviour
		{
			void FixedUpdate() { frameStarted = Time.frameCount; }
			void Update()
			{
				foreach (var item in due.Where(d => d.Key <= Time.frameCount).ToList())
				{
					due.Remove(item);
					item.Value();
				}
			}
		}
	}
}
