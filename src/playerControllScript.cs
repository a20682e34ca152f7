/*
 * Drives a third-person character from either the on-screen joystick and touch, or the keyboard,
 * chosen by platform, the stored control type or a settings toggle. Update pans the body with a
 * free finger, then calls phonePlayerAnimate or winPlayerMove, which turn the body, pick an
 * animation state and set stepSize. LateUpdate turns stepSize into CharacterController movement
 * with gravity and passes state to the jump locator and the camera. OnGUI draws a settings panel
 * for camera, sensitivity and facing options, and keeps the joystick object shown or hidden to
 * match phoneController. A stepSize of 3 means walk and 8 means run, negative when going backward.
 */
using UnityEngine;
using System.Collections.Generic;


public class playerControllScript : MonoBehaviour {
    
    public AnimationClip walkForward;
    public AnimationClip walkBackward;
    public AnimationClip runForward;
    public AnimationClip idle;
    public AnimationClip jumpInPlace;
    public AnimationClip jumpWalk;
    public AnimationClip jumpRun;
    
    private float joyStickSens = 1;
    private float touchCameraSens = 1;
    private Transform defaultRootPos;
    private CharacterController controller;    
    private jumpLocater jl;
    private cameraMan cm;
    private animationStateController animMachine;
    //GUI stuff
    public Texture settingTexture;
    private bool showSettings = false;
    public Transform root;
    /// <summary>
    /// Starts from the static mobileOS, which is true; Start replaces it based on the platform.
    /// </summary>
    public bool phoneController = mobileOS;
    /// <summary>
    /// Value last applied to the joystick object; OnGUI compares it with phoneController to catch
    /// changes.
    /// </summary>
    private bool lastPhoneController = false;
    /// <summary>
    /// When true, the forward branch of both movement methods runs even without forward input,
    /// easing the model back to facing zero.
    /// </summary>
    private bool playerFacingBack = true;
    private bool cameraFlipBack = false;
    public bool enableGUI = true;

    //animation data
    private float panVelocity = 0;
    /// <summary>
    /// Local Euler rotation of the animated model, eased toward ±180 while going backward and
    /// toward zero otherwise.
    /// </summary>
    private Vector3 panRotEualr = Vector3.zero;
    private float lastMouseX =0.0f;
    private float rlastMouseX = 0.0f;
    private bool mousePanDown = false;
    public bool runMode = false;
    /// <summary>
    /// 0 while facing forward; 1 or 2 records which side the model turned when going backward (+180
    /// or -180).
    /// </summary>
    private int dir = 0;

    //movement data
    private int turnDirection = 0;
    private float panAxis = 0;
    private float angleOffset = 0;
    public float stepSize = 0;

    private static bool  mobileOS = true;

    public void updateUC () {
        // JoySensitivity 0.5 gives 0.1 + 0.5*2 = 1.1, and PanSensitivity 0.5 gives touchCameraSens
        // 1.0. Any control type other than Joystick or Keyboard leaves phoneController unchanged.
        string controlType = PlayerPrefsWrapper.GetString("ControlType","Steering");
        switch (controlType) {
            case "Joystick":
                phoneController = true;
                joyStickSens = 0.1f + PlayerPrefsWrapper.GetFloat("JoySensitivity", 0.5f) * 2;
                break;
            case "Keyboard":
                phoneController = false;
                break;
        }
        touchCameraSens = 0.5f+ PlayerPrefsWrapper.GetFloat("PanSensitivity", 0.5f);
        showPhoneCtrls();
    }

