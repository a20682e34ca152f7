// Stand-in for Edy's Vehicle Physics (CarControl, CarFrictionCurve, CarWheel, CarExternalInput): the car's inputs and tuning values, no physics.
using System;
using UnityEngine;

[Serializable]
public class CarFrictionCurve
{
	public float grip = 1f;
	public float gripRange = 1f;
	public float drift = 0.9f;
	public float driftSlope = 0f;
}

[RequireComponent(typeof(WheelCollider))]
public class CarWheel : MonoBehaviour
{
	public WheelCollider getWheelCollider() { return GetComponent<WheelCollider>(); }
}

public class CarControl : MonoBehaviour
{
	// Inputs: fields, so the game can pass them by ref to BitStream.Serialize.
	public float steerInput;
	public float motorInput;
	public float brakeInput;
	public float handbrakeInput;
	public int gearInput = 1;
	public bool readUserInput;

	// The game's own additions: the racer's flag and the physic material names under the four wheels (FL, FR, RL, RR), set by the host.
	public bool flagOut;
	public string[] wheelsHitMaterial = new string[4];

	public CarWheel WheelFL, WheelFR, WheelRL, WheelRR;
	public Transform CenterOfMass;

	public CarFrictionCurve ForwardWheelFriction = new CarFrictionCurve();
	public CarFrictionCurve SidewaysWheelFriction = new CarFrictionCurve();
	public float frontSidewaysGrip = 1f;
	public float rearSidewaysGrip = 1f;

	public float motorMax = 1000f;
	public float brakeMax = 1000f;
	public float motorPerformancePeak = 5f;

	// The local point the centre of mass was last fixed at (the Rigidbody stand-in keeps none).
	public Vector3 centerOfMassLocal { get; private set; }

	void Update()
	{
		if (!readUserInput) return;
		float v = Mathf.Clamp(Input.GetAxis("Vertical"), -1f, 1f);
		steerInput = Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		motorInput = Mathf.Max(v, 0f);
		brakeInput = Mathf.Max(-v, 0f);
		handbrakeInput = Mathf.Clamp01(Input.GetAxis("Jump"));
	}

	// The motor force asked for now: none in neutral.
	public float getMotor()
	{
		return gearInput == 0 ? 0f : motorInput * motorMax;
	}

	public void FixCenterOfMass()
	{
		if (CenterOfMass != null)
			centerOfMassLocal = transform.InverseTransformPoint(CenterOfMass.position);
	}

	// Sent by message (SendMessage("setFlagOut", bool)).
	void setFlagOut(bool value) { flagOut = value; }
}

// Base of the scripts that drive a CarControl from code (the game's AI adapter).
public class CarExternalInput : MonoBehaviour
{
	protected CarControl m_CarControl;
}
