/*
 * Saves the given difficulty string in preferences, then loads the scene named by levelToLoad.
 */
using UnityEngine;

public class LoadLevelWithDifficulty : MonoBehaviour {
	
	public string levelToLoad;
	public string difficulty;
	
	void Start () {
	}
	
	public void loadLevelWithDifficulty(string diff) {
		PlayerPrefsWrapper.SetString("TimeTrialDifficult",diff);
		Application.LoadLevel (levelToLoad);
	}
}
