/*
 * Turns a touch into a steering angle for a target transform. On press, OnPress records an anchor
 * point: either the touch, with the centered widgets moved there, or the target's position. It
 * also brightens the faded widgets and counts double taps that fall within doubleTapTimeWindow.
 * OnDrag stores the angle from the target to the touch, and Update eases the target's Z rotation
 * and position.x toward it each frame. Release resets the state and restarts a coroutine that
 * fades the widgets back to fadeOutAlpha after fadeOutDelay. All instances share a static list
 * that is filled on the first Update.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Touch joystick that steers by rotating its target towards the touch position.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Drag Object")]
public class UISteering : MonoBehaviour
{
	/// <summary>
	/// Shared by all instances. Disable clears the flag so that the next Update on any instance
	/// searches the scene again.
	/// </summary>
	static bool enumeratedSteerings = false;
	static UISteering[] steerings = null;
	
	public Transform target;
	private bool mPressed;
	private Vector3 userInitTouchPos;
	public int tapCount;
	public bool normalize;
	public Vector2 position;
	public UIWidget[] widgetsToFade;
	public Transform[] widgetsToCenter;
	private float lastTapTime;
	public GameObject doubleTapMessageTarget;
	public string doubleTabMethodeName;
	private float tempAngle;
	public Vector3 scale = Vector3.one;
	public float radius = 40f;
	public bool centerOnPress = true;
	public float deadZone = 2f;
	public float fadeOutAlpha = 0.2f;
	public float fadeOutDelay = 1f;
	public float doubleTapTimeWindow = 0.5f;
	public float steeringSensitivity = 1f;
	
	public void UpdateSteeringSensitivity()
	{
		steeringSensitivity = PlayerPrefsWrapper.GetFloat("SteeringSensitivity", 0.5f);
	}
	
	void Awake()
	{
		userInitTouchPos = Vector3.zero;
		
		UpdateSteeringSensitivity();
	}
	
	void Start()
	{
		StartCoroutine(fadeOutJoystick());
	}
	
	IEnumerator fadeOutJoystick()
	{
		// Waits fadeOutDelay seconds, then tweens each widget's alpha over 0.5 s. A new press
		// stops this coroutine, so a pending fade cannot dim the joystick while it is held.
		yield return new WaitForSeconds(fadeOutDelay);
		
		foreach(UIWidget sprite in widgetsToFade)
		{
			if (sprite == null) continue;

			Color newColor = sprite.color;
			newColor.a = fadeOutAlpha;
			TweenColor.Begin(sprite.gameObject, 0.5f, newColor).method = UITweener.Method.EaseOut;
		}
	}
 
	/// <summary>
	/// On Press and Drag
	/// </summary>
 	
	public void OnPress (bool pressed)
	{
		if (target != null)
		{
			mPressed = pressed;	

			// update drag -> OnDrag in Update()

			// user start to steer
			if (pressed)
			{
				StopAllCoroutines();
				
				//approve double taps without move
				if(Time.time < lastTapTime + doubleTapTimeWindow)
				{
					if(doubleTapMessageTarget != null && doubleTabMethodeName != string.Empty)
					{
						doubleTapMessageTarget.SendMessage(doubleTabMethodeName, SendMessageOptions.DontRequireReceiver);
						tapCount++;
					}
					else
					{
						Debug.LogWarning("Double Tab on Joystick but no Reciever or Methodename available");
					}
				}
				else
				{
					tapCount = 1;
				}
				
				lastTapTime = Time.time;
				
				//get initial - current touch
				Ray touchRay = UICamera.lastCamera.ScreenPointToRay(UICamera.lastTouchPosition);
				float distance = 0f;
				Vector3 pos = ( touchRay.GetPoint(distance) );
				// The point at distance zero on the ray is the touch on the UI camera's near side.
				// Its z is dropped so that only x and y count.
				pos.z = 0;

				// initial touch position -> should be in center of joystick

				if(centerOnPress)
				{
					// center of the steering
					userInitTouchPos = pos;
					
					foreach(UIWidget sprite in widgetsToFade)
					{
						TweenColor.Begin(sprite.gameObject, 0.1f, Color.white).method = UITweener.Method.EaseIn;
					}
					
					//move steering to the new touch position
					foreach(Transform widget in widgetsToCenter)
					{
						widget.position = userInitTouchPos;
					}
				}
				else
				{
					userInitTouchPos = target.position;
					
					foreach(UIWidget sprite in widgetsToFade)
					{
						TweenColor.Begin(sprite.gameObject, 0.1f, Color.white).method = UITweener.Method.EaseIn;
					}	
					
					// Without centering, the angle is computed right away from the current touch
					// instead of waiting for movement.
					OnDrag(Vector2.zero);
				}
			}
			// user end steering -> reset to 0
			else
			{
				ResetJoystick();
			}
		}
    }
	
	void OnDrag (Vector2 delta)
	{		
		Ray touchRay = UICamera.lastCamera.ScreenPointToRay(UICamera.lastTouchPosition);
		float distance = 0f;
		Vector3 worldPos = ( touchRay.GetPoint(distance) );
		Vector3 delta2 = worldPos - userInitTouchPos;;
		if (delta2.x != 0f || delta2.y != 0f)
		{
			delta2 = target.InverseTransformDirection(delta2);
			delta2.Scale(scale);
			delta2 = target.TransformDirection(delta2);
			delta2.z = 0;
		}
		
		worldPos.z = 0;
		Vector3 position2 = worldPos - target.position;
		
		// The arguments are ordered (x, y), so 0 degrees means the touch is straight above the
		// target and 90 means it is to the right.
		tempAngle = Mathf.Atan2(position2.x, position2.y) * 180 / Mathf.PI;
	}		

	void Update()
	{		
		if(!enumeratedSteerings)
		{
			steerings = FindObjectsOfType(typeof(UISteering)) as UISteering[];
			enumeratedSteerings = true;
		}
		
		// Exactly -180 or 180, as for a touch straight below the target, leaves the rotation and
		// position unchanged for that frame.
		if(tempAngle > -180 && tempAngle < 180)
		{
			// The factor is 25 times the frame time times the sensitivity. At 60 fps with
			// sensitivity 0.5 this is about 0.21, and Slerp and Lerp clamp any factor above 1.
			float deltaTimeMod = Time.deltaTime * 25;
			float newSteeringFactor = deltaTimeMod * steeringSensitivity;
			
			target.rotation = Quaternion.Slerp(target.rotation, Quaternion.Euler(0, 0, tempAngle * -1), newSteeringFactor);
			
			// position.x maps the angle to a range from -1 to 1. An angle of 90 degrees eases
			// toward 0.5.
			position.x = Mathf.Lerp(position.x, (tempAngle / 180), newSteeringFactor);
			position.y = 0;
		}
	}

	void ResetJoystick()
	{	
		tapCount = 0;
		position = Vector2.zero;
		tempAngle = 0;
		
		//fix rotation
		target.rotation = Quaternion.Euler(Vector3.zero);

		StartCoroutine(fadeOutJoystick());
	}
	
	public void Disable()
	{
		gameObject.active = false;
		enumeratedSteerings = false;
	}
}
