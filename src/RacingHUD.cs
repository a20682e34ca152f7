/*
 * Drives the in-race HUD: a speedometer needle, HUD elements that slide with throttle and
 * steering, a speed-scaled shake on those elements and a camera, and labels for speed, lap,
 * position and time read from a RacingSystem. Update does its work only every sixth frame and adds
 * offsets to positions captured in Start, so offsets never build up. The shake samples a random
 * spline at a phase that cycles faster with speed. RaceIsFinished saves the results and, two
 * seconds later, callRaceResult sends OnPress and disables the HUD.
 */
using UnityEngine;

public class RacingHUD :MonoBehaviour {
	
	public RacingSystem racingSystem;
	
	public GameObject car;
	
	/// <summary>
	/// Setting Car also refreshes the cached CarControl and OutOfRoadChecking that Update reads.
	/// </summary>
	public GameObject Car
	{
		set{
			car = value;
			carControl = car.GetComponent<CarControl>() ;
			checker = car.GetComponent<OutOfRoadChecking>();
		}
	}
	
	private CarControl carControl;
	private OutOfRoadChecking checker;
	
	public GameObject speedoNeedle;
	public int speedoMaxAngle;
	public int speedoMaxSpeed;

	/// <summary>
	/// Forward and sideways velocity only, so the speed ignores vertical motion.
	/// </summary>
	Vector2 speedoVel;
	Vector3 speedoAngles;
	Vector3 speedoStartAngles;
	
	//moving effect
	public float hudMoveDist;
	public float hudMoveSpeed;
	public float hudSteerDist;
	
	Vector3 hudMoveVec;
	
	private Vector3 orginalPos;
	
	//shake effect
	public GameObject cameraObject;
	public Vector3 cameraShakeAmount;
	private Vector3 orginalCameraPosition;
	
	public float camMoveDist;
	public float camMoveSpeed;
	Vector3 camMoveVec;
	
	
	public GameObject[] shakingObjects;
	private Vector3[] originalShakingPositions;
	
	public Vector3 shakeAmount;
	public float shakeTime = 1.0f;
	private float elapsedShakeTime = 0.0f;
	public iTween.LoopType shakeLoopType;
	public Space shakeSpace;
	
	private CatmullRomSplines shakeSpline;
	private Vector3 shakeVec;
	
	/// <summary>
	/// Builds 20 random points with each axis from -1.0 to 0.8: Random.Range with ints excludes the
	/// upper bound, giving -5..4, divided by 5.
	/// </summary>
	private void createShakeSpline() {
		shakeSpline = new CatmullRomSplines();
		for(int i = 0 ; i < 20; i++) {
			float x = UnityEngine.Random.Range(-5,5) / 5.0f;
			float y = UnityEngine.Random.Range(-5,5) / 5.0f;
			float z = UnityEngine.Random.Range(-5,5) / 5.0f;
			shakeSpline.AddPoint(new Vector3(x,y,z));
		}
	}
	
	private Vector3 inputVec;
	
	// Use this for initialization
	void Start () {
		
		if(car != null){
			carControl = car.GetComponent<CarControl>();
			checker = car.GetComponent<OutOfRoadChecking>();
		}
		
		// Colour code inserted as a tag into the lap and position labels.
		themeColor = PlayerPrefs.GetString("themeColor", "FFA31D");
		
		speedoAngles = Vector3.zero;
		
		if(speedoNeedle)
			speedoStartAngles = speedoNeedle.transform.localEulerAngles;
		
		hudMoveVec = Vector3.zero;
		
		if(cameraObject != null)
			orginalCameraPosition = cameraObject.transform.localPosition;
		
		// Base positions are recorded once so Update can set base plus offsets instead of adding
		// to the current position.
		if(shakingObjects.Length > 0) {
			originalShakingPositions = new Vector3[shakingObjects.Length]; 
			for(int i = 0;i < shakingObjects.Length;i++) {
				originalShakingPositions[i] = shakingObjects[i].transform.localPosition;
			}
		}
		
		createShakeSpline();
		
		if(finalResultHud){
			finalResultHud.SetActiveRecursively(false);
		}
		insideCamera = FindObjectOfType(typeof(CamFixTo)) as CamFixTo;
	}
	
	
	
