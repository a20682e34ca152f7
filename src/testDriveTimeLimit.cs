/*
 * Runs a timed driving test level. Awake holds the racing system through a static flag and builds
 * a button style. Start takes missing UI references from driveAcademyInterface, gives each radar
 * child the speed limit and hides the result panel. OnGUI shows an awareness message once while
 * alpha is 10, and its Skip sets alpha to 0; Update then starts the test, releases the racing
 * system, enforces maxTime and updates the labels. The test ends through reachTheEnd, a time-out
 * or running someone over. On success testFinished moves to the next level; otherwise it freezes
 * the car and shows a Restart button.
 */
using UnityEngine;
using System.Collections;

public class testDriveTimeLimit : MonoBehaviour
{
	public float maxTime;
	public float maxSpeed;
	public UILabel speedLabel;
	public UILabel timeLabel;
	public CarMain carmainObject;
	int currentTest;
	
	RacingSystem racingSystem;
	
	public GameObject driveTestResPanel;
	UILabelDynamic testResultLabel;
	
	public Texture2D awarenessMsg;
	public Texture2D awarenessMsgEn;
	/// <summary>
	/// Drives the intro: 10 means the message is not yet shown, 9 means it is showing, and 0 or
	/// below means the test may start.
	/// </summary>
	public float alpha = 10f;
	
	public int maxFinesAccepted = 5;
	bool testIsStarted = false;
	bool testIsPassed = false;
	
	
	bool hiteSomeOne = false;
	
	FinesMessagesDataBase fmDB;
	
	static bool pkdown = false;
	
	
	protected GUIStyle buttonGUIStyle;
	
	driveAcademyInterface daUI;
	
	void UpdateGUI()
	{
	}
	
	/// <summary>
	/// Only the first hit counts. The fail result is reported 5 seconds later, so the message can
	/// be seen first.
	/// </summary>
	public void carHiteSomeOne()
	{
		if(hiteSomeOne)
			return;
		
		FinesMessagesDataBase.MessageIndecator mID = fmDB.GetMessageId("RunOver",FinesMessagesDataBase.eMessageType.fail);
		hiteSomeOne = true;
		messageShowSystem.ShowMessage(1f,1f,null,null,mID);
		StartCoroutine(hitSome(fmDB.GetMsgTrigger(mID)));
			
	}
	System.Collections.IEnumerator hitSome(string str)
	{
		yield return new WaitForSeconds(5f);
		testFinished(false,str);
		
	}
		
