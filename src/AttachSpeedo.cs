using UnityEngine;

/// <summary>
/// Drives the on-screen speedometer from this car's rigidbody speed and the CarSound engine RPM. In
/// a networked game it is disabled on cars the local player doesn't own.
/// </summary>
public class AttachSpeedo : MonoBehaviour
{
    speedMeterGUI speedoMeter; 
	CarSound carSound;
    
    void Start()
    {
        if(Network.isServer || Network.isClient)
         if (networkView.isMine == false)
          {
              this.enabled = false;
              return;
          }
        speedoMeter = (speedMeterGUI)FindObjectOfType(typeof(speedMeterGUI));
        if (speedoMeter != null)
        {
            speedoMeter.speedValue = 0;
        }
        else
         if((Manager.Instance!=null)&& (Manager.Instance.Release==false))
          Debug.Log("Speedo script is null...");
		carSound = (CarSound)GetComponent(typeof(CarSound));

    }

	void Update(){
		if ((carSound == null) || (speedoMeter == null))
			return;
		if(((Network.isServer)||(Network.isClient) )&& ( networkView.isMine==false))
		return;
		Vector2 localVelocity = Vector2.zero;
		// Projects the velocity onto the car's forward and right axes; the vertical part is
		// ignored.
		localVelocity.x = Vector3.Dot(rigidbody.velocity, transform.forward);
		localVelocity.y = Vector3.Dot(rigidbody.velocity, transform.right);

		// Multiplying by 18/5 (3.6) turns m/s into km/h; for example, 10 m/s reads 36.
		float tValue=(localVelocity).magnitude*(18.0f/5.0f);
		speedoMeter.speedValue =(int)(tValue);

		if ((carSound != null) && (speedoMeter != null)) {
			// For example, an engine RPM of 4000 gives a needle value of (4000 / 100) × 1.5 = 60.
			speedoMeter.rpmValue = (int)((carSound.engineRPM / 100.0f) * 1.5f);
		}
	}

	
}
