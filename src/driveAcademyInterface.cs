/*
 * Tracks the fines, in cash and black points, charged in a driving-academy level and shows them on
 * the HUD. Fines arrive through the static addNewFine, which forwards to the scene instance cached
 * by currentDAInt. Each frame, Update steps the labels toward the totals and, once a car is
 * selected, fines entering the wrong way or leaving the road. Fines are stored per level in
 * PlayerPrefs, summed back for earlier levels, and turned into a star rating from the fine count.
 */
using UnityEngine;
using System.Collections.Generic;

public class driveAcademyInterface : MonoBehaviour {
    /// <summary>
    /// The three-argument constructor, used by AddNewFine, leaves level at 0.
    /// </summary>
    public class levelFine {
        public string name;
        public int cash;
        public int level;
        public int bp;

        public levelFine(string Name, int Cash, int BP) {
            this.name = Name;
            this.cash = Cash;
            this.bp = BP;
        }
        public levelFine(string Name, int Cash, int BP, int Level) {
            this.name = Name;
            this.cash = Cash;
            this.bp = BP;
            this.level = Level;
        }
    }
    
    /// <summary>
    /// Holds the fines charged in this level. SaveLevelFines writes them to storage and resetFines
    /// clears them.
    /// </summary>
    private List<levelFine> fines = new List<levelFine>();
    public List<levelFine> currentLevelFines = new List<levelFine>();
    
    public UILabel speedLabel;
    public UILabel timeLabel;
    public UILabel blackPointsLabel;
    public UILabel finesMoneyLabel;
    public UILabel levelLabel;

    public UISprite finesMoneyIcon;         // part of the texture that is adding or removing finecash, not part of the label
    /// <summary>
    /// Holds the value shown in the cash label without its minus sign. Update parses it as the
    /// start of each counting step.
    /// </summary>
    private string lastFineVal = "0";
    
    public UISprite blackPointsIcon;

    public UIPanel starsPanel;  // used to display the stars received in this level
    
    public CarMain carmainObject;
    public GameObject driveTestResPanel;
    public GameObject maincamera;
    public RacingSystem racingSystem;
    public Collider roadCollider;
    public FinesMessagesDataBase fmDB;
    public GameLevels levels;

    public DAFinishMessage finishMessage;

    public int blackPoints = 0;
    public int finesMoney = 0;

    public int finesCount = 0;
    private bool isWrongWayDrive = false;
    private bool isOutOfTrack = false;

    private float lastWrongWayTime = 0.0f;
    private float lastOutOfTrack = 0.0f;
    
    public static bool stopRacingSystem = false;
    private static driveAcademyInterface mCurrentDAInt;
    public static driveAcademyInterface currentDAInt
    {
        get
        {
            // The instance is found on first use and kept until it is destroyed, so the static
            // helpers need one in the scene.
            if (mCurrentDAInt == null)
            {
                mCurrentDAInt = FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
            }
            return mCurrentDAInt;
        }
    }
    
    public void getMoneyAndBP(int currentLevel=-2)
    {
        // The default -2 selects level 0, which sums no levels and so gives zero, the same as -1.
        // Any other value sums the stored fines of the levels before it, so 3 adds levels 0, 1 and
        // 2.
        int lvl = (currentLevel!=-2)?currentLevel: 0;
       
        GameObject moneyLabel = GameObject.Find("moneyLabel");
        GameObject xpLabel = GameObject.Find("xpLabel");

        if (lvl==-1)
        {
            this.finesMoney = 0;
            this.blackPoints =0;
        }
        else
        {
            Vector2 levelScore = getLevelBPandCash(lvl);
            this.finesMoney = (int)levelScore.x;
            this.blackPoints = (int)levelScore.y;
        }
    }

    public bool allLevelsPassed()
    {
        // Every level needs a stored best score of at least its first-star threshold. An empty
        // level list counts as all passed.
        foreach (var lvl in levels.levels)
        {
            // inefficient use of PlayerPrefs instead of UserProfile, since the profile is not fully loaded at this point
            if (PlayerPrefsWrapper.GetInt(levels.appKey + "_LevelScore_Max_" + lvl.levelIndex, 0) < lvl.firstStar)
            {
                return false;
            }
        }
        return true;
    }

    public static void addNewFine(string tag,int cash,int bp)
    {
        currentDAInt.AddNewFine(tag,cash,bp);
    }
    public void AddNewFine(string tag,int cash,int bp)
    {
        // Only the in-memory list and totals change here; nothing is stored until SaveLevelFines.
        fines.Add(new levelFine(tag, cash, bp));
        this.finesMoney += cash;
        this.blackPoints += bp;
        this.finesCount++;
    }

