/*
 * Lets the player click an object that has a DialogSystemComponent and then turns this object and
 * the clicked one to face each other. Update runs a state machine. A left click in Idle casts a
 * ray from the main camera up to rayLength. A hit on such an object moves to StartAiming, which
 * records the pick and moves to Aiming. Aiming slerps both rotations each frame. Once the picked
 * object is within 5 degrees of facing back, the state becomes ShowDialogs. Update only handles
 * the first four states.
 */
using UnityEngine;

public class ChatOnClick : MonoBehaviour 
{
	private enum ChattingState
	{
		Idle,
		StartAiming,
		Aiming,
		ShowDialogs,
		MeStart,
		MeChatting,
		ChatWithStart,
		ChatWithChatting,
		ChatWithEnd,
	}
	
	public enum DialogSelectingMode
	{
		FirstEnabled,
		Random,
	}
	
	public float rayLength;		
	public float AimSpeed;
	
	public DialogSelectingMode dialogSelecting;

	private GameObject oldPickedObject;
	private GameObject currentPickedObject;
		
	ChattingState state;
		
	DialogSystemComponent dialogSystemComponent;
	
	// Use this for initialization
	void Start () 
	{
		state = ChattingState.Idle;
		switch (dialogSelecting)
		{
			case DialogSelectingMode.FirstEnabled:
				break;
			case DialogSelectingMode.Random:
				break;
			default:
				break;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		switch (state)
		{
			case ChattingState.Idle:
				UpdateIdle();
				break;
			case ChattingState.StartAiming:
				UpdateStartAiming();
				break;
			case ChattingState.Aiming:
				UpdateAiming();
				break;
			case ChattingState.ShowDialogs:
				UpdateShowDialog();
				break;							
		}
	}
	
	void UpdateIdle()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit, rayLength))
			{
				if(hit.collider.gameObject.GetComponent("DialogSystemComponent"))
				{
					currentPickedObject = hit.collider.gameObject;
					
					if(Manager.Instance != null && !Manager.Instance.Release)
					{
						Debug.Log("currentPickedObject  : " + currentPickedObject);
					}
					
					state = ChattingState.StartAiming;
				}
			}
		}		
	}
	
	void UpdateStartAiming()
	{
		oldPickedObject = currentPickedObject;
		state = ChattingState.Aiming;
	}
	
	void UpdateAiming()
	{
		// When the two positions coincide the direction is zero, and the state stays in Aiming
		// with nothing rotated.
		Vector3 direction = currentPickedObject.transform.position - transform.position;
		
		if(direction.sqrMagnitude > 0)
		{
			Quaternion normalRot = Quaternion.LookRotation(direction, Vector3.up);
			// The picked object aims along the negated direction, so it ends up looking back at
			// this object.
			Quaternion newRot = Quaternion.LookRotation(-direction, Vector3.up);
			
			// The interpolation factor is AimSpeed times the frame time. With AimSpeed 2 at 60
			// fps, each frame covers about 3% of the remaining angle, so the turn eases out.
			transform.rotation = Quaternion.Slerp(transform.rotation, normalRot, AimSpeed * Time.deltaTime);		
			currentPickedObject.transform.rotation = Quaternion.Slerp(currentPickedObject.transform.rotation, newRot , AimSpeed * Time.deltaTime);
			
			float quaternionAngle = Quaternion.Angle(currentPickedObject.transform.rotation, newRot);
				
			if(Mathf.Abs(quaternionAngle) < 5)
			{		
				state = ChattingState.ShowDialogs;
			}
		}
	}
	
	void UpdateShowDialog()
	{
	}	
}
