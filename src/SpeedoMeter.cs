/*
 * Turns this needle about one local axis in proportion to the car's speed, adding the angle to the
 * rotation it had at Start. The Car setter lets other code assign the car later, and nothing moves
 * while car is null.
 */
using UnityEngine;

public class SpeedoMeter : MonoBehaviour 
{
	
	public enum Axis {
		
		X,
		
		Y,
		
		Z,
		
	}
	
	public GameObject car;
	
	public int maxAngle;
	
	public int maxSpeed;
	
	public SpeedoMeter.Axis axis;
	
	Vector2 vel;
	
	public Vector3 angles;
	
	public Vector3 startAngle;
	
	public GameObject Car {
		set {
			car = value;
		}
	}
	
	// Use this for initialization
	void Start () {
		
		angles = Vector3.zero;
		
		startAngle = transform.localEulerAngles;
		
	}
	
	// Update is called once per frame
	void Update () {
		
		if(car == null)
			return;
		
		// Only forward and sideways velocity count, so vertical motion does not raise the reading.
		vel.x = Vector3.Dot(car.rigidbody.velocity, car.transform.forward);
		vel.y = Vector3.Dot(car.rigidbody.velocity, car.transform.right);
		
		// Multiplying by 3.6 converts m/s to km/h, taking one unit as one metre.
		float speed = vel.magnitude * 3.6f;
		
		switch(axis)
		{
			
			case Axis.X :
				// For example, maxAngle 270, maxSpeed 200 and speed 100 give 135 degrees; speeds
				// above maxSpeed turn the needle past maxAngle.
				angles.x = maxAngle * (speed/maxSpeed);
				break;
				
			case Axis.Y :
				angles.y = maxAngle * (speed/maxSpeed);
				break;
				
			case Axis.Z :
				angles.z = maxAngle * (speed/maxSpeed);
				break;				
		}
		
		transform.localEulerAngles = startAngle + angles;
		
	}
}
