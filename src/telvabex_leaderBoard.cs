/*
 * Fills a leaderboard table from a score server for the chosen arenas, modes and difficulties.
 * Each on...Changed handler replaces its selection and restarts DoRequest. A mode change first
 * goes through changeModeLabels, which swaps the level and time selector groups. DoRequest clears
 * the rows and starts Request, which posts one form per arena, mode and difficulty combination,
 * merges the parsed scores, sorts them by descending score and lays them out with AddRecord.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class telvabex_leaderBoard : MonoBehaviour 
{
	private WWW www;
    /// <summary>
    /// These are the current selections. OnEnable creates any that are still null, so Request can
    /// loop over them before every handler has run, and each handler replaces the list's contents
    /// rather than the list.
    /// </summary>
    private List<string> selectedTime = null;
    private List<string> selectedArena = null;
    private List<string> selectedLevel = null;
    private List<string> selectedMode = null;

    private Manager manager = null;

    /// <summary>
    /// These are the selector groups for path difficulties and for time limits; changeModeLabels
    /// shows one and hides the other.
    /// </summary>
    public GameObject levels;
    public GameObject times;

    public float              cellHeight = 40.0f;
    /// <summary>
    /// Six column anchors, in the order rank, name, score, mode, arena, and level or time;
    /// AddRecord reads indices 0 to 5 and places row n (n-1)*cellHeight below each anchor.
    /// </summary>
    public Transform[]        colomns = null;

	// Use this for initialization
	void Start () 
    {
	
	}

    void OnEnable()
    {
        if (selectedTime == null)
        {
            selectedTime = new List<string>();
        }

        if (selectedArena == null)
        {
            selectedArena = new List<string>();
        }

        if (selectedLevel == null)
        {
            selectedLevel = new List<string>();
        }

        if (selectedMode == null)
        {
            selectedMode = new List<string>();
        }
    }

    /// <summary>
    /// True while changeModeLabels swaps the groups, so time and level changes that arrive
    /// meanwhile are dropped; changeModeLabels then starts the single request itself.
    /// </summary>
    bool isChangeModeLabels = false;

    void onTimeChanged(string[] times)
    {
        if (isChangeModeLabels)
            return;

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("onTimeChanged to " + times);

        if (selectedTime == null)
        {
            selectedTime = new List<string>();
        }

        selectedTime.Clear();
        foreach(string t in times)
            selectedTime.Add(t);

        StartCoroutine("DoRequest");
    }

    void onArenaChanged(string[] arenas)
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("onArenaChanged to " + arenas);

        if (selectedArena == null)
        {
            selectedArena = new List<string>();
        }

        selectedArena.Clear();
        foreach (string t in arenas)
            selectedArena.Add(t);

        StartCoroutine("DoRequest");
    }

    void onLevelChanged(string[] levels)
    {
        if (isChangeModeLabels)
            return;

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("onLevelChanged to " + levels);

        if (selectedLevel == null)
        {
            selectedLevel = new List<string>();
        }

        selectedLevel.Clear();
        foreach (string t in levels)
            selectedLevel.Add(t);

        StartCoroutine("DoRequest");
    }

    /// <summary>
    /// Only the first mode decides which group is shown, compared case-insensitively. A value other
    /// than path or time leaves both groups as they were, and selectedMode needs at least one
    /// entry.
    /// </summary>
    IEnumerator changeModeLabels()
    {
        isChangeModeLabels = true;
        yield return new WaitForEndOfFrame();

        if (selectedMode[0].ToLower() == "path")
        {
            levels.SetActiveRecursively(true);
            times.SetActiveRecursively(false);
        }
        else if (selectedMode[0].ToLower() == "time")
        {
            levels.SetActiveRecursively(false);
            times.SetActiveRecursively(true);
        }


        isChangeModeLabels = false;

        StartCoroutine("DoRequest");       
    }    

    void onModeChanged(string[] modes)
    {
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("onModeChanged to " + modes);

        if (selectedMode == null)
        {
            selectedMode = new List<string>();
        }

        selectedMode.Clear();
        foreach (string t in modes)
            selectedMode.Add(t);

        // The request is started by changeModeLabels after the groups are swapped, not here.
        StartCoroutine("changeModeLabels");
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so two frame ends pass before rows are
    /// added again. StopCoroutine cancels the other DoRequests and any earlier Request still
    /// waiting on the server, but not changeModeLabels, so only one selection fills the table.
    /// </summary>
    IEnumerator DoRequest()
    {
        ClearRecords();

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        StopCoroutine("DoRequest");
        StopCoroutine("Request");
        StartCoroutine("Request");
    }

    /// <summary>
    /// Runs one request at a time and waits on each response before sending the next, so the
    /// loading indicator and the shared www field always refer to a single call. Time mode takes
    /// its difficulties from selectedTime, and every other mode takes them from selectedLevel.
    /// </summary>
    IEnumerator Request()
    {
        List<ScoreRecord> all = new List<ScoreRecord>();

        foreach (string arena in selectedArena)
        {
            foreach (string mode in selectedMode)
            {
                string[] difficulties = null;
                if (mode.ToLower() == "time")
                    difficulties = selectedTime.ToArray();
                else
                    difficulties = selectedLevel.ToArray();

                foreach (string difficulty in difficulties)
                {
                    // Example: arena Desert, mode time and difficulty 60 give the level name
                    // Desert_time_60.
                    string levelName = arena + "_" + mode + "_" + difficulty;
                    
                    if (manager)
                        manager.ShowLoading("Request LeaderBoard", true, false, false);

                    WWWForm form = new WWWForm();
                    form.AddField("application", Prefs.Manager.ApplicationKey);
                    form.AddField("level", levelName);
                    // Asks for at most 100 scores per combination; the base URL is read from
                    // prefs.
                    form.AddField("limit", 100);
                            
                    string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
                    www = new WWW(ServerUrl + "/score.php", form);
                    yield return www;

                    if (www == null)
                    {
                        if (Manager.Instance != null && !Manager.Instance.Release)
                            Debug.Log("strange www is null");
                    }

                    // A failed or empty response is only logged and the loop moves on, so that
                    // combination adds no scores.
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        if (Manager.Instance != null && !Manager.Instance.Release)
                            Debug.Log("telvabex_leaderBoard error " + www.error);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(www.text))
                        {
                            if (Manager.Instance != null && !Manager.Instance.Release)
                                Debug.Log("telvabex_leaderBoard error Unexpected unswer from server!");
                        }
                        else
                        {
                            try 
                            {
                                // Only the first line of the reply is parsed; LitJson maps JSON
                                // keys onto ScoreReplay fields by name, and a parse failure skips
                                // this combination.
                                ScoreReplay replay = JsonMapper.ToObject<ScoreReplay>(www.text.Split('\n')[0]);
                                for (int i = 0; i < replay.scores.Length; i++)
                                {
                                    // Each record is stamped with the combination it was fetched
                                    // for. Level and time both receive the difficulty, and
                                    // AddRecord shows whichever one suits the first mode.
                                    replay.scores[i].arena = arena;
                                    replay.scores[i].level = difficulty;
                                    replay.scores[i].mode = mode;
                                    replay.scores[i].time = difficulty;
                                }
                                all.AddRange(replay.scores);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e.Message);
                            }
                        }
                    }
                }
                
                // Hides the indicator once per mode, and only when the last request of that mode
                // succeeded.
                if (www != null && string.IsNullOrEmpty(www.error) && manager)
                    manager.HideLoading("Request LeaderBoard");

                www = null;
            }
        }        

        all.Sort(Compare);

        Transform parent = transform.Find("Camera/Anchor/Panel/window/playersView/Anchor/players");
        for (int i = 0; i < all.Count; i++)
        {
            // Indices 0 through 100 are added, so at most 101 rows appear.
            if (i > 100)
                break;
            else
                AddRecord(parent, all[i]);
        }
    }

    public class ScoreReplay
    {
        public bool succeed;
        public ScoreRecord[] scores;
    }

    /// <summary>
    /// Request overwrites mode, arena, level and time after parsing, whatever the reply held.
    /// </summary>
    public class ScoreRecord
    {
        public string name;
        public float score;
        public string mode;
        public string arena;
        public string level;
        public string time;
    }

    /// <summary>
    /// Destroy completes at frame end, which DoRequest waits for; resetting recordsCount makes the
    /// next AddRecord start again at rank 1.
    /// </summary>
    void ClearRecords()
    {
        Transform parent = transform.Find("Camera/Anchor/Panel/window/playersView/Anchor/players");
        foreach (Transform partBoard in parent)
            Destroy(partBoard.gameObject);

        recordsCount = 0;
    }

    int recordsCount = 0;

    /// <summary>
    /// Builds one row of up to six labels from the leaderBoardLabel resource, each at its column
    /// anchor's world position shifted down; with cellHeight 40 the third row sits 80 units below
    /// the anchors.
    /// </summary>
    void AddRecord(Transform parent, ScoreRecord sr)
    {
        GameObject robj = (GameObject)Resources.Load("leaderBoardLabel");
        recordsCount++;

        Vector3 pos = colomns[0].position;
        Vector3 scale = robj.transform.localScale;
        pos.y -= (recordsCount - 1) * cellHeight;
        GameObject record0 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
        // Rank is the running row number, which matches score order because Request adds the rows
        // already sorted.
        record0.GetComponent<UILabel>().text = recordsCount.ToString();
        record0.transform.parent = parent;
        // Setting parent keeps world scale by changing localScale, so the prefab's scale is put
        // back afterwards.
        record0.transform.localScale = scale;

        pos = colomns[1].position;
        pos.y -= (recordsCount - 1) * cellHeight;
        GameObject record1 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
        record1.GetComponent<UILabel>().text = sr.name;
        record1.transform.parent = parent;
        record1.transform.localScale = scale;

        pos = colomns[2].position;
        pos.y -= (recordsCount - 1) * cellHeight;
        GameObject record2 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
        record2.GetComponent<UILabel>().text = sr.score.ToString();
        record2.transform.parent = parent;
        record2.transform.localScale = scale;

        pos = colomns[3].position;
        pos.y -= (recordsCount - 1) * cellHeight;
        GameObject record3 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
        record3.GetComponent<UILabel>().text = sr.mode;
        record3.transform.parent = parent;
        record3.transform.localScale = scale;

        pos = colomns[4].position;
        pos.y -= (recordsCount - 1) * cellHeight;
        GameObject record4 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
        record4.GetComponent<UILabel>().text = sr.arena;
        record4.transform.parent = parent;
        record4.transform.localScale = scale;

        pos = colomns[5].position;
        pos.y -= (recordsCount - 1) * cellHeight;

        // The last column follows the first mode, compared case-sensitively here; any other value
        // adds no sixth label.
        if (selectedMode[0] == "path")
        {
            GameObject record5 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
            record5.GetComponent<UILabel>().text = sr.level;
            record5.transform.parent = parent;
            record5.transform.localScale = scale;
        }
        else if (selectedMode[0] == "time")
        {
            GameObject record5 = (GameObject)Instantiate(robj, pos, Quaternion.identity);
            record5.GetComponent<UILabel>().text = sr.time;
            record5.transform.parent = parent;
            record5.transform.localScale = scale;   
        }        
    }

    /// <summary>
    /// The arguments are reversed to give descending order, so scores 10 and 25 sort as 25 then 10.
    /// </summary>
    public static int Compare(ScoreRecord x, ScoreRecord y)
    {
        return y.score.CompareTo(x.score);
    }

    /// <summary>
    /// Clears a loading indicator left by a request still running when the board is destroyed.
    /// </summary>
    void OnDestroy()
    {
            Manager.Instance.HideLoading("Request LeaderBoard");
    }
}
