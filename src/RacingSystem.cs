/*
 * Runs one race for the player's car against AI cars. Awake reads the game mode and lap count from
 * saved preferences, or from the network lobby in a networked game. FixedUpdate first waits for
 * networked players and then drives a timed 3-2-1-0 countdown that freezes every car and then
 * releases it. After the start, each physics step ranks all cars by their CheckPointChecker total
 * track percentage and tracks speed, wrong-way and out-of-road counts. In elimination mode the
 * last-placed car is removed whenever the per-interval timer runs out or a car first reaches a new
 * lap; removed cars are recorded through finishedCars. OnGameFinished freezes the field, computes
 * the final statistics and score, and writes them with achievement flags through
 * PlayerPrefsWrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// Scene-level race controller; the CarObject setter and Start gather the player-car components
/// that FixedUpdate and OnGameFinished later read.
/// </summary>
public class RacingSystem : MonoBehaviour
{
    /// <summary>
    /// Awake fills this from a lowercase mode string, taken from the lobby or from the
    /// "selected_gameType" preference.
    /// </summary>
    public enum GameMode { Lap, CheckPoint, Elimination, Practice, Multiplayer};
    /// <summary>
    /// One entry of finishedCars; obj is matched by the GameObject lookups and name by the string
    /// overload of IsPlayerFinish.
    /// </summary>
    [System.Serializable]
    public class PlayerInfo
    {
        public GameObject obj;
        public string name = string.Empty;
    }

    public RacingSystem.GameMode mode;
	/// <summary>
	/// Hidden in Awake, then shown with a localized message by Eliminate and by a career win in
	/// elimination mode.
	/// </summary>
	public UILabelDynamic eliminationLabel;
	/// <summary>
	/// Must be assigned when mode is Elimination, because FixedUpdate activates and updates it
	/// during elimination races without a null check.
	/// </summary>
	public UILabelDynamic timeLeftLabel;

    /// <summary>
    /// The player's car; the countdown, ranking, speed and final statistics are all read from its
    /// components.
    /// </summary>
    public GameObject carObject;
	
    /// <summary>
    /// Assigning the player car rewires every cached component it owns, so this should run before
    /// the race starts. It creates a fresh input-parameter object, takes the car's ProRacingAI, and
    /// hooks up the flag animations. It also guarantees checkPointChecker is non-null by adding a
    /// CheckPointChecker when the car has none; FixedUpdate reads that checker every step once the
    /// race has started.
    /// </summary>
    public GameObject CarObject{set {
        carObject = value;
        // The previous car's parameters are discarded rather than reused.
        p = new ProRacingAI.InputParameters();
        AI4EdyVehiclePhysics edy =  carObject.GetComponent<AI4EdyVehiclePhysics>();
        if(edy) {
					mainCarAi = edy.GetProRacingAI();
					// The player car's AI still exists but is told not to steer around other cars.
					mainCarAi.aiParameters.collisionAvoidance.enabled = false;
        }
        
        // The flag animation is optional; without a "RacerFlagDrive" child both animation states
        // stay null and FixedUpdate skips the blending.
        GameObject racer = utiles.findChildByName(carObject, "RacerFlagDrive");
        Transform racerDrive = null;
        if (racer) 
        {
            racerDrive = racer.transform;
        }
        if (racerDrive)
        {
            flagAnimation_idle = racerDrive.animation["Idle"];
            flagAnimation_wave = racerDrive.animation["wave"];
            // Both clips are blended in together so they play at the same time; FixedUpdate then
            // sets their weights from carSpeed.
            racerDrive.animation.Blend("Idle");
            racerDrive.animation.Blend("wave");
        } 
       
        // A missing CarControl is only logged, and only in non-release builds; later code checks
        // carControl before using it.
        carControl = carObject.GetComponent<CarControl>();
        if(carControl == null) {
            if(Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("Car Control is null");
        }
        else
        {
        }
        
        checker = carObject.GetComponent<OutOfRoadChecking>();
        checkPointChecker = carObject.GetComponent<CheckPointChecker>();
        if (checkPointChecker == null)
        {
            checkPointChecker = carObject.AddComponent<CheckPointChecker>();
        }
        // The value is copied when the car is assigned, so changing sparkFlag afterwards does not
        // reach this checker.
        checkPointChecker.sparkOnCollision = sparkFlag;

        carSound = carObject.GetComponent<CarSound>();
    }}
    /// <summary>
    /// Passed to the player's CheckPointChecker when CarObject is assigned.
    /// </summary>
    public bool sparkFlag = true;
    /// <summary>
    /// Seconds between eliminations; resetElimination copies this into the running counter
    /// _eliminationTime.
    /// </summary>
    public float eliminationTime = 30.0f;


    /// <summary>
    /// Returns the position of obj in finishedCars, counting the null placeholder slots, or -1 when
    /// obj is not listed. Null slots are skipped, not compacted, so the index is the slot number.
    /// </summary>
    public int GetOrder(GameObject obj)
    {
        for (int i = 0; i < finishedCars.Count; i++)
        {
            if (finishedCars[i] == null)
                continue;
            if (finishedCars[i].obj == obj)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Counts only real entries; the null placeholders added by eliminateLastCar and ShowMyGameOver
    /// do not count. Example: [null, null, B, A] gives 2.
    /// </summary>
    public int GetFinishedCarCount()
    {
        int cnt = 0;
        for (int i = 0; i < finishedCars.Count; i++)
        {
            if (finishedCars[i] == null)
                continue;
            cnt++;
        }
        return cnt;
    }
    /// <summary>
    /// Matches by PlayerInfo.name; an empty name returns false at once and so never matches an
    /// unnamed entry.
    /// </summary>
    public bool IsPlayerFinish(string name)
    {
        if (name == string.Empty)
            return false;
        for (int i = 0; i < finishedCars.Count; i++)
        {
            if (finishedCars[i] == null)
                continue;
            if (finishedCars[i].name == name)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Same search as GetOrder, but returns a bool and rejects a null obj before scanning.
    /// </summary>
    public bool IsPlayerFinish(GameObject obj)
    {
        if (obj == null)
            return false;
        for (int i = 0; i < finishedCars.Count; i++)
        {
            if (finishedCars[i] == null)
                continue;
            if (finishedCars[i].obj == obj)
                return true;
        }
        return false;
    }
    /// <summary>
    /// Same result as GetOrder, with a null obj returning -1 before the scan.
    /// </summary>
    public int IndexOfFinished(GameObject obj)
    {
        if (obj == null)
            return -1;
        for (int i = 0; i < finishedCars.Count; i++)
        {
            if (finishedCars[i] == null)
                continue;
            if (finishedCars[i].obj == obj)
            {
                return i;
            }
        }
        return -1;
    }

    private CarControl carControl;
	private CarSound carSound;
	private CarMain main;
    
    /// <summary>
    /// Optional; found by object name in Start, and every use checks it for null.
    /// </summary>
    private CommentaryManager commentaryManager;

    /// <summary>
    /// Opponent cars. Awake starts it empty, FixedUpdate drops destroyed entries, and Eliminate
    /// removes eliminated cars, so it shrinks during elimination races.
    /// </summary>
    public List<GameObject> aiCars;
    /// <summary>
    /// Cars in finishing slots. It is cleared at countdown 0, and elimination code pre-fills it
    /// with one null per car so that slots exist before cars are placed.
    /// </summary>
    public List<PlayerInfo> finishedCars = new List<PlayerInfo>();
    /// <summary>
    /// Snapshot of aiCars taken at countdown 0, before any elimination removes cars from aiCars.
    /// </summary>
    public List<GameObject> aiCarsCopyForLeaderboard;
    /// <summary>
    /// Highest aiCars.Count seen, updated each step. Single-player positions are counted from it,
    /// so cars that leave aiCars are still counted below the cars that remain.
    /// </summary>
    public int maxJointedCars;

    // will set true when race is start. ( after count down )
    public bool raceStarted = false;

    // will set true when main car is finished. ( previously was landed )
    public bool raceFinished = false;

    // track race time.
    float elapsed = 0;

    /// <summary>
    /// Assigned to this object's AudioSource and played when the countdown reaches 0.
    /// </summary>
    public AudioClip racingAudio;
    /// <summary>
    /// Replaced by a new four-element array in Start.
    /// </summary>
    public string[] materialsName;

    public bool debug = false;
    
    public GUIStyle MessageStyle;
    
    // track out of road times.
    private OutOfRoadChecking checker;
    /// <summary>
    /// Copied each racing step from the player's OutOfRoadChecking component, when it has one.
    /// </summary>
    public bool isOutOfRoad = false;
    /// <summary>
    /// Incremented and saved by OnCarOutTheRoad, and copied into finalOutOfTrackCount at the
    /// finish.
    /// </summary>
    public int outOfRoadFinesNumber = 0;
    private float totalOutOfRoadTime = 0;
    
    /// <summary>
    /// True while wrongWayTime is above 5; the change from false to true adds one wrong-way fine.
    /// </summary>
    public bool isInWrongWay = false;
    /// <summary>
    /// Counts fixed steps, not seconds. It rises by 1 on each step where the track percentage drops
    /// and resets to 0 on any step where it rises; a step with no change keeps the count.
    /// </summary>
    public float wrongWayTime = 0.0f;
    public int wrongWayFinesNumber = 0;
    /// <summary>
    /// Track percentage from the previous racing step, used for the wrong-way comparison.
    /// </summary>
    private float oldTrackPercentage = 0.0f;
    
    // current track percentage
    public float trackPercentage;
    // used to attach speedometr needle
    [HideInInspector]
    public float carSpeed;
	/// <summary>
	/// Peak km/h seen during the race, reported at the finish as statistic S3.
	/// </summary>
	private float maxCarSpeed;
    /// <summary>
    /// Defaults to the "LapNumber" preference or 1. In networked games the lobby value overrides it
    /// in Awake and, in lap mode, on every step.
    /// </summary>
    public int LapNumber;
	
    // order 
    [HideInInspector]
    public int order;
    
    
    /// <summary>
    /// ProRacingAI of the player car, taken from its AI4EdyVehiclePhysics by Awake or by the
    /// CarObject setter.
    /// </summary>
    public ProRacingAI mainCarAi;
    
    /// <summary>
    /// The player's checker; its TotalTrackPercentage drives ranking, wrong-way detection,
    /// commentary and the elimination score.
    /// </summary>
    public CheckPointChecker checkPointChecker;

    /// <summary>
    /// Input parameters recreated in Awake and whenever CarObject is assigned.
    /// </summary>
    protected ProRacingAI.InputParameters p;
    
    // if you put another scene pass it's name
    public string exitLevelName = "";

    /// <summary>
    /// Each object is deactivated with its children when OnGameFinished runs the full finishing
    /// path.
    /// </summary>
    public GameObject[] disableAtFinish;
    
    /// <summary>
    /// Rebuilt every racing step from all total track percentages and sorted ascending.
    /// OnGameFinished uses its Count as the number of ranked cars in the score.
    /// </summary>
    [NonSerialized]
    public List<float> orderList;
    /// <summary>
    /// Reused buffer of checkers for eliminateLastCar, created on first use.
    /// </summary>
    List<CheckPointChecker> temp;

    /// <summary>
    /// Real-time race clock. The scaled step is divided by timeScale, so slow motion does not slow
    /// it. Example: a 0.02 s fixed step at timeScale 0.5 adds 0.04 s. It is skipped while timeScale
    /// is 0.1 or below.
    /// </summary>
    public float raceTime;

    /// <summary>
    /// Seconds left in the current elimination interval; FixedUpdate lowers it by 1 for each full
    /// second of Time.time.
    /// </summary>
    private float _eliminationTime;
    /// <summary>
    /// Time.time at the last whole-second tick of the elimination counter.
    /// </summary>
    private float lastTime;
    /// <summary>
    /// Set by resetElimination; it allows a timed elimination once the counter reaches zero.
    /// </summary>
    private bool startElimination;

    /// <summary>
    /// Set from order at the finish; after the finishedCars lookup it is a zero-based slot index,
    /// so 0 is first place.
    /// </summary>
    public int finalOrder;
    public float finalTime;
    public int finalWrongWayCount;
    public int finalOutOfTrackCount;
    public int finalSpeedFinesCount;
    public int finalCrashCount;
    public int finalScore;

    /// <summary>
    /// Objects that receive the "Count" messages of the countdown and the "ShowFinalLap" message.
    /// </summary>
    public GameObject[] forwardCountingTo;

	/// <summary>
	/// Current countdown stage, with -1 meaning the countdown has not begun; FixedUpdate moves it
	/// 3, 2, 1, 0 and each value is sent once.
	/// </summary>
	private int count = -1;
    
    // all check points in a level
    public List<CheckPoint> CheckPoints = null;
    
    /// <summary>
    /// Length of a car as a fraction of the main racing line, set by AssignRacingLines.
    /// </summary>
    public float carLength = 0.0f;
    
    /// <summary>
    /// Slot 0 holds "RacingLine", slot 1 "RacingLine2" and slot 2 "RacingLine3".
    /// </summary>
    public RacingLine[] racingLines;
    /// <summary>
    /// Parallel to racingLines, so a winning index in GetNearestRacingLine maps to the same line;
    /// null until AssignRacingLines has run.
    /// </summary>
    private RacingLineInformation[] racingInfo;
    
    /// <summary>
    /// Highest lap any car has reported in elimination mode, so a lap elimination happens only once
    /// per lap number.
    /// </summary>
    private int maxLapReached;
    
    private AnimationState flagAnimation_idle;
    private AnimationState flagAnimation_wave;
    
    /// <summary>
    /// The "racingHUD" child, told "RaceIsFinished" at the end of OnGameFinished.
    /// </summary>
    private GameObject hud;
    
    /// <summary>
    /// Set only in networked games; Awake and FixedUpdate read it only when Network.isServer or
    /// Network.isClient is true.
    /// </summary>
    private NetworkLobby lobby;
    /// <summary>
    /// Seconds spent waiting for networked players. Any value of 10 or more ends the wait, and 20
    /// is used to mark the wait as passed.
    /// </summary>
    private float multiplayerTimeOut = 0;
    /// <summary>
    /// Optional GuiManager used for the "waiting other players" message.
    /// </summary>
    private GuiManager gui;
    
    

    /// <summary>
    /// Hides the elimination label, adds the NetworkView that countdown RPCs need, resolves the
    /// player car's AI, and selects mode and lap count before calling Reset.
    /// </summary>
    void Awake()
    {
        if (eliminationLabel != null)
            eliminationLabel.gameObject.SetActiveRecursively(false);
        // doCount sends its RPC through this object's networkView, so the component must exist
        // before the countdown.
        gameObject.AddComponent<NetworkView>();
        aiCars = new List<GameObject>();
        aiCars.Clear();
        p = new ProRacingAI.InputParameters();
        if (carObject != null)
        {
            AI4EdyVehiclePhysics edy = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (edy)
            {
                mainCarAi = edy.GetProRacingAI();
            }
            
        }

        count = -1;

        CheckPoints = new List<CheckPoint>();

        // Single-player default of one lap when the preference is missing.
        LapNumber = PlayerPrefsWrapper.GetInt("LapNumber", 1);

        string Mode = string.Empty;
        // In a networked game a NetworkLobby is expected in the scene; its mode and lap count
        // override the local preferences.
        if (Network.isServer || Network.isClient)
        {
            lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
            Mode = lobby.Mode.ToLower();
            LapNumber = lobby.Lapes;
        }
        else
        {
            Mode = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
        }

        // A string that matches none of these cases leaves mode at its serialized value.
        switch (Mode.ToLower())
        {
            case "lap": mode = RacingSystem.GameMode.Lap; break;
            case "elimination": mode = RacingSystem.GameMode.Elimination; break;
            case "checkpoint": mode = RacingSystem.GameMode.CheckPoint; break;
            case "practice": mode = RacingSystem.GameMode.Practice; break;
            case "multiplayer":
                mode = RacingSystem.GameMode.Multiplayer;
                break;
        }
        Reset();

        AudioClip clip = (AudioClip)Resources.Load("Boost", typeof(AudioClip));
    }

    void OnEnabled()
    {
        // Clears the countdown and finished flag through Reset.
        Reset();
    }

    // Use this for initialization
    void Start()
    {
        // Optional HUD child named "racingHUD"; without it the finish notice is skipped.
        Transform hudTransform = transform.FindChild("racingHUD");
        if (hudTransform != null)
        {
            hud = hudTransform.gameObject;
        }
        GameObject cm = GameObject.Find("CommentaryManager");
        if (cm != null)
        {
            commentaryManager = cm.GetComponent<CommentaryManager>();
        }
        if (carObject)
        {
            carControl = carObject.GetComponent<CarControl>();
            carSound = carObject.GetComponent<CarSound>();
        }

        
        // Fresh four-slot array, replacing any value set in the inspector.
        materialsName = new string[4];

        if(carControl == null) {
            if(Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("Car Control is null");
        }
        else
        {
        }
        
        // Created here, before any racing step can use it, because FixedUpdate fills it only after
        // raceStarted is set by the countdown.
        orderList = new List<float>();
        
        raceFinished = false;


        if (carObject)
        {
            checker = carObject.GetComponent<OutOfRoadChecking>();
        }
        
        // Every CheckPoint in the scene is put in name order with a pairwise exchange sort and
        // String.Compare, so the order is by text. Example: "CP10" sorts before "CP2".
        CheckPoint[] checkPoints = FindObjectsOfType(typeof(CheckPoint)) as CheckPoint[];
        
        for(int i=0; i<checkPoints.Length-1; ++i)
            for(int j=i+1; j<checkPoints.Length; ++j)
            {
                if(String.Compare(checkPoints[i].name, checkPoints[j].name) > 0)
                {
                    CheckPoint temp = checkPoints[i];
                    checkPoints[i] = checkPoints[j];
                    checkPoints[j] = temp;
                }
            }

        for(int i=0; i<checkPoints.Length; ++i)
            CheckPoints.Add( checkPoints[i] );
        
        // AssignRacingLines waits one second, so GetNearestRacingLine returns null until then.
        StartCoroutine( AssignRacingLines() );
        
        StartCoroutine( DoOptimize() );
        
        // Resets the boost counter that OnGameFinished later checks, and marks the race as started
        // in preferences.
        PlayerPrefsWrapper.SetInt("BoostCollected", 0);
        PlayerPrefsWrapper.SetString("RaceStatus", "RaceStarted");
        
        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        
        main = FindObjectOfType(typeof(CarMain)) as CarMain;
        
        // Allows OnGameFinished and ShowMyGameOver to run once in this scene.
        onGameFinishedIsCalled = false;
    }

	/// <summary>
	/// Restarts the countdown clock and stage; raceStarted, raceTime and the fine counters are left
	/// as they are.
	/// </summary>
	public void Reset()
	{
		elapsed = 0;
        count = -1;
        raceFinished = false;
	}

    /// <summary>
    /// Starts a fresh elimination interval of eliminationTime seconds, measured from now.
    /// </summary>
    private void resetElimination()
    {
        _eliminationTime = eliminationTime;
        startElimination = true;
        lastTime = Time.time;
    }

    /// <summary>
    /// In multiplayer only the server broadcasts each step, with AllBuffered so that players who
    /// connect later also receive it; a client's own call sends nothing, so every machine follows
    /// the server's countdown. Offline the handler runs directly.
    /// </summary>
    private void doCount(int count)
    {
        if (NetworkLobby.IsMultiplayer())
        {
            if (Network.isServer)
            {
                networkView.RPC("receiveDoCount", RPCMode.AllBuffered, count);
            }
        }
        else
        {
            receiveDoCount(count);
        }
    }

    /// <summary>
    /// Count 3 freezes every car and disables GUI input, count 0 releases them, and 2 and 1 are
    /// only forwarded to the forwardCountingTo listeners.
    /// </summary>
    [RPC]
    private void receiveDoCount(int count)
    {
        foreach (GameObject go in forwardCountingTo)
        {
            go.SendMessage("Count", count);
        }

        // Countdown reached zero: re-enable AI input, reset stuck timers and the 2 s respawn
        // threshold, zero velocities, and start the race.
        if (count == 0)
        {
            foreach (GameObject go in aiCars)
            {
                AI4EdyVehiclePhysics edy = go.GetComponent<AI4EdyVehiclePhysics>();
                if (edy)
                {
                    edy.applyInput = true;
                    edy.proRacingAI.TimeStuck = 0;
										edy.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2.0f;
	                // Clears any speed gained while input was frozen, so each AI car starts from
	                // rest.
	                go.rigidbody.velocity = Vector3.zero;
                }
            }
            // The player car must carry AI4EdyVehiclePhysics here, since carObject is dereferenced
            // without a null check.
            AI4EdyVehiclePhysics edy1 = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (edy1)
						{
							edy1.proRacingAI.TimeStuck = 0;
							edy1.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2.0f;
						}
						
						// The player's controls are zeroed so no input held during the countdown
						// carries into the start.
						CarControl mainCarControl = carObject.GetComponent<CarControl>();
		        if (mainCarControl)
		        {
		            mainCarControl.motorInput = 0.0f;
		            mainCarControl.steerInput = 0.0f;
		            mainCarControl.gearInput = 0;
		        }
						
						// GUI driving controls are turned back on at the start.
						RelayGUIInput rgi = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
		        if (rgi)
		        {
		            rgi.enableControls = true;
		        }

            // The first elimination interval begins at the start signal, not at scene load.
            resetElimination();

            aiCarsCopyForLeaderboard = new List<GameObject>(aiCars);
            
            // Any entries left from before the start are dropped, so finishing order counts only
            // from the start signal.
            finishedCars.Clear();

            raceStarted = true;

            if (carControl)
            {
                carControl.enabled = true;
            }
            
            // Every AI car is expected to have a CarControl, which is enabled here without a null
            // check.
            foreach (GameObject go in aiCars)
            {
                CarControl carControl1 = go.GetComponent<CarControl>();
                carControl1.enabled = true;
                AI4EdyVehiclePhysics edy = go.GetComponent<AI4EdyVehiclePhysics>();
                if (edy)
                {
                    edy.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
                    edy.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
                    edy.proRacingAI.commonParameters.respawn.respawnOnWrongWay = true;
                }
            }
            if (audio != null)
            {
                audio.clip = racingAudio;
                audio.Play();
            }
        }
        else if (count == 3)
        {
            // Count 3 holds each AI car: input is off, inputs are zeroed, and the stuck-respawn
            // threshold is raised to 10 s, longer than the 3.6 s countdown.
            foreach (GameObject go in aiCars)
            {
                AI4EdyVehiclePhysics edy = go.GetComponent<AI4EdyVehiclePhysics>();
                if (edy)
                {
                    edy.applyInput = false;
                    edy.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 10.0f;
                }
                
                CarControl carControl1 = go.GetComponent<CarControl>();
                if (carControl1)
                {
                    carControl1.motorInput = 0.0f;
                    carControl1.steerInput = 0.0f;
                    carControl1.gearInput = 0;
                }

            }
           
						// The player car gets the same 10 s threshold while it waits on the grid.
						AI4EdyVehiclePhysics edy1 = carObject.GetComponent<AI4EdyVehiclePhysics>();
            if (edy1)
            {
                edy1.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 10.0f;
            }
						
						CarControl carControl = carObject.GetComponent<CarControl>();
						if (carControl)
						{
								carControl.motorInput = 0.0f;
								carControl.steerInput = 0.0f;
								carControl.gearInput = 0;
						}
						
						// GUI driving controls are off until count 0 turns them back on.
						RelayGUIInput rgi = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
		        if (rgi)
		        {
		            rgi.enableControls = false;
		        }
        }
    }
	
    

    /// <summary>
    /// Runs in this order each step: flag animation, networked wait, countdown, elimination timer,
    /// then (once started) road and time tracking, ranking, speed, wrong-way and commentary. An
    /// early return at the wait, before the start, or after the finish skips the steps that follow
    /// it.
    /// </summary>
    void FixedUpdate()
    {
        // A global stop flag halts all race processing, including the countdown.
        if(driveAcademyInterface.stopRacingSystem)
            return;
        // t = clamp(carSpeed × 0.02, 0.5, 3). Example: at 100 km/h t = 2, so the wave clip plays
        // at speed 2 with weight 0.67 and idle gets 0.33. At rest t = 0.5, giving wave weight
        // 0.17.
        if (flagAnimation_wave != null)
        {
            float t = Mathf.Clamp(carSpeed * 0.02f, 0.5f, 3f);
            flagAnimation_wave.weight = t / 3.0f;
            flagAnimation_wave.speed = t;

            flagAnimation_idle.weight = 1.0f - t / 3.0f;
            flagAnimation_idle.speed = 1;
        }

        // Keeps the largest field size so positions keep counting cars that later leave aiCars.
        if (aiCars.Count > maxJointedCars)
            maxJointedCars = aiCars.Count;

        // In networked lap races the lap count is re-read from the lobby every step.
        switch (mode)
        {
            case GameMode.Elimination:

                break;
            case GameMode.Lap:
                {
                    if (Network.isServer || Network.isClient)
                        LapNumber = lobby.Lapes;
                }
                break;
        }

        // Waits up to 10 s for networked players. The message shows 10 minus the whole seconds
        // waited, for example 7 at 3.4 s. All players loaded, or the 10 s running out, ends the
        // wait. Offline the wait ends on the first step. elapsed starts counting on the step after
        // the wait ends.
        if (multiplayerTimeOut < 10.0f)
        {
            if (Network.isServer || Network.isClient)
            {
                if (gui)
                    gui.ShowMessage("waiting other players\n" + (10 - (int)multiplayerTimeOut), 1, Color.blue);
                if (lobby.allPlayersLevelAreLoaded())
                {
                    multiplayerTimeOut = 20;
                }
                else
                {
                    // Until every level is loaded, the rest of the step is skipped, so no
                    // countdown runs.
                    multiplayerTimeOut += Time.deltaTime;
                    return;
                }
            }
            else
            {
                multiplayerTimeOut = 20;
            }

        }
        else
        {
            elapsed += Time.deltaTime;
        }

        // Elimination timer: one second is taken off per full second of Time.time, and the
        // commentary gets a timer event on each tick while 1 to 10 seconds remain.
        if (mode == GameMode.Elimination && raceStarted && !raceFinished)
        {
            float dif = Time.time - lastTime;
            if (dif >= 1.0f)
            {
                _eliminationTime -= 1.0f;
                lastTime = Time.time;
                if (_eliminationTime > 0.0f && _eliminationTime <= 10.0f)
                    if (commentaryManager != null)
                        commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Timer);
            }
            // When the interval runs out, the last car is removed and a new interval starts at
            // once.
            if (_eliminationTime <= 0.0f && startElimination)
            {
                
                eliminateLastCar();
                resetElimination();
            }
            if (!timeLeftLabel.gameObject.active)
            {
                timeLeftLabel.gameObject.SetActiveRecursively(true);
            }
            // The label shows the remaining seconds truncated to a whole number.
            timeLeftLabel.TextKey = Language.Get("Time Left") + " " + (int)_eliminationTime;
        }

        // Countdown stages fire at elapsed 0, above 1.2, above 2.4 and above 3.6 seconds. The
        // count checks make each stage fire once even though this runs every step.
        if (!raceStarted && elapsed <= 4.0f)
        {
            if (count == -1)
            {
                count = 3;
                doCount(3);
            }
            if (elapsed > 1.2f && count == 3)
            {
                count = 2;
                doCount(2);
            }
            if (elapsed > 2.4f && count == 2)
            {
                count = 1;
                doCount(1);
            }
            if (elapsed > 3.6f && count == 1)
            {
                count = 0;
                doCount(0);
            }
        }

        // Before the start signal, nothing below runs.
        if (raceStarted == false)
        {
            return;
        }

        // A player car without OutOfRoadChecking keeps the last isOutOfRoad value.
        if (checker != null)
        {
            isOutOfRoad = checker.isOutOfRoad;
        }
        
        // track out the road times.
        if(isOutOfRoad)
            totalOutOfRoadTime += Time.deltaTime;

        // calculate race time.
        if(Time.timeScale > 0.1f)
            raceTime += Time.deltaTime / Time.timeScale;
        
        // After the finish, ranking and fines freeze while race time keeps running.
        if(raceFinished == true)
            return;

        trackPercentage = checkPointChecker.TotalTrackPercentage;
            
        orderList.Clear();

        // assign order ai cars in list - and gather totalTrackPercentages in list
        for (int i = 0; i < aiCars.Count; ++i)
        {
            // Destroyed opponents are removed in place, and i steps back so the next car is not
            // skipped.
            if (aiCars[i] == null)
            {
                aiCars.RemoveAt(i);
                i--;
            }
            else
            {  
                AI4EdyVehiclePhysics physics = aiCars[i].GetComponent<AI4EdyVehiclePhysics>();
                ProRacingAI pr = physics.GetProRacingAI();
                CheckPointChecker checker = aiCars[i].GetComponent<CheckPointChecker>(); 
                // Every AI car is expected to have a CheckPointChecker.
                orderList.Add( checker.TotalTrackPercentage);
            }    
        }
        
        // add main car total percentage to list
        float ourPercentage = checkPointChecker.TotalTrackPercentage;
        // The player's own percentage joins the list, so the list has aiCars.Count + 1 entries.
        orderList.Add(checkPointChecker.TotalTrackPercentage);
        
        // sort the list
        orderList.Sort();
        
        
        // assign order ( max value has order 1 - whitch is the first )
        for( int i=0; i<orderList.Count; ++i)
        {
            // if it is our car
            if( orderList[i] == ourPercentage)
            {  
                // The list is ascending, so a larger index means further ahead. Example: with 3 AI
                // cars and maxJointedCars 4, the player at index 0 gets order 4 and at index 3
                // gets order 1. In multiplayer the count excludes the player, so the same lead
                // gives 3 - 3 = 0.
                order = maxJointedCars - i;
                if (NetworkLobby.IsMultiplayer())
                {
                    order = aiCars.Count - i;
                }
                // A car already in finishedCars keeps the order it had when it finished.
                if (!IsPlayerFinish(checkPointChecker.gameObject))
                {
                    checkPointChecker.order = order;
                }
                // Eliminated cars are subtracted. Example: maxJointedCars 6 with 2 eliminated
                // leaves 4 entries, so a leader at index 3 gets 6 - 3 - 2 = 1.
                if(mode == RacingSystem.GameMode.Elimination)
                {
                    order -= GetFinishedCarCount();
                    checkPointChecker.order -= GetFinishedCarCount();
                }
            } 
            else
            {   // assign order for ai cars based on sorted list.
                // The first AI car whose percentage equals this list entry takes the position.
                foreach (GameObject go in aiCars)
                {
                    CheckPointChecker checker = go.GetComponent<CheckPointChecker>();
                    if (checker.TotalTrackPercentage == orderList[i])
                    {
                        if (!IsPlayerFinish(checker.gameObject))
                        {
                            checker.order = maxJointedCars - i;
                        }
                        if (mode == RacingSystem.GameMode.Elimination)
                        {
                            checker.order -= GetFinishedCarCount();
                        }
                        break;
                    }
                }
            }
        }

        // calculate speed
        float speed = new Vector2(Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.forward), Vector3.Dot(carObject.rigidbody.velocity, carObject.transform.right)).magnitude;
        // Speed uses only the velocity parts along the car's forward and right axes, ignoring
        // vertical motion, converted from m/s to km/h by 3.6 and multiplied by timeScale. Example:
        // 25 m/s at scale 1 gives 90.
        carSpeed = speed * 3.6f * Time.timeScale;
		if(carSpeed > maxCarSpeed) {
				maxCarSpeed = carSpeed;
		}
		
		
		// Any forward progress clears the wrong-way counter.
		if(trackPercentage > oldTrackPercentage) {
				wrongWayTime = 0.0f;
		} else
		if(trackPercentage < oldTrackPercentage) {
				wrongWayTime += 1.0f;
		}
		
		bool old = isInWrongWay;
		
        isInWrongWay = (wrongWayTime > 5.0f);
		// A fine is counted and saved only when the state turns on, not for every step spent going
		// the wrong way.
		if(old == false && isInWrongWay == true) {
		        wrongWayFinesNumber++;
		        PlayerPrefsWrapper.SetInt("wrongwayCount", wrongWayFinesNumber);
		}
		
		oldTrackPercentage = trackPercentage;
		
        // Commentary for 25, 50, 75 and 95 percent is requested on every step while
        // trackPercentage stays inside its one-point band. The 95–96 band uses the Distance99
        // event.
        if (commentaryManager != null)
        {
            if (trackPercentage >= 25 && trackPercentage <= 26)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance25);
            }
            else if (trackPercentage >= 50 && trackPercentage <= 51)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance50);
            }
            else if (trackPercentage >= 75 && trackPercentage <= 76)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance75);
            }
            else if (trackPercentage >= 95 && trackPercentage <= 96)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Distance99);
            }
        }
    }
    
    /// <summary>
    /// Adds one out-of-road fine and saves the running count to preferences.
    /// </summary>
    private void OnCarOutTheRoad()
    {
        outOfRoadFinesNumber++;
        PlayerPrefsWrapper.SetInt("outOfTrackCount", outOfRoadFinesNumber);
    }

    /// <summary>
    /// Ends the player's race through the elimination path. If nothing has finished yet, one null
    /// slot is made for each AI car plus one for the player, then the player car is eliminated. It
    /// does nothing once OnGameFinished has run.
    /// </summary>
    public void ShowMyGameOver()
    {
        if (onGameFinishedIsCalled)
            return;
        PlayerPrefsWrapper.SetString("played_completely", "true");
        if (finishedCars.Count == 0)
        {
            finishedCars.Clear();
            foreach (GameObject go in aiCars)
            {
                finishedCars.Add(null);
            }
            finishedCars.Add(null); // for main car
        }
        Eliminate(carObject);
    }
    bool onGameFinishedIsCalled = false;
    /// <summary>
    /// Runs once. When a drive-academy level manager exists it only logs. Otherwise, when the
    /// player has a CarControl, it freezes the field and records results. In every case it saves
    /// preferences and notifies the HUD.
    /// </summary>
    public void OnGameFinished()
    {
        if (onGameFinishedIsCalled)
            return;

        onGameFinishedIsCalled = true;
        if(Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("OnGameFinished sart");
        if (commentaryManager != null)
        {
            commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.AfterCrossing);
        }
        
        if(levelDAManager.currentLevelMan)
        {
            if(Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("OnGameFinished Drive academy");
				}
        else
				if(carControl != null)
				{
						// Deactivates every object listed in disableAtFinish, with its children.
						foreach (GameObject go in disableAtFinish)
						{
								go.SetActiveRecursively(false);
						}
						
            raceFinished = true;
            PlayerPrefsWrapper.SetString("RaceStatus", "RaceFinished");
            
            // order becomes the player's zero-based slot in finishedCars; if the player is not
            // listed, the last ranking value stays.
            for( int i = 0; i < finishedCars.Count; ++i)
            {
                if (finishedCars[i] == null)
                    continue;
            	if(finishedCars[i].obj == carObject)
            	{
            		order = i;
            		break;
            	}
            }
            
            // Offline only: AI cars are sorted by ascending checker order and told to add
            // themselves to the finish list in that order, then every car is braked with input
            // off.
            if (!Network.isClient && !Network.isServer)
            {
                aiCars.Sort(delegate(GameObject go1, GameObject go2)
                {
                    CheckPointChecker cp1 = go1.GetComponent<CheckPointChecker>();
                    CheckPointChecker cp2 = go2.GetComponent<CheckPointChecker>();

                    return cp1.order.CompareTo(cp2.order);
                });

                for (int i = 0; i < aiCars.Count; ++i)
                {
                    GameObject go = aiCars[i];
                    go.SendMessage("AddToFinishList", SendMessageOptions.DontRequireReceiver);
                    AI4EdyVehiclePhysics edy = go.GetComponent<AI4EdyVehiclePhysics>();
                    edy.applyInput = false;
                    CarControl carControl1 = go.GetComponent<CarControl>();
                    if (carControl1)
                    {
                        carControl1.motorInput = 0.0f;
                        carControl1.steerInput = 0.0f;
                        carControl1.gearInput = 0;
                        carControl1.brakeInput = 1.0f;
                    }
                }
                // Cars already finished are also stopped; each listed obj is expected to have
                // AI4EdyVehiclePhysics.
                foreach (PlayerInfo info in finishedCars)
                {
                    if (info == null)
                        continue;
                    AI4EdyVehiclePhysics edy = info.obj.GetComponent<AI4EdyVehiclePhysics>();
                    edy.applyInput = false;
                    CarControl carControl1 = info.obj.GetComponent<CarControl>();
                    if (carControl1)
                    {
                        carControl1.motorInput = 0.0f;
                        carControl1.steerInput = 0.0f;
                        carControl1.gearInput = 0;
                        carControl1.brakeInput = 1.0f;
                    }
                }
            }
                		
            // Final values are snapshots. The speed-fine and crash counts come from the player
            // car's CarSpeedFines and CheckPointChecker components, which must exist.
            finalOrder = order;
            finalTime = raceTime;
            finalWrongWayCount = wrongWayFinesNumber;
            finalOutOfTrackCount = outOfRoadFinesNumber;
            finalSpeedFinesCount = carObject.GetComponent<CarSpeedFines>().fines.Count;
            finalCrashCount = carObject.GetComponent<CheckPointChecker>().crashCount;

            PlayerPrefsWrapper.SetInt("wrongwayCount", finalWrongWayCount);
            PlayerPrefsWrapper.SetInt("speedFinesCount", finalSpeedFinesCount);
            PlayerPrefsWrapper.SetInt("outOfTrackCount", finalOutOfTrackCount);
            PlayerPrefsWrapper.SetInt("crashFinesCount", finalCrashCount);
            PlayerPrefsWrapper.SetString("played_completely", "true");

            // Elimination scores the truncated track percentage. Other modes score (ranked cars −
            // order + 1) × 3600 / seconds. Example: 4 ranked cars, order 0 and 120 s give 5 × 30 =
            // 150.
            if (mode == GameMode.Elimination)
                finalScore = ((int)checkPointChecker.TotalTrackPercentage);
            else
                finalScore = (int)((orderList.Count - order + 1) * (3600 / finalTime));

            // Penalties are summed and then truncated. Example: 2 off-road, 1 wrong-way and 1
            // crash give 0.3 + 0.35 + 0.5 = 1.15, so 1 point is taken off.
            finalScore -= (int)(finalOutOfTrackCount * 0.15f + finalWrongWayCount * 0.35f + finalCrashCount * 0.5f);

            PlayerPrefsWrapper.SetInt("FinalRaceScore", finalScore);

            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("OnGameFinished middle");

            // The A61 flag is set only when the counter zeroed in Start is still 0 at the finish.
            int _boostCollected = PlayerPrefsWrapper.GetInt("BoostCollected", 0); // Check if 'collect10boosts' activated
            if (_boostCollected == 0)
                PlayerPrefsWrapper.SetInt("A61", 1); // collect10boosts

            // Adds the configured lap count to the stored total whatever the mode.
            int _totalGameLaps = PlayerPrefsWrapper.GetInt("TotalGameLaps", 0); // total number of laps
            _totalGameLaps += LapNumber;
            PlayerPrefsWrapper.SetInt("TotalGameLaps", _totalGameLaps);
            // S7 is read from preferences, increased by the lap count and passed to
            // StatisticsManager.
            int _S7 = PlayerPrefsWrapper.GetInt("S7", 0);
            _S7 += LapNumber;
            StatisticsManager.Instance.UpdateStatistic("S7", _S7);
            // Once the lap total reaches 50, a positive value from AchievementCompleted is added
            // to TotalXP.
            if (_totalGameLaps >= 50)
            {
                int completedBP = AchievementsManager.Instance.AchievementCompleted("A28"); // getXP50laps
                if (completedBP > 0) // if unlocked
                {
                    int XP = PlayerPrefsWrapper.GetInt("TotalXP", 0);
                    int TotalXP = completedBP + XP;
                    PlayerPrefsWrapper.SetInt("TotalXP", TotalXP);
                }
            }


            // A18 needs a race with no speed, off-road or wrong-way fines; the next three flags
            // each need one of those counts to be zero.
            if (finalSpeedFinesCount == 0 && finalOutOfTrackCount == 0 &&  finalWrongWayCount == 0)
                PlayerPrefsWrapper.SetInt("A18", 1);                

            if(finalOutOfTrackCount == 0)
                PlayerPrefsWrapper.SetInt("A30", 1); // driveOffRoad

            if(finalSpeedFinesCount == 0)
                PlayerPrefsWrapper.SetInt("A31", 1); // driveOveSpeedCount 

			if(finalWrongWayCount == 0)
                PlayerPrefsWrapper.SetInt("A33", 1); // wrongWayCount
			
            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("OnGameFinished sart StatisticsManager");
			
            // Each statistic is the stored value plus this race's count.
            int _S16 = PlayerPrefsWrapper.GetInt("S16", 0);//statistics
			StatisticsManager.Instance.UpdateStatistic("S16", _S16+finalOutOfTrackCount);
            
            int _S17 = PlayerPrefsWrapper.GetInt("S17", 0);//statistics
			StatisticsManager.Instance.UpdateStatistic("S17", _S17+finalWrongWayCount);
            
            int _S18 = PlayerPrefsWrapper.GetInt("S18", 0);//statistics
			StatisticsManager.Instance.UpdateStatistic("S18", _S18+finalCrashCount);
            
            // Peak speed is reported truncated to whole km/h.
            StatisticsManager.Instance.UpdateStatistic("S3", (int)maxCarSpeed);//statistics
            
            
            // finalOrder 0 is first place; the stored win count rises, and the A9 flag is set from
            // 5 wins on.
            if (mode == GameMode.Multiplayer
                && this.finalOrder == 0)
            {
                int count = PlayerPrefsWrapper.GetInt("MultiplayerWinCount", 0);
                count++;
                PlayerPrefsWrapper.SetInt("MultiplayerWinCount", count);
                if (count >= 5)
                {
                    PlayerPrefsWrapper.SetInt("A9", 1);//first online race win
                }
            }
          
		        // Stops race audio, turns off GUI controls and cuts the player car's AI input; the
		        // car must have AI4EdyVehiclePhysics.
		        if(audio)
		            audio.Stop();
		        
		        RelayGUIInput rgi = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
		        if (rgi)
		        {
		            rgi.enableControls = false;
		        }

   				AI4EdyVehiclePhysics ai = carObject.GetComponent<AI4EdyVehiclePhysics>();
   				ai.applyInput = false;
            
            // S4 gets the count of completed achievements after this race's updates.
            StatisticsManager.Instance.UpdateStatistic("S4", AchievementsManager.Instance.AchievementCompletedCount());//statistics
            
            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("OnGameFinished end StatisticsManager");

		}
		
		// Saved on every path, including the drive-academy path.
		PlayerPrefsWrapper.Save();
		
        // The HUD is told the race is over only when the "racingHUD" child exists.
        if (hud != null)
        {
            hud.SendMessage("RaceIsFinished");
        }
    }
    
    /// <summary>
    /// Records a career win or loss. Lap, checkpoint and elimination all count a win when
    /// finalOrder is at most the stored required position. Any other game type counts as a loss,
    /// and outside career mode nothing is recorded apart from the save.
    /// </summary>
    private void CheckForRaceCompletion()
    {
        // Only career mode tracks wins and losses. In all three game types, a win means finishing
        // at or better than the required position.
        if (PlayerPrefsWrapper.GetString("selected_gameMode").ToLower() == "career")
        {
            // Division, heat and type are copied to the completed-career keys on a win.
            string divType = PlayerPrefsWrapper.GetString("CurrentCareerDivType");
            string heatType = PlayerPrefsWrapper.GetString("CurrentCareerHeatType");
            string gameType = PlayerPrefsWrapper.GetString("selected_gameType");
            int requiredPosition = PlayerPrefsWrapper.GetInt("CurrentCareerRequiredPosition");
            int requiredTime = PlayerPrefsWrapper.GetInt("CurrentCareerRequiredTime");
            int points = PlayerPrefsWrapper.GetInt("CurrentCareerPoints");

            bool wasBetter = false;
            if (gameType.ToLower() == "lap")
            {
                if (finalOrder <= requiredPosition)
                    wasBetter = true;
            }
            else if (gameType.ToLower() == "checkpoint")
            {
                if (finalOrder <= requiredPosition)
                    wasBetter = true;
            }
            else if (gameType.ToLower() == "elimination")
            {
                if (finalOrder <= requiredPosition)
                {
                    wasBetter = true;
                    // An elimination win also shows a localized congratulation with the player
                    // car's name.
                    if (eliminationLabel != null)
                    {
                        eliminationLabel.gameObject.SetActiveRecursively(true);
                        eliminationLabel.TextKey = Language.Get("Congratulations") + " " + Language.Get(carObject.name) + " " + Language.Get("You WON");
                    }
                }
            }

            if (wasBetter)
            {
                PlayerPrefsWrapper.SetString("CompletedCareerDivType", divType);
                PlayerPrefsWrapper.SetString("CompletedCareerHeatType", heatType);
                PlayerPrefsWrapper.SetString("CompletedCareerGameType", gameType);

                // A0 is set on any career win.
                PlayerPrefsWrapper.SetInt("A0", 1);
                    
                // Stored career win count; A16 is set from 5 wins on.
                int count = PlayerPrefsWrapper.GetInt("WonRace", 0);
                count++;
                PlayerPrefsWrapper.SetInt("WonRace", count);
                if (count >= 5)
                {
                    PlayerPrefsWrapper.SetInt("A16", 1); // win5races;
                }
            }
            else
            {
                // Stored career loss count; A15 is set from 5 losses on.
                int count = PlayerPrefsWrapper.GetInt("LostRace", 0);
                count++;
                PlayerPrefsWrapper.SetInt("LostRace", count);
                if (count >= 5)
                {
                    PlayerPrefsWrapper.SetInt("A15", 1); // lose5races;
                }
            }
        }
        // Saved even when the mode is not career.
        PlayerPrefsWrapper.Save();
        
    }
    
    /// <summary>
    /// A networked game disconnects first, then loads the scene named in exitLevelName.
    /// </summary>
    private void Exit()
    {
        if (Network.isServer || Network.isClient)
        {
            Network.Disconnect();
        }
        Application.LoadLevel(exitLevelName);
    }

    /// <summary>
    /// One second after Start, finds the three racing lines by exact object name, derives
    /// carLength, builds the nearest-node lookups, and puts each AI car on the line that matches
    /// its spawn point. A "RacingLine" object must exist, because its trackLength is divided by.
    /// </summary>
    IEnumerator AssignRacingLines()
    {
        yield return new WaitForSeconds(1);

        RacingLine[] lines = FindObjectsOfType(typeof(RacingLine)) as RacingLine[];

        racingLines = new RacingLine[3];
        
        RacingLine line = null;
        RacingLine line2 = null;
        RacingLine line3 = null;
        foreach (RacingLine l in lines)
        {
            if (l.name == "RacingLine")
            {
                line = l;
                racingLines[0] = l;
            }
            else if (l.name == "RacingLine2")
            {
                line2 = l;
                racingLines[1] = l;
            }
            if (l.name == "RacingLine3")
            {
                line3 = l;
                racingLines[2] = l;
            }
        }

        // Example: a trackLength of 4000 gives carLength 200 / 4000 = 0.05.
        carLength = 200.0f / line.trackLength;
        
        // Built in the same slot order as racingLines, which GetNearestRacingLine relies on.
        racingInfo = new RacingLineInformation[3];
        racingInfo[0] = new RacingLineInformation(line, 1.0f);
        racingInfo[1] = new RacingLineInformation(line2, 1.0f);
        racingInfo[2] = new RacingLineInformation(line3, 1.0f);

        int lineIndex = 0;

        GameObject spawnPoint = GameObject.Find("spawnPoints");

        // Each AI car's ProRacingAI is initialized with its rigidbody. Left spawns take
        // RacingLine2, Center takes RacingLine and Right takes RacingLine3; a car without
        // MySpawnPointIs stays on line index 0.
        for (int i = 0; i < aiCars.Count; ++i)
        {
            AI4EdyVehiclePhysics edy = aiCars[i].GetComponent<AI4EdyVehiclePhysics>();
            edy.proRacingAI.Init(aiCars[i].rigidbody);
            lineIndex = 0;
            MySpawnPointIs mySpawn = aiCars[i].GetComponent<MySpawnPointIs>();
            if (mySpawn != null)
            {
                OtherCarSpawner.LineType type = mySpawn.spawn.GetComponent<OtherCarSpawner>().spawnAtLine;
                switch (type)
                {
                    case OtherCarSpawner.LineType.Left:
                        lineIndex = edy.proRacingAI.IndexOfRacingLine(line2);
                        break;
                    case OtherCarSpawner.LineType.Center:
                        lineIndex = edy.proRacingAI.IndexOfRacingLine(line);
                        break;
                    case OtherCarSpawner.LineType.Right:
                        lineIndex = edy.proRacingAI.IndexOfRacingLine(line3);
                        break;
                }
            }
            edy.proRacingAI.currentRacingLine = lineIndex;
        }
    }
    
    /// <summary>
    /// Called with a car's checker when that car completes a lap; lap 0 is ignored. Lap mode gives
    /// the player banners and commentary, and elimination mode removes a car the first time any car
    /// reaches a new lap.
    /// </summary>
    public void CarFinishedLap(CheckPointChecker checker) {
        if (checker.lap == 0)
            return;

        // Example: with LapNumber 3, the final-lap banner is sent for 2 s when the player's lap
        // count reaches 2.
        if (mode == GameMode.Lap && checker.gameObject == carObject && LapNumber > 1 && checker.lap == (LapNumber - 1))
        {
            foreach (GameObject go in forwardCountingTo)
            {
                go.SendMessage("ShowFinalLap", 2.0f);
            }
        }
        // Lap commentary plays while the player still has laps to go.
        if (mode == GameMode.Lap && checker.gameObject == carObject && checker.lap < LapNumber)
        {
            if (commentaryManager != null)
            {
                commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.Lap);
            }
        }

        if (mode != GameMode.Elimination)
                return;

        // Example: the leader reaching lap 2 sets maxLapReached to 2 and removes a car; other cars
        // reporting lap 2 then return here.
        if(checker.lap <= maxLapReached)
            return;
            
        maxLapReached = checker.lap;
			
        // in gameType "elimination" need to handle car elimination
        if(mode == GameMode.Elimination) {

            eliminateLastCar();
        }
    }
    
    /// <summary>
    /// Ranks the player and every remaining AI car by descending total track percentage, then
    /// eliminates the last one not already finished. If that leaves a single car, it is eliminated
    /// too. Example: A at 60% and B at 40% gives B eliminated, then A, so the final two finish
    /// together.
    /// </summary>
    private void eliminateLastCar()
    {
        if (temp == null)
            temp = new List<CheckPointChecker>();
        temp.Clear();
        foreach (GameObject go in aiCars)
        {
            temp.Add(go.GetComponent<CheckPointChecker>());
        }

        // The player stays in the ranking even after being eliminated, which is why finished cars
        // are skipped below.
        temp.Add(carObject.GetComponent<CheckPointChecker>());

        // sort cars
        for (int i = 0; i < temp.Count - 1; ++i)
            for (int j = i + 1; j < temp.Count; ++j)
            {
                if (temp[i].TotalTrackPercentage < temp[j].TotalTrackPercentage)
                {
                    CheckPointChecker temp0 = temp[i];
                    temp[i] = temp[j];
                    temp[j] = temp0;
                }
            }
        // When nothing has finished yet, one null slot is made per ranked car.
        if (finishedCars.Count == 0)
        {
            foreach (CheckPointChecker go in temp)
            {
                finishedCars.Add(null);
            }
        }

        // The skip loop stops at index 0 without testing it, so the leading car can still be
        // picked.
        int lastCarIndex = temp.Count - 1;
        
        // skipping all finished cars
        for(; lastCarIndex>0 && IsPlayerFinish(temp[lastCarIndex].gameObject); lastCarIndex--)
        {
            
        }
        
        if(lastCarIndex >= 0)
        {   
            Eliminate(temp[lastCarIndex].gameObject);
            temp.RemoveAt(lastCarIndex);
        }
        
        // The second elimination runs only when the removed car was not at index 0.
        if (temp.Count == 1 && lastCarIndex != 0)
        {
            Eliminate(temp[0].gameObject);
        }
    }
    
    /// <summary>
    /// Makes a car invisible and untouchable without deactivating it: renderers, colliders, gravity
    /// and the UI labels and textures in its children are disabled.
    /// </summary>
    public void HideCar(GameObject car)
    {
        Renderer[] renderers = car.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            r.enabled = false;
        }
        Collider[] colliders = car.GetComponentsInChildren<Collider>();
        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }
        car.rigidbody.useGravity = false;

        UILabelDynamic[] labels = car.GetComponentsInChildren<UILabelDynamic>();
        foreach (UILabelDynamic l in labels)
        {
            l.enabled = false;
        }

        UITextureDynamic[] textures = car.GetComponentsInChildren<UITextureDynamic>();
        foreach (UITextureDynamic t in textures)
        {
            t.enabled = false;
        }
    }
    /// <summary>
    /// Needs an "InfoBoard" child with an InfoBoard component, whose driver label replaces the
    /// object name. The player keeps visibility and gets a win or loss message from order; an AI
    /// car is hidden, removed from aiCars and stopped. Every car then gets AddToFinishListFromLast,
    /// sent without DontRequireReceiver.
    /// </summary>
    public void Eliminate(GameObject car)
    {
        string driverName = car.name;
        InfoBoard ib = car.transform.FindChild("InfoBoard").GetComponent<InfoBoard>();
        if (ib != null)
        {
            driverName = ib.driverLabel.TextKey;
        }
        if (car != carObject)
        {
            HideCar(car);
        }
        CheckPointChecker temp = car.GetComponent<CheckPointChecker>();
        if (car == carObject)
        {
            // A non-zero order means a loss. Order 0 means a win, except in checkpoint mode.
            if (order != 0)
            {
                eliminationLabel.TextKey = Language.Get("You were eliminated");
            }
            else if (mode == GameMode.CheckPoint)
            {
                eliminationLabel.TextKey = Language.Get("You were eliminated");
            }
            else
            {
                eliminationLabel.TextKey = Language.Get("You WON");
            }
            
            eliminationLabel.gameObject.SetActiveRecursively(true);
            
            timeLeftLabel.gameObject.SetActiveRecursively(false);
        }
        else
        {
            // An AI car's elimination is announced only when its checker order is above 0.
            if (eliminationLabel != null && temp.order > 0)
            {
                eliminationLabel.gameObject.SetActiveRecursively(true);
                eliminationLabel.TextKey = Language.Get(driverName) + " " + Language.Get("was eliminated");
            }
            aiCars.Remove(car);
            car.GetComponent<AI4EdyVehiclePhysics>().applyInput = false;
        }
        car.SendMessage("AddToFinishListFromLast");
    }

    /// <summary>
    /// Returns the racing line whose nearest node is closest to pos, keeping the earlier line on a
    /// tie; before AssignRacingLines has run it returns null.
    /// </summary>
    public RacingLine GetNearestRacingLine(Vector3 pos)
    {
        if (racingInfo == null)
            return null;
        
        int index = -1;
        float dist = float.PositiveInfinity;
        for (int i = 0; i < racingInfo.Length; i++)
        {
            float curdist;
            int curnode = racingInfo[i].nodeTree.FindNearest(pos, out curdist);
            if(curdist < dist)
            {
                dist = curdist;
                index = i;
            }
        }

        return racingLines[index];
    }

    /// <summary>
    /// Turns the listed behaviours on or off for every remaining AI car and the player car; a car
    /// missing a component is passed over.
    /// </summary>
    private void EnableBehaviors(bool state)
    {
        // Works on a copy, so adding the player car does not change aiCars.
        List<GameObject> runningCars = new List<GameObject>(aiCars);
        runningCars.Add(carObject);
        for (int i = 0; i < runningCars.Count; ++i)
        {
            GameObject current = runningCars[i];
            CarVisuals cv = current.GetComponent<CarVisuals>();
            if (cv)
            {
                cv.enabled = state;
            }
            CarCameras cc = current.GetComponent<CarCameras>();
            if (cc)
            {
                cc.enabled = state;
            }
            CarSound_p cp = current.GetComponent<CarSound_p>();
            if (cp)
            {
                cp.enabled = state;
            }
            CarSound cs = current.GetComponent<CarSound>();
            if (cs)
            {
                cs.enabled = state;
            }
            BrakeLight bl = current.GetComponent<BrakeLight>();
            if (bl)
            {
                bl.enabled = state;
            }
            NetworkView nv = current.GetComponent<NetworkView>();
            if (nv)
            {
                nv.enabled = state;
            }
            AttachSpeedo as1 = current.GetComponent<AttachSpeedo>();
            if (as1)
            {
                as1.enabled = state;
            }
            OutOfRoadChecking orc = current.GetComponent<OutOfRoadChecking>();
            if (orc)
            {
                orc.enabled = state;
            }
            BlockPlayer  bp = current.GetComponent<BlockPlayer>();
            if (bp)
            {
                bp.enabled = state;
            }
            CarsAvoid ca = current.GetComponent<CarsAvoid>();
            if (ca)
            {
                ca.enabled = state;
            }
            KeepCarAroundMainPlayer kca = current.GetComponent<KeepCarAroundMainPlayer>();
            if (kca)
            {
                kca.enabled = state;
            }
            CarSpeedFines csf = current.GetComponent<CarSpeedFines>();
            if (csf)
            {
                csf.enabled = state;
            }
            NearestRacingLineCalculation nrlc = current.GetComponent<NearestRacingLineCalculation>();
            if (nrlc)
            {
                nrlc.enabled = state;
            }
            ForwardOnCollision foc = current.GetComponent<ForwardOnCollision>();
            if (foc)
            {
                foc.enabled = state;
            }
            CarAntiRoll antiRoll = current.GetComponent<CarAntiRoll>();
            if (antiRoll)
            {
                antiRoll.enabled = state;
            }
            PreventCarSpawnWhenIdle pcsfi = current.GetComponent<PreventCarSpawnWhenIdle>();
            if (pcsfi)
            {
                pcsfi.enabled = state;
            }
            ApplyBoost ab = current.GetComponent<ApplyBoost>();
            if (ab)
            {
                ab.enabled = state;
            }
            NetWorkPlayer nwp = current.GetComponent<NetWorkPlayer>();
            if (nwp)
            {
                nwp.enabled = state;
            }
            MySpawnPointIs msp1 = current.GetComponent<MySpawnPointIs>();
            if (msp1)
            {
                msp1.enabled = state;
            }
            CheckPointChecker cpc = current.GetComponent<CheckPointChecker>();

            if(Mathf.Abs(checkPointChecker.TrackPercentage - cpc.TrackPercentage) < carLength * 10)
                continue;

        }
    }
    
    /// <summary>
    /// The new state is the opposite of the player's CarVisuals state. The first child of the
    /// object named "optimizeButton" is shown when behaviours are turned on, and both objects must
    /// exist.
    /// </summary>
    private void ToggleOptimize()
    {
        bool state = !(carObject.GetComponent<CarVisuals>().enabled);
        GameObject.Find("optimizeButton").transform.GetChild(0).gameObject.active = state;

        EnableBehaviors(state);
    }

    IEnumerator DoOptimize()
    {
        yield break;
    }
}
