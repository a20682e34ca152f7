/*
 * Implements on-screen joystick controls that publish input through a static table of
 * name-to-vector values, which other code reads with getForceInput or getForceActive: z above zero
 * marks a name as active, and x and y carry the value. Each instance claims a touch finger, or the
 * mouse when there are no touches, that starts inside its area, given as fractions of the screen.
 * Update tracks that finger and, when singleCommand is set, writes the offset from the area centre
 * under commandName. Otherwise OnGUI places command labels on a circle and sets the value of the
 * label the stick points at. All instances share the finger-to-control array.
 */
using UnityEngine;
using System.Collections.Generic;

public class JoyStick : MonoBehaviour {

	public Texture joyTexture;
	public Texture stickTexture;
    public Texture selection;
    /// <summary>
    /// Texture-coordinate rectangles used when stickTexture is null: the left half of joyTexture is
    /// drawn as the base and the right half as the knob.
    /// </summary>
    private Rect joyRect = new Rect(0.5f, 0, 0.5f, 1);
    private Rect baseRect = new Rect(0, 0, 0.5f, 1);
   
   
    public float textureScale = 1;
    public float radius = 30;
    public Vector2 commandSize = new Vector2(100,20);
    [System.Serializable]
     public class joystickcommand
    {
        public string command;
        public bool checkBox;
        public bool val;
    }

    public joystickcommand[] commands = new joystickcommand[] { };
    public Rect effectiveArea;
    public string commandName;
    private bool mMouseDown;
    private Vector3 crntMouseMovePos;
    private Vector3 lMouseDownPos ;
   
    private int mSelectedCommand;
    private bool singleCommand;
    int myFingerId = -1;
    private static int capturedAreas = 0;
    private static JoyStick activeControl;
    private static List<JoyStick> joyss = new List<JoyStick>();
    public static bool joyEnabled = true;
    /// <summary>
    /// True if any registered instance is currently pressed.
    /// </summary>
    public static bool stickActive
    {
        get
        {
            bool active = false;
            foreach (JoyStick js in joyss)
            {
                if(js != null)
                    active |= js.mMouseDown;
            }
            return active;
        }
    }
    private static Dictionary<string, Vector3> inputForces = new Dictionary<string, Vector3>();
    /// <summary>
    /// Indexed by Touch.fingerId, with each slot holding the control that has claimed that finger,
    /// so only finger ids below 10 fit.
    /// </summary>
    static JoyStick[] fingers = new JoyStick[10];
    public static Vector3 getForceInput(string fName)
    {
        if (inputForces.ContainsKey(fName))
        {
            return inputForces[fName];
        }
        return Vector3.zero;
    }
    public static Vector3 lastCheckValue = Vector3.zero;
    /// <summary>
    /// force is written only when the value is active, so the caller's vector is left unchanged
    /// otherwise; lastCheckValue keeps the active value with z cleared.
    /// </summary>
    public static bool getForceActive(string fName, ref Vector2 force)
    {
        lastCheckValue = Vector3.zero;
        if (inputForces.ContainsKey(fName))
        {
            if (inputForces[fName].z > 0)
            {
                lastCheckValue = inputForces[fName];
                lastCheckValue.z = 0;
                force.x = lastCheckValue.x ;
                force.y = lastCheckValue.y;
            }
            return inputForces[fName].z > 0;
        }
        return false;
    }
    private static void setForceInput(string fName, Vector3 val)
    {
        if (inputForces.ContainsKey(fName))
        {
            inputForces[fName] = val;
        }
        else
        {
            inputForces.Add(fName,val);
        }
    }
    void zeroForces()
    {
       
        for (int i = 0; i < commands.Length; i++)
        {
            setForceInput(commands[i].command, Vector3.zero);
        }
        
    }

    /// <summary>
    /// Clears every published value, releases all finger claims and marks every registered instance
    /// as released.
    /// </summary>
    public static void zeroAllForces()
    {
       inputForces.Clear();
        fingers = new JoyStick[10];
       foreach (JoyStick js in joyss)
           js.mMouseDown = false;          
    }

