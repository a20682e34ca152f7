using UnityEngine;

// Control the single screen button, which appear at main menu
public class Telvabex_singlePlayerButton : MonoBehaviour {

    private GameObject singlePlayerArena;
    private GameObject singlePlayer_buttons;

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
