using UnityEngine;


/// <summary>
/// Handles the player joining the host
/// </summary>
public class ButtonMultiplayerJoin : MonoBehaviour {
	// Use this for initialization
	void Start () {}
	
	void OnClick()
	{
        NetworkLobby n = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		// If no NetworkLobby is in the scene, the click is ignored.
		if(n){n.NextState("JointHostState");}
	}
}
