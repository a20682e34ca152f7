/*
 * The lobby's start button shows "Start" on the host and "Ready" on clients. Update hides the
 * whole UI root once the lobby is loading. Otherwise the collider is enabled only while the lobby
 * has players. A press loads the saved track.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerStart : MonoBehaviour {
	
	NetworkLobby lobby;
	Manager m;
	
	void OnEnable () {
		StartCoroutine( init() );
	}
	
	IEnumerator init () {
		while (!Network.isServer && !Network.isClient)
			yield return new WaitForSeconds ( 0.1f );
		
		if (Network.isClient) {
			UILocalize2 l = transform.FindChild("Label").GetComponent<UILocalize2>();
			if (l) {
				l.key = "Ready";
				l.OnLocalize(true);
			}
		}
	}
	
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		// Without a lobby, turning the component off stops Update, which reads the lobby every
		// frame.
		if (lobby == null)
			enabled = false;
		
		m = FindObjectOfType(typeof(Manager)) as Manager;
		if (m) {
			m.RemoveAllCommandsAfterScene(Application.loadedLevelName);
		}
		
		//localize
		UILabelDynamic dyLabel = GetComponentInChildren<UILabelDynamic>();
		if (dyLabel) {
			if (Network.isServer)
				dyLabel.TextKey = "Start";
			else
				dyLabel.TextKey = "Ready";
		}
	}
	
	void Update () {
		if (lobby.isLoading) {
			enabled = false;	
			// Deactivating the root hides the entire menu tree while the level loads.
			gameObject.transform.root.gameObject.SetActiveRecursively(false);
		}
		else {
			Collider c = GetComponent<Collider>();
			if (c)
				c.enabled = lobby.hasPlayers;
		}
	}
	
	void OnPress ( bool isPressed ) {
		if ( isPressed  && lobby && lobby.hasPlayers ) {
			// If no track was saved, an empty name is passed to the loader.
			string name = PlayerPrefsWrapper.GetString("selected_track", string.Empty);
			LoadMultiplayerLevelCommand.Load(name);
			
			GameObject go = GameObject.Find("garageButton");
			if (go)
				go.SetActiveRecursively(false);
			gameObject.SetActiveRecursively(false);
		}
	}
}