    public static void saveLevelFines()
    {
        currentDAInt.SaveLevelFines();
    }

    public static Vector2 GetLevelBPandCash(string appKey,int lastLevel)
    {

        Vector2 val=Vector2.zero;
        // Outside play mode the sum stays zero.
        if (!Application.isPlaying)
            return val;
        // Keys combine the fine index and the level index, so the cash of fine 2 in level 3 under
        // appKey app is stored as app_fineCash[2]3. Each level's _finesCount limits how many
        // entries are read.
        for (int i = 0; i < lastLevel; i++)
        {
            int finesCount = PlayerPrefsWrapper.GetInt(appKey + "_finesCount" + i, 0);
            for (int j = 0; j < finesCount; j++)
            {
                val.x += PlayerPrefsWrapper.GetInt(appKey + "_fineCash[" + j + "]" + i, 0);
                val.y += PlayerPrefsWrapper.GetInt(appKey + "_fineBP[" + j + "]" + i, 0);
            }
        }
        if (Manager.Instance!=null && !Manager.Instance.Release)
        Debug.Log("level is " + lastLevel + " cash and black points is :" + val);
        return val;
        
    }

    public Vector2 getLevelBPandCash(int lastLevel)
    {
        return GetLevelBPandCash(levels.appKey,lastLevel);
    }

    public void getAllLevelsFines()
    {

        // The list is rebuilt from scratch. Stored fines of earlier levels keep their own level
        // index, and this level's unsaved fines are tagged with the current level.
        this.currentLevelFines.Clear();

        int currentLevel = levelDAManager.currentLevelMan.currentLevel;
        for (int i = 0; i < currentLevel; i++)
        {
            int finesCount = PlayerPrefsWrapper.GetInt(levels.appKey + "_finesCount" + i, 0);
            for (int j = 0; j < finesCount; j++)
            {
                string fineName = PlayerPrefsWrapper.GetString(levels.appKey + "_fineName[" + j + "]" + i, string.Empty);
                int val = PlayerPrefsWrapper.GetInt(levels.appKey + "_fineCash[" + j + "]" + i, 0);
                int bp = PlayerPrefsWrapper.GetInt(levels.appKey + "_fineBP[" + j + "]" + i, 0);
                this.currentLevelFines.Add(new levelFine(fineName, val,bp,i));
            }
        }
        for (int j = 0; j < fines.Count; j++)
        {
            this.currentLevelFines.Add(new levelFine(fines[j].name, fines[j].cash, fines[j].bp, currentLevel));
        }
        // The list is complete before the FinesPreviewGUI prefab is loaded from Resources and
        // instantiated.
        GameObject FinesPreview = (GameObject)Resources.Load("FinesPreviewGUI");
        GameObject ms = (GameObject)GameObject.Instantiate(FinesPreview);
    }

    public void SaveLevelFines()
    {
        int currentLevel = levelDAManager.currentLevelMan.currentLevel;
        // Entries 0 to Count-1 are overwritten and the count is written last. Older entries beyond
        // the new count stay in storage, but readers stop at the count.
        for (int j = 0; j < fines.Count; j++)
        {
            PlayerPrefsWrapper.SetString(levels.appKey + "_fineName[" + j + "]" + currentLevel, fines[j].name);
            PlayerPrefsWrapper.SetInt(levels.appKey + "_fineCash[" + j + "]" + currentLevel, fines[j].cash);
            PlayerPrefsWrapper.SetInt(levels.appKey + "_fineBP[" + j + "]" + currentLevel, fines[j].bp);
        }
        PlayerPrefsWrapper.SetInt(levels.appKey + "_finesCount" + currentLevel, fines.Count);
    }

    public static void resetFines()
    {
        // Only the list and count are cleared; finesMoney and blackPoints keep their totals.
        currentDAInt.finesCount = 0;
        currentDAInt.fines.Clear();
    }

    public static void showScoreStars()
    {
        if (currentDAInt.starsPanel)
        {
            int score = getFinesScore();
            if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log(score);

            GameLevels.Level l = currentDAInt.levels.levels[levelDAManager.currentLevelMan.currentLevel];

            // Thresholds are tested from highest down, so the first one reached picks the
            // animation.
            if (score >= l.thirdStart)
            {
                currentDAInt.starsPanel.animation.Play("threeStars");
                return;
            }
            if (score >= l.secondStart)
            {
                currentDAInt.starsPanel.animation.Play("twoStars");
                return;
            }
            if (score >= l.firstStar)
            {
                currentDAInt.starsPanel.animation.Play("oneStar");
                return;
            }

            currentDAInt.starsPanel.animation.Play("noStars");
        }
        else if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("no stars panel found");
    }

