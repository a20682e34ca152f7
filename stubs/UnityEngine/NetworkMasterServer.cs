// Stand-in for Unity's engine (UnityEngine): legacy networking's master server, an in-process host list. The host API adds the
// servers of other processes (HostAddRemote) and can make the master server unreachable (HostReachable).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum MasterServerEvent { RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }

	public class HostData
	{
		public string gameType, gameName, comment;
		public string[] ip;
		public int port, connectedPlayers, playerLimit;
		public bool passwordProtected;
	}

	public static class MasterServer
	{
		static readonly List<HostData> hosts = new List<HostData>();
		static readonly Dictionary<HostData, int> remote = new Dictionary<HostData, int>();
		static HostData own;
		static HostData[] received = new HostData[0];

		public static string ipAddress { get; set; } = "127.0.0.1";
		public static int port { get; set; } = 23466;
		public static bool HostReachable = true;

		internal static void ResetHost()
		{
			hosts.Clear(); remote.Clear(); own = null; received = new HostData[0];
			ipAddress = "127.0.0.1"; port = 23466; HostReachable = true;
		}

		public static void RegisterHost(string gameType, string gameName, string comment)
		{
			if (!Network.isServer)
			{
				Debug.LogError("A host can be registered only once its server runs (Network.InitializeServer).");
				Network.Later(() => Network.SendToAll("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer));
				return;
			}
			Network.Later(() =>
			{
				if (!HostReachable) { Network.SendToAll("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed); return; }
				if (!Network.isServer) return;
				if (own == null) { own = new HostData(); hosts.Add(own); }
				own.gameType = gameType; own.gameName = gameName; own.comment = comment;
				Refresh();
				Network.SendToAll("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
			});
		}

		public static void UnregisterHost()
		{
			if (own != null) hosts.Remove(own);
			own = null;
		}

		public static void RequestHostList(string gameType)
		{
			Network.Later(() =>
			{
				if (!HostReachable) { Network.SendToAll("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed); return; }
				received = hosts.Where(h => h.gameType == gameType).ToArray();
				Network.SendToAll("OnMasterServerEvent", MasterServerEvent.HostListReceived);
			});
		}

		public static HostData[] PollHostList() { return (HostData[])received.Clone(); }
		public static void ClearHostList() { received = new HostData[0]; }

		// This process's registered server as the master server lists it: the server counts as a player.
		internal static void Refresh()
		{
			if (own == null) return;
			own.ip = new[] { "127.0.0.1" };
			own.port = Network.listenPort;
			own.connectedPlayers = Network.connections.Length + 1;
			own.playerLimit = Network.maxConnections + 1;
			own.passwordProtected = false;
		}

		// Host API: the server of another process, registered with the master server and accepting Network.Connect.
		public static void HostAddRemote(HostData host)
		{
			if (remote.ContainsKey(host)) return;
			remote[host] = System.Math.Max(1, host.connectedPlayers);
			hosts.Add(host);
		}

		// Host API: that server shuts down; a client of it loses its connection.
		public static void HostRemoveRemote(HostData host)
		{
			if (!remote.Remove(host)) return;
			hosts.Remove(host);
			Network.ServerGone(host);
		}

		internal static HostData Remote(HostData host)
		{
			return remote.Keys.FirstOrDefault(r => r == host
				|| (r.port == host.port && r.ip != null && host.ip != null && r.ip.FirstOrDefault() == host.ip.FirstOrDefault()));
		}

		internal static int NextPlayer(HostData host) { return remote[host]++; }
	}
}
