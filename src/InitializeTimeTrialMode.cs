/*
 * Runs a timed cone-collecting mode. Start spawns the selected car, wires it to the car manager,
 * the input relay and the laser aimers, and shows the stored best for the chosen difficulty. It
 * then either plays a camera fly-by or starts the mode at once. StartTimetrialMode resets the
 * clock and places the first cone. Each coneCollected call places the next cone and adds time,
 * while Update counts the clock down once per second and calls showGameOver at zero, which saves
 * the best cone count, slows time and shows the results. ResetLevel restores normal time and
 * reloads the scene.
 */
using UnityEngine;
using HutongGames.PlayMaker;

public class InitializeTimeTrialMode : MonoBehaviour
{
	
	public Transform spawnPosition;
	public string defaultCar="LandCruiser";
	public LookAtTarget[] laserLookAtTarget;
	public GameObject playerCar;
	
	public string current_body_model;
	
	public LookAtTheTarget smLookAt;	
	public GameObject targetFSMObject;
	
	/// <summary>
	/// The entry in use is picked by the name "Cone" + difficulty, and currentConeIndex points at
	/// it.
	/// </summary>
	public GameObject[] conePrefab;
	public GameObject nextCone;
	public int currentConeIndex;
	public Transform coneSpawnPoint;
	
	public CamSmoothLookAtFromPos camLookAt;
	
	
	/// <summary>
	/// Half-width of the square on x and z, centred on coneSpawnPoint, where cones appear.
	/// </summary>
	public float coneSpawnRadius=50.0f;
	
	//timer
	public float lastTime;
	public float startTime;
	public UILabel timeLeftLabel;
	public UILabel countLabel;
	public UILabel gameOverCountLabel;
	public UILabel highScoreLabel;
	public UILabel gameOverLabel;
	public UILabel totalTimeLabel;
	public float totalTime;
	
	public GameObject gameOverWindow;
	
	/// <summary>
	/// Seconds left: each tick removes one, and each collected cone adds coneValue + 1.
	/// </summary>
	private float timeLeft=30.0f;
	public float DefaultTime=30.0f;
	public int count=0;
	
	public UILabel difficultyLabel;
	public string currentDifficulty="Easy";//default
	
	public UIImageButton continueButton;
	
	public bool isGameOver;
	
	void OnEnable()
	{
		
	}
	
