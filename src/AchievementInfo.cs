/*
 * A serializable record of one achievement's key, text, background image, completion flag and
 * rewards, plus a ScriptableObject asset that holds the list of them.
 */
using UnityEngine;

[System.Serializable]
public class AchievementInfo
{
	public string key;
	public string name;
	public string description;
	public string imageBG;
	public bool isCompleted;
	public int xp;
	public int money;
	public int star;
}

public class AchievementInfoData : ScriptableObject{
	public AchievementInfo[] achievementList;
}
