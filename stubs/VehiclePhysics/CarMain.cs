// Stand-in for Edy's Vehicle Physics (CarMain): the scene's list of cars, which one is selected, pause and car resets.
using UnityEngine;

public class CarMain : MonoBehaviour
{
	public CarControl[] Cars = new CarControl[1];
	public bool gamePaused;
	// Points the selected car can be put back at (the game fills them from its racing line).
	public Vector3[] resetPositions = new Vector3[0];

	CarControl selected;

	void Start()
	{
		if (selected == null && Cars.Length > 0 && Cars[0] != null)
			SelectCar(Cars[0]);
	}

	void Update()
	{
		if (selected != null && Input.GetKeyDown(KeyCode.Return))
			ResetToNearestPosition(selected);
	}

	public CarControl getSelectedCar() { return selected; }

	// Turns the car's control (and its camera rig) off; its child objects are left as they are.
	public void DisableCar(CarControl car)
	{
		if (car == null) return;
		car.enabled = false;
		CarCameras cams = car.GetComponent<CarCameras>();
		if (cams != null) cams.enabled = false;
	}

	// Makes the car the driven one: the one selected before is disabled, this one is switched on and the orbit cameras follow it.
	public void SelectCar(CarControl car)
	{
		if (car == null) return;
		if (selected != null && selected != car) DisableCar(selected);
		selected = car;
		car.gameObject.SetActive(true);
		car.enabled = true;
		CarCameras cams = car.GetComponent<CarCameras>();
		if (cams != null) cams.enabled = true;
		foreach (CamMouseOrbit orbit in FindObjectsOfType<CamMouseOrbit>())
			orbit.target = car.transform;
	}

	// Toggles the pause: time stops and starts again.
	public void PauseGame()
	{
		gamePaused = !gamePaused;
		Time.timeScale = gamePaused ? 0f : 1f;
	}

	// Sent by message with the point to put the selected car at.
	void resetCar(Transform point)
	{
		if (selected == null || point == null) return;
		PlaceCar(selected, point.position, point.rotation);
	}

	void ResetToNearestPosition(CarControl car)
	{
		int n = resetPositions.Length;
		if (n == 0) return;
		Vector3 pos = car.transform.position;
		int best = 0;
		for (int i = 1; i < n; i++)
			if ((resetPositions[i] - pos).sqrMagnitude < (resetPositions[best] - pos).sqrMagnitude) best = i;
		Vector3 ahead = resetPositions[(best + 1) % n] - resetPositions[best];
		Quaternion rot = ahead.sqrMagnitude > 0f ? Quaternion.LookRotation(new Vector3(ahead.x, 0f, ahead.z)) : car.transform.rotation;
		PlaceCar(car, resetPositions[best], rot);
	}

	// Upright, at rest, with inputs cleared; the car's scripts hear OnCarRespawned.
	static void PlaceCar(CarControl car, Vector3 position, Quaternion rotation)
	{
		Rigidbody body = car.rigidbody;
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
		car.transform.position = position;
		car.transform.rotation = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
		car.motorInput = 0f;
		car.brakeInput = 0f;
		car.steerInput = 0f;
		car.SendMessage("OnCarRespawned", SendMessageOptions.DontRequireReceiver);
	}
}
