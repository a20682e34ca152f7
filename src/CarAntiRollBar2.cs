/*
 * Shifts a center-of-mass marker sideways and down once the car's roll or pitch passes a
 * threshold, then tells CarControl to reapply it. It also caps angular speed while the car is
 * tilted and raises angular drag briefly after a respawn.
 */
using UnityEngine;

public class CarAntiRollBar2 : MonoBehaviour {
	public bool apply;
	public Transform centerOffMass;
	
	private Vector3 orginalCenterPos;

	public float maxRoll;
	public float rollThreshold;
	
	public float sideRange;
	public float downRange;
	
	CarControl control;
	
	public float currentAngleX;
	public float currentAngleZ;
	
	public float currentAngularVel;

	Vector3 temp;
	Vector3 temp2;
	
	/// <summary>
	/// Frame countdown that OnCarRespawned sets to 30. Update holds angular drag at 1000 until the
	/// count reaches 1, then restores the value saved in Awake.
	/// </summary>
	int respawned = 0;
	float angularDrag;
    private void Awake()
    {
        angularDrag = rigidbody.angularDrag;
    }
	
	void Start() {
		orginalCenterPos = centerOffMass.localPosition;
		control = gameObject.GetComponent<CarControl>();
	}
	
	void Update()
	{
		if (respawned == 30)
		{
			rigidbody.angularDrag = 1000;
			respawned--;
		}else if (respawned > 1)
		{
			respawned--;
		}else if (respawned == 1)
		{
			rigidbody.angularDrag = angularDrag;
			respawned--;
		}
		
		temp = transform.localEulerAngles;
		
		currentAngularVel = rigidbody.angularVelocity.magnitude;
		
		if (temp.x > 180){
			temp.x -= 360;
		}
		if (temp.z > 180){
			temp.z -= 360;
		}

		currentAngleX = temp.x;
		currentAngleZ = temp.z;
		
		bool change = false;
		if (Mathf.Abs(currentAngleZ) >= rollThreshold)
		{
			temp2 = orginalCenterPos;
			
			float m = maxRoll - rollThreshold;
			// Example with maxRoll 30 and rollThreshold 10: a roll of 20 gives ratio 0.5 and half
			// of sideRange, and a roll of 30 gives ratio 0 and the full offset. A roll of -20
			// gives 1.5, so the side shift flips sign, and Abs keeps the drop downward.
			float ratio = (m - temp.z + (rollThreshold * Mathf.Sign(temp.z))) / m;
			
			float s = sideRange - sideRange * ratio;
			float d = downRange - downRange * ratio;
			
			temp2.x += s;
			temp2.y -= Mathf.Abs(d);
			change = true;
		}
		if (Mathf.Abs(currentAngleX) >= rollThreshold)
		{
			// Because temp2 is reset here, only the pitch shift is kept when both angles pass the
			// threshold.
			temp2 = orginalCenterPos;
			
			float m = maxRoll - rollThreshold;
			float ratio = (m - temp.x + (rollThreshold * Mathf.Sign(temp.x))) / m;
			
			float s = sideRange - sideRange * ratio;
			float d = downRange - downRange * ratio;
			
			temp2.z -= s;
			temp2.y -= Mathf.Abs(d);
			change = true;
		}
		
		if (change)
		{
			centerOffMass.localPosition = temp2;
			control.FixCenterOfMass();
			rigidbody.maxAngularVelocity = 1;
		}
		else
		{
			centerOffMass.localPosition = orginalCenterPos;
			control.FixCenterOfMass();
			rigidbody.maxAngularVelocity = 10;
		}
	}
	void OnCarRespawned()
	{
		if (Manager.Instance != null)
		{
			if (!Manager.Instance.Release)
			{
				Debug.Log("CarAntiRollBar2 : ResetCar");
			}
		}
		centerOffMass.localPosition = orginalCenterPos;
		if (control)
		{
			control.FixCenterOfMass();
		}
		respawned = 30;
	}
	
}
