/*
 * Builds and shows a championship standings table from saved points for each driver.
 * ShowChampionsipResult is the entry point. It calls calculateLeaders, which reads the points for
 * each name in driverNames and sorts them in ascending order. It then hides every position, name
 * and points label and every cup image. updateLeaderboard then walks the sorted list from its end,
 * so the highest score lands in row 0, and updateRow fills and shows each row. participantResults
 * is the state these steps share, and it is rebuilt on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChampionshipResult : MonoBehaviour 
{
	public UILabelDynamic[] labelLeaderboardPos;
	public UILabelDynamic[] labelLeaderboardDriver;
	public UILabelDynamic[] labelLeaderboardStars;
	public UITextureDynamic[] cupImages;
    /// <summary>
    /// Each name is both the prefix of its points key and the driver label's TextKey. The number of
    /// rows drawn equals this array's length, so each label array needs at least as many entries.
    /// </summary>
    public string[] driverNames =
    new string[] {
        "Fierce",
        "Brave",
        "Tenacious",
        "Con-10-dur",
        "FalconX",
        "SpeedManiac",
        "Lionheart",
        "Flash",
        "ThunderBolt",
        "HeroWins"
    };

    /// <summary>
    /// Filled by calculateLeaders in ascending order of points and read back to front by
    /// updateLeaderboard.
    /// </summary>
    public List<KeyValuePair<string, int>> participantResults;

    void Start()
	{
	}

    void calculateLeaders()
	{
        participantResults = new List<KeyValuePair<string, int>>();
        foreach (string name in driverNames)
        {
            // The key is the driver name plus "_Points", for example "Flash_Points".
            int points = PlayerPrefsWrapper.GetInt(name + "_Points");

            KeyValuePair<string, int> result = new KeyValuePair<string, int>(name, points);
            participantResults.Add(result);
        }

        // Sorts in ascending order of points. List.Sort is not stable, so drivers with equal
        // points may end up in either order.
        participantResults.Sort(delegate(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
        {
            return x.Value.CompareTo(y.Value);
        });

        if (Manager.Instance != null && !Manager.Instance.Release)
        {
            // Debug logging runs only when a Manager exists and it is not a release build.
            Debug.Log("participantResults: "+participantResults);
        }
    }

    public void ShowChampionsipResult()
    {
        calculateLeaders();

        if (Manager.Instance != null && !Manager.Instance.Release)
        {
            Debug.Log("Showing championship standing... ");
        }

        // Hides every row and cup first, so that after updateRow re-shows the rows it fills, cups
        // outside the top three stay hidden.
        foreach(UILabelDynamic pos in labelLeaderboardPos)
        {
            pos.gameObject.SetActiveRecursively(false);
        }
        foreach (UILabelDynamic driver in labelLeaderboardDriver)
        {
            driver.gameObject.SetActiveRecursively(false);
        }
        foreach (UILabelDynamic stars in labelLeaderboardStars)
        {
            stars.gameObject.SetActiveRecursively(false);
        }
        foreach (UITextureDynamic cup in cupImages)
        {
            cup.gameObject.SetActiveRecursively(false);
        }

        updateLeaderboard();
    }

    void updateLeaderboard()
    {
         // Index Count-(i+1) reads the list from the end: with 10 drivers, row 0 gets element 9
         // (the most points) and row 9 gets element 0.
         for(int i = 0; i < participantResults.Count; i++)
        {
            updateRow(i, participantResults[participantResults.Count-(i+1)].Key, participantResults[participantResults.Count-(i+1)].Value);
        }
    }

    private void updateRow(int rowNum, string dName, int points)
    {
        // Text is white by default; the row whose name matches "Brave", ignoring case, gets a
        // fixed highlight color instead.
        Color colorTexts = new Color(1, 1, 1, 1);
        if (dName.ToLower() == "Brave".ToLower())
        {
            colorTexts = new Color(0.9375f, 0.64453125f, 0.1015625f, 1.0f);
        }

        // Position
        labelLeaderboardPos[rowNum].enabled = false;
        // Each label is disabled while its type, color and key change, and is then re-enabled and
        // shown. The position text is the 1-based rank, so row 0 shows "1".
        labelLeaderboardPos[rowNum].type = UILabelDynamic.Type.None;
        labelLeaderboardPos[rowNum].color = colorTexts;
        labelLeaderboardPos[rowNum].TextKey = (rowNum + 1).ToString();
        labelLeaderboardPos[rowNum].enabled = true;
        labelLeaderboardPos[rowNum].gameObject.SetActiveRecursively(true);

        // Driver name
        labelLeaderboardDriver[rowNum].enabled = false;
        // Only the driver label uses Type.Localization, with the driver name as its TextKey; the
        // position and points labels use Type.None.
        labelLeaderboardDriver[rowNum].type = UILabelDynamic.Type.Localization;
        labelLeaderboardDriver[rowNum].color = colorTexts;
        labelLeaderboardDriver[rowNum].TextKey = dName;
        labelLeaderboardDriver[rowNum].enabled = true;
        labelLeaderboardDriver[rowNum].gameObject.SetActiveRecursively(true);
        
        // Stars
        labelLeaderboardStars[rowNum].enabled = false;
        labelLeaderboardStars[rowNum].type = UILabelDynamic.Type.None;
        labelLeaderboardStars[rowNum].color = colorTexts;
        // The points total is written as a plain number.
        labelLeaderboardStars[rowNum].TextKey = points.ToString(); // Star
        labelLeaderboardStars[rowNum].enabled = true;
        labelLeaderboardStars[rowNum].gameObject.SetActiveRecursively(true);
        
        // Cup Images
        if (rowNum >= 0 && rowNum < 3)
        {
            // Only rows 0 to 2 get a cup, so cupImages needs three entries.
            cupImages[rowNum].gameObject.SetActiveRecursively(true);
        }
    }
}
