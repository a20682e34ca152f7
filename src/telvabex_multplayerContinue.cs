/*
 * Shows the saved server name on enable. A click stores the label text in the NetworkLobby and in
 * prefs, then moves the lobby to CreateHostState; without a lobby nothing happens.
 */
using UnityEngine;

public class telvabex_multplayerContinue : MonoBehaviour 
{
    public UILabel serverLabel = null;

	// Use this for initialization
	void Start () 
    {
	
	}

    void OnEnable()
    {
        serverLabel.text = PlayerPrefsWrapper.GetString("serverName", "enter server name");
    }

    void OnClick()
    {
        NetworkLobby nl = GameObject.FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        if (nl)
        {
            nl.serverName = serverLabel.text;
            PlayerPrefsWrapper.SetString("serverName", serverLabel.text);
        
            nl.NextState("CreateHostState");
            
        }
    }
}
