/*
 * Works only on the player's car: it widens the camera's field of view and raises Time.timeScale
 * as speed rises. Start disables the component for any other car and adds a disabled ApplyBoost if
 * one is missing. While no boost runs, the field of view eases toward original + fovIncrease ×
 * speed / maxVelocity; for example, a speed of 5 with the defaults gives +10. timeScale becomes 1
 * + timeScaleFactor × speed / maxVelocity.
 */
using UnityEngine;

public class ApplyFieldOfView : MonoBehaviour {
	public float fovIncrease = 20f;
	public float maxVelocity = 10f;
	public float timeScaleFactor;
	
	RacingSystem system;
	GameObject mainCamera;
	float orginalFieldOfView;
	
	ApplyBoost boost;
	CarMain main;
	void Start () {
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		
		if(system==null || gameObject!=system.carObject){
			enabled=false;
			return;
		}
		
		mainCamera = GameObject.Find("MainCamera");
		orginalFieldOfView = mainCamera.camera.fieldOfView;
		boost = GetComponent<ApplyBoost>();
		if(boost==null){
			boost = gameObject.AddComponent<ApplyBoost>();
			boost.enabled=false;
		}
		
		main = FindObjectOfType(typeof(CarMain)) as CarMain;
	}

	void Update () {
		
		if(system==null){
			Debug.LogError("ApplyFieldOfView : system is null");
			enabled=false;
			return;
		}
		if(gameObject!=system.carObject)
			return;
		if(boost==null)
			return;
		
		// Speed is capped at maxVelocity, so the added field of view never exceeds fovIncrease.
		float speed = Mathf.Min(rigidbody.velocity.magnitude,maxVelocity);
		
		// While a boost runs, ApplyBoosteffect controls the field of view, so this easing pauses.
		if(boost && !boost.enabled){
			// increase FOV according to speed
			float fieldOfView = orginalFieldOfView+fovIncrease*speed/maxVelocity;
			float currentFieldOfView = mainCamera.camera.fieldOfView;
			
			float newFieldOfView = mainCamera.camera.fieldOfView+(fieldOfView-currentFieldOfView)*Time.deltaTime;
			mainCamera.camera.fieldOfView = Mathf.Min(fieldOfView+fovIncrease,newFieldOfView);
		}	
		
		float increase = timeScaleFactor*Mathf.Min(speed,maxVelocity)/maxVelocity;
		// A timeScale of 0 or a paused game is left alone, so speed scaling never overrides a
		// pause.
		if(Time.timeScale!=0 && main && !main.gamePaused)
			Time.timeScale = 1.0f+increase;
		
	}
}
