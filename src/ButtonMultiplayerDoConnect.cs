/*
 * Join button that is greyed out and unclickable while the lobby lists no hosts, checked every
 * physics step. When pressed with a chosen host, it moves the lobby to its connect state and sets
 * up a menu-loading command aimed at the players scene; with no host chosen it sends DeActivate to
 * its own object.
 */
using UnityEngine;

public class ButtonMultiplayerDoConnect : MonoBehaviour 
{

	public string players_scene = "multiplayer_players";
	private NetworkLobby lobby;
	
	private UITexture texture;
	// Use this for initialization
	void Start () 
	{
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
	
		texture = utiles.findChildByName<UITexture>(gameObject , "texture");
	
		FlurryAndroid.logEvent("Multiplayer-Join");
		AppEngineUtility.logEvent("Multiplayer-Join");
	}
	
	void FixedUpdate()
	{
		// A missing lobby is treated like an empty host list.
		if(!lobby || lobby.hostList == null || lobby.hostList.Count == 0)
		{
			texture.color = Color.black;
			collider.enabled = false;
		}
		else
		{
			texture.color = Color.white;
			
			collider.enabled = true;
		}
	}
		
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			
			if(lobby)
			{
				if(lobby.currentHost == null)
				{
					gameObject.SendMessage("DeActivate");
					return;
				}
				lobby.NextState("DoConnect");
				
				LoadMenuCommand command = gameObject.GetComponent<LoadMenuCommand>();
				if(command == null)
					command = gameObject.AddComponent<LoadMenuCommand>();
				
				command.Start();
				command.menuScene = players_scene;
			}
		}
	}
	
}
