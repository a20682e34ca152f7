/*
 * Connects a multiplayer menu button to the scene's NetworkLobby. Activate and DeActivate move the
 * lobby to InitState and EndState, and a disconnect or a failed connection re-sends Activate while
 * the radio button is active. OnSelectItem copies the chosen level's name and player limit into
 * the lobby and into the max-player label. The three change coroutines wait until this peer is a
 * server or a client, then copy the text of the matching button's "Label" child into the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class ButtonMultiplayerInit : MonoBehaviour {
	void Start () {
	}
	
	void OnClick() {
	}
	
	void DeActivate () {
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if (lobby)
			lobby.NextState("EndState");
	}
	
	void Activate () {
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if (lobby)
			lobby.NextState("InitState");
	}
	
	public void OnDisconnectedFromServer() {
		if (Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ButtonMultiplayerInit OnDisconnectedFromServer");
		UIRadioButton r = gameObject.GetComponent<UIRadioButton>();
		// Re-running Activate returns the lobby to InitState after a lost or failed connection,
		// but only for the active radio button.
		if (r.isActive)
			gameObject.SendMessage("Activate");
	}
	
	void OnFailedToConnect( NetworkConnectionError info){
		if (Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("ButtonMultiplayerInit : Failed To Connect info: " + info);
		UIRadioButton r = gameObject.GetComponent<UIRadioButton>();
		if(r.isActive)
			gameObject.SendMessage("Activate");
	}
	
	
	void OnSelectItem() {
		NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if (lobby) {
			UIGridSelected[] grids = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
			foreach (UIGridSelected g in grids) {
				// Only the grid named "NetworkLevelSelection" is read, and the loop stops at the
				// first match.
				if (g.name == "NetworkLevelSelection") {
					
					LevelInformation li = g.Selected.GetComponent<LevelInformation>();
					
					lobby.LevelToLoad = li.data.name;
					lobby.MaxPlayers = li.data.maxPlayers;
					
					if (Manager.Instance != null && !Manager.Instance.Release )
						Debug.Log("ButtonMultiplayerStart level changed to " + li.name);
					
					//change max player label
					GameObject gMaxPlayers = GameObject.Find("NetWorkMaxPlayersLabel");
					// If the label object is missing, the lobby is still updated but nothing is
					// displayed.
					if (gMaxPlayers) {
						UILabel localize = gMaxPlayers.GetComponent<UILabel>();
						localize.text = li.data.maxPlayers.ToString();
					}
					
					break;
				}
			}
		}	
	}
	
	//set data when client loaded game
	IEnumerator OnModeChanged () {
		// Polls every 0.1 s and keeps waiting for as long as the peer is neither server nor
		// client.
		while (!Network.isServer && !Network.isClient) 
			yield return new WaitForSeconds(0.1f);
		multiplayer_changeModeButton b = FindObjectOfType(typeof(multiplayer_changeModeButton)) as multiplayer_changeModeButton;
		if (b) {
			UILabel l = b.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if (lobby) {
				lobby.Mode = l.text;
			}
		}
	}
	
	IEnumerator OnLapesChanged () {
		while (!Network.isServer && !Network.isClient) 
			yield return new WaitForSeconds(0.1f);
		multiplayer_changeLap b = FindObjectOfType(typeof(multiplayer_changeLap)) as multiplayer_changeLap;
		if (b) {
			UILabel l = b.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if (lobby) {
				// int.Parse throws when the label is not a whole number, which ends the coroutine
				// before the lobby changes.
				lobby.Lapes = int.Parse(l.text);
			}
		}
	}
	
	IEnumerator OnMaxPlayerChanged () {
		while (!Network.isServer && !Network.isClient) 
			yield return new WaitForSeconds(0.1f);
		multiplayer_changeMaxPlayers b = FindObjectOfType(typeof(multiplayer_changeMaxPlayers)) as multiplayer_changeMaxPlayers;
		if (b) {
			UILabel l = b.transform.FindChild("Label").GetComponent<UILabel>();
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if (lobby) {
				lobby.MaxPlayers = int.Parse(l.text);
			}
		}
	}
}
