/*
 * Turns player input from the keyboard, the device accelerometer, on-screen NGUI buttons, sliders,
 * stick and steering wheel, and motionsStick components into steer, motor, brake and handbrake
 * values on the selected car's CarControl. callStart must run first: it resolves the car through
 * CarMain, records the unflipped layout of every on-screen control, and loads the saved settings,
 * which in turn pick the control type. switchControl hides every widget, clears the input buffers
 * and shows only the chosen scheme's widgets, then mirrors the layout if the flip setting is on.
 * Each Update reads the active scheme into shared buffers, applies auto-accelerate, and then
 * pushes the buffers to the car. GUI callbacks (doAccelerate, doTurn and the others) write the
 * same buffers and set hold flags so that polled input does not overwrite a pressed button.
 */
using UnityEngine;

public class RelayGUIInput : MonoBehaviour {
	public enum ControlType { Keyboard, Joystick, Accelerometer, Joypad, Steering, MotionsStick };
	public enum BaseOrientation { Portrait, LandscapeLeft, LandscapeRight };
	public ControlType currentControl;
	/// <summary>
	/// Setting a car stores it and its CarControl, then runs callStart, which replaces both with
	/// the car returned by CarMain.getSelectedCar() and rebuilds the control layout.
	/// </summary>
	public GameObject CarObject
	{
		set {
			currentCarObject = value;
			currentCarControl = currentCarObject.GetComponent<CarControl>();
			callStart();
		}
	}
	
	/// <summary>
	/// Update returns at once while this is false, so nothing is read and the car's inputs are left
	/// as they were last written.
	/// </summary>
	public bool enableControls;
	/// <summary>
	/// Last input vector from the active scheme; the keyboard path packs steering into x and signed
	/// throttle into y, with reverse negative.
	/// </summary>
	public Vector3 filteredVector;
	// converters
	public float accToRevFactor = 1.0f;
	public float accToTurnFactor = 1.0f;
	public float revToTurnFactor = 1.0f;
	// buttons
	public GameObject accelerateButton;
	public GameObject reverseButton;
	public GameObject leftButton;
	public GameObject rightButton;
	public bool disableHandbrake;
	public bool disableReverse;
	public GameObject handbrakeButton;
	public GameObject boostButton;
	
	// sliders
	public UISlider accelerateSlider;
	public UIJoystick nguiStick;
	public UISteering nguiSteering;
	public UISlider steeringSlider;

	/// <summary>
	/// Unflipped local positions (and the handbrake's scale) captured in callStart; flipControls
	/// mirrors from these values and restores them, so they must be captured before any flip is
	/// applied.
	/// </summary>
	private Vector3 CACHEaccelerateButton;
	private Vector3 CACHEreverseButton;
	private Vector3 CACHEleftButton;
	private Vector3 CACHErightButton;
	private Vector3 CACHEhandbrakeButton;
	private Vector3 CACHEhandbrakeButtonScale;
	private Vector3 CACHEboostButton;
	private Vector3 CACHEaccelerateSlider;
	private Vector3 CACHEnguiStick;
	private Vector3 CACHEnguiSteering;
	private Vector3 CACHEsteeringSlider;
	private float cacheAccelerometerSensitivity;
	private float cacheSteeringSensitivity;
	private float accelerometerSensitivity;
	private float steeringSensitivity;
	private bool controlFlip;
	/// <summary>
	/// The saved preference; the accelerate button is hidden when it is on.
	/// </summary>
	private bool autoAccelerate;
	/// <summary>
	/// Auto-accelerate value in effect this frame: reverse or handbrake input sets it to false, and
	/// releasing them restores it from autoAccelerate, so holding reverse stops the forced
	/// throttle.
	/// </summary>
	private bool m_autoAccelerate;
	/// <summary>
	/// Scales the final steerInput in updateCarControl for every scheme, not just the keyboard;
	/// Start resets it to 1.
	/// </summary>
	public float keyBoardSteeringSensitivity = 1.0f;

	/// <summary>
	/// Speed at which steering authority bottoms out in updateCarControl; higher values keep
	/// steering stronger at speed.
	/// </summary>
	public float steeringBasedOnVelocity_maxSpeed = 75.0f;

	// input buffers
	private float steerValue;
	/// <summary>
	/// forwardValue and reverseValue are both non-negative, usually 0 to 1, with reverse stored as
	/// a positive amount; updateCarControl turns them into gear, motor and brake.
	/// </summary>
	private float forwardValue;
	private float reverseValue;
	private float handbrakeValue;
	private bool flagOutValue;

	// modifiers for multiple buttons
	private bool someLeftBool;
	/// <summary>
	/// Hold flags: while a GUI control or script owns an axis, its flag is true and the polled
	/// keyboard, accelerometer or steering-wheel reading for that axis is skipped.
	/// </summary>
	private bool someRightBool;
	private bool someForwardBool;
	private bool someReverseBool;
	private bool someHandbrakeBool;
	private bool someBoostBool;
	
