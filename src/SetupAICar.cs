/*
 * Marks an AI car at Start: it logs in non-release builds when a RacingSystem exists in the scene,
 * and sets the UILabel on a child named Label to AI when that child exists.
 */
using UnityEngine;

public class SetupAICar : MonoBehaviour {

	private RacingSystem system;
	// Use this for initialization
	void Start () {
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		if(system != null)
		{
				if( (Manager.Instance != null) && (!Manager.Instance.Release) )
				{
						Debug.Log("AiCarIsAdded");
				}
		}

		Transform label = transform.FindChild("Label");
		if(label != null)
		{
				UILabel lb = label.gameObject.GetComponent<UILabel>();
				lb.text = "AI";
		}


	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
