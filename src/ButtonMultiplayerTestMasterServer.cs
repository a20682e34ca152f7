/*
 * The join button opens the multiplayer host list. Start hides the button's object and logs a join
 * event to both analytics services. A press, unless IsChecking is set, stores the "multiplayer"
 * game mode and loads the "multiplayer_hosts2" menu. Master server callbacks act only after a
 * press: a received host list loads the same menu, and any other event or failure shows a red
 * message for 7 with the server address and sends DeActivate one second later. The manager's
 * "Testing MasterServer" loading screen is hidden when the button is destroyed.
 */
using UnityEngine;
using System.Collections;

public class ButtonMultiplayerTestMasterServer : MonoBehaviour {
	
	NetworkLobby lobby;
	UITexture texture;
	Manager m;
	GuiManager gui;
	bool pressed;
	
	public bool IsChecking;
	
	void Start () {
		lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		texture = utiles.findChildByName<UITexture>(gameObject, "texture");
		// The button starts hidden, and something else must reactivate it.
		if ( gameObject.active )
			gameObject.SetActiveRecursively(false);
        FlurryAndroid.logEvent("Multiplayer-Join");
        AppEngineUtility.logEvent("Multiplayer-Join");
	}
	
	void OnPress ( bool isPressed ) {
		if ( IsChecking ) 
			return;
		
		if ( isPressed ) {
			pressed = true;
			
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			m = FindObjectOfType(typeof(Manager)) as Manager;
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			if (lobby) {
					PlayerPrefsWrapper.SetString("selected_gameMode", "multiplayer");
					LoadMenuCommand.Load("multiplayer_hosts2");
			}
		}
	}
	
	IEnumerator checking () {
		m.ShowLoading("Testing MasterServer", true, false, false);
		

		yield return null;
	}

	
	IEnumerator deactivate () {
		yield return new WaitForSeconds(1.0f);
		// SendMessage reaches every component on this object, including the radio button logic
		// that handles DeActivate.
		gameObject.SendMessage("DeActivate");
	}
	
	void OnMasterServerEvent( MasterServerEvent msEvent ) {
		// The pressed flag lets only the first master server event after a press act, and later
		// events are ignored until the next press.
		if (!pressed)
			return;
		pressed = false;
		
		StopCoroutine("checking");
		if (msEvent == MasterServerEvent.HostListReceived) {
			PlayerPrefsWrapper.SetString("selected_gameMode", "multiplayer");
			LoadMenuCommand.Load("multiplayer_hosts2");
		} else {
			gui.ShowMessage("OnMasterServerEvent : " + msEvent.ToString() + lobby.MasterServerIP + " \n "
				+ lobby.MasterServerPort, 7, Color.red);
			StartCoroutine("deactivate");
		}
		
		m.HideLoading("Testing MasterServer");
	}
	
	void OnFailedToConnectToMasterServer( NetworkConnectionError info ) {
		IsChecking = false;
		
		StopCoroutine("checking");
		StartCoroutine("deactivate");
		
		// The gui and the manager are found only in OnPress, so they are looked up here in case
		// the failure arrives without a press.
		if (gui == null )
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		gui.ShowMessage("failed to connect masterserver" + lobby.MasterServerIP + " \n "
				+ lobby.MasterServerPort, 7, Color.red);
		if (Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("OnFailedToConnectToMasterServer" + lobby.MasterServerIP + " \n "
				+ lobby.MasterServerPort);
		
		if (m == null)
			m = FindObjectOfType(typeof(Manager)) as Manager;
		m.HideLoading("Testing MasterServer");
	}
	
	//from timer
	void NoResponse () {
		StartCoroutine("deactivate");
		
		if (gui == null )
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		gui.ShowMessage("No Response \n " + lobby.MasterServerIP + " \n "
				+ lobby.MasterServerPort, 7, Color.red);
		if (Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("NoResponse" + lobby.MasterServerIP + " \n "
				+ lobby.MasterServerPort);
		
		if (m == null)
			m = FindObjectOfType(typeof(Manager)) as Manager;
		m.HideLoading("Testing MasterServer");
	}
	
	void OnDestroy () {
		Manager.Instance.HideLoading("Testing MasterServer");
	}
}
