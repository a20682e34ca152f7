// Stand-in for Edy's Vehicle Physics (CarSound, CarVisuals, CarCameras, CarAntiRollBar): engine gear and rpm from the car's speed, visual switches; nothing is heard or drawn.
using UnityEngine;

public class CarSound : MonoBehaviour
{
	public float engineMaxRPM = 6000f;
	public AudioClip BodyImpactAudio;
	public float engineRPM { get; private set; }
	// -1 reverse, 0 neutral, 1..5 forward.
	public int currentGear { get; private set; }

	const float IdleRPM = 800f;
	const float GearSpan = 12f; // m/s of speed each forward gear covers
	const int Gears = 5;

	CarControl car;

	void Start()
	{
		car = GetComponent<CarControl>();
	}

	void Update()
	{
		if (car == null) return;
		Rigidbody body = car.rigidbody;
		float speed = body != null ? Mathf.Abs(Vector3.Dot(body.velocity, transform.forward)) : 0f;
		float load;
		if (car.gearInput == 0)
		{
			currentGear = 0;
			load = car.motorInput;
		}
		else if (car.gearInput < 0)
		{
			currentGear = -1;
			load = Mathf.Clamp01(speed / GearSpan);
		}
		else
		{
			currentGear = Mathf.Clamp(1 + (int)(speed / GearSpan), 1, Gears);
			load = Mathf.Clamp01((speed - (currentGear - 1) * GearSpan) / GearSpan);
		}
		engineRPM = IdleRPM + (Mathf.Max(engineMaxRPM, IdleRPM) - IdleRPM) * load;
	}
}

public class CarVisuals : MonoBehaviour
{
	public Transform MeshFL, MeshFR, MeshRL, MeshRR;
	public bool disableSuspensionVisuals;
	public bool disableRaycast;

	public void DisableAllVisualForAI()
	{
		disableSuspensionVisuals = true;
		disableRaycast = true;
	}

	// The wheel meshes roll with the car's forward speed while suspension visuals are on.
	void Update()
	{
		if (disableSuspensionVisuals || rigidbody == null) return;
		CarControl car = GetComponent<CarControl>();
		float speed = Vector3.Dot(rigidbody.velocity, transform.forward);
		Roll(MeshFL, car != null ? car.WheelFL : null, speed);
		Roll(MeshFR, car != null ? car.WheelFR : null, speed);
		Roll(MeshRL, car != null ? car.WheelRL : null, speed);
		Roll(MeshRR, car != null ? car.WheelRR : null, speed);
	}

	static void Roll(Transform mesh, CarWheel wheel, float speed)
	{
		if (mesh == null) return;
		WheelCollider wc = wheel != null ? wheel.getWheelCollider() : null;
		float radius = wc != null && wc.radius > 0f ? wc.radius : 0.35f;
		mesh.Rotate(speed / radius * Mathf.Rad2Deg * Time.deltaTime, 0f, 0f);
	}
}

// The car's camera rig switch: the game only turns it on and off.
public class CarCameras : MonoBehaviour { }

// Anti-roll forces are physics: only the on/off switch the game uses is kept.
public class CarAntiRollBar : MonoBehaviour { }