    // Use this for initialization
    void Start()
    {
        mRect = getRect();
        // mCenter uses input coordinates, with y measured up from the bottom, while mRect uses GUI
        // coordinates, with y measured down from the top.
        mCenter = new Vector3(mRect.x + mRect.width / 2, Screen.height - (mRect.y + mRect.height / 2), 0); 
        mSelectedCommand = -1;
        singleCommand = commandName != string.Empty;
        joyss.Add(this);
		// This snapshot feeds the first-input check at the top of Update.
		touchCount = Input.touchCount;
    }
    private void JumpOn()
    {
        // The joystick's "Jump" value, whose z the jump code reads as the held jump key.
        setForceInput("Jump", Vector3.one);
    }
    private void JumpOff()
    {
        setForceInput("Jump", Vector3.zero);
    }
    /// <summary>
    /// Flips "Run" between Vector3.one and zero, and sets the button label's TextKey to the
    /// opposite action.
    /// </summary>
    private void ToggleRun(GameObject sender)//point sender to The UIButton object
    {
        if(getForceInput("Run").z == 0)
        {
            Language.SwitchLanguage(LanguageCode.AR);

            UILabelDynamic label=  utiles.findChildByName<UILabelDynamic>(sender,"text");
            label.TextKey = "Walk";
			setForceInput("Run", Vector3.one);
        }
        else
        {
            UILabelDynamic label = utiles.findChildByName<UILabelDynamic>(sender, "text");
            label.TextKey = "Run";

			setForceInput("Run", Vector3.zero);
        }
		
    }

	private void drawTexture(Vector2 pos,Texture t,float scale)
	{
		// The side of the square is the smallest of the texture's and the rectangle's width and
		// height, doubled. For example, a 128x128 texture in a 200x300 area gives 256, which a
		// scale of 1 draws as 256x256 centred on pos.
		int le = (int)Mathf.Min(Mathf.Min((float)t.width, mRect.width),Mathf.Min((float)t.height, mRect.height));
        le *= 2;
        
		
		int wi = (int)(le * scale);
		int hi = (int)(le * scale);
	
		Rect rect = new Rect(pos.x - wi / 2, pos.y - hi / 2, wi, hi);
		GUI.DrawTexture(rect,t);
	}
	
