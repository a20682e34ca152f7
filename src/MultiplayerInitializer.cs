/*
 * Resolves the game server's host name, then points the NetworkLobby at the first address it gets,
 * for both master server and facilitator, and starts the lobby. The DNS lookup runs
 * asynchronously, and its callback sets the shared serverIp and pinged fields. MakeReady polls
 * those fields for at most about 0.6 seconds before giving up with an error message.
 */
using UnityEngine;
using System.Collections;

using System.Net;


public class MultiplayerInitializer : MonoBehaviour
{
	private NetworkLobby lobby;
	private bool pinged = false;
	private string serverIp = string.Empty;
	
	void Start()
	{
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby != null)
		{
			StartCoroutine(MakeReady());
		}
		else
		{
			GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			gui.ShowMessage("MultiplayerInit lobby is null",3f,Color.red);
		}
	}
	
	private IEnumerator MakeReady()
	{
		Dns.BeginGetHostAddresses("srv1.gameserver.example", new System.AsyncCallback(GetHostAddressesCallback), null);
		
		// Ports and send rate are set whether or not the lookup succeeds.
		lobby.MasterServerPort = 23466;
		lobby.FacilitatorPort = 50005;
		lobby.SendRate = 30;
		
		
		yield return new WaitForSeconds(0.1f);
		
		// Up to five extra 0.1 second waits, each skipped once pinged is set, so the lookup gets
		// at most 0.6 seconds in total.
		if(!pinged)
			yield return new WaitForSeconds(0.1f);
		if(!pinged)
			yield return new WaitForSeconds(0.1f);
		if(!pinged)
			yield return new WaitForSeconds(0.1f);
		if(!pinged)
			yield return new WaitForSeconds(0.1f);
		if(!pinged)
			yield return new WaitForSeconds(0.1f);
		
		if(pinged)
		{
			lobby.FacilitatorIP = lobby.MasterServerIP = serverIp;
			lobby.NextState("InitState");
			yield return new WaitForSeconds(1f);
			// One second after the lobby starts, requests a host list for the testing game type,
			// the same request MultiplayerCreateHostButton makes.
			MasterServer.RequestHostList("testingMasterServer");
			
		}
		else
		{
			GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			gui.ShowMessage("No Physical Server Avaliable",20f,Color.red);
		}
	}
	
	/// <summary>
	/// Runs outside the coroutine when the lookup finishes. Any failure, including an empty result,
	/// is swallowed and leaves pinged false, so MakeReady reports that no server is available.
	/// </summary>
	void GetHostAddressesCallback(System.IAsyncResult result)
	{
		try{
			IPAddress[] ar = Dns.EndGetHostAddresses(result);
			serverIp = ar[0].ToString();
			pinged = true;
		}catch(System.Exception){}
	}
}
