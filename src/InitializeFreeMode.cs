/*
 * Sets up a free-play scene in Start. It spawns the player car from Resources using the model name
 * saved in player prefs and hands it to CarMain as car 0 with control disabled. It then points the
 * camera obstruction check, the input relay and every object tagged Laser at that car. Next it
 * shows the stored high score for the loaded level. Finally it either starts a camera fly-by
 * through a PlayMaker FSM or, when the main camera has no LookAtTheTarget, calls StartFreeMode.
 * InitCar must run before any step that reads playerCar.
 */
using UnityEngine;

public class InitializeFreeMode : MonoBehaviour 
{
	public Transform spawnPosition;
	public GameObject playerCar;
	public string defaultCar = "LandCruiser";
	public string current_body_model;
	
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;
	
	public UILabel highScoreLabel;
    private CarControl currentCarControl;

    private void OnEnable()
    {
    }
	
	// Use this for initialization
	void Start () 
	{
		if(enabled == false)
			return;

		// Resets the time scale to 1, since that value carries over from whatever scene set it
		// last.
		Time.timeScale = 1;
		
		// initialize the car...
		InitCar();
		
		CarMain main = (CarMain)GetComponent("CarMain");


		
		currentCarControl = playerCar.GetComponent<CarControl>();
        // The spawned car's CarControl replaces what CarMain held in slot 0. That car is then
        // disabled and selected, in that order.
        main.Cars[0] = currentCarControl;
		
		// disable control over the car...
        main.DisableCar(main.Cars[0]);
		main.SelectCar(main.Cars[0]);
	
		CameraObstruct smCameraObstruct = GameObject.Find("MainCamera").GetComponent<CameraObstruct>();
		smCameraObstruct.playerTransform = playerCar.transform;
		
		RelayGUIInput relayInput = GetComponent<RelayGUIInput>();
		relayInput.callStart();
	
		// fix look at targets for chaser police cars
		GameObject[] policeCars = GameObject.FindGameObjectsWithTag("Laser");
		// Each object tagged Laser is expected to carry a LookAtTarget, which is aimed at the new
		// player car.
		foreach(GameObject car in policeCars)
		{
			LookAtTarget laser = car.GetComponent<LookAtTarget>();
			laser.target = playerCar.transform;
		}
	
		// High scores are keyed by scene name; for example, a scene named City reads City_Score,
		// or 0 when nothing is stored.
		string key = Application.loadedLevelName+"_Score";
		float highScore = PlayerPrefsWrapper.GetFloat(key, 0.0f);

		if(highScoreLabel != null)
			highScoreLabel.text = "Highest Score: " + highScore;
		

			
		// smLookAt is overwritten with the main camera's component here, and setCamToPlayer reuses
		// it later.
		smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
        if (smLookAt != null)
        {
            smLookAt.target = playerCar.transform;
            smLookAt.enabled = true;
            InitCameraFlyBy();
        }
        else
        {
            StartFreeMode();
        }
	}
	
	
	
	public void StartFreeMode()
	{
		if(enabled == false)
			return;
		if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("Calling StartGame from " + gameObject.name);
        }
	}
	
	private void InitCar()
	{
        // Falls back to defaultCar when no model has been saved. The name must match a prefab
        // under a Resources folder for the load to return an object.
        current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("current_body_model: " + current_body_model);
        }

            GameObject carObj = (GameObject)Resources.Load(current_body_model);
            // The new instance replaces whatever playerCar held from the inspector.
            playerCar = (GameObject)Instantiate(carObj, spawnPosition.position, spawnPosition.rotation);
		
	}
	
	private void InitCameraFlyBy()
	{
		string eventToSend = "StartFlyBy";
		// The CameraFlyBy FSM on StartCameraPath receives the car through its storePlayerCar
		// variable before StartFlyBy is sent. Without that FSM the fly-by is skipped, and
		// StartFreeMode is not called either.
		PlayMakerFSM fsmObj = HutongGames.PlayMaker.ActionHelpers.GetGameObjectFsm(GameObject.Find("StartCameraPath"), "CameraFlyBy");
		
		if(fsmObj == null)
			return;
		
		HutongGames.PlayMaker.FsmGameObject f = fsmObj.FsmVariables.GetFsmGameObject("storePlayerCar");
		f.Value = playerCar;
		

        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("sending event fly");
        }

		fsmObj.Fsm.Event(eventToSend);
	}
	
	/// <summary>
	/// Finds the first direct child named StartMarker, sets its active state to flag and returns
	/// it, or returns null when there is none.
	/// </summary>
	private GameObject setMarker(GameObject pathObject, bool flag)
    {
		GameObject marker = null;
        foreach (Transform t in pathObject.transform)
        {
            if (t.gameObject.name == "StartMarker")
            {
                marker = t.gameObject;
                break;
            }
        }
        if (marker != null)
        {
            marker.SetActiveRecursively(flag);
        }
		return marker;
    }

    /// <summary>
    /// Retargets the camera to another car; smLookAt must already have been set by Start.
    /// </summary>
    public void setCamToPlayer(GameObject playerCar)
    {
        if (enabled == false)
            return;
        
        smLookAt.target = playerCar.transform;
    }
}
