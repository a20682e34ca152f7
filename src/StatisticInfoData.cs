using UnityEngine;

/// <summary>
/// Asset that holds the array of StatisticInfo records.
/// </summary>
public class StatisticInfoData : ScriptableObject
{
    public StatisticInfo[] statisticList;
}