	/// <summary>
	/// Searches direct children only, not deeper descendants.
	/// </summary>
	Transform findchidbyname(Transform ptrans,string str)
	{
		foreach (Transform child in ptrans) {
			if(child.name == str)
				return child;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first GameObject in the scene whose Transform has this exact name, or null.
	/// </summary>
	public static GameObject GameObjectFind(string str)
	{
		Transform[] objects = FindObjectsOfType(typeof(Transform)) as Transform[];
		MachineLearning[] objectsML = FindSceneObjectsOfType(typeof(MachineLearning)) as MachineLearning[];
		foreach(Transform t in objects) {
			if(t.name == str)
				return t.gameObject;
		}
		return null;
	}
	
	/// <summary>
	/// Fills only fields left empty in the inspector. Without a driveAcademyInterface in the scene,
	/// they all stay as they are.
	/// </summary>
	public void initUIControllers()
	{
		daUI = FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
		
		if(daUI==null){
			return;
		}
		
		if(speedLabel == null)
			speedLabel = daUI.speedLabel;
		
		if(timeLabel == null)
			timeLabel = daUI.timeLabel;
		
		if(driveTestResPanel == null)
			driveTestResPanel = daUI.driveTestResPanel;
		
		if(carmainObject == null)
			carmainObject = daUI.carmainObject;
		
		if(fmDB == null)
			fmDB = daUI.fmDB;
		
	}
	
	void Awake() {
		driveAcademyInterface.stopRacingSystem = true;
		puncherArea.puncheredWheel = -1;
		buttonGUIStyle = new GUIStyle ();
		buttonGUIStyle.alignment = TextAnchor.MiddleCenter;
		
		Font titlefont = (Font)Resources.Load ("theme1/HD/911v2.ttf");
		buttonGUIStyle.font = titlefont;
		buttonGUIStyle.fontSize = 45;
		buttonGUIStyle.normal.textColor = Color.white;
		buttonGUIStyle.normal.background = (Texture2D)Resources.Load ("theme1/HD/GoldBlackButtoonL");
		buttonGUIStyle.active.background = (Texture2D)Resources.Load ("theme1/HD/GoldBlackButtoonL_d");
		buttonGUIStyle.border = new RectOffset(1, 1, 1, 1);
		
	}
	
	void Start()
	
	{
		initUIControllers();
		
		racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		// This needs a direct child named testResultLabel carrying UILabelDynamic on the result
		// panel.
		testResultLabel = findchidbyname(driveTestResPanel.transform,"testResultLabel").GetComponent<UILabelDynamic>();
		
		UpdateGUI();
		
		Transform radars = findchidbyname(transform,"Radars");		
		
		// Comparing as object checks the plain reference. Each direct child of Radars must carry a
		// SpeedCamera.
		if ((object)radars != null ) {
			foreach (Transform child in radars) {
				SpeedCamera sp = child.GetComponent<SpeedCamera>();
				sp.speed = maxSpeed;
			}
		}
		
		driveTestResPanel.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Returns 0 when there is no car, or when its CarSpeedFines component is missing or disabled;
	/// otherwise the number of recorded fines.
	/// </summary>
	int carFines()
	{
		GameObject carObj = racingSystem.carObject;
		
		if(carObj==null)
			return 0;
		
		CarSpeedFines spd = carObj.GetComponent<CarSpeedFines>();
		
		if(spd==null || !spd.enabled)
			return 0;
		
		return spd.fines.Count;
	}
	
	/// <summary>
	/// A flipped car or a run-over victim blocks this path, so those tests end some other way.
	/// </summary>
	public void reachTheEnd()
	{
		puncherArea pA = FindObjectOfType(typeof(puncherArea)) as puncherArea;
		
		if((bool)pA &&  pA.carFlipped)
			return;
		
		if(hiteSomeOne)
			return;
		bool b = true;
		testFinished(b,b?"Passed":"Failed : [Too Many Fines]");
	}
	
	/// <summary>
	/// An already visible panel means a result was shown, so later calls do nothing until startTest
	/// hides it again. On success the level advances at once and returns before any of the freezing
	/// steps below.
	/// </summary>
	public void testFinished(bool succes,string str)
	{
		if(driveTestResPanel.active){
			return;
		}
		if(succes){
			levelDAManager.showLevelMessage(FinesMessagesDataBase.eMessageType.success);
			levelDAManager.setCurrentLevelScore(driveAcademyInterface.getFinesScore());
			driveAcademyInterface.showScoreStars();
			
		}else{
			levelDAManager.showLevelMessage(FinesMessagesDataBase.eMessageType.fail);
		}
		
		driveAcademyInterface.resetFines();
		levelDAManager.successLevel = succes;
		
		if(levelDAManager.successLevel){
			
			levelDAManager.nextLevel();
			return;
		}
		testIsPassed = succes;
		MultiplayerMode multipMode = carmainObject.gameObject.GetComponent<MultiplayerMode>();
		RelayGUIInput relayGUI = carmainObject.gameObject.GetComponent<RelayGUIInput>();
		
		// Stops the race clock and takes control away, then holds the car in neutral with full
		// brake.
		racingSystem.raceStarted = false;
		racingSystem.raceTime = 0f;
		
		relayGUI.enableControls = false;
		racingSystem.enabled = false;
		
		driveTestResPanel.SetActiveRecursively(true);
		
		
		testResultLabel.TextKey = str;
		
		racingSystem.carObject.GetComponent<CarControl>().gearInput = 0;
		racingSystem.carObject.GetComponent<CarControl>().brakeInput = 1f;
		
		//disable autoRespawner on this mode 
		AI4EdyVehiclePhysics edyPhy = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
		edyPhy.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
		edyPhy.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		edyPhy.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;
		
		if(succes==true)
			utiles.enableChildrenByName(driveTestResPanel.transform, false, "Failed");
		else
			utiles.enableChildrenByName(driveTestResPanel.transform, false, "Passed");
		
		// stop applying input
		edyPhy.applyInput = false;
	}
	
	/// <summary>
	/// A level already passed only restarts the clock. Otherwise the race is stopped, the level is
	/// reset, respawning is turned off, and the car is moved to the object named carSpawnPoint
	/// before the test is marked started.
	/// </summary>
	void startTest()
	{
		levelDAManager.showLevelMessage(FinesMessagesDataBase.eMessageType.start);
		
		
		if(levelDAManager.successLevel)
		{
			
			testIsStarted = true;
			racingSystem.raceTime = 0f;
			return;
		}
		
		driveTestResPanel.SetActiveRecursively(false);
		MultiplayerMode multipMode = carmainObject.gameObject.GetComponent<MultiplayerMode>();
		RelayGUIInput relayGUI = carmainObject.gameObject.GetComponent<RelayGUIInput>();
		
		racingSystem.raceStarted = false;
		racingSystem.raceTime = 0f;
		
		relayGUI.enableControls = false;
		racingSystem.enabled = false;
		multipMode.resetLevel();
		
		
		//disable autoRespawner on this mode 
		AI4EdyVehiclePhysics edyPhy = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
		edyPhy.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
		edyPhy.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		edyPhy.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;
		
		GameObject spawnObj = GameObject.Find("carSpawnPoint");
		edyPhy.resetCarToPoint(spawnObj.transform);
		testIsStarted = true;
		
		// stop applying input
		edyPhy.applyInput = false;
	}
	
	void Update()
	{
		// Once the intro is skipped, the test starts a single time, but the racing system flag is
		// cleared every frame.
		if(alpha <= 0f)
		{
			if(!testIsStarted)
				startTest();
			driveAcademyInterface.stopRacingSystem = false;
		}
		if(!racingSystem.raceStarted)
			return;
		// Can be true on many frames; the panel check in testFinished keeps only the first result.
		if(testIsStarted && racingSystem.raceTime> maxTime){
			testFinished(false,"exceed the time limit");
		}
		
		if(timeLabel!= null){

			// Seconds left, split into h:m:s without zero padding; for example 125 seconds left
			// shows 0:2:5.
			int ticks = (int) (maxTime - racingSystem.raceTime);
			int ticksSC = ticks % 60;
			int ticksMC = (ticks/60) % 60;
			int ticksHr = (ticks/60/60) % 60;
			timeLabel.text = "[FFFF77]"+ticksHr+":"+ticksMC+":"+ticksSC;
		}
		
		if(speedLabel!= null){
			int val = (int) racingSystem.carSpeed;
			int valMax = (int) maxSpeed;
			speedLabel.text = "[FFFFCC]"+val+"/"+valMax;
		}
		
		
	}
	
	void skipClick()
	{
		alpha = 0f;
	}
	
	/// <summary>
	/// Disables this component, restarts the test state, then either goes on or replays the level.
	/// </summary>
	void failClick()
	{
		enabled = false;
		KeyPressedEventHandler();
		if(testIsPassed)
			levelDAManager.nextLevel();
		else
			levelDAManager.restartCurrentLevel();
	}
	
	public void OnGUI()
	{
		int buttonHeight = 80;
		int buttonWidth = 40;
		
		
		// A level already passed skips the awareness message by jumping alpha below zero.
		if(levelDAManager.successLevel){
			alpha = -1f;
		}
		
		if(alpha > 0)
		{
			// The exact value 10 is the starting value; moving to 9 makes the message show only
			// once.
			if(alpha == 10f)
			{
				alpha = 9f;
				
				string lang = Language.CodeToName(LanguageCode.EN);
				// The English texture is used when the stored language is English, or when no
				// language is stored.
				if(lang == PlayerPrefsWrapper.GetString("CurrentLanguage",lang))
					daUI.finishMessage.showMessage(awarenessMsgEn,"Skip",this,"skipClick");
				else
					daUI.finishMessage.showMessage(awarenessMsg,"Skip",this,"skipClick");
					
				
			}
			
			
		}else{
		
			if(driveTestResPanel.active)
			{
				// Called on every GUI event while the panel is visible.
				daUI.finishMessage.showMessage(null,"Restart",this,"failClick");
				return;
			}
			
			if (Event.current.type == EventType.KeyDown){
				// Keypad 1 sets a random speed from 50 to 149 and punctures the car. The static
				// pkdown lets this fire once, until another key-down event clears it.
				if(Input.GetKey(KeyCode.Keypad1) && !pkdown){
					pkdown = true;
					racingSystem.carSpeed = UnityEngine.Random.Range(50,150);
					puncherArea pA = FindObjectOfType(typeof(puncherArea)) as puncherArea;
					pA.carPuncher(racingSystem.carObject);
				}else{
					pkdown = false;
				}
			}
		}
	}
	void KeyPressedEventHandler()
	{
		startTest();
	}
}
