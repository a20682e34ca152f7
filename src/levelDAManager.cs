/*
 * Manages a list of level prefabs: it picks an index, instantiates the chosen prefab and can pause
 * play behind a menu. Update compares currentLevel with lastLevel and reloads when they differ, so
 * nextLevel, prevLevel and gotoLevel only change the index and the load follows on a later frame.
 * Awake stores the scene's instance in a static field that the static helpers reach through
 * currentLevelMan. A gotoLevel call made before any manager exists is kept in levelTogo and
 * applied by Awake. Scores, fines, black points and completion percentage are saved per level
 * through PlayerPrefsWrapper, under keys built from appKey and the level index.
 */
using UnityEngine;


[ExecuteInEditMode]
public class levelDAManager : MonoBehaviour
{
	public string appKey = "DriveAcademy";
	public levelDA[] levels;
	public int currentLevel = 0;
	/// <summary>
	/// Index of the level that is currently instantiated. unLoadLevel sets it to -1 so that
	/// Update's comparison forces a reload of currentLevel.
	/// </summary>
	[HideInInspector] public int lastLevel = 0;
	public UILabel levelLabel;
	public GameObject levelInstance;
    public GameObject currentLevelSource;
	public daLevelsMenu gmController;
    [HideInInspector]
    public GameObject gmcInstance;
	
	
	/// <summary>
	/// Holds the cameras turned off by showLevelGUI, so hideGameMenu can turn those same cameras
	/// back on.
	/// </summary>
	static Camera[] cameras;
	
	
	//singleton managment
	static public levelDAManager currentLevelMan
	{
		get
		{
			// In play mode no search happens, so this returns whatever Awake stored, or null
			// before any Awake and after OnDestroy. Only in edit mode does it look up the first
			// manager in the scene.
			if (!Application.isPlaying)
			if (mCurrentLevelMan == null)
			{
				mCurrentLevelMan = FindObjectOfType(typeof(levelDAManager)) as levelDAManager;
			}
			return mCurrentLevelMan;
		}
	}
	/// <summary>
	/// A value of -1 means no gotoLevel request is waiting for a manager to appear.
	/// </summary>
	static int levelTogo = -1;
	static public bool successLevel = false;
	static levelDAManager mCurrentLevelMan;
	
	
	public void initUIControllers ()
	{
		driveAcademyInterface dai =FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
		if (dai == null)
			return;
		
		//lebalController
		if (levelLabel == null)
		{
			levelLabel = dai.levelLabel;
		}

	}
	// Use this for initialization
	void Awake ()
    {
        initUIControllers();
        // The start menu opens only when no level is loaded, a menu prefab is set, no menu is
        // open, the game is playing and no gotoLevel request is pending.
        if ((levelInstance == null) && (gmController != null) && (gmcInstance == null) && Application.isPlaying && (levelTogo == -1))
        {
            utiles.findChildByName<Transform>(transform, "levels_menuBack").gameObject.SetActiveRecursively(true);
            AudioListener.pause = true;
            Invoke("showLevelGUI", 0.1f);
        }

		if (Application.isPlaying)
		{
			// In play mode this child is always scheduled for destruction after 0.2 s, including
			// when the branch above did not activate it.
			DestroyObject(transform.Find("levels_menuBack").gameObject, 0.2f);
		}
        // Registration must come before gotoLevel. Otherwise gotoLevel would see a null manager
        // and only store the request again.
        mCurrentLevelMan = this;
		if (levelTogo != -1)
		{
			gotoLevel(levelTogo);
		}
	}
	
	void OnDestroy ()
	{
		// Clears the static reference only when it points to this instance, so a newer manager
		// stays registered.
		if (mCurrentLevelMan == this)
			mCurrentLevelMan = null;
	}
	
	
	static public void showGameMenu()
	{
		currentLevelMan.showLevelGUI();
	}
	void showLevelGUI()
	{
		// A non-null gmcInstance means the menu is already open, so a second call does nothing.
		if (gmController != null && gmcInstance == null)
		{
			successLevel = false;
			unLoadLevel();
			// The search runs before the menu is instantiated, so cameras inside the menu prefab
			// stay active.
			cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
			foreach(Camera cam in cameras)
			{
				cam.gameObject.active = false;
			}
            gmcInstance = Instantiate(gmController.gameObject) as GameObject;
			// A timeScale of 0 stops physics and scaled time until hideGameMenu sets it back to 1.
			Time.timeScale = 0;
			AudioListener.pause = true;
		}
	}
	static public void hideGameMenu()
	{
		if (currentLevelMan!= null && currentLevelMan.gmcInstance != null)
		{
			foreach (Camera cam in cameras)
			{
				// Skips cameras destroyed since the menu opened, such as those inside the level
				// that unLoadLevel removed.
				if (cam)
					cam.gameObject.active = true;
			}
			DestroyObject(currentLevelMan.gmcInstance, 0.1f );
			Time.timeScale = 1;
			AudioListener.pause = false;
		}
	}
	
