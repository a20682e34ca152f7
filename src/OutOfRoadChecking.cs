using UnityEngine;

/// <summary>
/// Reports when at least two wheels leave the road, judged by the names of the materials under the
/// wheels.
/// </summary>
public class OutOfRoadChecking : MonoBehaviour {
	
	public bool isOutOfRoad = false;
	
	public string[] hits; //hits value
	
	public GameObject[] forwardOnOutTo; //that will call function OnCarOutTheRoad in objects "forwardOnOutTo"


	CarControl carControl;
	
	// Use this for initialization
	void Start () {
		carControl = gameObject.GetComponent<CarControl>();
	}
	
	void FixedUpdate () {
		// A disabled CarControl always counts as on the road.
		if(!carControl.enabled) {
			isOutOfRoad = false;
			return;
		}
		hits = carControl.wheelsHitMaterial;
		int countOutRoad=0;
		if(hits != null) {
		// Reads four wheel entries; a null entry does not count as off the road.
		for(int i=0;i<4;i++) {
			if(hits[i] != null)
				if( !hits[i].StartsWith("Default") )
			{
					countOutRoad++;
			}
			} //end for
		}
		///at least 2 wheel out of official pavement
		if (countOutRoad>1)
		{
			// Sends the message only on the change to off-road, not every physics step, and skips
			// inactive targets.
			if(!isOutOfRoad)
				{
					foreach(GameObject g in forwardOnOutTo) 
					if(g != null){
						if(g.active)
							g.SendMessage("OnCarOutTheRoad");
					}
			
					isOutOfRoad = true;
				}
		}else
		{
			isOutOfRoad =false;
		}
		
	}
}
