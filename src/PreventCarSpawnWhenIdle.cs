/*
 * Keeps resetting an AI car's stuck counter while it gets no motor input. Start fetches the
 * physics, its racing AI and the car control, and disables this component if any is missing.
 * Update measures idle time and zeroes TimeStuck once that time reaches three quarters of
 * timeStuckTillRespawn.
 */
using UnityEngine;

public class PreventCarSpawnWhenIdle : MonoBehaviour {
	AI4EdyVehiclePhysics	physics;
	ProRacingAI				ai;	
	CarControl				control;
	
	float timeSinceLastInput = 0;
	
	// Use this for initialization
	void Start ()
	{
		physics 		= gameObject.GetComponent<AI4EdyVehiclePhysics>();
		if( physics == null )
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("PreventCarSpawnWhenIdle no physics");
			enabled = false;
			return;
		}
		ai				= physics.GetProRacingAI();
		if( ai == null )
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("PreventCarSpawnWhenIdle no ai");
			enabled = false;
			return;
		}
		
		control 		= gameObject.GetComponent<CarControl>();
		if( control == null )
		{
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log ("PreventCarSpawnWhenIdle no control");
			enabled = false;
			return;
		}
	}
	
	void Update ()
	{
		// Accumulates even while respawnOnStuck is off; it resets only when that option is on and
		// motor input is non-zero.
		timeSinceLastInput += Time.deltaTime; 
		
		if( ai.commonParameters.respawn.respawnOnStuck ) 
		{
			if (control.motorInput != 0)
			{
				timeSinceLastInput = 0;
			}
			
			// Example: with timeStuckTillRespawn at 2 s, TimeStuck is zeroed every frame after 1.5
			// s without motor input.
			if (timeSinceLastInput >= ai.commonParameters.respawn.timeStuckTillRespawn * 0.75f)
			{
				ai.TimeStuck = 0;
			}
		}
	}	
}
