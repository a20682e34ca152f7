using UnityEngine;

/// <summary>
/// Burns fuel in proportion to distance driven and stops the car once the tank is empty.
/// </summary>
public class CarFuel : MonoBehaviour {
	public float	maxLiter; // liter
	public float	currentLiter; // liter
	public float	spendRate;
	
	public float	distantPassed		= 0; // km
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Uses only the forward and sideways parts of the velocity, so vertical motion adds no
		// distance.
		Vector2 v 	= new Vector2(Vector3.Dot(rigidbody.velocity, transform.forward), Vector3.Dot(rigidbody.velocity, transform.right));
		float speed = v.magnitude;
		float speedKMH = speed * 3.6f;
		
		// Converts km/h over one frame into km, e.g. 20 m/s is 72 km/h, and at 0.02 s that gives
		// 0.0004 km.
		float dist	= speedKMH * Time.deltaTime / 3600; // get disance that the car passed in km
		distantPassed += dist;
		
		// spendRate is liters per km, since dist is in km.
		currentLiter -= dist * spendRate;
		// On empty, clamps to zero, cuts the throttle, brakes fully and ignores player input.
		if( currentLiter < 0 ){
			currentLiter = 0;
			CarControl carControl = gameObject.GetComponent<CarControl>();
			carControl.motorInput      = 0.0f;
			carControl.brakeInput      = 1.0f;
			carControl.readUserInput   = false;
		}

	}
}