	private void OnGUI() 
     {
         if (!joyEnabled) return;

        

		 
          // The rectangle and centre are rebuilt on every GUI pass, so they follow changes to the
          // screen size.
          mRect = getRect();
          mCenter = new Vector3(mRect.x + mRect.width / 2, Screen.height - (mRect.y + mRect.height / 2), 0);
         if (stickTexture == null)
         {

             // The width is halved because joyTexture holds the base and the knob side by side.
             float wi= (int)(joyTexture.width * textureScale)/2;
             float hi = (int)(joyTexture.height * textureScale);
             
             Rect rect = new Rect(mCenter.x - wi/2 
                 , Screen.height - mCenter.y - hi/2, 
                   wi, hi);

             GUI.DrawTextureWithTexCoords(rect, joyTexture,baseRect);

             // The knob follows the finger, with y flipped back from input coordinates to GUI
             // coordinates.
             if(mMouseDown)
                GUI.DrawTextureWithTexCoords(new Rect(crntMouseMovePos.x - wi/2, Screen.height - crntMouseMovePos.y -
                 hi/2, wi, hi), joyTexture,this.joyRect);
         }
         else
         {
			drawTexture(new Vector2(mCenter.x, Screen.height - mCenter.y),joyTexture,this.textureScale);
		
             if (mMouseDown)
			 {
				drawTexture(new Vector2(crntMouseMovePos.x,Screen.height - crntMouseMovePos.y),stickTexture,this.textureScale / 2);
			 }
         }
         if (!singleCommand)
         {
             Vector3 crntMouseMove = crntMouseMovePos;
             crntMouseMove.y = Screen.height - crntMouseMovePos.y;
            
             Vector3 lDir = crntMouseMovePos - mCenter;
             float mag = lDir.magnitude;
             // A pointer within 2 pixels of the centre selects nothing.
             if (mag>2)
                 mSelectedCommand = -1;
             // The angle is negated to turn it into GUI space, where y grows downward.
             float angle = -Mathf.Atan2(lDir.y, lDir.x);

             

             // Commands are spaced evenly around the circle. With four commands angle_diff is 90,
             // and command 0 sits at -90 degrees (the top of the pad), followed by left, bottom
             // and right.
             float angle_diff = 360f / commands.Length;
             for (int i = 0; i < commands.Length; i++)
             {
                 float current_angle = -Mathf.Deg2Rad * i * angle_diff - 90 * Mathf.Deg2Rad;
                

                 Vector3 optionPos = new Vector2(mCenter.x + radius * Mathf.Cos(current_angle), 
                     Screen.height - mCenter.y + radius * Mathf.Sin(current_angle));
                 
                 

                 Rect rect = new Rect(optionPos.x - commandSize.x / 2, optionPos.y - commandSize.y / 2, commandSize.x, commandSize.y);

                 GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                 // The angular gap between the stick's direction and this command. The command is
                 // chosen when the gap is below half of angle_diff, which is within 45 degrees for
                 // four commands.
                 float delta = Mathf.Abs(Mathf.DeltaAngle(angle * Mathf.Rad2Deg, current_angle * Mathf.Rad2Deg));
                 
                 
                 // Each command is cleared on every pass, so only the one under the stick keeps a
                 // value.
                 setForceInput(commands[i].command, Vector3.zero);//if inside joystick center set all input forces to zero vectors if movement 
                 //is not completely on command button
                 if (mag > 2 && mMouseDown)
                 {
                     if ((delta * 2) < angle_diff)
                     {
                         // The published value is the stick's offset from the label in GUI space,
                         // with z set to 1 to mark it active.
                         optionPos = crntMouseMove - optionPos;
                         optionPos.z = 1;
                         setForceInput(commands[i].command, optionPos);
                         GUI.DrawTexture(rect, selection);
                         mSelectedCommand = i;
                        
                     }
                     
                 }
                 // A checked command whose val is true is forced to Vector3.one on every pass,
                 // whatever the stick does; val is toggled on release in Update.
                 if (commands[i].checkBox)
                 {//check box is selected
                     if (commands[i].val)
                     { 
                         setForceInput(commands[i].command, Vector3.one);
                         GUI.DrawTexture(rect, selection);
                     }
                 }

                 GUI.Label(rect, commands[i].command);
             }
         }
     }

    

     bool mouseInEffectiveArea(Vector3 mPos)
     {
		 // Flips y into GUI coordinates, because mRect is built in GUI space.
		 mPos.y = Screen.height - mPos.y;
         return mRect.Contains(new Vector2(mPos.x, mPos.y));
     }

     Rect mRect;
     Vector3 mCenter;
    /// <summary>
    /// Scales effectiveArea by the screen size, so (0, 0.5, 0.5, 0.5) on an 800x600 screen gives
    /// (0, 300, 400, 300).
    /// </summary>
    private Rect getRect()
     {
        return new Rect(Screen.width * effectiveArea.x, Screen.height * effectiveArea.y
             , Screen.width * effectiveArea.width , Screen.height  * effectiveArea.height);    
     }