	void Awake() {
		createShakeSpline();
	}
	
	
	private int updateInputEvery = 6;
	
	private int currentUpdate = 0;
	
	//Label
	public UILabelDynamic speedLabel;
	public UILabelDynamic lapCounter;
	public UILabelDynamic order;
	public UILabelDynamic time;
	
	
	private float lastCarCollisionTime = 0; 
	
	// Update is called once per frame
	void Update () {
	
		if(car == null) {
			Debug.LogError("RacingHUD : car is null ");			
			enabled = false;
			return;
		}
		
		currentUpdate++;
		
		// With updateInputEvery 6, currentUpdate reaches 6 on every sixth call, resets, and only
		// then does the rest run.
		if(currentUpdate >= updateInputEvery) {
			currentUpdate = 0;
		} else {
			return;
		}
		
		speedoVel.x = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
		speedoVel.y = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
		
		float speedms = speedoVel.magnitude;
		
		float kmh = 3.6f * (speedms);
		
		if(speedoNeedle) {
			// Needle angle grows linearly with speed: speedoMaxAngle 270 and speedoMaxSpeed 200 at
			// 100 km/h gives -135 degrees on x from the start angle.
			speedoAngles.x = -speedoMaxAngle * (kmh / speedoMaxSpeed);
			speedoNeedle.transform.localEulerAngles = speedoStartAngles + speedoAngles;
		}
		
		// Throttle above half pushes HUD and camera offsets toward their maximum distances;
		// otherwise they ease back, the clamps keeping both within 0..max.
		if(carControl.motorInput > 0.5f) {
			hudMoveVec.z += Time.deltaTime * hudMoveSpeed; 
			hudMoveVec.z = Mathf.Clamp(hudMoveVec.z, 0, hudMoveDist);
			camMoveVec.z += Time.deltaTime * camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0 , camMoveDist);
			inputVec.z = 1; 
		} else {
			hudMoveVec.z -= Time.deltaTime * hudMoveSpeed;
			hudMoveVec.z =  Mathf.Clamp(hudMoveVec.z, 0, hudMoveDist);	
			camMoveVec.z -= Time.deltaTime * camMoveSpeed;
			camMoveVec.z = Mathf.Clamp(camMoveVec.z, 0 , camMoveDist);
			inputVec.z = 0;
		}
		
		inputVec.x = carControl.steerInput;
		
		// speedPercent reaches 1 at half of speedoMaxSpeed; with max 200, 50 km/h gives 0.5 and a
		// shake period of half shakeTime, never below 0.1 s.
		float speedPercent = Mathf.Clamp(kmh / speedoMaxSpeed * 2.0f, 0 , 1.0f);
		float interpolatedTime = shakeTime * (1.0f - speedPercent) ;
		interpolatedTime = Mathf.Max(interpolatedTime, 0.1f);
		elapsedShakeTime+= Time.deltaTime;
		if(elapsedShakeTime  > interpolatedTime) {
			elapsedShakeTime = 0.0f;
		}
		
		float percent = elapsedShakeTime / interpolatedTime;
		
		shakeSpline.GetInterpolatedPoint(percent, out shakeVec);
		
		//real shake
		
		Vector3 realAmount = shakeAmount * speedPercent;
		
		Vector3 realShake = shakeVec;
		realShake.x *= realAmount.x;
		realShake.y *= realAmount.y;
		realShake.z *= realAmount.z;
		
		if(shakingObjects.Length > 0) {
			
			for(int i = 0 ; i < shakingObjects.Length ; i++ ) {
				// Elements with negative local x move one way along z with steering, the others
				// the opposite way.
				if(shakingObjects[i].transform.localPosition.x < 0) {
					shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + realShake + Vector3.forward * hudSteerDist * inputVec.x;	
				} else {
					shakingObjects[i].transform.localPosition = originalShakingPositions[i] + hudMoveVec + realShake - Vector3.forward * hudSteerDist * inputVec.x;		
				}
				
			}
		}		
		
