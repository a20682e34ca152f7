/*
 * Each frame sets the scene's MotionBlur amount from the RacingSystem's carSpeed. Start looks up
 * both scene objects and disables this component if either is missing, so Update then stops
 * running.
 */
using UnityEngine;

public class CarMotionBlur : MonoBehaviour {

	RacingSystem	system;
	MotionBlur		blur;
	
	// Use this for initialization
	void Start () {
		system 	= (RacingSystem) FindObjectOfType(typeof (RacingSystem));
		if( system == null ) {
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("Car system is null");
			enabled = false;
		}

		
		blur 	= (MotionBlur) FindObjectOfType(typeof(MotionBlur));
		if( blur == null ) {
			
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("Blur is null");
			enabled = false;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
		
		float v 			= system.carSpeed;
		// Linear map: speed 0 gives 0.5, 180 gives 0.7, 360 gives 0.9.
		float blurAmount 	= (v/180)*0.20f + 0.5f;
		
		if( blur ) {
			blur.blurAmount	= blurAmount;
		}
		
	}
}
