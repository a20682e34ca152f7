/*
 * Quits the application when an Activate message arrives, such as the one CycleButtons sends,
 * logging first outside release.
 */
using UnityEngine;


public class ExitGame : MonoBehaviour 
{	
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void Activate()
	{
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("Exiting the game...");
        }
		Application.Quit();
	}
}
