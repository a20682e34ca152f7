/*
 * Moves this object along a smoothed orbit around targetObject toward followerObject. obj1 is a
 * pivot kept on the target and turned toward the follower's direction; obj2, its child, slides
 * along obj1's forward to match the distance. This object then copies obj2's pose, facing the
 * target. iStick does the same instantly.
 */
using UnityEngine;

public class rotateTowardObject : MonoBehaviour {
	public Transform targetObject;
	public Transform followerObject;
	private Transform obj1;
	private Transform obj2;
	private float angleVelocity;

	// Use this for initialization
	void  Start (){
		obj1 = (new GameObject("camTempObject")).transform;
		obj1.parent=transform.parent;
		obj1.position = targetObject.position;
		obj1.rotation= targetObject.rotation;

		obj2 = (new GameObject("camTempObject")).transform;
		obj2.parent=obj1;
		obj2.position = targetObject.position;
	}

	
	public void iUpdate(bool newCam,float stepSize) {
        // update the position of the pivot for the obj1
        obj1.position = targetObject.position;
		Vector3 dif=followerObject.position-targetObject.position;

		Quaternion l=Quaternion.LookRotation(dif);
		float perang=Quaternion.Angle(obj1.rotation,l);
		if (perang!= 0) {
			// SmoothStep with t = 1 returns its end value, so the speed is twice the angle clamped
			// to 10..50 degrees per second: 12 degrees gives 24. A stepSize above 1 multiplies the
			// step.
			angleVelocity = Mathf.SmoothStep(angleVelocity, Mathf.Min(Mathf.Max(perang*2, 10.0f),50), 1.0f);//patch
			obj1.rotation = Quaternion.RotateTowards(obj1.rotation,l,angleVelocity*Time.deltaTime*(stepSize>1?stepSize:1));
		}
		float magicDis = Mathf.Abs(obj2.localPosition.magnitude-dif.magnitude);
		// The distance eases at 2 units per second and snaps once within 0.1.
		if (magicDis > 0.1) {
			obj2.localPosition = Vector3.MoveTowards(obj2.localPosition,Vector3.forward*dif.magnitude,2.0f*Time.deltaTime);
		} else {
			obj2.localPosition = Vector3.forward*dif.magnitude;// stick the local position when close enough
		}
		obj2.rotation=Quaternion.LookRotation(targetObject.position -obj2.position);// keep the rotion offset here
		// update the followObject position

		transform.position=obj2.position;
		transform.rotation=obj2.rotation;
	}
	
	public void iStick (){
		if (obj1 != null && obj2 != null) {
			obj1.position = targetObject.position;
			Vector3 dif=followerObject.position-targetObject.position;
			Quaternion l=Quaternion.LookRotation(dif);
			obj1.rotation = l;
			obj2.localPosition = Vector3.forward*dif.magnitude; // stick the position
			obj2.rotation = Quaternion.LookRotation(targetObject.position -obj2.position);
			transform.position=obj2.position;
			transform.rotation=obj2.rotation;
		}
	}

	void OnDrawGizmos(){
		if (obj1 == null || obj2 == null)
			return;
		Gizmos.color = Color.red;
		Gizmos.DrawLine(targetObject.position,obj2.position);
	}
}
