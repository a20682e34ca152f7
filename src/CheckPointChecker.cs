/*
 * Tracks one car's race progress, finish and results. Update turns the AI's track fraction into a
 * percentage measured from the first checkpoint and counts laps when the car wraps across it. When
 * the total reaches 100, Update stops the car and calls AddToFinishList. PassCheckPoint, called by
 * CheckPoint triggers, enforces checkpoint order, moves the highlighted mark for the player's car
 * and adds time bonuses. Finishing puts the car in the racing system's finishedCars list, whose
 * index is its order; setOrder syncs that order over the network, and UpdateResultMenu passes the
 * car to the result screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckPointChecker : MonoBehaviour
{
    GuiManager gui;
    RacingSystem system;
    CheckpointMode cpMode;
    CarMain carMain;


    AI4EdyVehiclePhysics ai;

    /// <summary>
    /// Every accepted checkpoint pass, in order. Its count decides HasPassedAllCheckpoints.
    /// </summary>
    List<CheckPoint> passed;
    /// <summary>
    /// Whole-race progress, 0 to 100, averaged over LapNumber laps.
    /// </summary>
    public float TotalTrackPercentage = 0f;
    public float TrackPercentage = 0f;
    float oldTrackPercentage = 0f;
    /// <summary>
    /// Starts at -1 in Awake and changes by one on each crossing of the first checkpoint.
    /// </summary>
    public int lap = 0;
    public bool firstcheckisPassed = false;

    CheckPoint nextCheckPoint;
    CheckPoint lastCheckPoint;
    /// <summary>
    /// Time.time of the last PassCheckPoint call; CheckPoint reads it to drop passes within 0.3 s.
    /// </summary>
    public float lastPassedTime = 0;
    public float lastTime = 0;
    public string selectedGameType;

    /// <summary>
    /// This car's index in system.finishedCars, which is its finishing place counted from 0.
    /// </summary>
    public int order;

    public int LicenseValid;
    public int LicenseInvalid;
    public int blackPoints;
    public int totalFines;
    public int crashCount;
    private int groundLayer;
    GameObject sparkModel;
    public bool sparkOnCollision = true;
    public string sparkFile = "sparksParticles";

    /// <summary>
    /// Reset from cpMode.DefaultTime in Start and raised by checkpoint bonuses; nothing here lowers
    /// it.
    /// </summary>
    public float timeLeftToReachNextCheckpoint = 60.0f;
    public string playerName = string.Empty;
    
    void Awake()
    {
        passed = new List<CheckPoint>();
        // The -1 values mean no reading yet, so Update counts no lap until oldTrackPercentage
        // holds a real value.
        lap = -1;
        firstcheckisPassed = false;
        oldTrackPercentage = -1;
        TrackPercentage = -1;
        TotalTrackPercentage = 0f;
    }

    void Start()
    {
        if (system == null)
        {
            system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        }
        gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        ai = GetComponent<AI4EdyVehiclePhysics>();
        // Requires a MAIN object with CarMain, and at 554 a CheckpointMode in the scene.
        carMain = GameObject.Find("MAIN").GetComponent<CarMain>();
        selectedGameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");

        if (cpMode == null)
        {
            cpMode = FindObjectOfType(typeof(CheckpointMode)) as CheckpointMode;
        }

        timeLeftToReachNextCheckpoint = cpMode.DefaultTime;
        groundLayer = LayerMask.NameToLayer("Ground");
        sparkModel = (GameObject)Resources.Load(sparkFile, typeof(GameObject));
    }

    void Update()
    {     
        // Nothing is tracked until checkpoints exist, a lap count is set and the AI reports a
        // track fraction.
        if (system == null || system.CheckPoints.Count == 0)
        {
            return;
        }
        if (system.LapNumber == 0)
        {
            return;
        }
        float trackPercentage = 0;

        if (ai.proRacingAI.trackPercentage == -1)
            return;
        if (ai.proRacingAI.trackPercentage == -1)
            return;
        // Shifts the AI fraction so that the first checkpoint is 0, and wraps a negative result by
        // adding 1. For example, a car at 0.10 with the first checkpoint at 0.95 gives -0.85 + 1 =
        // 0.15.
        trackPercentage = ai.proRacingAI.trackPercentage - system.CheckPoints[0].trackPercentage;

        if (trackPercentage < 0)
        {
            trackPercentage = trackPercentage + 1;
        }

        if (trackPercentage < 0)
        {
            if (Manager.Instance != null && !Manager.Instance.Release)
            {
                Debug.Log("Strange this happen at respawn car");
            }
            return;
        }

        TrackPercentage = trackPercentage * 100;
        
        float oldTrack = oldTrackPercentage;
        float newTrack = TrackPercentage;

        float percentageDiff = 0f;
  
        if (oldTrackPercentage != -1)
        {
            // A jump from above 80 to below 20 is a forward crossing of the first checkpoint and
            // counts a lap; the opposite jump, driving backwards over it, takes the lap back.
            if (oldTrackPercentage > 80 && TrackPercentage < 20) 
            {
                lap = lap + 1;
                system.CarFinishedLap(this);
            }
            if (oldTrackPercentage < 20 && TrackPercentage > 80)
            {
                lap = lap - 1;
            }
        }
        oldTrackPercentage = TrackPercentage;

        // Example: with LapNumber 3, lap 1 and TrackPercentage 50 give (50 + 100) / 3 = 50; the
        // total reaches 100 once lap is 3.
        float lapPercentage = lap * 100;
        TotalTrackPercentage = (TrackPercentage + lapPercentage) / system.LapNumber;

        // While levelDAManager.currentLevelMan is set, no finish is detected here.
        if (levelDAManager.currentLevelMan)
        {
        }
		else if (TotalTrackPercentage >= 100)
        {
            if (Manager.Instance != null && !Manager.Instance.Release)
            {
                Debug.Log("game is finished");
            }
            // Finishing stops AI input and zeroes the throttle; for the player's checker it also
            // disables the GUI controls.
            ai.applyInput = false;
            ai.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 100;
            CarControl control = GetComponent<CarControl>();
            if (control)
            {
                control.motorInput = 0f;
            }
            if(this == system.checkPointChecker)
            {
                RelayGUIInput rgui = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
                if (rgui)
                {
                    rgui.enableControls = false;
                }
            }

            this.enabled = false;
            // Requires a child named cone; its first material turns black to mark the car as
            // finished.
            GameObject cone = transform.FindChild("cone").gameObject;
            MeshRenderer mr = cone.GetComponent<MeshRenderer>();
            mr.materials[0].color = Color.black;
            AddToFinishList();
        }
    }

    /// <summary>
    /// Checks the name of the player.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="isMainPlayer">If set to <c>true</c> is main player.</param>
    public static string CheckPlayerName(GameObject obj, bool isMainPlayer)
    {
        // Prefers the InfoBoard driver label over the object name, and requires an InfoBoard
        // child. In single player the main car uses the saved defaultPlayerName instead, with
        // "Brave" as the default.
        string result = "unknown";
        result = obj.name;
        GameObject gInfo = obj.transform.FindChild("InfoBoard").gameObject;
        InfoBoard ib = gInfo.GetComponent<InfoBoard>();
        if (ib)
        {
           result = ib.driverLabel.TextKey;
        }
        if (NetworkLobby.IsMultiplayer() == false && isMainPlayer)
        {
            result = PlayerPrefsWrapper.GetString("defaultPlayerName", "Brave");
        }
        return result;
    }

    public void AddToFinishList()
    {
        GameObject cone = transform.FindChild("cone").gameObject;
        MeshRenderer mr = cone.GetComponent<MeshRenderer>();
        mr.materials[0].color = Color.black;

        ai.applyInput = false;
        ai.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 100;
        // Only single player or the server assigns places; a client gets its place through the
        // setOrder RPC.
        if (!NetworkLobby.IsMultiplayer() || Network.isServer)
        {
            this.enabled = false;
            if (!system.IsPlayerFinish(base.gameObject))
            {
                bool isAdded = false;
                // Reuses the first null slot, left by padding or by setOrder, before appending;
                // the slot's index becomes order.
                for (int i = 0; i < system.finishedCars.Count; i++)
                {
                    if (system.finishedCars[i] == null)
                    {
                        RacingSystem.PlayerInfo p = new RacingSystem.PlayerInfo();
                        p.name = string.Empty;
                        p.obj = base.gameObject;
                        system.finishedCars[i] = p;

                        isAdded = true;
                        order = i;
                        break;
                    }
                }
                if (isAdded == false)
                {
                    RacingSystem.PlayerInfo p = new RacingSystem.PlayerInfo();
                    p.name = string.Empty;
                    p.obj = base.gameObject;
                    system.finishedCars.Add(p);
                    order = system.finishedCars.Count - 1;
                }

            }
        }
        // The server broadcasts the place as a buffered RPC, so peers that join later also receive
        // it.
        if (Network.isServer)
        {
            networkView.RPC("setOrder", RPCMode.AllBuffered, order);
        }
        // In multiplayer the result menu updates through setOrder instead.
        if (NetworkLobby.IsMultiplayer() == false)
        {
            UpdateResultMenu();
        }

    }

    /// <summary>
    /// Puts the car in the last free place, for cars removed before finishing. Pads the list with
    /// null places first until it holds one place per car, the AI cars and the main car.
    /// </summary>
    public void AddToFinishListFromLast()
    {
        // Pads the list to maxJointedCars + 1 entries; for example, with maxJointedCars 5 it grows
        // to 6.
        while (system.finishedCars.Count <= system.maxJointedCars )
        {
            system.finishedCars.Add(null);
        }

        GameObject cone = transform.FindChild("cone").gameObject;
        MeshRenderer mr = cone.GetComponent<MeshRenderer>(); 
        mr.materials[0].color = Color.black;        

        this.enabled = false;

            if (system.IsPlayerFinish(base.gameObject) == false)
            {
                bool isAdded = false;
                // Scans from the end, so the first car removed takes the last place and the next
                // one removed takes the place above it.
                for (int i = system.finishedCars.Count-1; i >= 0 ; i--)
                {
                    if (system.finishedCars[i] == null)
                    {
                        RacingSystem.PlayerInfo p = new RacingSystem.PlayerInfo();
                        p.name = string.Empty;
                        p.obj = base.gameObject;
                        system.finishedCars[i] = p;                          

                        isAdded = true;
                        order = i;
                        break;
                    }
                }
                if (isAdded == false)
                {
                    if (Manager.Instance != null && !Manager.Instance.Release)
                    {
                        Debug.Log("AddToFinishListFromLast not added");
                    }
                }

            }


         // Rewrites order on every listed car so that each one matches its current index.
         for (int i = 0; i < system.finishedCars.Count; i++)
         {
            if (system.finishedCars[i] == null) { continue; }
            CheckPointChecker check = system.finishedCars[i].obj.GetComponent<CheckPointChecker>();
            check.order = i;
         }

         UpdateResultMenu();
    }

    private void UpdateResultMenu() // This is for setup votes, position on the stage and total number of fines on the Player Result Screen
    {
        // Only the player's own car ends the game and reads the license, black-point and fine
        // counts from prefs. totalFines sums the wrong-way, crash and out-of-track counts, and in
        // multiplayer these values go to the other peers through updateResultRPC.
        if (system.carObject == gameObject)
        {
            system.OnGameFinished();

            LicenseValid = PlayerPrefsWrapper.GetInt("LicenseValid", 0);
            LicenseInvalid = PlayerPrefsWrapper.GetInt("LicenseInvalid", 0);
            blackPoints = PlayerPrefsWrapper.GetInt("BlackPoints", 0);

            int wrongwayCount = PlayerPrefsWrapper.GetInt("wrongwayCount");
            int crashFinesCount = PlayerPrefsWrapper.GetInt("crashFinesCount");
            int trackFinesCount = PlayerPrefsWrapper.GetInt("outOfTrackCount");

            totalFines = wrongwayCount + crashFinesCount + trackFinesCount;

            playerName = CheckPlayerName(gameObject, system.carObject == gameObject);

            if (NetworkLobby.IsMultiplayer())
            {
               
                networkView.RPC("updateResultRPC", RPCMode.OthersBuffered, LicenseValid, LicenseInvalid, blackPoints, totalFines, order, playerName);

          
            }

        }
        else
        {

            playerName = CheckPlayerName(gameObject, system.carObject == gameObject);

        }

        

        RaceResults rr = FindObjectOfType(typeof(RaceResults)) as RaceResults;
        // Clients skip this call; their leaderboard entries arrive through updateResultRPC.
        if (rr != null && !Network.isClient)
        {
            rr.UpdateLeaderboardFor(gameObject);
        }

        
    }
    
    [RPC]
    private void updateResultRPC(int LicenseValid, int LicenseInvalid, int blackPoints, int totalFines, int order, string playerName)
    {
        // Applies the owning peer's values on this peer and refreshes the leaderboard row for this
        // car.
        this.LicenseValid = LicenseValid;
        this.LicenseInvalid = LicenseInvalid;
        this.blackPoints = blackPoints;
        this.totalFines = totalFines;
        this.order = order;
        this.playerName = playerName;
        RaceResults rr = FindObjectOfType(typeof(RaceResults)) as RaceResults;
        if (rr != null)
        {
            rr.UpdateLeaderboardFor(gameObject);
        }
    }

    [RPC]
    void setOrder(int order)
    {
        // Clears any earlier slot held by this car, pads the list with nulls up to order and
        // places the car there. For example, order 3 on an empty list adds four nulls and fills
        // index 3.
        if (order < 0)
        {
            Debug.LogError("wrong order");
            return;
        }
        this.order = order;
        if (system == null)
        {
            system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        }
        for (int i = 0; i < system.finishedCars.Count; i++)
        {
            if (system.finishedCars[i] != null && system.finishedCars[i].obj == this.gameObject)
            {
                system.finishedCars[i] = null;
            }
        }
        while (system.finishedCars.Count <= order)
        {
            system.finishedCars.Add(null);
        }

        RacingSystem.PlayerInfo p = new RacingSystem.PlayerInfo();
        p.name = string.Empty;
        p.obj = base.gameObject;
        system.finishedCars[order] = p;
         
        UpdateResultMenu();
    }

    public bool HasPassedAllCheckpoints ()
    {
        // For example, 8 checkpoints over 3 laps need 24 accepted passes.
        int trackWithLaps = system.CheckPoints.Count * system.LapNumber;

        if (passed.Count >= trackWithLaps)
        {
            return true;
        }

        return false;
    }

	public void PassCheckPoint (CheckPoint checkpoint)
	{
        if (system == null || system.CheckPoints == null)
        {
            return;
        }
        // Stamped before the checks, so repeated or out-of-order passes also restart the 0.3 s
        // window in CheckPoint.
        lastPassedTime = Time.time;

        // A repeat of the last accepted checkpoint is ignored.
        if (lastCheckPoint == checkpoint) 
        {
            return;
        }

        // The first expected checkpoint is CheckPoints[0]. Any other is rejected until the car
        // passes the next one in list order.
        if (nextCheckPoint == null) 
        {
            nextCheckPoint = system.CheckPoints[0];
        }
        if(checkpoint != nextCheckPoint)
        {
            return;
        }
        lastCheckPoint = checkpoint;

		// Advances nextCheckPoint to the following list entry, wrapping to index 0 after the last.
		for (int i = 0; i < system.CheckPoints.Count; i++)
		{
			if (system.CheckPoints[i] == nextCheckPoint)
			{
				if (i < system.CheckPoints.Count - 1)
				{
                    nextCheckPoint = system.CheckPoints[i + 1];
				}
				else
				{
                    nextCheckPoint = system.CheckPoints[0];
				}
                break;
			}
		}

		// Only the player's checker moves the visible mark, showing it on the next checkpoint
		// alone.
		if (this == system.checkPointChecker)
		{
            foreach (CheckPoint cp in system.CheckPoints)
            {
                if (cp == nextCheckPoint)
                {
					cp.Activate();
                }
                else
                {
					cp.DeActivate();
                }
            }
		}

        // The bonus applies from the second pass on, because firstcheckisPassed is still false
        // during the first; a bonus of 20 adds 21.
        if (firstcheckisPassed)
        {
            timeLeftToReachNextCheckpoint += checkpoint.timeBonus + 1;
        }

		// The first pass of CheckPoints[0] stores the race start time in lastTime.
		if (system.CheckPoints[0] == checkpoint && !firstcheckisPassed)
		{
			firstcheckisPassed = true;
			lastTime = Time.time;
        }
        else
        {

        }

		passed.Add(checkpoint);

	}

    void OnCollisionEnter(Collision collision)
    {
        // Contacts with the Ground layer never count.
        if (collision.gameObject.layer == groundLayer)
            return;

        Vector3 relativeVelocity = collision.relativeVelocity;

        if (collision.contacts == null || collision.contacts.Length == 0)
            return;

            // Uses the part of the relative velocity that lies along the first contact normal. For
            // example, 10 units/s at 60° gives 10 × 0.5 = 5, which counts; values below 1 are
            // ignored.
            float angle = Vector3.Angle(collision.contacts[0].normal, relativeVelocity);
            float cos = Mathf.Abs(Mathf.Cos(angle * Mathf.Deg2Rad));
        
        if ((relativeVelocity.magnitude * cos) >= 1f)
        {
            // Counts hits on colliders without a rigidbody and on other rigidbodies, but not on
            // this car's own body.
            if (collision.gameObject.rigidbody == null)
            {
                crashCount++;
            }
            else if (collision.gameObject.rigidbody != null && collision.gameObject.rigidbody != this.rigidbody)
            {
                crashCount++;
            }
            // Sparks appear only for the player's car, at the contact point and facing backward,
            // and are destroyed after 1 second.
            if (system.carObject == gameObject && sparkOnCollision && sparkModel != null)
            {
                GameObject a = (GameObject)GameObject.Instantiate(sparkModel);
                a.name = "spark";
                a.transform.position = collision.contacts[0].point;
                a.transform.forward = -transform.forward;
                GameObject.Destroy(a, 1);
            }
        }
    }
}
