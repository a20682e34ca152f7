/*
 * When the player's car enters, this bursts a random wheel. It halves the wheel collider radius
 * and the mesh scale, hides the mesh and spawns a burst tyre that follows the wheel. It also turns
 * off anti-roll components and AI respawn options and adds a fine. The static puncheredWheel is
 * shared by every area, so only one puncture exists at a time. ToDestroy, broadcast by the level
 * manager on unload, restores the wheel. OnGUI fails the test if the car stays flipped for
 * flipDownTimmer seconds.
 */
using UnityEngine;

public class puncherArea : MonoBehaviour
{
	RacingSystem racingSystem;
	
	public GameObject puncheredTyre;
	public GameObject carObject;
	public GameObject orginalObject;
	public GameObject burstedAlloyObject;
	public CarWheel orginalCarWheel;
	public bool carFlipped = false;
	/// <summary>
	/// -1 means no puncture. It is shared by all instances, and each Start resets it.
	/// </summary>
	static public int puncheredWheel = -1;
	bool startFliping = false;
	float oldSpeed;
	public float flipDownTimmer = 5;
	Vector3 oldForce = Vector3.zero;
	// Use this for initialization
	void Start ()
	{
		racingSystem = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		puncheredWheel = -1;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	bool carObstacle(GameObject obj)
	{
		
		return (obj== racingSystem.carObject);
	}
	public void carPuncher(GameObject obj)
	{
		int lastWheel = puncheredWheel;
		// Integer Random.Range excludes the maximum, giving 0 to 3 for FL, FR, RL and RR.
		puncheredWheel =Random.Range(0,4);
		carObject = obj;
		

		CarControl carControl = obj.GetComponent<CarControl>();
		CarVisuals carVisuals = obj.GetComponent<CarVisuals>();
		CarWheel wheel = carControl.WheelFL;
		Transform wheelTrans = carVisuals.MeshFL;
		switch (puncheredWheel)
		{
		default:
		case 0://FL
			wheel = carControl.WheelFL;
			wheelTrans = carVisuals.MeshFL;
			break;
		case 1:
			wheel = carControl.WheelFR;
			wheelTrans = carVisuals.MeshFR;
			break;
		case 2:
			wheel = carControl.WheelRL;
			wheelTrans = carVisuals.MeshRL;
			break;
		case 3:
			wheel = carControl.WheelRR;
			wheelTrans = carVisuals.MeshRR;
			break;
		}
		// If the renderer sits on a child mesh, that child becomes the wheel transform. On failure
		// the previous index is restored, so another trigger can still puncture.
		MeshRenderer meshRender = wheelTrans.GetComponent<MeshRenderer>();
		if (meshRender == null)
		{
			meshRender = wheelTrans.gameObject.GetComponentInChildren<MeshRenderer>();
			
			if (!meshRender)
			{
				Debug.LogError("wheel not recognized !!!");
				puncheredWheel = lastWheel;
				return;
			}
			wheelTrans = meshRender.transform;
		}
		if (!meshRender.enabled)
		{
			puncheredWheel = lastWheel;
			return;
		}
		orginalCarWheel = wheel;
		// The halving here must match the doubling in ToDestroy, or the restored wheel ends up the
		// wrong size.
		wheel.getWheelCollider().radius *= 0.5f;
		wheelTrans.localScale *=0.5f;
		meshRender.enabled = false;
		orginalObject = wheelTrans.gameObject;
		burstedAlloyObject = Instantiate(puncheredTyre,wheelTrans.position,wheelTrans.rotation) as GameObject;
		burstedAlloyObject.GetComponent<puncherTyre>().wheel = wheelTrans;
		// The burst tyre collides only above speed 75 and on front wheels, indices 0 and 1.
		burstedAlloyObject.collider.enabled = ((racingSystem.carSpeed>75)&&(puncheredWheel<2));
		// Speed 0 gives 0.5, 100 gives 1.0 and 200 gives 1.5. Dividing the alloy child by the same
		// factor keeps the alloy at its own size.
		float newScale =0.5f+(racingSystem.carSpeed/200);//0.5f-1.5
		burstedAlloyObject.transform.localScale *= newScale;
		Transform tmp =  utiles.findChildByName<Transform>(burstedAlloyObject, "alloy");
		tmp.localScale /= newScale;

		CarAntiRoll [] ba = (racingSystem.carObject.GetComponents<CarAntiRoll>());
		foreach (CarAntiRoll cb in ba)
		{
			cb.enabled = false;
		}
		CarAntiRollBar [] cara = (racingSystem.carObject.GetComponents<CarAntiRollBar>());
		foreach (CarAntiRollBar cb in cara)
		{
			cb.enabled = false;
		}
		AI4EdyVehiclePhysics Physics = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
		Physics.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
		Physics.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		Physics.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;
		driveAcademyInterface.addNewFine("tireexplosion", 200, 2);
	}
	
	
	void OnTriggerEnter( Collider other )
	{
		// A puncture already exists, so this trigger is ignored.
		if (puncheredWheel >= 0)
			return;
		GameObject obj = other.gameObject;
		while ((obj.rigidbody == null) && (obj.transform.parent != null))//for unity car colider
		{
			obj = obj.transform.parent.gameObject;
		}
		if (carObstacle(obj))
		{
			carPuncher(obj);
		}

	}
	
	void ToDestroy()
	{
		// Nothing to restore when no puncture happened.
		if (puncheredWheel < 0)
			return;
		if (Manager.Instance != null)
        if (! Manager.Instance.Release)
			Debug.Log("puncher destroy");
		puncheredWheel = -1;
		orginalObject.transform.localScale *=2.0f;
		orginalObject.GetComponent<MeshRenderer>().enabled = true;
		orginalCarWheel.getWheelCollider().radius *= 2.0f;
		Destroy(burstedAlloyObject);
		CarAntiRoll [] ba = (racingSystem.carObject.GetComponents<CarAntiRoll>());
		foreach (CarAntiRoll cb in ba)
		{
			cb.enabled = true;
		}
		CarAntiRollBar [] cara = (racingSystem.carObject.GetComponents<CarAntiRollBar>());
		foreach (CarAntiRollBar cb in cara)
		{
			cb.enabled = true;
		}
		AI4EdyVehiclePhysics Physics = racingSystem.carObject.GetComponent<AI4EdyVehiclePhysics>();
		Physics.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
		Physics.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
		Physics.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;
		enabled = false;
	}
	
	public void OnGUI()
	{
		// A flip is detected when the car's up vector has y ≤ 0, meaning it is on its side or
		// upside down.
		if ((puncheredWheel >= 0) && (carObject != null) && (!carFlipped))
		{
			if (carObject.transform.up.y <= 0)
			{
				carFlipped = true;
			}
		}
		if ((carFlipped)&&(flipDownTimmer >=0))			
		{
			flipDownTimmer -= Time.deltaTime;
			// The timer stays negative after firing, so the test is failed once. With the default
			// of 5, that happens after five seconds of accumulated deltaTime.
			if (flipDownTimmer < 0)
			{
				testDriveTimeLimit tdt = (FindObjectOfType(typeof(testDriveTimeLimit)))as testDriveTimeLimit;
				tdt.testFinished(false, "you flipped the car");
			}
	
		}
	}
}
