using UnityEngine;

/// <summary>
/// Serializable record for one statistic: its texts, background image name, completion flag and
/// rewards.
/// </summary>
[System.Serializable]
public class StatisticInfo
{
    public string key;
    public string name;
    public string description;
    public string imageBG;
    public bool isCompleted=false;
    public int xp;
    public int money;
    public int star;
}