	static public void setCurrentLevelScore(int score)
	{
		// Reads the level data at this manager's index from driveAcademyInterface, whose list must
		// be at least as long as levels.
		GameLevels.Level currentlevel = driveAcademyInterface.currentDAInt.levels.levels[currentLevelMan.currentLevel];

        // Stores max(previous, max(firstStar, score)). For example, previous 0, firstStar 3 and
        // score 1 stores 3. A finished level therefore keeps at least firstStar, which
        // reCurrentLevel relies on when it looks for the first unplayed level.
        PlayerPrefsWrapper.SetInt(currentLevelMan.appKey + "_LevelScore_Max_" + currentLevelMan.currentLevel, Mathf.Max(PlayerPrefsWrapper.GetInt(currentLevelMan.appKey + "_LevelScore_Max_" + currentLevelMan.currentLevel, 0), (currentlevel.firstStar > score) ? currentlevel.firstStar : score));
		
		PlayerPrefsWrapper.SetInt(currentLevelMan.appKey+"_PlayerFinesCash"+currentLevelMan.currentLevel, driveAcademyInterface.currentDAInt.finesMoney);
		PlayerPrefsWrapper.SetInt(currentLevelMan.appKey+"_PlayerBlackPoints"+currentLevelMan.currentLevel, driveAcademyInterface.currentDAInt.blackPoints);
		// Integer percentage from the zero-based index. For example, index 3 of 10 levels gives
		// 30.
		PlayerPrefsWrapper.SetInt("DriveAcademy_Percentage", currentLevelMan.currentLevel * 100 / driveAcademyInterface.currentDAInt.levels.levels.Length);
        // Finishing the last level in this manager's list sets the license flags.
        if (currentLevelMan.currentLevel >= currentLevelMan.levels.Length - 1)
        {
            PlayerPrefsWrapper.SetInt(RaceResults.LicenseInvalidKey, 0);
            PlayerPrefsWrapper.SetInt(RaceResults.LicenseValidKey, 1);
        }
		driveAcademyInterface.saveLevelFines();
		PlayerPrefsWrapper.Save();
	}
	
	static public void setAllScores(int score)
	{
		for (int i=0; i < currentLevelMan.levels.Length; i ++)
		{
			PlayerPrefsWrapper.SetInt(currentLevelMan.appKey+"_LevelScore_Max_"+i,score);
		}		
		PlayerPrefsWrapper.Save();
	}
	
	static public void setScores(int score, int count)
	{
		// Writes only the first min(count, levels.Length) levels. For example, count 3 with 10
		// levels writes indices 0 to 2.
		for (int i=0; i < Mathf.Min(count, currentLevelMan.levels.Length); i ++)
		{
			PlayerPrefsWrapper.SetInt(currentLevelMan.appKey+"_LevelScore_Max_"+i,score);
		}		
		PlayerPrefsWrapper.Save();
	}
	
	static public void showLevelMessage(FinesMessagesDataBase.eMessageType mt)
	{
		// Requires a loaded level instance that has a levelDA component.
		currentLevelMan.levelInstance.GetComponent<levelDA>().showLevelMessage(mt);
	}
	static public void restartCurrentLevel()
	{		
		successLevel = false;
		currentLevelMan.reCurrentLevel();
	}
	
	public void reCurrentLevel()
	{
		// When the index is out of range, it picks the first level whose stored max score is 0, or
		// the last level if none is 0. For example, scores [5,5,0,0] give index 2.
		if (currentLevel >=levels.Length || currentLevel < 0)
		{
			currentLevel  = levels.Length-1;
			for (int i=0; i < levels.Length; i++)
			{
				if(PlayerPrefsWrapper.GetInt(appKey+"_LevelScore_Max_"+i, 0 ) == 0)
				{
					currentLevel = i;
					break;
				}
			}
		}
		// Loads at once instead of waiting for Update's index comparison.
		currentLevelMan.loadCurrentLevel();
		
	}
	
	void unLoadLevel ()
	{
        if (levelInstance != null)
        {
            // Lets components in the level restore state they changed, such as fog or a punctured
            // wheel, before the instance is deactivated and destroyed.
            levelInstance.BroadcastMessage("ToDestroy");
            levelInstance.SetActiveRecursively(false);
            DestroyObject(levelInstance, 0.1f);
        }
        levelInstance = null;
        lastLevel = -1;
	}
	
