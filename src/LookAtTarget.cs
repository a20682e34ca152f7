using UnityEngine;

/// <summary>
/// Keeps this object (a laser) turned towards its target.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
	public Transform target;
	
	void LateUpdate()
	{
		if (target != null)
			transform.LookAt(target);
	}
}
