/*
 * Runs a countdown race mode. Once the race has started, timeLeft drops by one for every real-time
 * second, each checkpoint passed adds its own bonus plus DefaultTime, and reaching zero eliminates
 * the player car. StartMode must run before time can run out, because it fetches playerCar from
 * CarMain and resets timeLeft to startTime. Update depends on the racingSystem found in Start.
 * When time runs out, ShowGameOver records the play in prefs and hands the player car to
 * RacingSystem.Eliminate.
 */
using UnityEngine;

public class CheckpointMode : MonoBehaviour {

    public GameObject playerCar;

    public UILabel eliminationLabel;
    // The starting time of checkpoint cutdown
    public float startTime;

    //The time when last check point is reached
    public float lastTime;
    //The last time that difficulty is increased
    public float difficultyTime;

    public RacingSystem racingSystem;
    public int totalCheckpointsCleared;
    public UILabel timeLeftLabel;

    //The time bonus when reach a check point
    public float DefaultTime = 10f;
    //The time left in the cut down
    public float timeLeft = 30f;

    public UILabel gameOverLabel;

    private float lastCheckPointTime;

    void Awake()
    {

        TrackListData tracksList = (TrackListData)Resources.Load("tracksList",typeof(TrackListData));
        TrackData td=null;
        if(tracksList!=null)
            td=tracksList.GetDataOf(Application.loadedLevelName);
        
        
    }

	// Use this for initialization
	void Start () {
        // Requires a scene object named racingSystem; the CommentaryManager object is optional,
        // and without it the low-time commentary is skipped.
        racingSystem = GameObject.Find("racingSystem").GetComponent<RacingSystem>();
        GameObject commentaryManagerObj = GameObject.Find("CommentaryManager");
        if(commentaryManagerObj != null)
        {
            commentaryManager = commentaryManagerObj.GetComponent<CommentaryManager>();
        }
	}
    /// <summary>
    /// Restarts the countdown from startTime, not from the initial 30 set on timeLeft.
    /// </summary>
    public void Reset ()
    {
        lastTime = Time.time;
        timeLeft = startTime;
    }

    /// <summary>
    /// Uses the first car of CarMain on the MAIN object as the player; the label shows whole
    /// seconds, so 30.7 appears as 30.
    /// </summary>
    public void StartMode()
    {

        CarMain cm = GameObject.Find("MAIN").GetComponent<CarMain>();
        playerCar=cm.Cars[0].gameObject;

        
        Reset();
        timeLeftLabel.text=Language.Get("Time Left") + (int)timeLeft;
        timeLeftLabel.gameObject.SetActiveRecursively(true);
    }

    public void CheckPointPassed(CheckPoint cp)
    {
        // Passes within 0.3 seconds of the last counted one are ignored, so a trigger firing
        // repeatedly during one crossing adds time only once.
        if ((lastCheckPointTime <= Time.time - 0.3f))
        {
            lastCheckPointTime = Time.time;
            
            if(Manager.Instance!=null && !Manager.Instance.Release)
                Debug.Log("Checkpoint: "+cp.gameObject.name);
     
            if(cp)
            {

            	
            	// Example: a checkpoint with timeBonus 5 and a DefaultTime of 10 adds 15 seconds.
            	timeLeft += cp.timeBonus + DefaultTime;

                

            }
            
            totalCheckpointsCleared++;
            
        }
    }
    
    
    private float elapsedTime = 0f;
    private CommentaryManager commentaryManager;
    // Update is called once per frame
    void Update () {
        // The countdown only runs between the start of the race and its finish.
        if(racingSystem.raceFinished || !racingSystem.raceStarted)
            return ;
        // Dividing by timeScale turns scaled frame time back into real time, so slow motion does
        // not slow the countdown: at scale 0.5, a 0.01 s frame counts as 0.02 s. At a scale of 0.1
        // or below, the scaled delta is used unchanged, which also avoids dividing by zero while
        // paused.
        float adjustedDeltaTime = Time.deltaTime;
        if(Time.timeScale > 0.1f)
        {
            adjustedDeltaTime /= Time.timeScale;
        }
        elapsedTime += adjustedDeltaTime;
        if(elapsedTime >= 1)

        {
            // Resetting to 0 instead of subtracting 1 drops the fraction past one second, so each
            // tick takes at least a full second.
            elapsedTime = 0f;
            timeLeft -= 1;
            //assign the last time reached
            lastTime = Time.time;
            
            timeLeftLabel.text = Language.Get("Time Left") + " " + (int)timeLeft;	

            if(!timeLeftLabel.gameObject.active)
            {
                timeLeftLabel.gameObject.SetActiveRecursively(true);
            }
            
            // For each tick from 10 seconds left down to 1, a random timer commentary event is
            // requested.
            if(timeLeft <= 10 && timeLeft > 0)
            {
                
                // Adds a 10s timer event through the commentary manager
                if(commentaryManager != null)
                    commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);

            }
            else if(timeLeft <= 0)
            {
                // ShowGameOver runs on every tick where timeLeft is 0 or less, as long as the race
                // has not finished.
                if(Manager.Instance!=null && !Manager.Instance.Release)
                Debug.Log("GameOver!!!");
                
                if(Manager.Instance!=null && !Manager.Instance.Release)
                    Debug.Log("Total Checkpoints Cleared: "+totalCheckpointsCleared);
                
                ShowGameOver();
            }
        }
        
        
    }

    /// <summary>
    /// Marks played_completely in prefs. If no car has finished yet, finishedCars is filled with
    /// one null per AI car plus one more (three AI cars give four nulls) before the player car is
    /// eliminated and the time label is hidden.
    /// </summary>
    public void ShowGameOver()
    {
        PlayerPrefsWrapper.SetString("played_completely","true");
        if(racingSystem.finishedCars.Count==0)
        {
            racingSystem.finishedCars.Clear();
            foreach(GameObject aiCar in racingSystem.aiCars)
            {
                racingSystem.finishedCars.Add(null);
            }
            racingSystem.finishedCars.Add(null);
        }

        racingSystem.Eliminate(playerCar);
        
        timeLeftLabel.gameObject.SetActiveRecursively(false);

        
    }
}
