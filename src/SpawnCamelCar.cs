/*
 * SpawnAICar loads CamelCar01 from Resources, spawns it at carSpawnPoint under the scene's "cars"
 * object, and sets it to drive racingLine with its own input and tuned AI settings. It then ties
 * the car to the player car held by this object's OtherCarSpawner.
 */
using UnityEngine;

public class SpawnCamelCar : MonoBehaviour {
	public RacingLine racingLine;
	public Transform carSpawnPoint;
	// Use this for initialization
	void Start () {
	}
	
	public void SpawnAICar(){
		//define this car and check parent
		GameObject carParent = GameObject.Find("cars");
		
		GameObject car = (GameObject)Resources.Load("CamelCar01");
		GameObject carGO = (GameObject)Instantiate(car,carSpawnPoint.position, carSpawnPoint.rotation);
		carGO.transform.parent = carParent.transform;
		AI4EdyVehiclePhysics vp = carGO.GetComponent<AI4EdyVehiclePhysics>();
		vp.proRacingAI.currentRacingLine = vp.proRacingAI.IndexOfRacingLine(racingLine);
		
		vp.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
		vp.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
		// Unlike the player car, this AI car does not respawn for driving the wrong way.
		vp.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		vp.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2f;
		vp.proRacingAI.aiParameters.collisionAvoidance.enabled = true;
		// Random.Range with ints excludes the upper bound, so the value runs from 0.50 to 0.99; a
		// roll of 73 gives 0.73.
		vp.proRacingAI.aiParameters.traits.steeringSensibility = Random.Range(50,100)*0.01f;
		vp.applyInput =true;		
		
		OtherCarSpawner spawner = GetComponent<OtherCarSpawner>();
		
		KeepCarAroundMainPlayer keepAround = carGO.GetComponent<KeepCarAroundMainPlayer>();
		if(keepAround == null)
			keepAround = carGO.AddComponent<KeepCarAroundMainPlayer>();
		// An OtherCarSpawner on this object is required, and its car must have a
		// CheckPointChecker; that checker is given to the AI car's KeepCarAroundMainPlayer.
		keepAround.playerCheckeer = spawner.car.GetComponent<CheckPointChecker>();
		keepAround.speedUpFactor = 2f;
		keepAround.speedDownFactor = 2f;
	}
}
