/*
 * Opens the car selection menu additively and reports this player as selecting a car while
 * connected. A press configures a menu-loading command and adds to its onUnDoneCommands list a
 * SendMessage command, made under the commandsRoot object, that names onSelectCarDone on this
 * object. That handler deactivates the button and reports the selection as done.
 */
using UnityEngine;

public class ButtonMultiplayerGarage : MonoBehaviour 
{
	
	public string menuToLoad = "garage_menu";
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if(lobby)
			{
				// Status is only sent while a server or client connection exists.
				if(Network.isServer || Network.isClient)
				{
					lobby.SetPlayerInfo(Network.player , "selecting car" );
				}
				
				LoadMenuCommand command = GetComponent<LoadMenuCommand>();
				if(command == null)
					command = gameObject.AddComponent<LoadMenuCommand>();
		
				command.enableOnPress = false;
				command.menuScene = menuToLoad;
				command.loadAdditive = true;	
				command.additiveDestroy = new string[1];
				command.additiveDestroy[0] = menuToLoad;
				command.disableOldCameras = true;
		
				CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
				if(cr == null)
				{
					GameObject go = new GameObject();
					go.name = "commandsRoot";
					cr = go.AddComponent<CommandsRoot>();
				}
		
				GameObject go1 = new GameObject();
		
				go1.name = "commandClone";
				go1.transform.parent = cr.transform;
		
				SendMessageCommand sendMessageCommand = go1.AddComponent<SendMessageCommand>();
		
		
				sendMessageCommand.ObjectName = gameObject.name;
				sendMessageCommand.Function = "onSelectCarDone";
		
				// The SendMessage command finds its target by this object's name, not by
				// reference.
				command.onUnDoneCommands.Add(sendMessageCommand);
		
		
		
				command.Do();
			}
			
		}
	}
	
	private void onSelectCarDone()
	{	
		gameObject.SendMessage("DeActivate");
		
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			if(Network.isServer || Network.isClient)
			{
				lobby.SetPlayerInfo(Network.player , "selecting done" );
			}
		}
	}
}