	// other variables
	private static float GEARSPEEDMIN = 0.2f;

	private CarMain carMain;
	private CarControl currentCarControl;
	public GameObject mainCamera;
	private GameObject currentCarObject;
	
	/// <summary>
	/// Every motionsStick component on this GameObject, collected in callStart and toggled together
	/// by enableMotionsStick.
	/// </summary>
	motionsStick[] mStick;
	/// <summary>
	/// Must run before switchControl or flipControls, because both depend on the cached positions
	/// and on mStick.
	/// </summary>
	public void callStart(){
		carMain = (CarMain)GetComponent("CarMain");
		currentCarControl = carMain.getSelectedCar();
		currentCarObject = currentCarControl.gameObject;

		mStick = gameObject.GetComponents<motionsStick>();
		
		// If a previous settings load left the layout mirrored, it is restored from the earlier
		// cache first, so that the positions recorded below are the unflipped ones.
		if(controlFlip)
			flipControls(false);
		CACHEaccelerateButton = accelerateButton.transform.localPosition;
		CACHEreverseButton = reverseButton.transform.localPosition;
		CACHEleftButton = leftButton.transform.localPosition;
		CACHErightButton = rightButton.transform.localPosition;
		CACHEhandbrakeButton = handbrakeButton.transform.localPosition;
		CACHEhandbrakeButtonScale = handbrakeButton.transform.localScale;
		CACHEboostButton = boostButton.transform.localPosition;
		CACHEaccelerateSlider = accelerateSlider.transform.localPosition;
		CACHEnguiStick = nguiStick.transform.localPosition;
		CACHEnguiSteering = nguiSteering.transform.localPosition;
		CACHEsteeringSlider = steeringSlider.transform.localPosition;

		// Loading the settings ends in SetControlType, so the saved scheme is enabled and the
		// layout flip is applied using the cache just filled.
		UpdateControlSettings();
	}
	
	public void UpdateControlSettings()
	{
		// Debug logging here and elsewhere only happens when a Manager instance exists and is not
		// marked Release.
		if( Manager.Instance != null && !Manager.Instance.Release )
			Debug.Log("update controls....");
		
		string ctStr;
		
		// Only the exact string "true" turns an option on; a missing key or any other text counts
		// as off.
		string cfStr = PlayerPrefsWrapper.GetString("ControlFlip", "false");
		if(cfStr == "true") {
			controlFlip = true;
		} else {
			controlFlip = false;
		}

		string acStr = PlayerPrefsWrapper.GetString("AutoAccelerate", "false");
		if(acStr == "true") {
			autoAccelerate = true;
		} else {
			autoAccelerate = false;
		}
		// The per-frame value starts equal to the preference and is then overridden by reverse or
		// handbrake input.
		m_autoAccelerate = autoAccelerate;

		accelerometerSensitivity = PlayerPrefsWrapper.GetFloat("AccelerometerSensitivity", 1f);
		steeringSensitivity = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
		// The steering wheel widget receives its sensitivity here; the accelerometer sensitivity
		// is used by getAccelerometerInput.
		nguiSteering.steeringSensitivity = steeringSensitivity;

		ctStr = GetControllerType();
		SetControlType(ctStr);

	}
	
	/// <summary>
	/// Returns the saved scheme name; when none is stored, Android and iPhone builds default to
	/// "Accelerometer" and every other platform to "Keyboard". No choice is written here;
	/// SetControlType saves it.
	/// </summary>
	public static string GetControllerType()
	{
		string ctStr;
		// get control type
		ctStr = PlayerPrefsWrapper.GetString("ControlType", string.Empty);
		if(ctStr == string.Empty) {
			
			if( Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer ) {
				
				// Game is built for Mobile platform
				ctStr = "Accelerometer";
				
			} else {
				
				ctStr = "Keyboard";
				
			}
		}
		return ctStr;
	}
	
