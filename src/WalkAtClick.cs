/*
 * Moves the object with a NavMeshAgent to wherever a left click hits a collider, using a marker
 * object as the target, and stops it once it is within reachDist of that marker. A two-state
 * locomotion switch drives a legacy Animation on a separate object and cross-fades between walk
 * and idle clips by the agent's horizontal speed. Clip names are found once in AnimationSetup,
 * which Start calls.
 */
using UnityEngine;

public class WalkAtClick : MonoBehaviour
{
	public GameObject pointObject;
	public GameObject locomotionObject;
	string locoState_ = "Locomotion_Stand";
	public float reachDist;
	public float rayLength;
	/// <summary>
	/// Component type names. A click on a collider that has any of them is ignored.
	/// </summary>
	public string[] excludeObjectsHasComponent;
	NavMeshAgent agent;
	Animation anim_;
	Vector3 linkStart_;
	Vector3 linkEnd_;
	Quaternion linkRot_;
	void  Start()
	{
		agent = transform.gameObject.GetComponent<NavMeshAgent>();
		if (agent == null) {
			agent = transform.gameObject.AddComponent<NavMeshAgent>();
		}
		// The agent won't cross off-mesh links on its own.
		agent.autoTraverseOffMeshLink = false;
		agent.enabled = true;
		agent.updateRotation = true;
		agent.updatePosition = true;
		
		AnimationSetup();
	}
	
	// Update is called once per frame
	void  Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, rayLength)) {
				// Look for excluded components
				bool seek = true;
				foreach (string exclude in excludeObjectsHasComponent) {
					if (hit.collider.GetComponent(exclude)) {
						seek = false;
						break;
					}
				}
				if (seek) {
					pointObject.transform.position = hit.point;
					// Arriving switches updateRotation and updatePosition off, so a new click
					// turns them back on and resumes the agent before setting the destination.
					agent.updateRotation = true;
					agent.updatePosition = true;
					agent.Resume();
					agent.SetDestination(pointObject.transform.position);
				}
			}
		}
		// Runs every frame, not only after a click, so while the object is within reachDist the
		// idle crossfade and agent stop repeat each frame.
		if ((transform.position - pointObject.transform.position).magnitude < reachDist) {
			if (anim_ && idleAnim != string.Empty) {
				anim_.CrossFade(idleAnim, 0.1f, PlayMode.StopAll);
			}
			if (agent != null) {
				agent.Stop();
				agent.updateRotation = false;
				agent.updatePosition = false;
			}
		}
		
		if (anim_ != null) {
			UpdateLocomotin();
		}
	}
	
	void UpdateLocomotin()
	{
		if (anim_ == null) {
			return;
		}
		float distance = (transform.position - pointObject.transform.position).magnitude;
		
		// Both states update the blend. The state changes only when the distance crosses
		// reachDist.
		switch (locoState_) {
			
		case "Locomotion_Stand":
			UpdateAnimationBlend();
			if (distance > reachDist) {
				locoState_ = "Locomotion_Move";
			}
			break;
		case "Locomotion_Move":
			UpdateAnimationBlend();
			if (distance <= reachDist) {
				locoState_ = "Locomotion_Stand";
			}
			break;
		default :
			break;
		}
	}
	
	void UpdateAnimationBlend()
	{
		if (agent == null) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("No agent found");
			}
			return;
		}
		float walkMaxAnimationSpeed = 0.3f;
		float runMaxAnimationSpeed = 2f;
		float idleSpeedThreshold = 0.1f;
		
		// The vertical part of the velocity is ignored, so climbing or descending doesn't add to
		// the speed.
		Vector3 velocity = new Vector3(agent.velocity.x, 0, agent.velocity.z);
		
		float speed = velocity.magnitude;
		
		if (walkAnim != string.Empty) {//walks
			
			
			// Clip speed scales with agent speed, e.g. 2 units per second plays the walk clip at
			// 0.6.
			anim_[walkAnim].speed = speed * walkMaxAnimationSpeed;
			// Below idleSpeedThreshold the idle clip is used.
			if (speed > idleSpeedThreshold) {
				anim_.CrossFade(walkAnim);
			} else {
				if (idleAnim != string.Empty) {
					anim_.CrossFade(idleAnim, 0.1f, PlayMode.StopAll);
				}
			}
		}
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	string walkAnim;
	string runAnim;
	string idleAnim;
	
	// Walk interactions
	void AnimationSetup()
	{
		if (locomotionObject == null) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("GoTo : locomation object is null");
			}
			return;
		}
		anim_ = locomotionObject.GetComponent<Animation>();
		if (!anim_) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("GoTo : no animation found : try to fix locomation object");
			}
			return;
		}
		
		// Each lookup tries the lowercase clip name, then the capitalized one. A missing clip
		// leaves an empty name, and an empty walk or idle name turns off the matching crossfades.
		if (anim_["walk"]) {
			walkAnim = "walk";
		} else if (anim_["Walk"]) {
			walkAnim = "Walk";
		} else {
			walkAnim = string.Empty;
		}
		
		if (anim_["run"]) {
			runAnim = "run";
		} else if (anim_["Run"]) {
			runAnim = "Run";
		} else {
			runAnim = string.Empty;
		}
		
		if (anim_["idle"]) {
			idleAnim = "idle";
		} else if (anim_["Idle"]) {
			idleAnim = "Idle";
		} else {
			idleAnim = string.Empty;
		}
		
		// oin layer
		if (walkAnim != string.Empty) {
			// Walk goes on layer 1 above idle, and SyncLayer(1) keeps the clips on that layer in
			// step.
			anim_[walkAnim].layer = 1;
		}
		anim_.SyncLayer(1);
		
		
		if (idleAnim != string.Empty) {
			anim_.CrossFade(idleAnim, 0.1f, PlayMode.StopAll);
		}
	}
}
