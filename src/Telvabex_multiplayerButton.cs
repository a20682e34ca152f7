using UnityEngine;

// Control multi player button which appear at main menu 
public class Telvabex_multiplayerButton : MonoBehaviour {

    private GameObject multiPlayerMain;
    private GameObject serverScreen;

	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// Activate and DeActivate are empty, so a message sent to them has no effect.
    /// </summary>
    void Activate()
    {
    }

    void DeActivate()
    {
    }

}