    public static int getFinesScore()
    {
        // Each fine costs 15 points from 100, with a floor of 10. No fines give 100, 3 give 55,
        // and 6 or more give 10.
        return Mathf.Max(10, 100 - currentDAInt.finesCount * 15);
    }

    private void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset, so references are
        // also filled in there.
        initUIControllers();
    }

    public void initUIControllers()
    {
        // A reference is searched for only while it is null, so inspector values are kept. Labels
        // are matched by exact object name.
        UILabel[] labels = FindObjectsOfType(typeof(UILabel)) as UILabel[];

        // the UI controllers are not static, make sure they exist
        if (speedLabel == null)
        {
            foreach (UILabel ul in labels)
            {
                if (ul.name == "Label( DesiredSpeed)")
                {
                    speedLabel = ul;
                    break;
                }
            }
        }
        if (timeLabel == null)
        {
            foreach (UILabel ul in labels)
            {
                if (ul.name == "Label( DesiredTime)")
                {
                    timeLabel = ul;
                    break;
                }
            }
        }
        if (finesMoneyLabel == null)
        {
            foreach (UILabel ul in labels)
            {
                if (ul.name == "label(Cash)")
                {
                    finesMoneyLabel = ul;
                    break;
                }
            }
        }
        if (blackPointsLabel == null)
        {
            foreach (UILabel ul in labels)
            {
                if (ul.name == "label(BP)")
                {
                    blackPointsLabel = ul;
                    break;
                }
            }
        }
        if (levelLabel == null)
        {
            foreach (UILabel ul in labels)
            {
                if (ul.name == "label(Level)")
                {
                    levelLabel = ul;
                    break;
                }
            }
        }

        if (blackPointsIcon == null)
        {
            blackPointsIcon = utiles.findChildByName<UISprite>(blackPointsLabel.transform.parent, "Sprite (BP)");
        }
        if (finesMoneyIcon == null)
        {
            finesMoneyIcon = utiles.findChildByName<UISprite>(finesMoneyLabel.transform.parent, "Sprite (Cash)");
        }
        if (starsPanel == null)
        {
            starsPanel = utiles.findChildByName<UIPanel>(transform, "Panel - Center Stars");
        }
        if (driveTestResPanel == null)
        {
            driveTestResPanel = GameObject.Find("driveTestResPanel");
        }
        if (carmainObject == null)
        {
            CarMain[] cms = FindObjectsOfType(typeof(CarMain)) as CarMain[];
            foreach (CarMain cm in cms)
            {
                if (cm.name == "MAIN")
                {
                    carmainObject = cm;
                    break;
                }
            }
        }
        if (racingSystem == null)
        {
            racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        }
        if (fmDB == null)
        {
            fmDB = FinesMessagesDataBase.loadInstance();
        }
        if (levels == null)
        {
            levels = FindObjectOfType(typeof(GameLevels)) as GameLevels;
        }
        
        // Unlike the references above, the camera and road collider are looked up again on every
        // call.
        maincamera = GameObject.Find("Main Camera");
        roadCollider = utiles.findObjectByName<Collider>("Object01");

        // Both labels must have been found by this point, since they are used without a null
        // check.
        finesMoneyLabel.mFixArabic = false;
        blackPointsLabel.mFixArabic = false;
    }

    // a better alternative would be to change the UI controller labels, but it doesnt work with integers
    private int intGoToInt(int i, int j)
    {
        int dist = Mathf.Abs(i-j);
        if (dist == 0)
        {
            return j;
        }
        // Larger gaps move in bigger steps. Counting from 0 to 1000 goes up by 100 to 800, where
        // the gap is no longer above 200, then by 10 to 950, then by 1 to 1000.
        int step = dist > 200 ? 100 : dist > 50 ? 10 : 1;

        return (int)Mathf.MoveTowards(i, j, step);
    }


    private void Start()
    {
        initUIControllers();
    }

    private void Update()
    {
        int val = 0;
        string valStr = string.Empty;
        if (finesMoneyLabel != null)
        {
            // Moves one step per frame toward finesMoney. The icon animation starts only when the
            // shown value changed and it is not already playing.
            val = intGoToInt(int.Parse(lastFineVal), this.finesMoney);
            valStr = val.ToString();
            if (valStr != lastFineVal)
            {
                lastFineVal = valStr;
                if (val == 0)
                {
                    finesMoneyLabel.text = lastFineVal;
                }
                else
                {
                    finesMoneyLabel.text = "- " + lastFineVal;
                }
                if (!finesMoneyIcon.animation.isPlaying)
                {
                    finesMoneyIcon.animation.Play();
                }
            }
        }
        if (blackPointsLabel != null)
        {
            // The black-point label's text must hold an integer, since it is parsed as the shown
            // value.
            val = intGoToInt(int.Parse(blackPointsLabel.text), this.blackPoints);
            valStr = val.ToString();
            if (valStr != blackPointsLabel.text)
            {
                blackPointsLabel.text = valStr;
                if (!blackPointsIcon.animation.isPlaying)
                {
                    blackPointsIcon.animation.Play();
                }
            }
        }

        
        // init car state
        if (!initcarState)
        {
            if (carmainObject && carmainObject.getSelectedCar())
            {
                // Assigning each light property to itself runs its setter, so settings made before
                // a car was selected are applied to that car now.
                enableHazardLight = enableHazardLight;
                enableFogLight = enableFogLight;
                initcarState = true;

                // find the non-static info board and turn it off
                InfoBoard t = carmainObject.getSelectedCar().gameObject.GetComponentInChildren<InfoBoard>();
                if (t != null)
                {
                    t.gameObject.SetActiveRecursively(false);
                }

            }


        }
        else
        {
            
            // wrong way
            if (isWrongWayDrive != racingSystem.isInWrongWay)
            {
                isWrongWayDrive = racingSystem.isInWrongWay;
                if (isWrongWayDrive)
                {
                    addNewFine("wrongway", 400, 4);
                    var valmid = fmDB.GetMessageId("wrongway", FinesMessagesDataBase.eMessageType.start);

                    if (valmid != null)
                    {
                        messageShowSystem.ShowMessage(1, 1, null, null, valmid);
                    }
                    else Debug.LogError("fine not found");
                }
            }
            // out-of-the-way
            if (isOutOfTrack != racingSystem.isOutOfRoad)
            {
                isOutOfTrack = racingSystem.isOutOfRoad;
                if (isOutOfTrack)
                {
                    // add the fine, but only show  the message each 20secs
                    addNewFine("Outoftheway", 200, 2);
                }
                // lastOutOfTrack starts at 0, so no message appears before play time passes 20
                // seconds.
                if (isOutOfTrack && (Time.time - lastOutOfTrack) > 20)
                {
                    lastOutOfTrack = Time.time;
                    var valmid = fmDB.GetMessageId("Outoftheway", FinesMessagesDataBase.eMessageType.start);

                    if (valmid != null)
                    {
                        messageShowSystem.ShowMessage(1, 1, null, null, valmid);
                    }
                    else Debug.LogError("fine not found");
                }
            }
        }
    }

    private bool mEnableFogLight = false;

    public bool enableFogLight
    {
        get
        {
            return mEnableFogLight;
        }
        set
        {
            mEnableFogLight = value;
            // Without a selected car the value is only stored; the car-state step in Update
            // applies it once a car appears.
            if (carmainObject && carmainObject.getSelectedCar())
            {
                utiles.enableChildrenByName(carmainObject.getSelectedCar().gameObject.transform, value, "volumeFogLight");
            }
        }
    }

    private bool mEnableHazardLight = false;
    public bool enableHazardLight
    {
        get
        {
            return mEnableHazardLight;
        }
        set
        {
            mEnableHazardLight = value;

            if (carmainObject && carmainObject.getSelectedCar())
            {
                utiles.enableChildrenByName(carmainObject.getSelectedCar().gameObject.transform, value, "HazardLight");
            }
        }
    }
    private bool initcarState = false;

    

    void doHazardLight(bool val)
    {
        enableHazardLight = val;
    }

    /// <summary>
    /// Despite its name, this switches the fog-light children.
    /// </summary>
    void doHeadLight(bool val)
    {
        enableFogLight = val;
    }

    private void OnGUI()
    {

        
    }
  

  
    private void OnDestroy()
    {
        // The cache is cleared only if it points to this instance, so the next access searches the
        // scene again.
        if (mCurrentDAInt == this)
        {
            mCurrentDAInt = null;
        }
    }
}
