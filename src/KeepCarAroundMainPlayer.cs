/*
 * Rubber-bands an opponent car against the player. Each physics step it compares both cars'
 * CheckPointChecker track percentages and scales forward wheel grip from the value read at Init,
 * raising it more the further this car is behind and using speedDownFactor when level or ahead. A
 * difficulty multiplier, built from the saved setting, the current track and the buggy's physics
 * selection, scales every result.
 */
using UnityEngine;
using Prime31;
public class KeepCarAroundMainPlayer : MonoBehaviour {

    CarControl control;
    public CheckPointChecker myChecker;
    public CheckPointChecker playerCheckeer;
    public float speedUpFactor = 1.5f;
    public float speedDownFactor = 1f;
    float orginaFriction = 0;
    private ApplyBoost boost;
    private float difficulty = 1f;
	// Use this for initialization
	void Start () {
        // Setup runs one second after Start; until then both checkers are null and FixedUpdate
        // does nothing.
        Invoke("Init", 1f);
	}

    void Init()
    {
        control = gameObject.GetComponent<CarControl>();
        orginaFriction = control.ForwardWheelFriction.grip;

        myChecker = gameObject.GetComponent<CheckPointChecker>();

        RacingSystem sys = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        playerCheckeer =  sys.carObject.GetComponent<CheckPointChecker>();

        boost = gameObject.GetComponent<ApplyBoost>();

        // A disabled ApplyBoost is added when none exists, so FixedUpdate can read boost.enabled
        // without a null check.
        if (boost == null)
        {
            boost = gameObject.AddComponent<ApplyBoost>();
            boost.enabled = false;
        }

        // Unknown or empty strings keep the default of 1; "hard" on a track with factor 1.2 gives
        // 1.32.
        string difficultyString = PlayerPrefsWrapper.GetString("difficulty").ToLower();
        if (difficultyString == "easy")
            difficulty = 0.9f;
        else if (difficultyString == "medium")
            difficulty = 1f;
        else if (difficultyString == "hard")
            difficulty = 1.1f;
        TrackListData data = (TrackListData)Resources.Load("tracksList", typeof(TrackListData));
        TrackData track = data.GetDataOf(Application.loadedLevelName);
        if (track != null)
        {
            difficulty = difficulty * track.difficultyFactor;
        }
        string cb = PlayerPrefsWrapper.GetString("car_body_model", string.Empty).ToLower();
        if (cb == "buggy01") // change factor of buggy because acceleration is low
        {
            cb = PlayerPrefsWrapper.GetString("buggy01;physics", "SelectOne;;;;0;0;1,1,1,20,30,40");
            // Difficulty is halved only when the stored buggy physics string equals this default
            // or nothing is stored.
            if (cb == "SelectOne;;;;0;0;1,1,1,20,30,40")
            {
                difficulty *= 0.5f;
            }
        }

    }
	void FixedUpdate () {
		
        if(myChecker == null || playerCheckeer == null)
            return;

        // While a boost is active, grip is not touched.
        if (boost.enabled == true)
            return;

        if (myChecker.TotalTrackPercentage < playerCheckeer.TotalTrackPercentage)
        {
            // With the player at 40 and this car at 33, dif is 7, so grip becomes the original
            // times speedUpFactor times 1.5 times difficulty: 2.25 times the original at the
            // defaults with difficulty 1.
            float dif = playerCheckeer.TotalTrackPercentage - myChecker.TotalTrackPercentage;
            if(dif>10){
                control.ForwardWheelFriction.grip = orginaFriction * speedUpFactor*2*difficulty;
            }
            else if(dif>5){
                control.ForwardWheelFriction.grip = orginaFriction * speedUpFactor * 1.5f * difficulty;
            }
            else if(dif>2){
                control.ForwardWheelFriction.grip = orginaFriction * speedUpFactor * 1.2f * difficulty;
            }
            else{
                control.ForwardWheelFriction.grip = orginaFriction * speedUpFactor*1*difficulty;
            }
        }
        else
        {
            control.ForwardWheelFriction.grip = orginaFriction * speedDownFactor*difficulty;
        }
	}
}
