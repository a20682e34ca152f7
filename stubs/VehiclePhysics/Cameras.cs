// Stand-in for Edy's Vehicle Physics camera scripts (CamSmoothLookAtFromPos, CamMouseOrbit, CamFixTo): they move their camera's transform; nothing is rendered.
using UnityEngine;

// Glides the camera to the pos transform and keeps it looking at target.
public class CamSmoothLookAtFromPos : MonoBehaviour
{
	public Transform pos;
	public Transform target;

	const float Smooth = 5f;

	void LateUpdate()
	{
		if (pos != null)
			transform.position = Vector3.Lerp(transform.position, pos.position, Mathf.Clamp01(Smooth * Time.deltaTime));
		if (target != null)
			transform.LookAt(target);
	}
}

// Orbits the target at a fixed distance, turned by the mouse axes.
public class CamMouseOrbit : MonoBehaviour
{
	public Transform target;

	const float Distance = 10f;
	const float Speed = 120f;
	float yaw, pitch = 20f;

	void LateUpdate()
	{
		if (target == null) return;
		yaw += Input.GetAxis("Mouse X") * Speed * Time.deltaTime;
		pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * Speed * Time.deltaTime, -10f, 80f);
		Quaternion rot = Quaternion.Euler(pitch, yaw, 0f);
		transform.rotation = rot;
		transform.position = target.position - rot * Vector3.forward * Distance;
	}
}

// The in-car view; the game only checks whether it is on.
public class CamFixTo : MonoBehaviour { }