    /// <summary>
    /// Ended or canceled touches free their finger slot. The first active, unclaimed finger inside
    /// obj's area is claimed and the method returns at once, so touches after it are not examined
    /// in that call.
    /// </summary>
    private static bool getFreeTouch(JoyStick obj)
     {

         foreach (Touch touch in Input.touches)
         {
             if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
             {
                 fingers[touch.fingerId] = null;

             }
             else if (fingers[touch.fingerId] == null)
             {
                 if (obj.mouseInEffectiveArea(touch.position))
                 {
                     fingers[touch.fingerId] = obj;
                     obj.myFingerId = touch.fingerId;
                     return true;
                 }

             }
         }
         
         
         return false;
     }
     /// <summary>
     /// Returns an index into Input.touches, not a fingerId.
     /// </summary>
     public static int getFreeTouchId()
     {
         for (int i = 0; i < Input.touchCount; i++)
         {
             Touch touch = Input.touches[i];
             if (touch.phase != TouchPhase.Canceled && touch.phase != TouchPhase.Ended
                 && fingers[touch.fingerId] == null)
             {
                 return i;
             }
         }
         return -1;
     }
     /// <summary>
     /// Finds this control's finger in the current touches. If the finger has ended, been canceled
     /// or is gone, its claim is released and -1 is returned.
     /// </summary>
     private int getTouchId( )
     {
         if (myFingerId == -1)
             return -1;
         for (int i = 0; i < Input.touchCount; i++)
         {
             Touch touch = Input.touches[i];
             if (touch.fingerId == myFingerId)
             {
                 if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                 {
                     fingers[myFingerId] = null;
                     myFingerId = -1;
                     return -1;
                 }
                 else
                 {
                     return i;
                 }
             }

         }
         fingers[myFingerId] = null;
         myFingerId = -1;
         return -1;
     }
	 
	  int touchCount;
    // Update is called once per frame
    void Update()
     {
         if (!joyEnabled) return;
		 // Skips the frame while the touch count stays unchanged and the mouse is up; touchCount is
		 // then set to -1, so after the first touch or click this check never passes again.
		 if(touchCount == Input.touchCount && !Input.GetMouseButton(0))// if no touch occurred return
			 return;
		touchCount = -1;
         bool active = false;
         if (!mMouseDown )
         {
             // When not pressed, the control tries to claim a new finger and then looks up that
             // finger's index.
             if (getFreeTouch(this))
             {
                 int touchId = getTouchId();
                 if (touchId != -1)
                 {
                     active = true;
                     crntMouseMovePos = Input.touches[touchId].position;
                 }
             }


         }
         else
         {


             // look through all the touches on the device
             int touchId = getTouchId();
             if (touchId != -1)
             {
                 active = true;
                 crntMouseMovePos = Input.touches[touchId].position;

             }

         }
         // The mouse is used only when there are no touches. Holding activeControl keeps the first
         // control pressed with the mouse, and mMouseDown lets the drag continue outside the area.
         if(Input.touchCount == 0)
             if(Input.GetMouseButton(0))
                 if (mouseInEffectiveArea(Input.mousePosition) || mMouseDown)
                 {
                     if (activeControl == null || activeControl == this)
                     {
                         active = true;
                         crntMouseMovePos = Input.mousePosition;
                     }
                 }
		
         if (active)
         {
             // On the first active frame the start position is recorded and this control takes
             // activeControl.
             if (!mMouseDown)
             {
                 lMouseDownPos = crntMouseMovePos ;
                 activeControl = this;
                 capturedAreas++;
             }

             mMouseDown = true;
             if (singleCommand)
             {
                 Vector3 lDir = crntMouseMovePos - mCenter;
                 // The offset is measured in half-widths and half-heights of the area. x is
                 // clamped to ±2 and y to ±1, so on a 400-pixel-wide area an offset of 300 pixels
                 // gives 1.5 and 500 pixels gives 2.
                 lDir.x = Mathf.Clamp(lDir.x / (mRect.width / 2), -2, 2);
                 lDir.y = Mathf.Clamp(lDir.y / (mRect.height / 2), -1, 1);
                 lDir.z = 1;

                 setForceInput(commandName, lDir);
             }
         }
         else
         {
             // On release the commandName value is cleared and activeControl is given up. The
             // chosen command's val is toggled, and the values of all commands are zeroed.
             if (mMouseDown)
             {
                 setForceInput(commandName, Vector3.zero);
                 capturedAreas--;
                 if(activeControl == this)
                     activeControl = null;
                 if(mSelectedCommand!=-1)
                 {
                     print("selected command : " + commands[mSelectedCommand].command +"  "+ mSelectedCommand);
                     commands[mSelectedCommand].val = !commands[mSelectedCommand].val;
                 }
                zeroForces();
                
                 
                 mMouseDown = false; 
                 mSelectedCommand = -1;
             }
         }
         
    }
}
