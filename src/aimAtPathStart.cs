/*
 * Each frame, aims this object from the car toward the first child of the followed path, showing
 * the renderer only while a path exists and the player is outside it.
 */
using UnityEngine;

public class aimAtPathStart : MonoBehaviour {
	
	public playerFollowPath carpath;
	public Transform car;
	public MeshRenderer mr;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(mr == null)
			return;
		
		if(carpath == null || car == null)
		{
			mr.enabled = false;
			return;
		}
		mr.enabled = !carpath.isInsidePath && carpath.path != null;
		if(mr.enabled){
			Transform markerTransform = carpath.path.transform.GetChild(0);
			transform.position = car.position;
			transform.forward = markerTransform.position - transform.position;
		}
	}
	
}
