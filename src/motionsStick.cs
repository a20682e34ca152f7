/*
 * On-screen radial joystick driven by touch or by the mouse. Update claims a finger that starts
 * inside the effective screen area, or the held mouse button, and tracks its position. While the
 * stick is pressed, OnGUI draws the base and the knob and, once the pointer is past the inner
 * radius, highlights the command whose sector it points into and stores an offset vector for that
 * command. The offsets live in a static dictionary keyed by command name, are read through
 * getForceInput and getForceActive, and are zeroed when the press ends. All instances share a
 * finger-to-stick table and the single stick that holds the mouse.
 */
using UnityEngine;
using System.Collections.Generic;

public class motionsStick : MonoBehaviour
{
	public Texture joyTexture;
	public Texture selection;
	/// <summary>
	/// Fractions of the screen size, compared with input positions whose y grows upward from the
	/// bottom; for example, (0, 0, 0.5, 1) covers the left half.
	/// </summary>
	public Rect effectiveArea;
	public float innerRadius=20;
	public float radius=30;
	public Vector2 commandSize=new Vector2(100,20);

	/// <summary>
	/// UV rectangles within joyTexture: the right half is drawn as the knob and the left half as
	/// the base.
	/// </summary>
	private Rect joyRect=new Rect(0.5f,0.0f,0.5f,1);
	private Rect baseRect=new Rect(0.0f,0.0f,0.5f,1);

	/// <summary>
	/// True while a finger or the mouse holds this stick; it also gates the drawing in OnGUI.
	/// </summary>
	bool mMouseDown;
	Vector3 crntMouseMovePos;
	/// <summary>
	/// Press position in input coordinates; it is the centre of both the base and the command ring.
	/// </summary>
	Vector3 lMouseDownPos;
	/// <summary>
	/// Index of the highlighted command, or -1; printed on release.
	/// </summary>
	int mSelectedCommand;

	void Start()
	{
		mSelectedCommand=-1;
    }

    private static int capturedAreas = 0;
    /// <summary>
    /// Mirrors mMouseDown of whichever instance ran OnGUI last.
    /// </summary>
    public static bool stickActive = false;

    void OnGUI()
    {
        stickActive = mMouseDown;

        if (mMouseDown)
        {
            Vector3 myWorkDimentions = crntMouseMovePos;
            // Flips y from input coordinates (origin at the bottom left) to GUI coordinates
            // (origin at the top left).
            myWorkDimentions.y = Screen.height - crntMouseMovePos.y;

            GUI.DrawTextureWithTexCoords
                (
                    new Rect
                (
                    lMouseDownPos.x - 30,
                    Screen.height - lMouseDownPos.y - 30,
                60, 60
                ),
                joyTexture, baseRect
                );

            Vector3 d = crntMouseMovePos - lMouseDownPos;
            float dist = d.magnitude;

            // Leaving the inner radius clears the selection so that a sector below can claim it;
            // inside the radius the previous selection is kept.
            if (dist>innerRadius)
                    mSelectedCommand=-1;

            // Negated so that this angle, computed from input coordinates, uses the same y-down
            // orientation as the GUI angles below.
            float currentA = -Mathf.Atan2(d.y, d.x);
            
            // Example: four commands give 90-degree sectors.
            float segment=360.0f/commands.Length;

            for (int i=0;i<commands.Length ; i++)
            {
                 // With four commands at radius 30, the labels land 30 pixels above, to the left
                 // of, below and to the right of the press point, in that order.
                 float a =-Mathf.PI/180* i * segment-Mathf.PI/2;
                Vector3 pos = new Vector2(lMouseDownPos.x + radius * Mathf.Cos(a), Screen.height - lMouseDownPos.y + radius * Mathf.Sin(a));

                Rect rect = new Rect(pos.x - commandSize.x / 2, pos.y - commandSize.y / 2, commandSize.x, commandSize.y);
                GUI.skin.label.alignment=TextAnchor.MiddleCenter;
                
                // Angular gap between the pointer's direction and this command, from 0 to 180
                // degrees.
                float dOffsetAngle=Mathf.DeltaAngle(Mathf.Rad2Deg * currentA, Mathf.Rad2Deg * a);
                dOffsetAngle=Mathf.Abs(dOffsetAngle);

                // Each command is reset to zero before it is tested, so only the command in the
                // pointer's sector keeps a non-zero value.
                setForceInput(commands[i].command, Vector3.zero);

                // Example with four commands: a pointer straight up is 0 degrees from command 0,
                // and 0 < 45 selects it; 50 degrees toward command 1 it is 40 degrees from command
                // 1, which then wins.
                if (dist>innerRadius && dOffsetAngle * 2 < segment)
                    {
                    // The stored value is the pointer minus the command's point in GUI
                    // coordinates, with z = 1 marking the command as active for getForceActive.
                    pos = myWorkDimentions - pos;

                    pos.z=1;
                    setForceInput(commands[i].command, pos);
	                GUI.DrawTexture(rect,selection);
	                mSelectedCommand=i;
	                }
                
                GUI.Label(rect,commands[i].command);
             
                } 
            
            // The knob follows the current pointer position.
            GUI.DrawTextureWithTexCoords
                (
                    new Rect
                (
                    crntMouseMovePos.x - 30,
                    Screen.height - crntMouseMovePos.y - 30,
                60, 60
                ),
                joyTexture, joyRect
                );
            }
    }

    /// <summary>
    /// Example: on an 800 by 600 screen, effectiveArea (0.5, 0, 0.5, 1) spans x from 400 to 800, so
    /// only the right half accepts presses.
    /// </summary>
    bool mouseInEffectiveArea(Vector3 mPos)
    {
        Rect rect = new Rect(
                Screen.width * effectiveArea.x, Screen.height * effectiveArea.y,
                Screen.width * effectiveArea.width, Screen.height * effectiveArea.height
            );
        return rect.Contains(new Vector2(mPos.x, mPos.y));
    }

