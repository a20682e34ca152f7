using UnityEngine;

public class obslaclesArea : MonoBehaviour
{
	public float streetWidth = 16;
	//! an area thats cover the street for triggering the carobstacles components

	void enableChildren(bool val)
	{
		foreach(Transform trans in transform)
		{
			(trans.gameObject.GetComponent<carObstacles>()as Behaviour).enabled = val;
		}
	}
	// Use this for initialization
	void Start()
	{
		// Child obstacles stay disabled until the player's car enters this area. Each child must
		// have a carObstacles component.
		enableChildren(false);
	}

	// Update is called once per frame
	void Update()
	{
	}

	bool carObstacle(GameObject obj)
	{
        RacingSystem racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
        return (obj == racingSystem.carObject);
	}
	void OnTriggerEnter( Collider other )
	{

		GameObject obj = other.gameObject;
		while ((obj.rigidbody == null) && (obj.transform.parent != null))//for unity car colider
		{
			obj = obj.transform.parent.gameObject;
		}
		if (carObstacle(obj))
		{
			
			enableChildren(true);
		}

	}

}
