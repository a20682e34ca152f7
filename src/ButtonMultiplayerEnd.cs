/*
 * Ends a multiplayer session and goes back a menu when the connection fails or drops. A press
 * moves the lobby to its end state and records that the leave was the user's. A failed connection
 * to a server or to the master server also ends the lobby, and those failures and an unexpected
 * disconnect undo the last command popped from the manager.
 */
using UnityEngine;

public class ButtonMultiplayerEnd : MonoBehaviour 
{
	private NetworkLobby lobby;
	/// <summary>
	/// Stays true once set, for the life of this component.
	/// </summary>
	private bool isPressedByUser = false;
	
	// Use this for initialization
	void Start () 
	{
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			if(lobby)
			{
				isPressedByUser = true;
				lobby.NextState("EndState");
			}
		}
	}
	
	private void OnFailedToConnect(NetworkConnectionError info)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ButtonMultiplayerEnd : OnFailedToConnect ");
		if(lobby)
		{
			lobby.NextState("EndState");
			
			//back 
			Manager m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m)
			{
				// Going back means undoing the most recent command taken from the manager.
				Command command = m.PopLastCommand();
				command.UnDo();
			}
			
		}
	}
	
	private void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ButtonMultiplayerEnd : OnFailedToConnectToMasterServer ");
		if(lobby)
		{
			lobby.NextState("EndState");
			
			//back 
			Manager m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m)
			{
				Command command = m.PopLastCommand();
				command.UnDo();
			}
		}
		
	}
	
	private void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// An intentional leave must not also pop a menu, nor one begun on the menu before (the lobby is then ending).
		if(isPressedByUser || (lobby && lobby.state == "EndState"))
			return;
		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ButtonMultiplayerEnd : OnDisconnectedFromServer ");
		
		if(lobby)
		{
			
			//back 
			Manager m = FindObjectOfType(typeof(Manager)) as Manager;
			if(m)
			{
				Command command = m.PopLastCommand();
				command.UnDo();
			}
		}
	}
	
}
