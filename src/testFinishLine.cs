/*
 * Detects the player's car crossing a finish trigger. It then tells the testDriveTimeLimit on the
 * parent object that the end was reached, and switches itself off so this happens only once.
 */
using UnityEngine;

public class testFinishLine : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	bool carObstacle(GameObject obj)
	{
		RacingSystem racingSys = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		if(obj == racingSys.carObject)
		{
			return true;
		}
		return false;
	}
	void OnTriggerEnter (Collider other)
	{
		GameObject go = other.gameObject;
		// Climbs from the touched collider to the first object with a Rigidbody, or to the root,
		// so child colliders of the car still count.
		while(go.rigidbody == null && go.transform.parent!=null)
			go = go.transform.parent.gameObject;
		if(carObstacle(go))
		{
		
			transform.parent.GetComponent<testDriveTimeLimit>().reachTheEnd();
			
			
			gameObject.active = false;
		}
	}
}
