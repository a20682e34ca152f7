/*
 * Plays the camera side of a boost. Boost records the camera's field of view, attaches or reuses a
 * "boostEffect" object, and enables Update. Update then eases the field of view toward old +
 * amount over inPeroid, leaves it alone during waitPeriod, and eases it back over outPeroid. At
 * the same time it slides the effect object's local z between -0.2 and 0. After the total time it
 * hides the effect and destroys this component.
 */
using UnityEngine;

public class ApplyBoosteffect : MonoBehaviour {
	Camera camera;
	float elapsed;
	float inPeroid;
	float outPeroid;
	float waitPeriod;
	float oldFieldOfView;
	float amount;
	Vector3 temp;
	
	GameObject boost;
	public RacingSystem system;
	public GameObject boostEffect;
	void Awake(){
		// Stays disabled until Boost supplies the camera and timings.
		enabled = false;
		elapsed = 0;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(boost==null){
			return;
		}
		
		elapsed += Time.deltaTime;
		
		if(elapsed>inPeroid+waitPeriod+outPeroid){
			// reset 
			boost.SetActiveRecursively(false);
			Destroy(this);
			return;
		}
		else if(elapsed<inPeroid){
			// ratio runs from 0 to 1; for example, with an old field of view of 60, amount 20 and
			// ratio 0.5, the target is 70. The value closes 10 × deltaTime of the remaining gap
			// each frame.
			float ratio = elapsed/inPeroid;
			float target = oldFieldOfView+ratio*amount;
			int steps = 10;
			camera.fieldOfView += (target-camera.fieldOfView)*Time.deltaTime*steps;
			
			temp.z = -0.2f*(1.0f-ratio);
			boost.transform.localPosition = temp;
		}
		else if(elapsed > inPeroid+waitPeriod){
			// On the way back ratio again runs from 0 to 1, so the target falls from old + amount
			// to old; at ratio 0.5 with the numbers above it is 70.
			float ratio = (elapsed-inPeroid-waitPeriod)/outPeroid;
			float target = amount+oldFieldOfView-ratio*amount;
			int steps = 10;
			camera.fieldOfView += (target-camera.fieldOfView)*Time.deltaTime*steps;
			
			temp.z = -0.2f*ratio;
			boost.transform.localPosition = temp;
		}
	}
	
	public void Boost(Camera camera,float inPeroid,float outPeriod,float waitPeriod,float amount){
		enabled = true;
		this.inPeroid = inPeroid;
		this.outPeroid = outPeriod;
		this.waitPeriod = waitPeriod;
		this.camera = camera;
		this.amount = amount;
		this.oldFieldOfView = camera.fieldOfView;
		
		Transform child = camera.transform.FindChild("boostEffect");
		if(child==null){
			GameObject boost = Instantiate(boostEffect,Vector3.zero,Quaternion.identity) as GameObject;
			boost.transform.parent = transform;
			boost.name = "boostEffect";
			boost.transform.localPosition = Vector3.zero;
			boost.transform.localRotation = Quaternion.identity;
			this.boost = boost;
		}
		else{
			this.boost = child.gameObject;
		}
		
		if(boost==null){
			return;
		}
		
		boost.SetActiveRecursively(true);
		// The effect starts at z = -0.2, and Update moves it to 0 during zoom-in and back to -0.2
		// during zoom-out.
		temp = boost.transform.localPosition;
		temp.z = -0.2f;
		boost.transform.localPosition = temp;
	}
}
