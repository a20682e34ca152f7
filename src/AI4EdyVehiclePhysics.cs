/*
 * Connects a ProRacingAI driver to the vehicle's CarControl. Awake initialises the AI with the
 * rigidbody. Each physics step, the AI fills one shared input buffer and its values are copied
 * onto CarControl's gear, steering, motor and brake inputs. On low CPU quality the AI is polled
 * only every third step, but the last polled input is still applied on every step.
 */
using UnityEngine;

public class AI4EdyVehiclePhysics : CarExternalInput, VehicleInterface
{
	public ProRacingAI proRacingAI;
	
	public bool applyInput = true;
	
	protected Transform _transform;
	protected Rigidbody _rigidbody;
	protected ProRacingAI.InputParameters _input;
	
	private int currentUpdate = 0;
	/// <summary>
	/// Number of FixedUpdate calls between AI polls. It becomes 3 when the stored CPU quality is
	/// below 30, which includes the default 0 that PlayerPrefs returns for a missing key.
	/// </summary>
	private int updateInputEvery = 1;
	
	public ProRacingAI GetProRacingAI() { return proRacingAI; }
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	public void Awake()
	{
		m_CarControl = GetComponent<CarControl>();
		_transform = transform;
		_rigidbody = rigidbody;
		_input = new ProRacingAI.InputParameters();
		proRacingAI.Init(_rigidbody);
		
		int quality = PlayerPrefs.GetInt("DeviceCPUQuality");
		if (quality < 30) 
			updateInputEvery = 3;
	}
	
	public void OnDrawGizmosSelected()
	{
		if (proRacingAI != null)	
			proRacingAI.Draw();
	}
	
	private void FixedUpdate()
	{
		currentUpdate++;
		
		if (currentUpdate >= updateInputEvery)
		{
			proRacingAI.GetInput(_input);
			currentUpdate = 0;
		}
		
		if (!applyInput)
			return;
		
		// The gear is chosen only near standstill (speed below 1), so direction never flips at
		// speed. Forward is picked when throttle is at least brake, so throttle 0 with brake 0
		// gives forward.
		if (Mathf.Abs(_rigidbody.velocity.magnitude) < 1)
		{
			if (_input.throttle > _input.brake - float.Epsilon)
			{
				m_CarControl.gearInput = 1;
			}
			else
			{
				m_CarControl.gearInput = -1;
			}
		}
		
		// In reverse, throttle and brake swap, so braking drives the car backwards and throttle
		// slows it. The swap is applied to local copies, so _input is left as polled.
		float throttle = _input.throttle;
		float brake = _input.brake;
		if (m_CarControl.gearInput < 0)
		{
			throttle = _input.brake;
			brake = _input.throttle;
		}
		
		m_CarControl.steerInput = _input.steering;
		m_CarControl.motorInput = throttle;
		m_CarControl.brakeInput = brake;
		m_CarControl.handbrakeInput = 0;
	}
	
	private void ResetCar()
	{
		proRacingAI.ResetCar();
	}
	
	/// <summary>
	/// Zeroes velocity and spin and levels pitch and roll while keeping the heading. It then
	/// teleports the AI and holds full brake with no motor or steering.
	/// </summary>
	public void resetCarToPoint(Transform tr)
	{
		CarControl cc = gameObject.GetComponent<CarControl>();
		cc.rigidbody.velocity = Vector3.zero;
		cc.rigidbody.angularVelocity = Vector3.zero;
		cc.transform.localEulerAngles = new Vector3(0, cc.transform.localEulerAngles.y, 0);
		
		proRacingAI.Teleport(tr.position, tr.rotation);
		
		cc.brakeInput = 1;
		cc.motorInput = 0;
		cc.steerInput = 0;
	}
}
