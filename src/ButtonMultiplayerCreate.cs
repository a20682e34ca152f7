/*
 * Hosts a multiplayer game. A press sets a preference flag and starts a coroutine that saves the
 * typed server name, moves the lobby to its host state and waits until the network reports this
 * side as server. It then fills the lobby's track, difficulty, lap count, mode and player limit
 * from saved preferences.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerCreate : MonoBehaviour 
{
	public UILabel serverLabel;
	
	// Use this for initialization
	void Start () 
	{
		FlurryAndroid.logEvent("Multiplayer-Create");
		AppEngineUtility.logEvent("Multiplayer-Create");
	}
	
	private void OnEnable()
	{
		if(serverLabel)
			serverLabel.text = PlayerPrefsWrapper.GetString("serverName" , "enter server name");
	}
	
	IEnumerator create()
	{
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(lobby)
		{
			if(serverLabel!=null)
				lobby.serverName = serverLabel.text;
			
			if(serverLabel!=null)
				PlayerPrefsWrapper.SetString("serverName" , serverLabel.text);
			
			lobby.NextState("CreateHostState");
			
			// Polls every 0.2 seconds until hosting has taken effect.
			while(!Network.isServer)
			{
				yield return new WaitForSeconds(0.2f);
			}
			
			
			lobby.LevelToLoad = PlayerPrefsWrapper.GetString("selected_track");
			lobby.Difficulty =  PlayerPrefsWrapper.GetString("difficulty");
			
			// Harder means fewer laps: hard gives 1, medium 2, easy 3, and any other value leaves
			// Lapes unchanged.
			if(lobby.Difficulty == "hard")
				lobby.Lapes = 1;
			else if(lobby.Difficulty == "medium")
				lobby.Lapes = 2;
			else if(lobby.Difficulty == "easy")
				lobby.Lapes = 3;
			
			lobby.Mode = PlayerPrefsWrapper.GetString("selected_gameType");
			
			lobby.MaxPlayers = PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers");
			
			lobby.SetPlayerInfo(Network.player , "server created" );
		}
	}
	
	private void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			PlayerPrefsWrapper.SetInt("A9",1);
			
			StartCoroutine(create());
			
			
		}
	}
}
