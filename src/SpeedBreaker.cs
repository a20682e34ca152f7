/*
 * Holds cars inside this trigger at zero throttle and at brakeAmount brake input, writing both
 * values every frame for as long as the cars stay.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpeedBreaker : MonoBehaviour {
	List<CarControl> cars;
	
	// Use this for initialization
	public float brakeAmount = 1f;
	void Awake(){
		cars = new List<CarControl>();
	}
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		foreach(CarControl c in cars){
			c.motorInput = 0;
			c.brakeInput = brakeAmount;
		}
	}
	/// <summary>
	/// Removes only the first match, so each exiting collider cancels one entry, and the car is
	/// released when its last collider leaves.
	/// </summary>
	void Remove(CarControl c){
		for (int i=0; i < cars.Count; ++i) {
			if(cars[i] == c){
				cars.RemoveAt(i);
				break;
			}
		}
	}
	/// <summary>
	/// Climbs from the hit collider to the nearest ancestor with a Rigidbody and adds its
	/// CarControl; a car with several colliders is added once per collider.
	/// </summary>
	void OnTriggerEnter(Collider other){
    GameObject rootObject = other.gameObject;
    while((rootObject.rigidbody == null) && (rootObject.transform.parent != null))
    {
        rootObject = rootObject.transform.parent.gameObject;
    }
    if(rootObject.rigidbody) {
        CarControl c = rootObject.GetComponent<CarControl>();
        if(c){
            cars.Add(c);
        }
    }
}
	void OnTriggerExit(Collider other) {
    GameObject rootObject = other.gameObject;
    while((rootObject.rigidbody == null) && (rootObject.transform.parent != null))
    {
        rootObject = rootObject.transform.parent.gameObject;
    }
    if(rootObject.rigidbody) {
        CarControl c = rootObject.GetComponent<CarControl>();
        if(c){
            Remove(c);
        }
    }
}
}