    /// <summary>
    /// Ten slots, indexed directly by fingerId; each slot names the stick that owns that finger.
    /// </summary>
    private static motionsStick[] fingers = new motionsStick[10];

    /// <summary>
    /// Gives obj the first live touch that no stick owns and that lies inside obj's area, returning
    /// true. Ended or cancelled touches free their slots as they are passed, and false is returned
    /// when no touch qualifies.
    /// </summary>
    static bool getFreeTouch(motionsStick obj)
    {
        foreach (Touch t in Input.touches)
        {
            if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
            {
                if (fingers[t.fingerId] == null && obj.mouseInEffectiveArea(t.position))
                {
                    fingers[t.fingerId] = obj;
                    obj.myFingerId = t.fingerId;
                    return true;
                }
            }
            else
            {
                fingers[t.fingerId] = null;
            }
        }
        return false;
        
    }

    /// <summary>
    /// Maps the claimed finger to its current index in Input.touches. If that finger has ended,
    /// been cancelled or disappeared, the claim is released and -1 is returned.
    /// </summary>
    private int getTouchId()
    {
        if (myFingerId == -1)
            return -1;

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.touches[i];
            if (t.fingerId == myFingerId)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                    return i;
                else
                {
                    fingers[myFingerId] = null;
                    myFingerId = -1;
                    return -1;
                }
            }
        }

        fingers[myFingerId] = null;
        myFingerId = -1;
        return -1;
     }


    /// <summary>
    /// -1 means no finger is claimed.
    /// </summary>
    int myFingerId = -1;

    void Update()
    {
        bool foundTouch = false;

        
        // A new finger is looked for only while the stick is not pressed; a pressed stick just
        // follows its claimed finger.
        if (!mMouseDown)
        {
            if(getFreeTouch(this)==true)
            {
                int tId = getTouchId();
                if (tId != -1)
                {
                    foundTouch = true;
                    crntMouseMovePos = Input.touches[tId].position;
                }
            }
        }
        else
        {
            int tId = getTouchId();
            if (tId != -1)
            {
                foundTouch = true;
                crntMouseMovePos = Input.touches[tId].position;
            }
        }
        

        // The mouse counts only when there are no touches. Once pressed, it keeps the stick even
        // outside the area, and activeControl stops a second stick from taking the same mouse
        // press.
        if(Input.touchCount == 0 && Input.GetMouseButton(0))
        {
            if (mouseInEffectiveArea(Input.mousePosition)|| (mMouseDown))
            {
                if (activeControl == null || activeControl == this)
                {
                    foundTouch = true;
                    crntMouseMovePos = Input.mousePosition;
                }
            }
        }

        if (foundTouch)
        {
            // Start of a press: the first position becomes the centre of the base.
            if (!mMouseDown)
            {
                lMouseDownPos = crntMouseMovePos;
                activeControl = this;
                capturedAreas++;
            }
            mMouseDown = true;
        }
        else
        {
            // Release: print the selection, zero every command's value so readers see no input,
            // and clear the press state.
            if (mMouseDown)
            {
                capturedAreas--;
                if (activeControl == this)
                    activeControl = null;
                if (mSelectedCommand != -1)
                {
                    print("selected command : " + commands[mSelectedCommand].command + "  " + mSelectedCommand);
                }
                zeroForces();
                mMouseDown = false;
                mSelectedCommand = -1;
            }
        }

    }



	[System.Serializable]
	public class joystickcommand
	{
		public string command;
	}
	/// <summary>
	/// Command names are also the keys in inputForces, so sticks that use the same name write to
	/// the same entry.
	/// </summary>
	public joystickcommand[] commands = new joystickcommand[0];

	/// <summary>
	/// Shared by all sticks: x and y hold the pointer offset, and z &gt; 0 marks the command as
	/// currently selected.
	/// </summary>
	static Dictionary<string,Vector3> inputForces=new Dictionary<string,Vector3>();


    /// <summary>
    /// The stick currently driven by the mouse, or null when there is none.
    /// </summary>
    static motionsStick activeControl;
	
	/// <summary>
	/// Returns the stored vector with z included, or zero for an unknown name.
	/// </summary>
	public static Vector3 getForceInput(string fName)
   	{
		if (inputForces.ContainsKey(fName))
            {
            return inputForces[fName];
		}
		return Vector3.zero;
	}
    /// <summary>
    /// The offset from the last getForceActive call with z cleared; zero when that call found
    /// nothing active.
    /// </summary>
    public static Vector3 lastCheckValue;
	/// <summary>
	/// When the command is active, writes the offset's length to force.x and its angle in radians
	/// to force.y; otherwise force is unchanged. Example: offset (3, 4) gives force (5, 0.927).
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
                force.x = lastCheckValue.magnitude;
                force.y = Mathf.Atan2(lastCheckValue.y, lastCheckValue.x);

            }
            return inputForces[fName].z > 0;
        }
        return false;
    }


        /// <summary>
        /// Adds the name on first use and overwrites the value afterwards.
        /// </summary>
        private static void setForceInput(string fName, Vector3 val)
    {
		if (inputForces.ContainsKey(fName))
        {
            inputForces[fName]=val;
        }
		else 
		{
			inputForces.Add(fName,val);
		}
    }

    /// <summary>
    /// Called on release so that no command keeps a value from the ended press.
    /// </summary>
    void zeroForces()
    {
         for (int i=0;i<commands.Length ; i++)
            {
         setForceInput(commands[i].command, Vector3.zero);
        }
    }
}
