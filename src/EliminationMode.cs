/*
 * ShowGameOver stores played_completely as true in player prefs; StartMode has an empty body.
 */
using UnityEngine;

public class EliminationMode : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}

	public void StartMode()
	{
	}

	public void ShowGameOver()
	{
		PlayerPrefsWrapper.SetString("played_completely", "true");
	}
}