		Vector3 realCameraAmount = cameraShakeAmount * speedPercent;
		
		if(insideCamera && insideCamera.enabled == false)
			realCameraAmount = Vector3.zero;
 			
		Vector3 realCameraShake = shakeVec;
		realCameraShake.x *= realCameraAmount.x;
		realCameraShake.y *= realCameraAmount.y;
		realCameraShake.z *= realCameraAmount.z;
		
		if(cameraObject != null) {
			// camMoveVec is subtracted, moving the camera opposite to the HUD offset.
			cameraObject.transform.localPosition = orginalCameraPosition - camMoveVec + realCameraShake;
		}
		
		if(racingSystem != null) 
		{
			if(speedLabel != null)
			{
				speedLabel.TextKey = ((int)racingSystem.carSpeed).ToString(); 
			}
			
			// The lap is shown one-based, never below 1, since negative values are first clamped
			// to 0.
			int l = Mathf.Max(0, racingSystem.checkPointChecker.lap);		
			
			if(lapCounter)
				lapCounter.TextKey = "[" + themeColor + "]" + ( l + 1 ) +"[FFFFFF]/" + racingSystem.LapNumber;
			
			if(order)
				order.TextKey = "[" + themeColor + "]" + ( racingSystem.order + 1 )  + "[FFFFFF]/" + (racingSystem.aiCars.Count + 1);
			
			if(time != null) {
				// Splits whole seconds into h : m : s, e.g. 3725 gives 1 : 2 : 5, without zero
				// padding.
				int rt = (int)racingSystem.raceTime;
				int s = rt % 60;
				int m = (rt / 60) % 60;
				int h = ((rt / 60 ) / 60 ) % 60;
				time.TextKey = ( h .ToString()) + " : " + (m.ToString()) + " : " + (s.ToString()) ;
			}
		}
		
		lastCarCollisionTime += Time.deltaTime;
	}
	
	//car collision event
	void OnGameObjectCollision(GameObject obj) {
		lastCarCollisionTime = 0;
	}
	
	
	//transition to race result and exit
	
	public GameObject finalResultHud;
	
	public UILabel finalPosLabel;
	public UILabel finalTimeLabel;
	public UILabel finalWrongWayLabel;
	public UILabel finalOutOfTrackLabel;
	public UILabel finalSpeedFinesLabel;
	public UILabel finalScoreValue;
	
	private CamFixTo insideCamera = null;
	
	private void RaceIsFinished() {
		GameObject hudUIRoot = transform.FindChild("UI Root (3D)").gameObject;
		hudUIRoot.SetActiveRecursively(false);
		
		PlayerPrefsWrapper.SetString("RacePosition",racingSystem.finalOrder.ToString());
		
		int rt = (int)racingSystem.finalTime;
		int s = rt % 60;
		int m = (rt / 60) % 60;
		int h = ((rt / 60 ) / 60 ) % 60;
		string timeText = h.ToString() + ":" + m.ToString() + ":" + s.ToString() ;
		PlayerPrefsWrapper.SetString("RaceTime",timeText);
		
		// Fines are stored as one total of the wrong-way, out-of-track and speed-fine counts.
		int t = ( racingSystem.finalWrongWayCount + racingSystem.finalOutOfTrackCount + racingSystem.finalSpeedFinesCount );
		PlayerPrefsWrapper.SetString("RaceFines",t.ToString());
		
		
		
		Invoke("callRaceResult",2.0f);
	}
	
	private string themeColor;
	
	void callRaceResult(){
		
		// OnPress is sent only while no object named RaceResult exists; the HUD is disabled either
		// way.
		if(GameObject.Find("RaceResult") == null ) {
			
			if(Manager.Instance != null && Manager.Instance.Release == false){
				Debug.Log("Do Load race result");
			}
			gameObject.SendMessage("OnPress",true,SendMessageOptions.DontRequireReceiver);
			
			if(Manager.Instance != null && Manager.Instance.Release == false){
				Debug.Log("finish calling loading");
			}
		}
		
		enabled = false;
		
	}
	
	
	
}
