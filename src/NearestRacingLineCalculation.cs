/*
 * Caches the racing line nearest to system.carObject for one physics step. The first read after
 * each FixedUpdate recomputes it and sets the AI's currentRacingLine to the line's index.
 */
using UnityEngine;

public class NearestRacingLineCalculation : MonoBehaviour {

	private RacingSystem system;

	private AI4EdyVehiclePhysics ai;

	private bool uptodate = false;
	private RacingLine nearest;

	public RacingLine Nearest {
		get {
			if(uptodate) return nearest;
			uptodate = true;
			nearest = system.GetNearestRacingLine(system.carObject.transform.position);
			// This side effect happens only on a recompute, so the AI's current line changes at
			// most once per physics step.
			ai.proRacingAI.currentRacingLine = ai.proRacingAI.IndexOfRacingLine(nearest);
			return nearest;
		}
	}
	
	// Use this for initialization
	void Start () {
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		ai = GetComponent<AI4EdyVehiclePhysics>();
	
	}
	
	void FixedUpdate(){
		uptodate = false;
	}
}
