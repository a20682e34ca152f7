// Stand-in for Unity's engine (UnityEngine): Ping, a real ICMP echo to the address (sent at once, waiting at most a second).
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public sealed class Ping
	{
		public Ping(string address)
		{
			try
			{
				using (var ping = new System.Net.NetworkInformation.Ping())
					isDone = ping.Send(address, 1000).Status == IPStatus.Success;
			}
			catch (PingException) { }
			catch (System.ArgumentException) { }
		}

		// Stays false when no answer came, as a ping that never returns.
		public bool isDone { get; }
	}
}
