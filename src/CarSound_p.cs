/*
 * Each frame, this derives the car's speed in km/h from CarControl's rigidbody and picks a gear
 * band from the Gears thresholds. It combines the car's progress through that band with the
 * throttle to switch an exhaust flame's audio, light, light animation and child particle emission
 * on or off. CreateAudioSource builds a child object that carries a single AudioSource.
 */
using UnityEngine;

[System.Serializable]
public class CarSound_p : MonoBehaviour
{
	public  AudioClip engineThrottle;
	public  float engineThrottleVolume = 0.35f;
	public  float engineThrottlePitchFactor = 1.0f;
	public  AudioClip engineNoThrottle;
	public  AudioClip gearChangeSound;
	public  float engineNoThrottleVolume = 0.35f;
	public  float engineNoThrottlePitchFactor = 1.0f;
	
	public  float carSpeedDivider = 50.0f;
	public  float skidVolume = 1.0f;
	public  AudioClip skid;
	public  Light flameLight;
	
	//car gears
	public float[] Gears = new float[]{0.0f, 20.0f, 40.0f, 50.0f};
	public float carGearSpeed = 10.0f;
	
	public GameObject fireFlame = null;
		
	private CarControl carControl = null;
	private CarVisuals carVisuals = null;
	
	private int carGear = 0;
	private int gearChangeTime = 0;
	private bool gearChanged = false;
	
	public virtual void  Start (){
		carControl = GetComponent(typeof(CarControl)) as CarControl;
		carVisuals = GetComponent(typeof(CarVisuals)) as CarVisuals;
	}
	
	public virtual void  Update (){
		// Throttle fraction; only a value above 0.01 lets the flame appear.
		float carMotorPC = carControl.getMotor() / carControl.motorMax;
		
		// Projecting the velocity onto forward and right drops the vertical part, so falling adds
		// no speed.
		var velocity = new Vector2(
			Vector3.Dot(carControl.rigidbody.velocity, carControl.transform.forward),
			Vector3.Dot(carControl.rigidbody.velocity, carControl.transform.right)
		).magnitude;
		
		float kmh = 3.6f * velocity;
		int g;
		
		//find current gear
		int gearNew = 0;
		int i;
		// Picks the band strictly between two thresholds, so 45 km/h gives gear 2; a speed exactly
		// on a threshold leaves gear 0.
		for(i = 0; i < Gears.Length - 1; i++)
		{
			if(kmh > Gears[i] && kmh < Gears[i+1])
			{
				gearNew = i;
				break;
			}
		}
		
		//assuming that last gear is highest
		i = Gears.Length - 1;
		if (kmh > Gears[i])
			gearNew = i;
		
		if(gearNew != carGear)
		{
			gearChangeTime =(int)Time.time;
			carGear = gearNew;
		}
		
		// At 45 km/h in gear 2: (45-40)/10 = 0.5, halved to 0.25, so the flame shows for the first
		// carGearSpeed km/h of a gear.
		float gearPC = Mathf.Min((kmh - Gears[gearNew]) / carGearSpeed, 1.0f) / 2.0f;
		
		if (fireFlame == null)
			return;
		
		// calculate flame chance
		var flameEnabled = false;
		if (carMotorPC > 0.01f)
		{
			flameEnabled = gearPC < 0.5f;
		}
		
		// set flame
		if (fireFlame.audio.enabled != flameEnabled && flameEnabled == true)
		{
			// On the frame the flame turns on, only the audio starts; the light follows next frame
			// through the else branch.
			fireFlame.audio.enabled = flameEnabled;
			fireFlame.audio.Play();
		}
		else
		{
			fireFlame.audio.enabled = flameEnabled;	
			flameLight.enabled = flameEnabled;
		
			// flame light animation
			if (flameEnabled && flameLight.animation != null && flameLight.animation["light"] != null)
				flameLight.animation.Play("light");
			else if (flameLight.animation != null)
				flameLight.animation.Stop("light");
		}			
		
		for(g = 0; g < fireFlame.transform.childCount; g++)
			fireFlame.transform.GetChild(g).particleSystem.enableEmission = flameEnabled;
	}
	
	public virtual AudioSource CreateAudioSource ( AudioClip clip ,   bool loop ,   bool PlayOnAwake  ){
		GameObject audioSource = new GameObject ("audio");
		audioSource.transform.parent = transform;
		audioSource.transform.localPosition = Vector3.zero;
		audioSource.transform.localRotation = Quaternion.identity;
		audioSource.AddComponent ("AudioSource");
		audioSource.audio.clip = clip;
		audioSource.audio.playOnAwake = PlayOnAwake;
		if(loop)
		{
			// Looping sources start playing silently at volume 0.
			audioSource.audio.volume = 0;
			audioSource.audio.loop = true;
			audioSource.audio.Play ();
		}
		else
			audioSource.audio.loop = false;
		
		return audioSource.audio;
	}
	
	public virtual void  Main (){
	}
}
