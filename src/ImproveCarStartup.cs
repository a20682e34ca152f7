/*
 * Gives a car a temporary motor boost once the race has started, while it is in first gear with
 * throttle above 0.2. Start caches the sibling car components and stores the base peak, and Update
 * raises the peak and later restores the stored value.
 */
using UnityEngine;

public class ImproveCarStartup : MonoBehaviour {

	private RacingSystem		system;
	private CarSound			sound;
	private CarControl			control;
	
	public bool					isImproved = false;
	private float				boostStartTime;

	public float				oldMotorPerformancePeak = -1;
	public float				increasFactor = 3.0f;

	// Use this for initialization
	void Start () 
	{
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		sound = GetComponent<CarSound>();
		control = GetComponent<CarControl>();

		oldMotorPerformancePeak = control.motorPerformancePeak;
		if(system.carObject == gameObject)
		{
			// The car referenced by the racing system gets a doubled multiplier, so the default 3
			// becomes 6.
			increasFactor *= 2;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(system == null)
		{
			Debug.LogError("ImproveCarStartup : system is null");
			enabled = false;
			return;
		}
		if(!system.raceStarted)
		{
			return;
		}

		if(sound.currentGear == 1 && control.motorInput > 0.2f)
		{
			if(!isImproved)
			{
				oldMotorPerformancePeak = control.motorPerformancePeak;
				if(system.carObject == gameObject)
				{
					// Capped at 15: a peak of 5 gives min(5 × 6, 15) = 15 for the system's car and
					// min(5 × 3, 15) = 15 for others.
					control.motorPerformancePeak = Mathf.Min(control.motorPerformancePeak * increasFactor, 15);
				}
				else
				{
					control.motorPerformancePeak = Mathf.Min(control.motorPerformancePeak * increasFactor, 15);
				}
				isImproved = true;
				// Real time since startup is used, so the two-second window does not depend on
				// Time.timeScale.
				boostStartTime = Time.realtimeSinceStartup;
			}
		}
		else
		{
			if(isImproved)
			{
				// Restoring happens only once the first-gear throttle condition stops holding.
				// Other cars are restored at once, and the system's car only after more than two
				// seconds.
				if(Time.realtimeSinceStartup - boostStartTime > 2 || system.carObject != gameObject)
				{
					control.motorPerformancePeak = oldMotorPerformancePeak;
					isImproved = false;
				}
			}
		}
	}
}
