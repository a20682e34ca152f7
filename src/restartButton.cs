/*
 * Implements a restart button. Pressing it opens a Yes/No dialog, and the Yes callback restarts
 * the race in one of three ways: through the current level manager, through the network lobby on a
 * server, or by reloading the scene when offline. On the level-manager path, the configured
 * restart messages are also broadcast.
 */
using UnityEngine;

public class restartButton : MonoBehaviour {

	// --------------------------------------------------------------------------------
	#region Variables

	private NetworkLobby lobby;

	// messages sent when restart button is pressed
	[System.Serializable] public class RestartMessage
	{
		public GameObject messageTarget;
		public string messageFunctionName;
		public bool includeChildren;

		/// <summary>
		/// The button's GameObject is passed as the message argument. The method returns silently
		/// when no function name or target is set.
		/// </summary>
		public void Send(GameObject gameObject)
		{
			if (string.IsNullOrEmpty(messageFunctionName)) { return; }
			if (messageTarget == null) { return; }

			if (Manager.Instance != null && Manager.Instance.Release == false)
                Debug.Log(messageTarget + " " + messageFunctionName);

            if (includeChildren)
            {
                // The returned array also contains the target's own Transform, so the target
                // receives the message along with its children.
                Transform[] componentsInChildren = messageTarget.GetComponentsInChildren<Transform>();
                int count = componentsInChildren.Length;
                for (int i = 0; i < count; i++)
                {
                    Transform child = componentsInChildren[i];
                    // DontRequireReceiver means objects without a matching method are skipped
                    // without an error.
                    child.gameObject.SendMessage(messageFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                messageTarget.SendMessage(messageFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
		}
	}

	public RestartMessage[] restartMessages = new RestartMessage[0];

	#endregion // Variables


	// --------------------------------------------------------------------------------
	#region Mono

	void Start () 
	{
	
	}

	void OnEnable ()
	{
		if (lobby == null)
		{
			lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		}

		if (Network.isClient)
		{
			// Network clients never see the button, so only a server or an offline game can
			// trigger a restart.
			gameObject.SetActiveRecursively(false);
		}
	}

	#endregion // Mono


	// --------------------------------------------------------------------------------
	#region Gui Callbacks

	void OnPress (bool isPressed)
 	{
		if (!isPressed)  { return; }

		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		// The dialog calls back this GameObject by the method names "OnRestartYes" and
		// "OnRestartNo", so renaming those methods breaks the dialog.
		gui.ShowMessageTwoButtons(gameObject, "Restart race", "Yes", "No", "OnRestartYes", "OnRestartNo", string.Empty);
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
		    Debug.Log("main menu pressed");   
        }
	}

	void OnRestartYes()
	{
		if (levelDAManager.currentLevelMan != null)
		{
			levelDAManager.restartCurrentLevel();
	
			if (restartMessages != null)
			{	// execute on game events
				foreach (RestartMessage restartMessage in restartMessages) 
				{
					restartMessage.Send(gameObject);
				}
			}
		}
		else
		{
			// A network client does nothing here.
			if (Network.isServer)
			{
				// get lobby if we weren't created through the multiplayer menu.
				if (lobby == null)
				{
					lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
				}
				lobby.RestartLevel();
			}
			else if (!Network.isClient)
			{
				Application.LoadLevel(Application.loadedLevelName);
			}
		}
	}

	void OnRestartNo()
	{
	
	}
	#endregion // Gui Callbacks
}