	/// <summary>
	/// true moves every control to the mirrored side: anchors swap corners, and each x becomes the
	/// negated cached x. Left and right buttons trade places, so left gets -CACHErightButton.x. The
	/// steering slider is shifted by its own width, and the handbrake's x scale is negated. false
	/// restores the cached values and original anchors.
	/// </summary>
	public void flipControls(bool flag){
		if( Manager.Instance != null && !Manager.Instance.Release )
			Debug.Log("flip flag: "+flag);
		if(flag == true) {
			
			// flag is on
			// transform objects
			UIAnchor anchorSteering = nguiSteering.transform.parent.parent.GetComponent<UIAnchor>();
			anchorSteering.side = UIAnchor.Side.BottomRight;
			nguiSteering.transform.localPosition = new Vector3(-CACHEnguiSteering.x, nguiSteering.transform.localPosition.y, nguiSteering.transform.localPosition.z);
			nguiStick.transform.localPosition = new Vector3(-CACHEnguiStick.x, nguiStick.transform.localPosition.y, nguiStick.transform.localPosition.z);
			leftButton.transform.localPosition = new Vector3(-CACHErightButton.x, leftButton.transform.localPosition.y, leftButton.transform.localPosition.z);
			rightButton.transform.localPosition = new Vector3(-CACHEleftButton.x, rightButton.transform.localPosition.y, rightButton.transform.localPosition.z);
			// For example, a cached x of 100 with a full width of 200 gives -300.
			steeringSlider.transform.localPosition = new Vector3(-CACHEsteeringSlider.x - (steeringSlider.fullSize.x), steeringSlider.transform.localPosition.y, steeringSlider.transform.localPosition.z);
			
			UIAnchor anchorAccelerate = accelerateButton.transform.parent.parent.GetComponent<UIAnchor>();
			anchorAccelerate.side = UIAnchor.Side.BottomLeft;
			accelerateButton.transform.localPosition = new Vector3(-CACHEaccelerateButton.x, accelerateButton.transform.localPosition.y, accelerateButton.transform.localPosition.z);
			reverseButton.transform.localPosition = new Vector3(-CACHEreverseButton.x, reverseButton.transform.localPosition.y, reverseButton.transform.localPosition.z);
			accelerateSlider.transform.localPosition = new Vector3(-CACHEaccelerateSlider.x, accelerateSlider.transform.localPosition.y, accelerateSlider.transform.localPosition.z);
			boostButton.transform.localPosition = new Vector3(-CACHEboostButton.x, boostButton.transform.localPosition.y, boostButton.transform.localPosition.z);
			handbrakeButton.transform.localPosition = new Vector3(-CACHEhandbrakeButton.x, handbrakeButton.transform.localPosition.y, handbrakeButton.transform.localPosition.z);
			handbrakeButton.transform.localScale = new Vector3(-CACHEhandbrakeButtonScale.x, handbrakeButton.transform.localScale.y, handbrakeButton.transform.localScale.z);
			
		} else {
			
			// flag is off, normal position
			// transform objects
			UIAnchor anchorSteering = nguiSteering.transform.parent.parent.GetComponent<UIAnchor>();
			anchorSteering.side = UIAnchor.Side.BottomLeft;
			nguiSteering.transform.localPosition = CACHEnguiSteering;
			nguiStick.transform.localPosition = CACHEnguiStick;
			leftButton.transform.localPosition = CACHEleftButton;
			rightButton.transform.localPosition = CACHErightButton;
			steeringSlider.transform.localPosition = CACHEsteeringSlider;
			
			UIAnchor anchorAccelerate = accelerateButton.transform.parent.parent.GetComponent<UIAnchor>();
			anchorAccelerate.side = UIAnchor.Side.BottomRight;
			accelerateButton.transform.localPosition = CACHEaccelerateButton;
			reverseButton.transform.localPosition = CACHEreverseButton;
			accelerateSlider.transform.localPosition = CACHEaccelerateSlider;
			boostButton.transform.localPosition = CACHEboostButton;
			handbrakeButton.transform.localPosition = CACHEhandbrakeButton;
			handbrakeButton.transform.localScale = CACHEhandbrakeButtonScale;
		}
	}
	
	/// <summary>
	/// Runs once from Unity; the camera lookup by name only happens when none was assigned in the
	/// inspector.
	/// </summary>
	void Start () {
		if(mainCamera == null) {
			mainCamera = GameObject.Find("MainCamera");
		}
		
		if(mainCamera == null && Manager.Instance != null && !Manager.Instance.Release ) {
			Debug.Log("MainCamera not found.");
		}

		keyBoardSteeringSensitivity = 1;

		// Loads the AI accuracy into a static on ProRacingAI, defaulting to 100, by reading
		// PlayerPrefs directly instead of the wrapper.
		ProRacingAI.AIDriverAccuracy = PlayerPrefs.GetFloat("AIDriverAccuracy", 100);
	}
	
	private void rotateCamera(){
		Vector3 devRotXYZ = new Vector3(0, 0, filteredVector.y);
		mainCamera.transform.localEulerAngles = Quaternion.Euler(devRotXYZ).eulerAngles * 45;
	}
	
