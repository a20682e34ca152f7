/*
 * Keeps the game's achievement list in a single instance that is created on first use. The
 * constructor loads the list asset from Resources and then merges in rewards and completion state.
 * Rewards come from EconomyManager entries that match each achievement's key. Completion is read
 * as an int flag of 1 stored in player prefs under that same key. Every public method re-reads
 * this state before it scans the list, so flags written elsewhere are picked up; completing an
 * achievement writes only the pref flag, which the next refresh turns into isCompleted.
 */
using UnityEngine;

public class AchievementsManager
{

    #region member Variables

    private static AchievementsManager instance;
    /// <summary>
    /// Static and shared by every caller. The constructor fills it, and each refresh then updates
    /// its entries in place.
    /// </summary>
    public static AchievementInfo[] achievementList;
    #endregion

    #region Constructors

    AchievementsManager()
    {
        // The asset must be named achievementList and sit in a Resources folder; its array becomes
        // the shared list before the first refresh reads it.
        AchievementInfoData aData = (AchievementInfoData)Resources.Load("achievementList", typeof(AchievementInfoData));
        achievementList  = aData.achievementList;

        updateDataFromPrefs();
    }

    public static AchievementsManager Instance
    {
        get
        {
            // Built on the first access, which also runs the first refresh through the
            // constructor.
            if (instance == null)
            {
                instance = new AchievementsManager();
            }

            return instance;
        }
    }
    #endregion
    
    #region Main Functions

    // load info from data player prefs like money, xp, acheivements completed...
    void updateDataFromPrefs()
    {
        for (int i = 0; i < achievementList.Length; i++)
        {
            AchievementInfo  aCurrent = achievementList[i];

            EconomyDataBase.EconomyData rDataXP = EconomyManager.Instance.GetDataForKey(aCurrent.key);
            // An entry key of "nil" means there is no economy data for this achievement, so the
            // reward values from the asset are kept.
            if (rDataXP.key != "nil")
            {
                aCurrent.star = rDataXP.star;
                aCurrent.money = rDataXP.money;
                aCurrent.xp = rDataXP.xp;
            }
           
            // achivement completed 
            int rInt = PlayerPrefsWrapper.GetInt(aCurrent.key, 0);
            // Only a stored 1 counts as completed; the default 0 or any other value sets the flag
            // back to false.
            if (rInt == 1)
            {
                aCurrent.isCompleted = true;
            }
            else{
                aCurrent.isCompleted = false;
             }
        }
    }
    
    /// <summary>
    ///  Achievements completed count... 
    /// </summary>
    /// <returns></returns>
	public int AchievementCompletedCount()
	{
        updateDataFromPrefs();

        int tCompletedCount= 0;
        foreach (AchievementInfo rAInfo in achievementList)
        {
            if (rAInfo.isCompleted == true)
            {
                tCompletedCount++;
            }
        }

        return tCompletedCount;
	}

    /// <summary>
    ///  return rewards for this achievement .. only once..
    /// </summary>
    /// <param name="aKey"></param>
    /// <returns></returns>
    public int AchievementCompleted(string aKey)
    {
        updateDataFromPrefs();

        foreach (AchievementInfo rAInfo in achievementList)
        {
            // Keys match without regard to case, so "Win_Race" finds an entry keyed "win_race".
            if (rAInfo.key.ToLower() == aKey.ToLower())
            {
                if (rAInfo.isCompleted == true)
                {
                    return (-1);    // returns -1 if achievement is already Completed..
                }
                else
                {
                    // Writing the flag makes a second call for the same key return -1. A key that
                    // matches no entry falls through to 0.
                    PlayerPrefsWrapper.SetInt(rAInfo.key, 1);
                    return (rAInfo.xp);
                }
            }
        }
        return (0);
    }

    /// <summary>
    /// get the social achievement info for the given key....
    /// </summary>
    /// <param name="aKey"></param>
    /// <returns></returns>
    public AchievementInfo GetSocialAchievement(string aKey)
    {
        updateDataFromPrefs();

        foreach (AchievementInfo rAInfo in achievementList)
        {
            if (rAInfo.key.ToLower() == aKey.ToLower())
            {
                return rAInfo;
                
            }
        }   
        return null;
    }

    /// <summary>
    ///  return rewards for this achievement .. only once..
    /// </summary>
    /// <param name="aKey"></param>
    /// <returns></returns>
    public AchievementInfo SocialAchievementCompleted(string aKey)
    {
        updateDataFromPrefs();

        foreach (AchievementInfo rAInfo in achievementList)
        {
            if (rAInfo.key.ToLower() == aKey.ToLower())
            {
                // The same once-only rule as AchievementCompleted, but it returns the whole entry
                // instead of its xp. Null covers both an already completed key and an unknown key.
                if (rAInfo.isCompleted == true)
                {
                    return null;    // returns null if achievement is already Completed..
                }
                else
                {
                    PlayerPrefsWrapper.SetInt(rAInfo.key, 1);
                    return rAInfo;
                }
            }
        }
        return null;
    }
    #endregion
}
