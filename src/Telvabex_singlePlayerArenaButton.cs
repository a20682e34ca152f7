using UnityEngine;

// Control the single screen arena button, which appear at main menu
public class Telvabex_singlePlayerArenaButton : MonoBehaviour
{

    private GameObject arena;

    // Use this for initialization
    void Start()
    {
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
    void Update()
    { }
}
