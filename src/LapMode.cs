/*
 * Lap-race mode; game over only records that the race was completed.
 */
using UnityEngine;

public class LapMode : MonoBehaviour {

	void Start () {
	
	}
	
	public void StartMode() {
	}

	public void ShowGameOver() {
		PlayerPrefsWrapper.SetString("played_completely", "true");
	}
}