    // Use this for initialization
    void Start () {
        Invoke("resetJoyStick",0.1f);
        updateUC();
        controller = GetComponent<CharacterController>();
        animMachine = GetComponent<animationStateController>();
        cm = FindObjectOfType(typeof(cameraMan)) as cameraMan;
        jl = FindObjectOfType(typeof(jumpLocater)) as jumpLocater;
        
        joyStickSens = 0.1f + PlayerPrefsWrapper.GetFloat("JoySensitivity",0.5f) * 2;

        showPhoneCtrls();
        
        // delete UNUSED animations
        Animation[] anims = FindObjectsOfType(typeof(Animation)) as Animation[];
        int deleteCount = 0;
        foreach (Animation anim in anims){
            if (anim.clip == null && anim.GetClipCount() == 0){
                DestroyObject(anim,0.1f);
                deleteCount++;
            }
        }
        Debug.Log("Deleted Animations count is :" + deleteCount );
        
        // This runs last, so the platform overrides the control type set by updateUC; OnGUI then
        // sees lastPhoneController differ and calls showPhoneCtrls again.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            phoneController = true;
        }
        else {
            phoneController = false;
        }
    }

    private void resetJoyStick () {
        JoyStick.zeroAllForces();
    }
    
    void showPhoneCtrls () {
        
        lastPhoneController = phoneController;
        // The joystick is looked up by name under the parent on every call, and its whole
        // hierarchy is activated or deactivated.
        JoyStick joySTick = utiles.findChildByName<JoyStick>(transform.parent,"PlayerController");
        joySTick.gameObject.SetActiveRecursively(lastPhoneController);
    }
    
    void OnGUI () {

        // Runs before the enableGUI check, so joystick visibility stays in sync even when the
        // panel is hidden.
        if (lastPhoneController != phoneController) {
            showPhoneCtrls();
            
        }
        
        if (!enableGUI ) {
            return;
        }
        
        GUILayout.BeginHorizontal();
        // Places the column 500 px from the right edge, then indents 430 px, so the 70 px settings
        // button sits in the corner.
        GUILayout.Space(Screen.width - 500);
        GUILayout.BeginVertical();
        GUILayout.BeginHorizontal();
        GUILayout.Space(430);
        if (GUILayout.Button(settingTexture,GUILayout.Width(70))) {
            showSettings = ! showSettings;   
        }
        GUILayout.EndHorizontal();
        if (showSettings ) {

          
            GUI.skin.horizontalSliderThumb.fixedWidth = 50;
            GUI.skin.horizontalSliderThumb.fixedHeight = 50;
            GUI.skin.horizontalSlider.fixedHeight = 50;
            
            GUILayout.BeginVertical(GUI.skin.box);
            if (GUILayout.Button("Change Camera")) {
                cm.nextCamera();   
            }
            
            GUILayout.BeginHorizontal(); 
            GUILayout.Label("Camera Zoom");
            float tempSize = GUILayout.HorizontalSlider(cm.zoomvalue,0.5f,3,GUILayout.Width(300));
            // Changing zoom or elevation clears cm.initPlaced; Update also clears it on large
            // moves and on finger panning.
            if (tempSize != cm.zoomvalue) {
                cm.zoomvalue = tempSize;
                cm.initPlaced = false;
            }
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("Camera Elevation");
            tempSize = GUILayout.HorizontalSlider(cm.elevationvalue,0,3,GUILayout.Width(300));
            if (tempSize != cm.elevationvalue) {
                cm.elevationvalue = tempSize;
                cm.initPlaced = false;
            }
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("joystick sensitivity");
            // This changes only the runtime value; the stored JoySensitivity is not written here.
            joyStickSens = GUILayout.HorizontalSlider(joyStickSens,0.1f,3,GUILayout.Width(300));                      
            GUILayout.EndHorizontal();
            
            GUILayout.BeginHorizontal();
            GUILayout.Label("touch Camera sensitivity");
            touchCameraSens = GUILayout.HorizontalSlider(touchCameraSens,0.1f,3,GUILayout.Width(300)); 
            GUILayout.EndHorizontal();
            
            phoneController = GUILayout.Toggle(phoneController,"phone Controller");
            cameraFlipBack = GUILayout.Toggle(cameraFlipBack,"Camera Flip Back");
            playerFacingBack = GUILayout.Toggle(playerFacingBack,"Player Facing Back");
            GUILayout.EndVertical();
        }
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        // enable disable joystick...
        JoyStick.joyEnabled = phoneController;

        checkIfNGUI();
   }


    /// <summary>
    /// True when the pointer is over an NGUI object carrying one of the listed button or event
    /// components; Update uses this to skip panning over NGUI controls.
    /// </summary>
    private bool checkIfNGUI () {
        if (UICamera.hoveredObject == null)
            return false;

        if (UICamera.hoveredObject.GetComponent<UIButtonMessage>() != null) 
            return true;

        if (UICamera.hoveredObject.GetComponent<UIButtonScale>() != null) 
            return true;

        if (UICamera.hoveredObject.GetComponent<UIButtonTween>() != null) 
            return true;
        
        if (UICamera.hoveredObject.GetComponent<UIEventListener>() != null) 
            return true;

        return false;
    }
	
	void phonePlayerAnimate () {
		Vector2 touchMove = Vector2.zero;
		float forceActive = 0;

		/// ROTATE ///
		if (JoyStick.getForceActive ("mouseForce", ref touchMove)) {
			// TOUCH 
			float deltaMouse = Input.mousePosition.x - rlastMouseX;
			// forceActive is the offset from the drag anchor, and force compares it with the last
			// frame's spread. With anchors 100 and 120 and the mouse at 110, force is 10 - 20 =
			// -10, so forceActive becomes 0. The anchors reset only if this frame moved more than
			// 10 px.
			forceActive = Input.mousePosition.x - lastMouseX;
			if (!mousePanDown) {
				lastMouseX = Input.mousePosition.x;
				rlastMouseX = Input.mousePosition.x;
				mousePanDown = true;
			}
			float force = Mathf.Abs(forceActive) - Mathf.Abs(lastMouseX - rlastMouseX);
			if (force < 0) {
				if (Mathf.Abs(deltaMouse) > 10) {
					lastMouseX = Input.mousePosition.x;
					rlastMouseX = Input.mousePosition.x;
				}
				forceActive = 0;
			}
			else {
				rlastMouseX = Input.mousePosition.x;
			}
		} else {
			mousePanDown = false;
		}
		
		// Horizontal stick input beyond 0.1 turns the body; x 0.5 with joyStickSens 1.1 gives
		// 0.5*1.1*2 = 1.1.
		panVelocity = Mathf.Abs(touchMove.x)>0.1? touchMove.x * joyStickSens * 2: 0;
		float frontal = touchMove.magnitude;
		
		runMode = JoyStick.getForceInput("Run").z != 0;
		/// WALK AND JUMP ///
		float jumpAngle = Mathf.Rad2Deg * Mathf.Atan2(touchMove.y,touchMove.x) + 90;
		bool backward = false;
		if (touchMove.y < 0 && Mathf.Abs(jumpAngle) < 45 ) {
			backward = true;
			// dir is latched once per backward stretch: a stick right of 0.1 turns the model
			// toward +180, otherwise toward -180.
			if (dir == 0) {
				if (touchMove.x > 0.1) {
					dir = 1;
				} 
				else {
					dir = 2;
				}
			}
			
			panRotEualr = Vector3.MoveTowards(panRotEualr,new Vector3(0,dir==1?180:-180,0),500 * Time.deltaTime);
			animMachine.target.transform.localEulerAngles = panRotEualr;
			
			// While going backward the turn direction is reversed.
			panVelocity *= -1;
			
		} else if (touchMove.y > 0 || playerFacingBack) {
			if (dir != 0) {
				int cDir = 0;
				if (touchMove.x > 0.1) {cDir = 1; } else {cDir = 2;}
				// On leaving backward with the stick on the other side, the partial turn is
				// mirrored before easing to zero.
				if (dir != cDir) {
					panRotEualr *= -1;
				}
				dir = 0;
			}
			
			panRotEualr = Vector3.MoveTowards(panRotEualr,Vector3.zero , 500 * Time.deltaTime);
			animMachine.target.transform.localEulerAngles = panRotEualr;
			
		}
		
		controller.transform.RotateAround(Vector3.up,panVelocity * Time.deltaTime);
		// While a jump clip has not reached its end, no new state or stepSize is set, so the jump
		// keeps its stride.
		if (isJumpPlaying()) {
			
			return;
		}
		if (jl.Jumping) {
			// The jump clip follows the current stride: 3 gives jumpWalk, 8 gives jumpRun,
			// anything else jumps in place. A moving jump then settles to ±3.
			if (Mathf.Abs(stepSize) == 3) {
				jumpStateName = animMachine.setState (jumpWalk,1);
			}
			else if (Mathf.Abs(stepSize) == 8) {
				jumpStateName = animMachine.setState (jumpRun,1);
			}
			else {
				jumpStateName = animMachine.setState (jumpInPlace,1);
			}
			
			if (stepSize != 0) {
				if (backward ) {
					stepSize = -3;
				} 
				else {
					stepSize = 3;
				}
			}
		}
		else if ((frontal > 0.1 || Mathf.Abs (touchMove.x) > 0.1)) {
			if (! runMode) {
				animMachine.setState (walkForward,1);
				stepSize = 3;
			} 
			else {
				animMachine.setState (runForward,1);
				stepSize = 8;
			}
			if (backward) {
				stepSize *= -1;
			}
		} 
		else {
			// When idle with cameraFlipBack on, the model's local turn is folded into the root
			// rotation and cleared.
			if (cameraFlipBack) {
				transform.rotation *= Quaternion.Euler(animMachine.target.transform.localEulerAngles);
				animMachine.target.transform.localEulerAngles = Vector3.zero;
				panRotEualr = Vector3.zero;
			}
			animMachine.setState (idle,1);
			stepSize = 0;
		}
		
	}

	private bool isJumpPlaying (){
		// True only while the last jump state is playing and its time is below its length.
		if (animMachine.target.IsPlaying(jumpStateName)) {
			if (animMachine.target[jumpStateName].time < animMachine.target[jumpStateName].length) {
				return true;
			}
		}
		return false;
	}
	
	void winPlayerMove () {
		
		// Uses the previous frame's turnDirection, because the turn keys are read at the end of
		// this method.
		panAxis = turnDirection;
		bool backward = false;

		// Keyboard version of the phone logic: S or Down acts as a stick pointing down, and the
		// sign of angleOffset picks the turn side.
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) ) {
		backward = true;
			if (dir == 0) {
				if ( angleOffset >0) {
					dir = 1;
				}
				else {
				dir = 2;
				}
			}
			
			panRotEualr = Vector3.MoveTowards(panRotEualr,new Vector3(0,dir==1?180:-180,0),500 * Time.deltaTime);
			animMachine.target.transform.localEulerAngles = panRotEualr;
			
			panVelocity *= -1;
		
		} else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || playerFacingBack) {
		if (dir != 0) {
				int cDir = 0;
				if (angleOffset  > 0) {cDir = 1; } else {cDir = 2;}
				if (dir != cDir) {
					panRotEualr *= -1;
				}
				dir = 0;
			}
			
			panRotEualr = Vector3.MoveTowards(panRotEualr,Vector3.zero , 500 * Time.deltaTime);
			animMachine.target.transform.localEulerAngles = panRotEualr;
		
	
	}
		// SmoothStep clamps t = 50 to 1, so angleOffset becomes panAxis*100 at once: -100, 0 or
		// 100 degrees per second.
		angleOffset = Mathf.SmoothStep(angleOffset,panAxis * 100,50);
		
		// The turn is negated while going backward or while dir is still latched, matching the
		// phone path.
		Quaternion newRot = transform.rotation * Quaternion.AngleAxis((backward || dir != 0 ? -angleOffset: angleOffset) * Time.deltaTime,transform.up);
		transform.rotation = newRot;

		if (isJumpPlaying()) {
			
			return;
		}
		if (jl.Jumping) {
			if (Mathf.Abs(stepSize) == 3) {
				jumpStateName = animMachine.setState (jumpWalk,1);
			}
			else if (Mathf.Abs(stepSize) == 8) {
				jumpStateName = animMachine.setState (jumpRun,1);
			}
			else {
				jumpStateName = animMachine.setState (jumpInPlace,1);
			}
			
			if (stepSize != 0) {
				if (backward ) {
					stepSize = -3;
				} 
				else {
					stepSize = 3;
				}
			}
		}
		else if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || backward) {
			// Shift selects the run stride of 8, otherwise the walk stride of 3; going backward
			// negates it.
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				stepSize = 8;
				animMachine.setState (runForward,1);
			}
			else {
				stepSize = 3;
				animMachine.setState (walkForward,1);
			}
			if (backward) {
				stepSize *= -1;
			}
		} 
		else {
			if (cameraFlipBack) {
				transform.rotation *= Quaternion.Euler(animMachine.target.transform.localEulerAngles);
				animMachine.target.transform.localEulerAngles = Vector3.zero;
				panRotEualr = Vector3.zero;
			}
			animMachine.setState (idle,1);
			stepSize = 0;
		}
		
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
			turnDirection = -1;
		}
		else if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
			turnDirection = 1;
		}
		else {
			turnDirection = 0; 
		}
	}
	
	Vector3 lastPos = Vector3.zero;
	
	// Update is called once per frame
	void Update () {
		// Moving more than 2 units in one frame marks the camera for re-placement.
		float dLastPos = Vector3.Distance(lastPos,transform.position);
		if (dLastPos > 2) {
			cm.initPlaced = false;
		}
		lastPos = transform.position;
		// Pans with a finger the joystick does not hold, only when no Unity GUI control is active
		// and no NGUI control is under the pointer.
		if (phoneController && JoyStick.getFreeTouchId() != -1 && GUIUtility.hotControl == 0 && !checkIfNGUI() ) {
			//start to check free finger...
			float axisX = 0;
			int touchId= JoyStick.getFreeTouchId();
			if (touchId != -1) {
				axisX = Input.touches[touchId].deltaPosition.x ;
				
			}
			else if (Input.GetMouseButton(0)) {
				axisX = Input.GetAxis("Mouse X");
			}
			//setting axis x to something bettter...
			if (axisX != 0) {
				// Scales by screen width: a 50 px drag on an 800 px screen with sensitivity 1
				// gives 50*400/800 = 25.
				axisX = axisX * 400 / Screen.width * touchCameraSens;
				transform.RotateAround(Vector3.up,axisX*Time.deltaTime);
				cm.initPlaced = false;
			}
		}
		
		if (phoneController) {
			phonePlayerAnimate();
		} 
		else {
			winPlayerMove ();
		}
	}

	public string jumpStateName = string.Empty;
	bool gravity = true;
	void LateUpdate () {
        
		if (!jl.Jumping) {
			if (controller != null) {
                float  tstepSize  =stepSize;
				if (! jl.Jumping) {
					gravity = true;
				}
				else {
					tstepSize = 0;
					gravity = false;
				}

				// Each frame it is not jumping, jl receives whether a jump clip is playing and the
				// current stride.
				jl.jumpAnimation = isJumpPlaying();
				jl.stepSize = stepSize;
				
				Vector3 gravityPow = Vector3.up * -9.8f * Time.deltaTime;

				// if player near cliff, stop drag
				if (jl.playerInSpace() > 0.50f) {
					tstepSize = 0;
				}

				// Combines a downward step of 9.8 units per second with forward motion of stepSize
				// units per second, so walking covers 3 units per second.
				controller.Move((gravity? gravityPow:Vector3.zero ) + controller.transform.forward * tstepSize * Time.deltaTime);
			}
		}
		
		// The camera updates every frame, receiving 1 while jumping and the stride otherwise.
		cm.iUpdate(jl.Jumping? 1: stepSize);
	}
}    
