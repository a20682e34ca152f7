/*
 * Keeps a spark emitter just below its parent with a fixed world rotation. Each frame it measures
 * how far the emitter moved and casts a short ray down from the parent. When the ray hits
 * something that is not part of a vehicle, it emits sparks on the sparkMesh, scaled by that
 * distance.
 */
using UnityEngine;

public class sparkEffect : MonoBehaviour {
		
	Vector3 lastPos;
	public Vector3 offset = Vector3.zero;

	public Vector2 size = Vector2.one;
	void Start () {
		lastPos = transform.position;
	}
	
	/// <summary>
	/// Walks up from the hit object to the root; any ancestor carrying vehicle physics marks it as
	/// a car.
	/// </summary>
	bool notTheCar(GameObject obj) {
		for(Transform trans=obj.transform;trans!=null;trans=trans.parent) {
			if(trans.GetComponent<AI4EdyVehiclePhysics>()!=null) {
				return false;
			}
		}
		return true;
	}
	
	// Update is called once per frame
	void Update () {
		
		transform.position = transform.parent.position + offset;
		transform.eulerAngles = Vector3.zero;
		// Distance moved this frame times 100, truncated; for example 0.05 units gives 5 sparks,
		// while anything under 0.01 gives none.
		int speed = (int)((Vector3.Distance(transform.position,lastPos))*100);

	
		RaycastHit hit = new RaycastHit();
		
		// The ray reaches only 0.5 units below the parent, so sparks appear only close to the
		// ground.
		if(Physics.Raycast(new Ray(transform.parent.position,Vector3.down),out hit,0.5f) && notTheCar(hit.collider.gameObject)) {
			GetComponent<sparkMesh>().Emit(hit.point,speed);
		}
		lastPos = transform.position;
	
	}
}
