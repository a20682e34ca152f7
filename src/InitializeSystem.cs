/*
 * Sets up a path-driving scene and runs its score display. Start reads the chosen path name from
 * player prefs and finds the matching path under the scene's path-scoring object. It spawns the
 * selected car at that path's spawn point and hands the car to the car manager, the input relay
 * and the laser aimers. It then plays a camera fly-by through a PlayMaker state machine. Update
 * watches the path follower and sends the player back to the start marker when the car leaves the
 * path, while showCurrentScore, showFinalScore, unlockPath and enableNextPath score a run and move
 * on to the next path.
 */
using UnityEngine;
using HutongGames.PlayMaker;


public class InitializeSystem : MonoBehaviour {
	
	public Transform spawnPosition;
	public playerFollowPath pfPathScript;
	public string defaultCar="LandCruiser";
	public string defaultPath="Curve";
	public CamSmoothLookAtFromPos camLookAt;
	public LookAtTarget[] laserLookAtTarget;
	public GameObject playerCar;
	public string current_body_model;
	public LookAtTheTarget smLookAt;
	private float finalScore;
	public GameObject targetFSMObject;
	private float currentScore;
	private float currentTime;
	public UILabel highScoreLabel;
	public UILabel finalScoreLabel;
	public UILabel currentScoreLabel;
	public UILabel currentTimeLabel;
	public UILabel isInsidePathLabel;
	public UIImageButton continueButton;
	public UIImageButton restartButton;
	public UISprite pathSprite;
	public GameObject marker;
	public GameObject restartPoint;
	public GameObject targetBoard;
	/// <summary>
	/// Final scores strictly above this value make setCamToPath aim the camera at the target board
	/// instead of at the path.
	/// </summary>
	public float highScoreLimit=75f;
		
		
	void OnEnable()
	{
		
	}
	
	void Start() {
		if(! enabled)
			return;
		// The path follower lives on a child named "carPathScroringObj" of the object named
		// "PathGame", so both names must exist in the scene.
		GameObject findCarPath=GameObject.Find("PathGame").transform.FindChild("carPathScroringObj").gameObject;
		if(findCarPath!=null){
			pfPathScript=findCarPath.GetComponent<playerFollowPath>();
			findCarPath.SetActiveRecursively(true);
		}else if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("null path obj");
		
		// An empty stored name falls back to defaultPath; the loop below compares whole object
		// names, and the first match wins.
		string selectPath=PlayerPrefsWrapper.GetString("PathToLoad");
		if(selectPath == string.Empty)
		{
			selectPath=defaultPath;
		}
		GameObject findPath=null;
		for(int i=0;i<pfPathScript.paths.Length;i++){
			if(pfPathScript.paths[i] && pfPathScript.paths[i].name==selectPath){
				findPath=pfPathScript.paths[i];
				break;
			}
		}
		
		
		// The first direct child that carries a wayPointsPath becomes the route to follow, and the
		// child named "SpawnPoint" replaces the inspector spawnPosition; if no path matched, both
		// keep their earlier values.
		GameObject pathGame=null;
		if(findPath!=null){
			foreach(Transform children in findPath.transform){
				wayPointsPath wppScript=children.gameObject.GetComponent<wayPointsPath>();
				if(wppScript!=null){
					pathGame=children.gameObject;
					break;
				}
					
			}
			foreach(Transform children in findPath.transform){
				if(children.gameObject.name=="SpawnPoint"){
				spawnPosition=children;
				break;
				}	
			}
			
		}
				
		// InitCar must run after spawnPosition is settled, since it instantiates the car there,
		// and before the lines below, which all use the new playerCar.
		InitCar();
		
		pfPathScript.path=pathGame;
		pfPathScript.playerTransform=playerCar.transform;
		CarMain carMain = (CarMain) this.GetComponent("CarMain");
		CarControl carControl=playerCar.GetComponent<CarControl>();
		carMain.Cars[0]=carControl;
		carMain.DisableCar(carMain.Cars[0]);//disable the car,but not its children objects
		carMain.SelectCar(carMain.Cars[0]);//enable the selected car and children objects
		
		RelayGUIInput rg2 = ((RelayGUIInput) GetComponent("RelayGUIInput"));
		rg2.callStart();
		
		
		//set lookAtTarget to the car
		foreach(LookAtTarget lt in laserLookAtTarget)
		{
			lt.target=playerCar.transform;
		}
		
		
		// High scores are stored per scene and path as "<scene>_<path>_Score", the same key that
		// showFinalScore writes and enableNextPath reads.
		string highScoreString=Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		float highScore=PlayerPrefsWrapper.GetFloat(highScoreString, 0.0f);
		
		highScoreLabel.text="Highest Score: " + highScore;
		
		continueButton.gameObject.SetActiveRecursively(false);
		restartButton.gameObject.SetActiveRecursively(false);
		// The marker and the restart point are found among the route's siblings, that is, the
		// direct children of the path root.
		marker=getChildInParent(pfPathScript.path.transform.parent.gameObject,"StartMarker");
		restartPoint=getChildInParent(pfPathScript.path.transform.parent.gameObject,"SpawnPoint");
		
		pathSprite.spriteName=pfPathScript.path.name;
		pathSprite.gameObject.SetActiveRecursively(true);
		highScoreLabel.gameObject.SetActiveRecursively(true);
		isInsidePathLabel.gameObject.SetActiveRecursively(true);
		currentTimeLabel.gameObject.SetActiveRecursively(true);
		currentScoreLabel.gameObject.SetActiveRecursively(true);
		finalScoreLabel.gameObject.SetActiveRecursively(true);
		
		//move camera from target to player
		InitCameraFlyBy();
	}
	
