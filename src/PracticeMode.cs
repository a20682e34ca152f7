/*
 * ShowGameOver saves "played_completely" as "true"; Start and StartMode are empty.
 */
using UnityEngine;

public class PracticeMode : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void StartMode() {
		
	}
	
	public void ShowGameOver() {
		PlayerPrefsWrapper.SetString("played_completely", "true");
		
	}
}
