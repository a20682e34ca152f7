/*
 * A press moves the lobby to JointHostState, and a release does nothing.
 */
using UnityEngine;

public class ButtonMultiplayerPrepareConnect : MonoBehaviour {
	void Start () {
	}
	
	void OnPress ( bool isPressed ) {
		if ( isPressed ) {
			NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			if (lobby) {
				lobby.NextState("JointHostState");
			}
		}
	}
}
