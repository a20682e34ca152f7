/*
 * Rotates a needle about one local axis in proportion to the engine RPM of the assigned car's
 * CarSound, starting from the rotation recorded in Start.
 */
using UnityEngine;

public class RpmPointer : MonoBehaviour {
	
	private GameObject _car;
	public GameObject Car
	{
		get{
			return _car;
		}
		// Assigning a car with a CarSound re-enables Update, which disables itself while none is
		// set.
		set{
			_car = value;
			
			if(_car){
				carsound = _car.GetComponent<CarSound>();
				
				
				
				if(carsound){
					enabled = true;
				}
			}
		}
		
	}
	
	public ConstraintAxis rotationAxis ;
	public float maxAngle;
	
	CarSound carsound;
	
	
	void Start () {
		startRotation = transform.localEulerAngles;
	}
	Vector3 startRotation;
	
	void Update () {
		
		if(carsound == null) {
			enabled = false;
			return;
		}
		
		float rpm = carsound.engineRPM;
		
		// 8000 RPM maps to maxAngle; 4000 RPM with maxAngle 180 turns 90 degrees.
		float angle = (rpm / 8000) * maxAngle;
		
		Vector3 rot = startRotation;
		
		switch(rotationAxis) {
			case ConstraintAxis.X:
				rot.x += angle;
				transform.localEulerAngles = rot;
				break;
			case ConstraintAxis.Y:
				rot.y += angle;
				transform.localEulerAngles = rot;
				break;
			case ConstraintAxis.Z:
				rot.z +=angle;
				transform.localEulerAngles = rot;
				break;
		}
	}
}
