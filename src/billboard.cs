/*
 * Turns this object to face directly away from a camera found by name, on every fifth FixedUpdate,
 * and disables itself when no such camera is found.
 */
using UnityEngine;

public class billboard : MonoBehaviour
{
		public string cameraString = "MainCamera";
		private Vector3 forward;
		private GameObject mainCamera;

		private int updateInputEvery = 5;
		private int currentUpdate;

		void Start ()
		{
				SetCamera (cameraString);
		}
	
		public void SetCamera (string c)
		{
				mainCamera = GameObject.Find (c);
				// The object is rotated every few steps, so a static flag is cleared and reported.
				if (gameObject.isStatic) {
						gameObject.isStatic = false;
						Debug.LogError ("moving static cause performance problem");
				}
		}

		void FixedUpdate ()
		{
				currentUpdate++;
				if (currentUpdate >= updateInputEvery) {
						currentUpdate = 0;
				} else {
						return;
				}
				if (mainCamera != null) {
						forward = transform.position - mainCamera.transform.position;
						forward.Normalize ();
						transform.forward = forward;
				} else {
						enabled = false;
				}
		}
}
