using UnityEngine;

/// <summary>
/// A speed radar: a car that passes its trigger faster than speed (km/h) gets a speed fine in its
/// CarSpeedFines, at most one per radar pass.
/// </summary>
public class SpeedCamera : MonoBehaviour
{
	public float speed;
	
	void OnTriggerEnter(Collider other)
	{
		Rigidbody body = other.attachedRigidbody;
		if (body == null)
			return;
		CarSpeedFines fines = body.GetComponent<CarSpeedFines>();
		if (fines == null || !fines.enabled)
			return;
		// Metres per second to km/h.
		float carSpeed = body.velocity.magnitude * 3.6f;
		if (carSpeed <= speed)
			return;
		CarSpeedFines.SpeedFine fine = new CarSpeedFines.SpeedFine();
		fine.speed = carSpeed;
		fines.fines.Add(fine);
		fines.lastFineTime = Time.time;
	}
}