	/// <summary>
	/// Once a run has started (startPathTime above zero) and the car has left the path, this blanks
	/// the score and time and shows the start marker and the restart button; checking the marker's
	/// active state keeps this from re-activating them every frame. Back inside the path, both are
	/// hidden again.
	/// </summary>
	void Update () {
		
		if(pfPathScript==null)
			return;
		
		if(pfPathScript.startPathTime>0.0f)
			currentTimeLabel.text="Current time: " + Mathf.Round(pfPathScript.duration);
		
		if(pfPathScript.startPathTime>0.0f && pfPathScript.isInsidePath==false){
				if(currentScoreLabel!=null)
					currentScoreLabel.text="";
				
				if(currentTimeLabel!=null)
					currentTimeLabel.text="";
			
				if(isInsidePathLabel!=null){
						isInsidePathLabel.text="GET BACK TO START";
					
					if(marker.active!=true)
					{
						marker.SetActiveRecursively(true);
						restartButton.gameObject.SetActiveRecursively(true);
					}
				}
			
		}else if(isInsidePathLabel!=null){
				isInsidePathLabel.text="";
				
				if(pfPathScript.isInsidePath && marker.active==true)
				{
					marker.SetActiveRecursively(false);
					restartButton.gameObject.SetActiveRecursively(false);
				}
		}
	}
	
	/// <summary>
	/// Ends the intro view: it hides the high score, turns off both look-at scripts and lets the
	/// input relay pass player controls through.
	/// </summary>
	public void StartPathMode()
	{
		if(! enabled)
			return;
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("Calling StartGame from " + name);
		highScoreLabel.gameObject.SetActiveRecursively(false);
		camLookAt.enabled=false;
		smLookAt.enabled=false;
		
		RelayGUIInput rg2 = ((RelayGUIInput) GetComponent("RelayGUIInput"));
		rg2.enableControls=true;
	}
	
	void InitPath()
	{
		
	}
	
