/*
 * Runs a series of braking tests, where each bstValue entry gives a target speed and time limit,
 * starting from a stored level. While the race runs, Update tracks the top speed and fails the
 * test on speeding or timeout. It judges the result once the car stops inside this trigger area.
 * testFinished stops the race and shows the result panel, and a click there starts the next test
 * or quits after the last one.
 */
using UnityEngine;

public class breakSpeedArea : MonoBehaviour {
    
    [System.Serializable]
    public class breakSpeedTest
    {
        public float time;
        public float speed;
    }
    public UILabel speedLabel;
    public UILabel timeLabel;
    public CarMain carmainObject;
    public breakSpeedTest[] bstValue = new breakSpeedTest[0];
    
    private int currentTest;
    private RacingSystem racingSystem;
    
    private float maxUseSpeed;
    private bool atTheTestEnd;
    public GameObject driveTestResPanel;
    private UILabelDynamic testResultLabel;
    
    public float alpha = 10;
    public Texture2D awarenessMsg;

    /// <summary>
    /// Shows the current test's targets and clears the values measured in the previous run.
    /// </summary>
    private void UpdateGUI() {
        speedLabel.text = "Desired Speed \n" + bstValue[currentTest].speed;
        timeLabel.text = "Desired Time \n" + bstValue[currentTest].time;
        maxUseSpeed = 0;
        atTheTestEnd = false;
    }
    /// <summary>
    /// Checks only direct children and returns the first whose name matches, or null.
    /// </summary>
    Transform findchidbyname(Transform ptrans,string str)
    {
        foreach (Transform child in ptrans)
        {
            if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("child name is : " + child.name);
         if (child.name == str) return child;
        }
        return null;
    }
    // Use this for initialization
    private void Start() {
        
        // The stored level must be a valid index into bstValue, because UpdateGUI reads that entry
        // at once.
        currentTest = PlayerPrefsWrapper.GetInt("BrakeLevel", 0);
        
        
        // normalize labels size
        speedLabel.transform.localScale *= 0.5f;
        timeLabel.transform.localScale *= 0.5f;
        
         racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        
        testResultLabel = utiles.findChildByName<UILabelDynamic>(driveTestResPanel,"testResultLabel");
        testResultLabel.transform.localScale *= 0.5f;

        UpdateGUI();
    }
    
    private void testFinished(bool succes, string str) {
        // An active panel means a result is already shown. Without this guard, a second failure
        // found in the same Update would redo the finish.
        if (driveTestResPanel.active)
        {
            return;
        }

        MultiplayerMode mul = carmainObject.gameObject.GetComponent<MultiplayerMode>();
        RelayGUIInput input = carmainObject.gameObject.GetComponent<RelayGUIInput>();

        racingSystem.raceStarted = false;
        racingSystem.raceTime = 0;
        input.enableControls = false;
        racingSystem.enabled = false;

        maxUseSpeed = 0;
        atTheTestEnd = false;
        driveTestResPanel.SetActiveRecursively(true);
        testResultLabel.TextKey = str;
        
        // force the car to stop and prevent any further respawning
        racingSystem.carObject.GetComponent<CarControl>().gearInput = 0;
        racingSystem.carObject.GetComponent<CarControl>().brakeInput = 1f;
       AI4EdyVehiclePhysics p= racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
       // Respawning is off while the stopped car shows its result; startTest turns it back on.
       p.proRacingAI.commonParameters.respawn.respawnOnStuck=false;
       p.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
       p.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;


    }
    
    private void startTest() {

		driveTestResPanel.SetActiveRecursively(false);
		
        MultiplayerMode mul = carmainObject.gameObject.GetComponent<MultiplayerMode>();
        RelayGUIInput input = carmainObject.gameObject.GetComponent<RelayGUIInput>();

        racingSystem.raceStarted = false;
        racingSystem.raceTime = 0;
        input.enableControls = false;
        racingSystem.enabled = false;

        maxUseSpeed = 0;
        atTheTestEnd = false;
        // The scene must contain an object named carSpawnPoint, which the car is moved to after
        // the level reset.
        mul.resetLevel();
        AI4EdyVehiclePhysics p = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
        p.proRacingAI.commonParameters.respawn.respawnOnStuck=true;
       p.proRacingAI.commonParameters.respawn.respawnOnWrongWay = true;
       p.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
        GameObject ob= GameObject.Find("carSpawnPoint");
        p.resetCarToPoint(ob.transform);
    }
    void resetTheCar()
    {
        AI4EdyVehiclePhysics p = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
        GameObject ob = GameObject.Find("carSpawnPoint");
        p.resetCarToPoint(ob.transform);
    }
    
    // Update is called once per frame
    private void Update() {
        
        if (!racingSystem.raceStarted) {
            return;
        }

        maxUseSpeed = Mathf.Max(maxUseSpeed, racingSystem.carSpeed);
        // A margin of 5 applies on both sides. With a target of 40, going above 45 fails at once,
        // and a stop in the area passes only if the top speed was above 35 and below 45.
        if (racingSystem.carSpeed > bstValue[currentTest].speed + 5) {
            this.testFinished(false, "Exceeding maximum speed");
        }
        
        if (racingSystem.raceTime > bstValue[currentTest].time) {
            this.testFinished(false, "exceed the time limit");
        }

        if (racingSystem.carSpeed <= 1 && atTheTestEnd) {
            
           
             if (Mathf.Abs(maxUseSpeed-bstValue[currentTest].speed)< 5) {
                // The GUI is refreshed only while another test remains, so bstValue is never read
                // past its end.
                currentTest++;
                
                if (currentTest < bstValue.Length) {
                   UpdateGUI();
                }
               
                this.testFinished(true, (currentTest >= bstValue.Length) ? "Break test finished" : "Passed wooowowowowo");
            }
            else {
                this.testFinished(false, "failed to reach the speed limit "+maxUseSpeed);
            }
        }
    }
    public void OnGUI()
    {
      if(alpha>0)
        {
          // alpha counts down in seconds from its starting value, so the overlay is drawn for
          // about 10 seconds unless Skip sets it below zero.
          alpha-=Time.deltaTime;
        GUI.color = new Color(1,1,1,alpha);
        GUI.DrawTexture(new Rect( 0,0, Screen.width, Screen.height), awarenessMsg);
            if (GUI.Button(new Rect(Screen.width / 2 - 20,Screen.height-20, 40, 20), "Skip"))
            {
                alpha = -1;
            }
        }
        if (driveTestResPanel.active)
        {
            // GetMouseButton is true while the button is held. startTest hides the panel, so the
            // handler stops running once the next test begins.
            if (Input.GetMouseButton(0))
            {
                KeyPressedEventHandler();
            }
 
        }
    }
    void KeyPressedEventHandler()
    {
        if(this.currentTest<this.bstValue.Length)
        {
            this.startTest();
        }else
        {
            Application.Quit();
        }
    
    }
    private void OnTriggerEnter(Collider other) {
        // Any collider entering the trigger marks the end zone as reached.
        atTheTestEnd = true;
        
    }
    
    private void OnTriggerExit(Collider other) {
        // Leaving the end zone before the stop is judged fails the test.
        if (atTheTestEnd) {
            atTheTestEnd = false;
            testFinished(false,  "left the area");
        }
    }
}
