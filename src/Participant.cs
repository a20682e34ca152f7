/*
 * Participant pairs a name with a scene object for inspector lists. PlayerProgress keeps level
 * scores and lock state in preferences through static methods. Scores go under the level key plus
 * "_Score", and lock state is the string "true" or "false" under the key itself.
 */
using System;
using UnityEngine;

[Serializable]
public class Participant {

	public string name;
	public GameObject obj;
}

public class PlayerProgress {
	
	public static PlayerProgress Instance = new PlayerProgress();
	
	private PlayerProgress() {
	}
	
	public static void SetScoreForLevel(string levelPath, float score)
	{
		string keyScore = levelPath + "_Score";
        PlayerPrefsWrapper.SetFloat(keyScore, score);
	}
	
	public static float GetScoreForLevel(string levelPath)
	{
		string keyScore = levelPath + "_Score";
        return PlayerPrefsWrapper.GetFloat(keyScore, 0f);
	}
	
	public static void UnlockLevel(string levelPath)
	{		
        PlayerPrefsWrapper.SetString(levelPath, "true");		
	}
	
	public static void LockLevel(string levelPath)
	{
        PlayerPrefsWrapper.SetString(levelPath, "false");
	}
	
	public static bool IsUnlocked(string levelPath)
	{
		bool unlocked = false;
		
        if (PlayerPrefsWrapper.HasKey(levelPath))
		{
            string pathStat = PlayerPrefsWrapper.GetString(levelPath);	
			// Only the exact string "true" counts; "false", "True" or anything else stays locked.
			if(pathStat == "true") {
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.Log("level stat: " + pathStat);
                }
				unlocked = true;
			}
		}
		else
		{
			// automatically unlock curve path
			if(levelPath.Contains("Curve")) {
				// this is the initial path so just unlocked it
				return true;
			}
			
            PlayerPrefsWrapper.SetString(levelPath, "false");
			unlocked = false;
		}
		
		return unlocked;
	}
	
}
