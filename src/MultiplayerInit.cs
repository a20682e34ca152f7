/*
 * Moves the scene's NetworkLobby into its InitState on start, or shows a red error message for 3
 * seconds when the scene has no lobby.
 */
using UnityEngine;

public class MultiplayerInit : MonoBehaviour
{
	void Start()
	{
		NetworkLobby l = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		if(l)
		{
			l.NextState("InitState");
		}
		else
		{
			GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			gui.ShowMessage("MultiplayerInit lobby is null",3,Color.red);
		}
	}
}