	private void resetCamera(){
		mainCamera.transform.localEulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// Saves the given name as it was passed, then maps it to a ControlType; an unrecognised name
	/// runs as Keyboard, but the unrecognised text is what gets stored.
	/// </summary>
	public void SetControlType(string ctString)
	{
		PlayerPrefsWrapper.SetString("ControlType", ctString);
		PlayerPrefsWrapper.Save();
		
		if(ctString == "Keyboard") {
			currentControl = ControlType.Keyboard;
		} else if(ctString == "Accelerometer") {
			currentControl = ControlType.Accelerometer;
		} else if(ctString == "Joypad") {
			currentControl = ControlType.Joypad;
		} else if(ctString == "Joystick") {
			currentControl = ControlType.Joystick;
		} else if(ctString == "MotionsStick") {
			currentControl = ControlType.MotionsStick;
		} else if(ctString == "Steering") {
			currentControl = ControlType.Steering;
		} else {
			currentControl = ControlType.Keyboard;
		}
		
		switchControl(currentControl);
	}
	
	/// <summary>
	/// Order matters: the scheme first fills the buffers, then auto-accelerate may force
	/// forwardValue to 1 or 0, and only then are the buffers written to the car.
	/// </summary>
	void Update () {
		// exits the function if controller input is disabled
		if(enableControls == false)
			return;
		
		switch(currentControl) {
			
		// keyboard controls
		case ControlType.Keyboard:
			getKeyboardInput();
			break;

		// joystick controls
		case ControlType.Joystick:
			getJoystickInput();
			break;

		// joypad controls
		case ControlType.Joypad:
			getJoypadInput();
			break;

		// accelerometer controls
		case ControlType.Accelerometer:
			getAccelerometerInput();
			break;
		
		// motionsStick controls
		case ControlType.MotionsStick:
			getMotionsStickInput();
			break;

		case ControlType.Steering:
			getSteeringInput();
			break;				
			
		default:
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log ("RelayInput::Update() -> Unidentified control type.");
			break;
		}

		if (autoAccelerate)
		{
			// This calls the bool overload, so while auto-accelerate is in effect forward is 1 and
			// the accelerate slider shows full; when it has been suspended, forward is forced to
			// 0.
			doAccelerate( m_autoAccelerate );
		}

		updateCarControl();
	}

	
	// start methods for GUI to access	
	public void switchToKeyboard(){
		switchControl(ControlType.Keyboard);
	}
	
	public void switchToJoystick(){
		switchControl(ControlType.Joystick);
	}

	public void switchToJoypad(){
		switchControl(ControlType.Joypad);
	}

	public void switchToAccelerometer(){
		switchControl(ControlType.Accelerometer);
	}

	public void switchToSteering()
	{
		switchControl(ControlType.Steering);
	}

	public void switchToMotionsStick(){
		switchControl(ControlType.MotionsStick);
	}
	// end methods for GUI to access
	
	private void switchControl(ControlType ct)
	{
		resetCamera();
		currentControl = ct;
		
		// first, turn all other systems off
		// turn all buttons off
		EnableAllButtons(false);
		enableKeyboard(false);
		enableJoypad(false);
		enableJoystick(false);
		enableAccelerometer(false);
		enableMotionsStick(false);
		enableSteering(false);
		switch(currentControl) {
			
		// enable keyboard controls
		case ControlType.Keyboard:
			enableKeyboard(true);
			break;
			
		// enable joystick controls
		case ControlType.Joystick:
			enableJoystick(true);
			break;
		
		// enable accelerometer controls
		case ControlType.Accelerometer:
			enableAccelerometer(true);
			break;
			
		// enable joypad controls
		case ControlType.Joypad:
			enableJoypad(true);
			break;
			
		// enable motionsStick controls
		case ControlType.MotionsStick:
			enableMotionsStick(true);
			break;
		
		// enable steering controls
		case ControlType.Steering:
			enableSteering(true);
			break;				
			
		default:
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log ("RelayInput::switchControl() -> Unidentified control type.");
			break;
		}

		// Runs last because enabling widgets does not place them; this puts them on the configured
		// side.
		flipControls(controlFlip);
	}
	
	// ENABLING FUNCTIONS
	private void enableKeyboard(bool flag){
	}
	
	/// <summary>
	/// The joystick scheme shows only the stick and, unless disabled, the handbrake; its throttle
	/// and steering come from the stick itself.
	/// </summary>
	private void enableJoystick(bool flag){
		if (disableHandbrake == true) {
			handbrakeButton.gameObject.SetActiveRecursively(false);
		} else {
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		if(nguiStick == null)
			return;
		nguiStick.gameObject.SetActiveRecursively(flag);
	}
	
	/// <summary>
	/// The accelerate button stays hidden when auto-accelerate is on, since forward is driven
	/// automatically; the same rule applies in the steering and accelerometer schemes.
	/// </summary>
	private void enableJoypad(bool flag){
		if (autoAccelerate == false) {
			accelerateButton.gameObject.SetActiveRecursively(flag);
			// The children named icon get the flag, and those named icon_d are always given false.
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		leftButton.gameObject.SetActiveRecursively(flag);
		
		rightButton.gameObject.SetActiveRecursively(flag);
		
		if (disableHandbrake == true) {
			handbrakeButton.gameObject.SetActiveRecursively(false);
		} else {
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
	}
	
	private void enableSteering(bool flag){
		if (autoAccelerate == false) {
			accelerateButton.gameObject.SetActiveRecursively(flag);
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		if (disableHandbrake == true) {
			handbrakeButton.gameObject.SetActiveRecursively(false);
		} else {
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		if(nguiSteering == null)
			return;
		nguiSteering.gameObject.SetActiveRecursively(flag);
	}
	
	/// <summary>
	/// Tilt provides steering, so only the pedal and handbrake buttons are shown and the left and
	/// right buttons stay hidden.
	/// </summary>
	private void enableAccelerometer(bool flag){
		if (autoAccelerate == false) {
			accelerateButton.gameObject.SetActiveRecursively(flag);
			utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
			utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		}
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");
		
		
		if (disableHandbrake == true) {
			handbrakeButton.gameObject.SetActiveRecursively(false);
		} else {
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
	}
	
	private void enableMotionsStick(bool flag) {
		foreach (motionsStick currentStick in mStick) {
			currentStick.enabled = flag;
		}
	}
	
	/// <summary>
	/// Touches every widget; passing false also clears the input buffers. The handbrake follows
	/// disableHandbrake even when showing everything.
	/// </summary>
	public void EnableAllButtons(bool flag){
		accelerateButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(accelerateButton.transform, flag, "icon");
		utiles.enableChildrenByName(accelerateButton.transform, false, "icon_d");
		
		reverseButton.gameObject.SetActiveRecursively(flag);
		utiles.enableChildrenByName(reverseButton.transform, flag, "icon");
		utiles.enableChildrenByName(reverseButton.transform, false, "icon_d");

		leftButton.gameObject.SetActiveRecursively(flag);

		rightButton.gameObject.SetActiveRecursively(flag);
		
		if (disableHandbrake == true) {
			handbrakeButton.gameObject.SetActiveRecursively(false);
		} else {
			handbrakeButton.gameObject.SetActiveRecursively(flag);
		}
		
		boostButton.gameObject.SetActiveRecursively(flag);
		
		accelerateSlider.gameObject.SetActiveRecursively(flag);
		steeringSlider.gameObject.SetActiveRecursively(flag);
		
		nguiStick.gameObject.SetActiveRecursively(flag);
		nguiSteering.gameObject.SetActiveRecursively(flag);

		enableMotionsStick(flag);
		
		if(flag == false)
			ResetInputVariables();
	}
	
	/// <summary>
	/// Zeroes all buffers and releases every hold flag, so the next Update starts from neutral.
	/// </summary>
	private void ResetInputVariables(){
		steerValue = 0;
		forwardValue = 0;
		reverseValue = 0;
		handbrakeValue = 0;
		
		someLeftBool = false;
		someRightBool = false;
		someForwardBool = false;
		someReverseBool = false;
		someHandbrakeBool = false;
		someBoostBool = false;
	}
	
	/// <summary>
	/// Each axis is read only while no GUI control holds it. Vertical is split in two: +0.6 gives
	/// forward 0.6, and -0.6 gives reverse 0.6. Forward is not read while auto-accelerate is in
	/// effect.
	/// </summary>
	private void getKeyboardInput(){
		if(someLeftBool == false && someRightBool == false)
			steerValue = Mathf.Clamp(Input.GetAxis("Horizontal"), -1, 1);
		
		if(someForwardBool == false && someBoostBool == false && m_autoAccelerate == false)
			forwardValue = Mathf.Clamp(Input.GetAxis("Vertical"), 0, 1);
		
		if(someReverseBool == false)
			reverseValue = -1 * Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0);
		
		if(someHandbrakeBool == false)
			handbrakeValue = Mathf.Clamp(Input.GetAxis("Jump"), 0, 1);

		// A non-zero handbrake or reverse suspends auto-accelerate for this frame; otherwise the
		// saved preference is restored.
		if (handbrakeValue > 0 || reverseValue > 0)
		{
			m_autoAccelerate = false;
		} else {
			m_autoAccelerate = autoAccelerate;
		}

		// Releasing the O key toggles the car's flagOut state.
		if(Input.GetKeyUp(KeyCode.O) && currentCarControl != null) {
			currentCarControl.flagOut = !currentCarControl.flagOut;
		}

		// Forward wins over reverse, so y is +forward, -reverse, or 0, and x is the steering.
		Vector3 tVec = new Vector3( steerValue, forwardValue, 0);
		if(forwardValue > 0) {
			
			tVec.y = forwardValue;
			
		} else if(reverseValue > 0) {
			
			tVec.y = -reverseValue;
			
		} else {
			
			tVec.y = 0;
			
		}

		filteredVector = lowPassFilter(tVec, 0.5f);
	}

	/// <summary>
	/// Steering is tilt x times twice the sensitivity, clamped: with sensitivity 1, x = 0.3 gives
	/// 0.6 and x = 0.7 gives 1.4, clamped to 1. Throttle comes from the on-screen buttons.
	/// </summary>
	private void getAccelerometerInput(){
		Vector3 v3Input = new Vector3(Input.acceleration.x, Input.acceleration.y, Input.acceleration.z);
		filteredVector = lowPassFilter(v3Input, 0.5f);

		if(someLeftBool == false && someRightBool == false)
			steerValue = Mathf.Clamp(filteredVector.x * (accelerometerSensitivity*2), -1, 1);
	}

	float lastZAngle;
	private void DoGetDeviceRoll()
	 {
		 float x = Input.acceleration.x;
		 float y = Input.acceleration.y;
		 float outRoll = 0.0f;
		 float maxRoll = 45;
		 var baseOrientation = DeviceOrientation.LandscapeLeft;
		 var effector = 1.0f;
		 switch (baseOrientation)
		 {
		  case DeviceOrientation.Portrait:
		   outRoll = -Mathf.Atan2(-x , y );
		   break;
		  case DeviceOrientation.LandscapeLeft:
		   outRoll = Mathf.Atan2(-x , y );
		   break;
		  case DeviceOrientation.LandscapeRight:
		   outRoll = -Mathf.Atan2(y , -x );
		   break;
		 }
		 outRoll = Mathf.Clamp( Mathf.Rad2Deg * outRoll , -maxRoll , maxRoll ) ;
		 outRoll = Mathf.LerpAngle( lastZAngle , outRoll , Time.deltaTime );
		 lastZAngle = outRoll;
		 
		 var outV = new Vector3( 
		            0.0f , 
		              0.0f ,
		              outRoll
		              ) ;
		 mainCamera.transform.localRotation = Quaternion.Euler(outV);
		 }

	/// <summary>
	/// The stick's y picks accelerate or reverse against accToRevFactor; in the accelerate branch,
	/// any sideways deflection then sets forward to full through doAccelerate(true), overriding the
	/// analogue value set just before.
	/// </summary>
	private void getJoystickInput(){
		if(nguiStick == null)
			return;

		filteredVector = lowPassFilter(nguiStick.position, 0.1f);
		if(filteredVector.y > accToRevFactor ) {
			// no reverse
			doReverse(false);
			doAccelerate(filteredVector.y);
			
			if(filteredVector.x > 0) {
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			} else if(filteredVector.x < 0) {
				doTurn(filteredVector.x * accToTurnFactor);
				doAccelerate(true);
			} else  {
				doTurn(filteredVector.x * accToTurnFactor);
			}

		} else if(filteredVector.y < accToRevFactor) {
			// no accelerate
			doAccelerate(false);
			// The stick's y is fed to doReverse as a positive amount, so y = -0.4 gives reverse
			// 0.4.
			doReverse(Mathf.Abs(filteredVector.y));
			
			if(filteredVector.x > 0) {
				doTurn(filteredVector.x * revToTurnFactor);
			} else if(filteredVector.x < 0) {
				doTurn(filteredVector.x * revToTurnFactor);
			} else  {
				doTurn(filteredVector.x * revToTurnFactor);
			}
			
		} else {
			doTurn(0);
			doAccelerate(false);
			doReverse(false);
		}
		
	}

	private void getJoypadInput(){
	}

	/// <summary>
	/// Only steering comes from the wheel widget; when a left or right button is held, the wheel
	/// reading is ignored.
	/// </summary>
	private void getSteeringInput(){
		if(nguiSteering == null)
			return;

		filteredVector = lowPassFilter(nguiSteering.position, 0.1f);
		if(someLeftBool == false && someRightBool == false)
			steerValue = Mathf.Clamp(filteredVector.x, -1, 1);
	}

	/// <summary>
	/// Steering checks Right before Left; Up and Down only log and leave steering as it was.
	/// Actions are then checked in the order Accelerate, Reverse, Boost, Handbrake, and the first
	/// active one is switched on while the others are switched off.
	/// </summary>
	private void getMotionsStickInput(){
		Vector2 sForce = new Vector2();
		if(motionsStick.getForceActive("Right",ref sForce)){		
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log("Motions Stick Right force: "+sForce);
			doTurnLeft(false);
			doTurnRight(true);
		} else if(motionsStick.getForceActive("Left",ref sForce)){
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log("Motions Stick Left force: "+sForce);
			doTurnRight(false);
			doTurnLeft(true);
		} else if(motionsStick.getForceActive("Up",ref sForce)){
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log("Motions Stick Up force: "+sForce);
		} else if(motionsStick.getForceActive("Down",ref sForce)){
			if( Manager.Instance != null && !Manager.Instance.Release )
				Debug.Log("Motions Stick Down force: "+sForce);
		} else {
			doTurnLeft(false);
			doTurnRight(false);
		}
		
		if(motionsStick.getForceActive("Accelerate",ref sForce)){
			doReverse(false);
			doBoost(false);
			doHandbrake(false);
			
			doAccelerate(true);
		} else if(motionsStick.getForceActive("Reverse",ref sForce)) {
			doAccelerate(false);
			doBoost(false);
			doHandbrake(false);
			
			doReverse(true);
		} else if(motionsStick.getForceActive("Boost",ref sForce)) {
			doAccelerate(false);
			doReverse(false);
			doHandbrake(false);
			
			doBoost(true);
		} else if(motionsStick.getForceActive("Handbrake",ref sForce)) {
			doAccelerate(false);
			doReverse(false);
			doBoost(false);
			
			doHandbrake(true);
		} else {
			doAccelerate(false);
			doReverse(false);
			doBoost(false);
			doHandbrake(false);
			}
		
	}
	
	/// <summary>
	/// Because retVec starts as a copy of v3, each component is v3 times f plus v3 times (1 - f),
	/// which equals the input; for example, x = 0.8 with factor 0.5 gives 0.4 + 0.4 = 0.8.
	/// </summary>
	private Vector3 lowPassFilter(Vector3 v3, float filteringFactor){
		Vector3 retVec = new Vector3 ( v3.x, v3.y, v3.z);
		retVec.x = v3.x * filteringFactor + retVec.x * ( 1.0f - filteringFactor );
		retVec.y = v3.y * filteringFactor + retVec.y * ( 1.0f - filteringFactor );
		retVec.z = v3.z * filteringFactor + retVec.z * ( 1.0f - filteringFactor );
		return retVec;
	}

	/// <summary>
	/// Forward speed is measured along the car's own forward axis. Above GEARSPEEDMIN (0.2), the
	/// car is in drive, forward is the motor and reverse is the brake. Near standstill, a reverse
	/// input above 0.2 selects reverse gear, and reverse becomes the motor with no brake. Otherwise
	/// the gear follows whichever input is above 0.2, or neutral when neither is.
	/// </summary>
	private void updateCarControl(){
		if(currentCarControl == null)
			return;

		float forwardScale = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.forward);
		float rightScale = Vector3.Dot(currentCarControl.rigidbody.velocity, currentCarControl.transform.right);
		float yawScale = currentCarControl.rigidbody.angularVelocity.magnitude;
		float fModifier = forwardScale * forwardScale;
		rightScale *= rightScale;

		float motorPower = 0;
		float brakePower = 0;
		if(forwardScale > GEARSPEEDMIN){
			currentCarControl.gearInput = 1;
			motorPower = forwardValue;
			brakePower = reverseValue;
		} else if(forwardScale <= GEARSPEEDMIN && reverseValue > GEARSPEEDMIN && !disableReverse) {
			currentCarControl.gearInput = -1;
			motorPower = reverseValue;
			brakePower = 0;
		} else if(forwardValue > GEARSPEEDMIN && reverseValue <= 0) {
			currentCarControl.gearInput = 1;
			motorPower = forwardValue;
			brakePower = 0;
		} else if(forwardValue > GEARSPEEDMIN) {
			currentCarControl.gearInput = 1;
		} else if(reverseValue > GEARSPEEDMIN && !disableReverse) {
			currentCarControl.gearInput = -1;
		} else {
			currentCarControl.gearInput = 0;
		}

		// Steering fades with speed down to a floor of 0.1: at 30 with a max of 75 the scale is 1
		// - 30/75 = 0.6, and at 80 the speed is capped at 75, giving 0, raised to 0.1.
		float BasedOnVelocityScale = Mathf.Max(1.0f - Mathf.Min(currentCarControl.rigidbody.velocity.magnitude, steeringBasedOnVelocity_maxSpeed) / steeringBasedOnVelocity_maxSpeed, 0.1f);
		currentCarControl.steerInput = steerValue * BasedOnVelocityScale * keyBoardSteeringSensitivity;

		// Dividing by timeScale keeps steering response when time is slowed: at 0.5 the steer
		// input doubles. Scales of 0.1 or less are left undivided.
		if ( Time.timeScale > 0.1f )
			currentCarControl.steerInput /= Time.timeScale;

		currentCarControl.motorInput = motorPower;
		currentCarControl.brakeInput = brakePower;
		
		if (disableHandbrake == true) {
			currentCarControl.handbrakeInput = 0;
		} else {
			currentCarControl.handbrakeInput = handbrakeValue;
		}

		// While puncherArea reports a punctured wheel, the steering is offset by 0.5: wheel 0
		// pulls by -0.5, any other index by +0.5.
		if (puncherArea.puncheredWheel != -1)
		{
			currentCarControl.steerInput += (puncherArea.puncheredWheel == 0) ? -1.0f * 0.5f : 1.0f * 0.5f;
		}
	}

	/// <summary>
	/// Analogue throttle from a control; it holds the forward axis while positive and does not move
	/// the accelerate slider.
	/// </summary>
	public void doAccelerate(float aValue){
		
		if(aValue > 0)
			someForwardBool = true;
		else 
			someForwardBool = false;
		
		forwardValue = aValue;
		
	}
	
	/// <summary>
	/// Digital throttle: full or none. The slider is updated to match, so this must not be called
	/// before callStart has the slider assigned.
	/// </summary>
	public void doAccelerate(bool flag){
		someForwardBool = flag;
		if(flag == true) {
			
			forwardValue = 1;
			
		} else {
			
			forwardValue = 0;
			
		}
		
		accelerateSlider.sliderValue = forwardValue;
	}
	
	/// <summary>
	/// Any positive reverse amount suspends auto-accelerate until reverse is released, and the
	/// accelerate slider is dropped to 0.
	/// </summary>
	public void doReverse(float aValue){
		if(aValue > 0)
		{
			someReverseBool = true;
			m_autoAccelerate = false;
		}
		else
		{
			someReverseBool = false;
			m_autoAccelerate = autoAccelerate;
		}
		
		reverseValue = aValue;
		accelerateSlider.sliderValue = 0;
	}
	
	public void doReverse(bool flag){

		if (flag == true)
		{
			m_autoAccelerate = false;
		} else {
			m_autoAccelerate = autoAccelerate;
		}

		someReverseBool = flag;
		if(flag == true) {
			
			reverseValue = 1;
			
		} else {
			
			reverseValue = 0;
			
		}
		accelerateSlider.sliderValue = 0;
	}
	
	/// <summary>
	/// Holding sets steer to -1; releasing sets 0 even if the right button is still held.
	/// </summary>
	public void doTurnLeft(bool flag){
		someLeftBool = flag;
		if(flag == true) {
			
			steerValue = -1;
			
		} else {
			
			steerValue = 0;
			
		}
	}
	
	/// <summary>
	/// The sign of the value decides which hold flag is set; 0 releases both, so polled steering
	/// resumes.
	/// </summary>
	public void doTurn(float aValue){
		
		
		if(aValue > 0) {
			
			someLeftBool = false;
			someRightBool = true;
			
		} else if(aValue < 0) {
			
			someRightBool = false;
			someLeftBool = true;
			
		} else {
			
			someRightBool = false;
			someLeftBool = false;
			
		}
		
		steerValue = aValue;
		
		
	}
	
	public void doTurnRight(bool flag){
		someRightBool = flag;
		if(flag == true) {
			
			steerValue = 1;
			
		} else {
			
			steerValue = 0;
			
		}
	}
	
	/// <summary>
	/// Maps a slider from 0 to 1 onto steering from -1 to 1: 0.25 gives -0.5, 1 gives 1, and 0.5
	/// gives 0 and releases both flags.
	/// </summary>
	public void doSliderTurn(float aValue){
		float tVal = (aValue - 0.5f) * 2;
		
		if(tVal < 0) {
			
			someLeftBool = true;
			
		} else if(tVal > 0) {
			
			someRightBool = true;
			
		} else {
			
			someLeftBool = false;
			someRightBool = false;
			
		}
		
		steerValue = tVal;
	}

	/// <summary>
	/// Recentres the slider at 0.5 and applies that value, so steering becomes 0 and polled
	/// steering resumes.
	/// </summary>
	public void doResetSteering()
	{
		steeringSlider.sliderValue = 0.5f;
		doSliderTurn(0.5f);
	}
	
	/// <summary>
	/// Pressing the handbrake suspends auto-accelerate; releasing it restores the preference.
	/// </summary>
	public void doHandbrake(bool flag){

		if (flag == true)
		{
			m_autoAccelerate = false;
		} else {
			m_autoAccelerate = autoAccelerate;
		}

		someHandbrakeBool = flag;
		if(flag == true) {
			
			handbrakeValue = 1;
			
		} else {
			
			handbrakeValue = 0;
			
		}
	}
	
	/// <summary>
	/// Sends applyBoost to the car's GameObject without requiring a receiver, then sets the
	/// throttle to match, so releasing boost also releases forward.
	/// </summary>
	public void doBoost(bool flag){
		someBoostBool = flag;
		currentCarObject.SendMessage("applyBoost", flag, SendMessageOptions.DontRequireReceiver);

		doAccelerate(flag);
	}
	
}
