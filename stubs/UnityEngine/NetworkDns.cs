// Stand-in for System.Net.Dns as the game's scripts call it (global namespace, so it is found before System.Net's). This machine
// has no network but loopback: names resolve only from the host's table (host API: HostAddresses, "localhost" as in /etc/hosts);
// any other name fails as an unknown one does. The answer comes at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

public static class Dns
{
	public static readonly Dictionary<string, string> HostAddresses = new Dictionary<string, string> { { "localhost", "127.0.0.1" } };

	internal static void ResetHost() { HostAddresses.Clear(); HostAddresses["localhost"] = "127.0.0.1"; }

	public static IAsyncResult BeginGetHostAddresses(string hostName, AsyncCallback callback, object state)
	{
		var answer = new TaskCompletionSource<IPAddress[]>(state);
		if (HostAddresses.TryGetValue(hostName, out string ip)) answer.SetResult(new[] { IPAddress.Parse(ip) });
		else answer.SetException(new SocketException((int)SocketError.HostNotFound));
		callback?.Invoke(answer.Task);
		return answer.Task;
	}

	public static IPAddress[] EndGetHostAddresses(IAsyncResult result) { return ((Task<IPAddress[]>)result).GetAwaiter().GetResult(); }
}
