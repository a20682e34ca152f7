using UnityEngine;

/// <summary>
/// Makes an AI car cut in front of the player by switching it to the racing line nearest the player
/// when it is just ahead.
/// </summary>
public class BlockPlayer : MonoBehaviour {
	CarControl control;
	CheckPointChecker myChecker,playerCheckeer;
	RacingSystem system;
	NearestRacingLineCalculation calc;
	AI4EdyVehiclePhysics myAi,playerAi;
	ApplyBoost boost;

	float length;
	// Use this for initialization
	void Start () {
		control = gameObject.GetComponent<CarControl>();
		myChecker = gameObject.GetComponent<CheckPointChecker>();
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		calc = system.carObject.GetComponent<NearestRacingLineCalculation>();
		playerCheckeer = system.carObject.GetComponent<CheckPointChecker>();
		myAi = gameObject.GetComponent<AI4EdyVehiclePhysics>();
		playerAi = system.carObject.GetComponent<AI4EdyVehiclePhysics>();
		
		// initialization
		BaseRacingLine line = FindObjectOfType(typeof(RacingLine)) as RacingLine;
		// Window start as a track percentage equal to 2 units of track length; e.g. a 4000 unit
		// track gives 0.05.
		length = 200.0f/line.trackLength;
		boost = gameObject.GetComponent<ApplyBoost>();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		
		// No blocking while this car's own boost runs.
		if(boost && boost.enabled){
			return;
		}
		
		// Applies only when the AI is between one and ten window lengths ahead of the player on
		// the track.
		if(myChecker.TrackPercentage>=playerCheckeer.TrackPercentage+length && 
		   myChecker.TrackPercentage <playerCheckeer.TrackPercentage+10.0f*length){
			int index = myAi.proRacingAI.IndexOfRacingLine(calc.Nearest);
			myAi.proRacingAI.currentRacingLine = index;
		}
	}
}