	//================== SELECT CAR =========================
	void InitCar()
	{
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);//selected car
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("current_body_model: "+current_body_model);
		GameObject carPrefab = (GameObject)Resources.Load(current_body_model);
		playerCar = (GameObject)Instantiate(carPrefab, spawnPosition.position, spawnPosition.rotation);
	}
	
	/// <summary>
	/// Stores the car in the "CameraFlyBy" machine's "storePlayerCar" variable before firing
	/// "StartFlyBy", so the state begins with the car set; without that machine nothing more
	/// happens.
	/// </summary>
	void InitCameraFlyBy()
	{
		string stateName="StartFlyBy";
		smLookAt.target=playerCar.transform;
		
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
	
	
	
	//================== START =========================
	void Start() {
		if(! enabled)
			return;
		InitCar();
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
		
		
		// Best scores are keyed "<scene>_<gameType>_<difficulty>", the same key that showGameOver
		// updates.
		currentDifficulty=PlayerPrefsWrapper.GetString("TimeTrialDifficult");
		string highScoreString=Application.loadedLevelName+"_" +PlayerPrefsWrapper.GetString("gameType")+ "_"+ currentDifficulty;
		int highScore=PlayerPrefsWrapper.GetInt(highScoreString, 0);
		
		highScoreLabel.text="Highest Score: " + highScore;
		
		// With a look-at script, the fly-by runs first and the mode is started through the public
		// StartTimetrialMode; without one, the mode starts immediately.
		if(smLookAt!=null){
		
			smLookAt.target=playerCar.transform;
			smLookAt.enabled=true;
			InitCameraFlyBy();
		}else
			StartTimetrialMode();
	}
	
	public void StartTimetrialMode()
	{
		if(! enabled)
			return;
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("Calling StartGame from " + name);
		
		ResetTimer();
		
		spawnCone();
	}
	
	public void ResetTimer() {
		timeLeft=DefaultTime;
		lastTime=startTime=Time.time ;
		gameOverWindow.SetActiveRecursively(false);
		//difficulty
		currentDifficulty=PlayerPrefsWrapper.GetString("TimeTrialDifficult","Easy");
		
		//load highscore
		string highScoreString=Application.loadedLevelName+"_" +PlayerPrefsWrapper.GetString("gameType")+ "_"+ currentDifficulty;
		int highScore=PlayerPrefsWrapper.GetInt(highScoreString, 0);
		
		highScoreLabel.text="Highest Score: " + highScore;
		highScoreLabel.gameObject.SetActiveRecursively(false);
		
		timeLeftLabel.text="Time Left: " + timeLeft;
		timeLeftLabel.gameObject.SetActiveRecursively(true);
		
		//difficulty
		for(int i=0;i<conePrefab.Length;i++){
			if(conePrefab[i].name=="Cone"+currentDifficulty){
				currentConeIndex=i;
				if(Manager.Instance!=null && Manager.Instance.Release==false)
					Debug.Log("current diff: " + "Cone"+currentDifficulty);
				break;
			}
		}
		
		
		
		difficultyLabel.text="Difficulty: " + currentDifficulty;
		difficultyLabel.gameObject.SetActiveRecursively(false);
		
		countLabel.gameObject.SetActiveRecursively(true);
		gameOverCountLabel.gameObject.SetActiveRecursively(false);
		totalTime=0.0f;
		// Shows minutes, whole seconds and hundredths; for example, 75.42 s gives 1:15:42. Here
		// totalTime is zero, so the label reads 0:0:0.
		int min= (int)totalTime / 60;
		int sec = (int)(totalTime % 60);
		int milliSec= (int)((totalTime * 100) % 100);
		totalTimeLabel.text="Total time: " + min + ":" + sec + ":" + milliSec;
		totalTimeLabel.gameObject.SetActiveRecursively(false);
		
		gameOverLabel.text="TIME UP!!!";
		gameOverLabel.gameObject.SetActiveRecursively(false);
		
		continueButton.gameObject.SetActiveRecursively(false);
		
		countLabel.gameObject.SetActiveRecursively(true);
		
		isGameOver=false;
	}
	
	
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
	
	/// <summary>
	/// Ignored after game over. The next cone is placed before the count changes, so the camera
	/// turns to it at once; for example, a coneValue of 2 adds 3 seconds. Only cones with a
	/// positive value raise the stored per-difficulty counter "Cone&lt;difficulty&gt;Count".
	/// </summary>
	public void coneCollected(float coneValue)
	{
		if(isGameOver)
			return;
		
		spawnCone();
		timeLeft+=coneValue+1.0f;
		count+=1;
		countLabel.text="Cones: " + count;
		gameOverCountLabel.text="Cones: " + count;
		if(coneValue>0.0f){
			
			string coneCountKey="Cone"+currentDifficulty+"Count";
			//save count
			int coneCount=PlayerPrefsWrapper.GetInt(coneCountKey, 0);
			coneCount+=1;
			PlayerPrefsWrapper.SetInt(coneCountKey,coneCount);
		}
	}
	
	/// <summary>
	/// Picks x and z each uniformly within ±coneSpawnRadius of coneSpawnPoint, keeps its height,
	/// tilts the cone -90° about x, then aims camLookAt from the car at the new cone.
	/// </summary>
	public void spawnCone()
	{
		Vector3 spawnPos=coneSpawnPoint.position;
		spawnPos.x+= Random.Range(-coneSpawnRadius,coneSpawnRadius);
		spawnPos.z+= Random.Range(-coneSpawnRadius,coneSpawnRadius);
		nextCone=(GameObject)Instantiate(conePrefab[currentConeIndex],spawnPos,Quaternion.Euler(-90,0,0));
		
		camLookAt.pos=playerCar.transform;
		camLookAt.target=nextCone.transform;
		GameObject.Find("Main Camera").SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);//camera to lookat other target
		
	}
	
	/// <summary>
	/// lastTime moves only when a tick fires, so a frame arriving 1.3 s after the last tick removes
	/// one second and starts the next one-second wait from that frame; the extra 0.3 s is dropped.
	/// </summary>
	void Update()
	{
		if(isGameOver)
			return;
		float currentTime=Time.time;
		float diffTime=currentTime-lastTime;
		totalTime=Time.time-startTime;
		
		if(diffTime>=1.0f)
		{
			timeLeft-=1;
			
			timeLeftLabel.text="Time Left: " + timeLeft;
			lastTime=Time.time;
		}
		
		if(timeLeft<=0.0f)
		{
			showGameOver();
		}
	}
	
	/// <summary>
	/// isGameOver is set first so that Update and coneCollected stop acting. The best is replaced
	/// only by a strictly higher count, and the same key names the score list entry.
	/// </summary>
	void showGameOver()
	{
		isGameOver=true;
		
		destroyAllCones();
		
		// Game time runs at a quarter of normal speed behind the results window.
		Time.timeScale = 0.25f;
		gameOverWindow.SetActiveRecursively(true);
		gameOverLabel.gameObject.SetActiveRecursively(true);
		
		//load highscore
		currentDifficulty=PlayerPrefsWrapper.GetString("TimeTrialDifficult","Easy");

		string game_type=PlayerPrefsWrapper.GetString("gameType");
		string difficulty=PlayerPrefsWrapper.GetString("TimeTrialDifficult","Easy");
		string levelStr=Application.loadedLevelName+"_" +game_type+ "_"+ difficulty;
		
		int highScore=PlayerPrefsWrapper.GetInt(levelStr, 0);
		
		if(highScore<count){
			highScore=count;
			PlayerPrefsWrapper.SetInt(levelStr,highScore);
		}
		
		//populating score pipes
		
		ScoreManager obj = (ScoreManager)FindObjectOfType(typeof(ScoreManager));
		if (obj)
		{
			obj.PushLevel( new ScoreManager.Level( levelStr, "", count, 0 ) );//string itemName, string teamName, float teamTotal, int itemIcon
		}
		
		highScoreLabel.text="Highest Score: " + highScore;
		highScoreLabel.gameObject.SetActiveRecursively(true);
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		difficultyLabel.text="Difficulty: " + currentDifficulty;
		difficultyLabel.gameObject.SetActiveRecursively(true);
		countLabel.text="Cones: " + count;
		gameOverCountLabel.text="Cones: " + count;
		
		countLabel.gameObject.SetActiveRecursively(false);
		gameOverCountLabel.gameObject.SetActiveRecursively(true);
		int min= (int)totalTime / 60;
		int sec = (int)(totalTime % 60);
		int milliSec= (int)((totalTime * 100) % 100);
		totalTimeLabel.text="Total time: " + min + ":" + sec + ":" + milliSec;
		totalTimeLabel.gameObject.SetActiveRecursively(true);
		continueButton.gameObject.SetActiveRecursively(true);
		
		if(Manager.Instance!=null && Manager.Instance.Release==false)
			Debug.Log("Game Over!");	
	}
	
	/// <summary>
	/// Removes every pickableObject in the scene, not only nextCone.
	/// </summary>
	void destroyAllCones(){//all cones including second cone
		pickableObject[] cones=(pickableObject[])FindObjectsOfType(typeof(pickableObject)) ;
		for(int i=0;i<cones.Length;i++){
			Destroy(cones[i].gameObject);
		}
	}
	
	/// <summary>
	/// timeScale is global and survives a scene load, so it is put back to 1 before reloading.
	/// </summary>
	public void ResetLevel() {
		Time.timeScale=1.0f;
		Application.LoadLevel(Application.loadedLevelName);
	}
	
	public void setCamToPlayer(GameObject playerCar)//called by fsm
	{
		if(! enabled)
			return;
		smLookAt.target=playerCar.transform;
	}
	
}