	/// <summary>
	/// Compares two hierarchies recursively, matching children by index, with a 0.1 tolerance on
	/// local position, local scale and world Euler angles. Any difference in child count counts as
	/// changed.
	/// </summary>
	bool dirtyTransforms (Transform trans1, Transform trans2)
	{
		if (trans1.GetChildCount() != trans2.GetChildCount())
		{
			return true;
		}
		if (Vector3.Distance(trans1.localPosition , trans2.localPosition) > 0.1f)
		{
			return true;
		}
		if (Vector3.Distance(trans1.localScale , trans2.localScale) > 0.1f)
		{
			return true;
		}
		if (Vector3.Distance(trans1.eulerAngles , trans2.eulerAngles) > 0.1f)
		{
			return true;
		}
		for(int i = 0 ; i < trans1.GetChildCount() ; i++)
		{
			if (dirtyTransforms(trans1.GetChild(i),trans2.GetChild(i)))
			{
				return true;
			}
		}
		return false;
	}
	
	
	
	
	public void loadCurrentLevel()
	{
		if (levelInstance != null)
		{
			levelInstance.BroadcastMessage("ToDestroy");
			levelInstance.SetActiveRecursively(false);
			DestroyObject(levelInstance,0.1f);
		}
		// lastLevel is set before the range check, so Update does not retry an invalid index every
		// frame.
		lastLevel = currentLevel;
		if (driveAcademyInterface.currentDAInt)
		{
			driveAcademyInterface.currentDAInt.getMoneyAndBP(lastLevel);
		}
		levelInstance = null;
        currentLevelSource = null;
		// An out-of-range index leaves no level loaded.
		if ((currentLevel < 0) || (currentLevel >= levels.Length))
			return;
		if (levels[currentLevel] == null)
		{
			if (Manager.Instance != null)
            if (! Manager.Instance.Release)
				Debug.Log("null object in levels at :"+currentLevel);
			return;
		}
		levelInstance = Instantiate((levels[currentLevel]).gameObject ) as GameObject;
        currentLevelSource = levels[currentLevel].gameObject;
		// Gives the instance the prefab's name, so it carries no "(Clone)" suffix.
		levelInstance.name = levels[currentLevel].name;
	}
	
	
	
	static public void nextLevel()
	{
		// On the last level the index does not advance. Instead, when all levels are passed it
		// records the road test at 100 percent, then drops Manager commands after the scene named
		// academy_menu and runs the last remaining one.
		if (currentLevelMan.currentLevel >= currentLevelMan.levels.Length-1) 
		{
			if (driveAcademyInterface.currentDAInt && driveAcademyInterface.currentDAInt.allLevelsPassed())
			{
				PlayerPrefsWrapper.SetInt(driveAcademyInterface.currentDAInt.levels.appKey+"RoadTestDone", 100);
				PlayerPrefsWrapper.SetInt("DriveAcademy_Percentage", 100);
			}
			Manager manag = FindObjectOfType(typeof(Manager)) as Manager;
			manag.RemoveAllCommandsAfterScene("academy_menu");
			if (manag.HasCommand())
			{
				Command com = manag.PopLastCommand();
				com.Do();
			} else
			manag.DoPopLastCommand();
			return;
		}
		currentLevelMan.currentLevel ++;
		if (currentLevelMan.currentLevel >= currentLevelMan.levels.Length)
		{
			currentLevelMan.currentLevel =0;
		}
	}
	static public void prevLevel()
	{
		currentLevelMan.currentLevel --;
		if (currentLevelMan.currentLevel < 0)
		{
			// Wraps from the first level to the last.
			currentLevelMan.currentLevel = currentLevelMan.levels.Length-1;
		}
	}	    
	
	static public void gotoLevel(int levelId)
	{
		// With no manager yet, the request is kept for Awake to apply.
		if (currentLevelMan == null)
		{
			successLevel = false;
			levelTogo = levelId;
			return;
		}
		// The pending request is cleared even when levelId turns out to be invalid.
		levelTogo = -1;
		if ((levelId < 0) || (levelId >= currentLevelMan.levels.Length))
		{
			if (Manager.Instance != null)
            if (! Manager.Instance.Release)
				Debug.Log("value out levels range :"+levelId);
			return;			
		}
		currentLevelMan.currentLevel =levelId;
	}
	
	static public void gotoLevel(string levelName)
	{
		for (int i = 0; i < currentLevelMan.levels.Length; i ++)
		{
			// Matches prefab names; the first match wins.
			if (currentLevelMan.levels[i].name == levelName)
			{
				gotoLevel(i);
				return;
			}
		}
		if (Manager.Instance != null)
        if (! Manager.Instance.Release)
			Debug.Log("not found "+levelName);
		return;
	}
	
	// Update is called once per frame
	public void Update ()
    {
        // While the menu exists, no level loads and the label is not updated.
        if (gmcInstance)
        {
            return;
        }
        if (currentLevel < 0)
        {
            currentLevel = 0;
        }
        if (currentLevel != lastLevel)
        {
            loadCurrentLevel();
        }
        if (levelLabel != null)
            levelLabel.text = "[FFFFCC]" + (currentLevel + 1).ToString();

    }
	
	
	void OnGUI ()
	{
	}
}