	/// <summary>
	/// Loads a prefab from Resources by the stored car name (defaultCar when none is stored) and
	/// instantiates it at spawnPosition.
	/// </summary>
	void InitCar()
	{
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);//selected car
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("current_body_model: "+current_body_model);
		GameObject carPrefab = (GameObject)Resources.Load(current_body_model);
		playerCar = (GameObject)Instantiate(carPrefab, spawnPosition.position, spawnPosition.rotation);
	}
	
	/// <summary>
	/// Points the smooth look-at at the path root. If targetFSMObject has a "CameraFlyBy" machine,
	/// the car is stored in its "storePlayerCar" variable before "StartFlyBy" fires, so the state
	/// starts with the car already set; without the machine the method stops after enabling the
	/// look-at.
	/// </summary>
	void InitCameraFlyBy()
	{
		string stateName="StartFlyBy";
		smLookAt.target=pfPathScript.path.transform.parent;
		smLookAt.enabled=true;
		var fsm = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
        if (fsm==null) 
		{
            return;
        }
		
		//copy the value to the variable
        FsmGameObject CarGameObject = fsm.FsmVariables.GetFsmGameObject("storePlayerCar");
        CarGameObject.Value = playerCar;
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("sending event fly");
        fsm.Fsm.Event(stateName);
	}
	
	/// <summary>
	/// Score = round(pathDuration / duration * score.x); for example, pathDuration 20, duration 25
	/// and score.x 80 give 0.8 * 80 = 64. Only score.x is used. Zeroing startPathTime first makes
	/// Update treat the finished run as not in progress.
	/// </summary>
	public void showFinalScore(Vector2 score,GameObject completedPath)
	{
		pfPathScript.startPathTime=0.0f;
		currentScoreLabel.text="";
		
		currentTimeLabel.text="";
		
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("path name: " + completedPath.name);
		
		float finalScore=Mathf.Round((pfPathScript.pathDuration/pfPathScript.duration) * score.x);
		
		if(finalScoreLabel!=null)
		{
			if(pfPathScript.startPathTime>0.0f && pfPathScript.isInsidePath==false)
				finalScoreLabel.text="";
			else
				finalScoreLabel.text="Final Score: " +  finalScore;
			
			
			//populating score pipes
			string game_type=PlayerPrefsWrapper.GetString("gameType","time");
			string path_type=PlayerPrefsWrapper.GetString("PathToLoad","Curve");
			// The score list entry is keyed by scene, game type (default "time") and path name
			// (default "Curve"), which differs from the high-score key below.
			string levelStr=Application.loadedLevelName+"_"+game_type+"_"+path_type;
			
			ScoreManager obj = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
			if (obj)
			{
				obj.PushLevel( new ScoreManager.Level( levelStr, "", finalScore, 0 ) );//string itemName, string teamName, float teamTotal, int itemIcon
			}
			
			//update highscore on playerpref
			string highScoreString=Application.loadedLevelName + "_" + completedPath.name + "_Score";
			float highScore=PlayerPrefsWrapper.GetFloat(highScoreString, 0.0f);
			
			if(Manager.Instance!=null && Manager.Instance.Release==false)
				Debug.Log("prev score: " + highScore);
			
			// The stored best is replaced only by a strictly higher score.
			if(highScore<finalScore)//less than
				PlayerPrefsWrapper.SetFloat(highScoreString,finalScore);
		}
		
		// Continuing the example, 64 is not above highScoreLimit 75, so the camera looks at the
		// path; it is at least 50, so the board's "Explosion" machine receives "Animation Start".
		setCamToPath(finalScore);
		
		if(finalScore>=50.0f)
		{
			var fsm_explode = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
			fsm_explode.Fsm.Event("Animation Start");
		}
		
		
	}
	
	/// <summary>
	/// Uses the same formula as showFinalScore, so the live value matches the final one for the
	/// same inputs.
	/// </summary>
	public void showCurrentScore(Vector2 score)
	{
		float currentScore=Mathf.Round((pfPathScript.pathDuration/pfPathScript.duration) * score.x);
		if(currentScoreLabel!=null)
			currentScoreLabel.text="Current Score: " +  currentScore;
	}
	
	/// <summary>
	/// Marks "&lt;scene&gt;_&lt;next path&gt;_Status" as unlocked and points marker and
	/// restartPoint at the next path's start marker and spawn point, so a later resetCarToMarker
	/// puts the car there.
	/// </summary>
	public void unlockPath(GameObject nextPath)
	{
		string pathToUnlock=Application.loadedLevelName + "_" + nextPath.name+ "_Status";
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("pathtoUnlock: " + pathToUnlock);
		PlayerProgress.UnlockLevel(pathToUnlock);
		continueButton.gameObject.SetActiveRecursively(true);
		marker=getChildInParent(nextPath.transform.parent.gameObject,"StartMarker");
		restartPoint=getChildInParent(nextPath.transform.parent.gameObject,"SpawnPoint");
		
		if(marker!=null)
			marker.SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Order matters here: switchToNextPath runs first so that the sprite, the high-score key and
	/// the fly-by target below all read the new path. Input is turned off; StartPathMode is the
	/// method here that turns it back on.
	/// </summary>
	public void enableNextPath()//called by button "Next Path"
	{
		RelayGUIInput rg2 = ((RelayGUIInput) GetComponent("RelayGUIInput"));
		rg2.enableControls=false;
		pfPathScript.switchToNextPath();
		continueButton.gameObject.SetActiveRecursively(false);
		
		pfPathScript.startPathTime=0.0f;
		pathSprite.spriteName=pfPathScript.path.name;
		pathSprite.gameObject.SetActiveRecursively(true);
		
		string highScoreString=Application.loadedLevelName + "_" + pfPathScript.path.name + "_Score";
		ScoreManager obj = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
		
		if (obj)
		{
			obj.NewLevel(highScoreString);
		}
		//load highscore
		
		float highScore=PlayerPrefsWrapper.GetFloat(highScoreString, 0.0f);
		
		highScoreLabel.text="Highest Score: " + highScore;
		highScoreLabel.gameObject.SetActiveRecursively(true);
		
		currentScoreLabel.text=string.Empty;
		currentTimeLabel.text=string.Empty;
		finalScoreLabel.text=string.Empty;
		
		//reset car to marker position
		resetCarToMarker();
		
		// Sends "Reset" to the board's explosion machine before the fly-by replays.
		var fsm_explode = ActionHelpers.GetGameObjectFsm(targetBoard, "Explosion");
		fsm_explode.Fsm.Event("Reset");
		
		string stateName="StartFlyBy";
		//move camera from target to player
		var fsm = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
        if (fsm==null) 
		{
            return;
        }
		
		//copy the value to the variable
        FsmGameObject CarGameObject = fsm.FsmVariables.GetFsmGameObject("storePlayerCar");
        CarGameObject.Value = playerCar;
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("sending event fly");
		// Unlike InitCameraFlyBy, this also switches camLookAt off, because setCamToPath had aimed
		// it at the path or the board.
		camLookAt.enabled=false;
		smLookAt.target=pfPathScript.path.transform.parent;
		smLookAt.enabled=true;
        fsm.Fsm.Event(stateName);
	}
	
	public void setCamToPlayer(GameObject playerCar)//called by fsm
	{
		if(! enabled)
			return;
		smLookAt.target=playerCar.transform;
	}
	
	/// <summary>
	/// The camera stands at the car and looks at the board for scores above highScoreLimit,
	/// otherwise at the path root; "Main Camera" is told to switch, and no error is raised if
	/// nothing handles the message.
	/// </summary>
	public void setCamToPath(float scoreX)
	{
		camLookAt.pos = pfPathScript.playerTransform;
		if(scoreX> highScoreLimit){
			camLookAt.target=targetBoard.transform;
		}else
			camLookAt.target=pfPathScript.path.transform.parent.transform;
		GameObject.Find("Main Camera").SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);//camera to lookat other target
	}
	
	public void resetCarToMarker()
	{
		// Sends the restart point's transform to the resetCar handler of the "MAIN" object.
		GameObject.Find("MAIN").SendMessage("resetCar", restartPoint.transform, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Searches only direct children and returns the first whose name matches exactly, or null when
	/// none does.
	/// </summary>
	GameObject getChildInParent(GameObject parent,string childName)
	{
		GameObject childObj=null;
		
		foreach(Transform children in parent.transform){
					
			if(children.gameObject.name==childName){
						childObj=children.gameObject;
						break;
			}
				
		}
		
		return childObj;
	}
	
	/// <summary>
	/// Runs the same direct-child search for "StartMarker", then sets that marker's active state to
	/// flag when one is found.
	/// </summary>
	GameObject setMarker(GameObject pathObject,bool flag)
	{
		GameObject findMarker=null;
		foreach(Transform children in pathObject.transform){
					
			if(children.gameObject.name=="StartMarker"){
						findMarker=children.gameObject;
						break;
			}
				
		}
		
		if(findMarker!=null)
			findMarker.SetActiveRecursively(flag);
		return findMarker;
	}
}
