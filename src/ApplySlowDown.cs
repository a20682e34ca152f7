/*
 * Gives a car a timed slow-down, handled the same way as ApplyBoost. Boost (or the
 * receiveBoostDown RPC) stores grip and brakeMax, then halves grip, sets brakeMax to 50, applies
 * full handbrake and divides velocity by 1.5. Its NOS materials start at alpha 0. During the
 * period, Update keeps the handbrake on and sets alpha from speed. Afterwards it restores grip,
 * brake and handbrake and fades the alphas, and once all reach zero it restores engine RPM, hides
 * the marker and disables itself. The player's car also gets a temporary sound and halved engine
 * max RPM.
 */
using UnityEngine;

public class ApplySlowDown : MonoBehaviour {
	Transform nosMarker;
	Material effect;
	Material left;
	Material right;
	Color color;
	float period;
	float elapsed;
	public string boostFile="Boost";
	RacingSystem system;
	CarControl control;
	CarSound sound;
	
	/// <summary>
	/// Recorded in Awake, before any slow-down halves it.
	/// </summary>
	float engineMaxRPM;
	
	float orginaFriction;
	float orignalBrakeMax;
	public AudioClip boostSound;
	GameObject mainCamera;
	
	void Awake(){
		control = gameObject.GetComponent<CarControl>();	
		sound = gameObject.GetComponent<CarSound>();
		if(sound){
			engineMaxRPM = sound.engineMaxRPM;
		}
		
		if(!gameObject.audio)
			gameObject.AddComponent<AudioSource>();
		
		boostSound = Resources.Load(boostFile,typeof(AudioClip)) as AudioClip;
		// Kept disabled so Update does nothing until Boost turns it on.
		enabled = false;
	}
	
	void Start(){
		// Init disables the component, so the earlier enabled state is put back; a slow-down
		// started before Start keeps running.
		bool wasEnabled = enabled;
		Init();
		enabled = wasEnabled;
	}
	
	public void Init(){
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		mainCamera = GameObject.Find("MainCamera");
		enabled = false;
	}
	// Update is called once per frame
	void Update () {
		
		// elsp can exceed period
		if(rigidbody==null){
			enabled=false;
			Destroy(this);
			return;
		}
		
		elapsed+=Time.deltaTime;
		// Squared speed clamped to 0.25, so any speed of 0.5 or more gives alpha 0.25.
		float alpha = Mathf.Clamp(rigidbody.velocity.sqrMagnitude,0,0.25f);
		if(Network.isClient||Network.isServer){
			if(!networkView.isMine)
				alpha = 1.0f;
		}
		
		if(elapsed>period){
			// recover
			control.ForwardWheelFriction.grip=orginaFriction;
			control.brakeMax = orignalBrakeMax;
			control.handbrakeInput = 0;
			
			float effectAlpha=0;
			float leftAlpha=0;
			float rightAlpha=0;
			
			if(effect!=null)
				effectAlpha=effect.color.a;
			
			if(left!=null)
				leftAlpha=left.color.a;
			
			if(right!=null)
				rightAlpha=right.color.a;		
	
			float deltaTime = Time.deltaTime;
	
			if(effectAlpha>0){
				// Fades by deltaTime per frame; a missing material counts as zero.
				effectAlpha=Mathf.Max(0,effectAlpha-deltaTime);
				if(effect!=null){
					color = effect.color;
					color.a = effectAlpha;
					effect.color=color;
				}
			}
	
			if(leftAlpha>0){
				leftAlpha=Mathf.Max(0,leftAlpha-deltaTime);
				if(left!=null){
					color = left.color;
					color.a = leftAlpha;
					left.color = color;
				}
			}
	
			if(rightAlpha>0){
				rightAlpha=Mathf.Max(0,rightAlpha-deltaTime);
				if(right!=null){
					color = right.color;
					color.a = rightAlpha;
					right.color=color;
				}
			}
			
			// The slow-down ends only when all three alphas reach zero.
			if(effectAlpha==0 && leftAlpha==0 && rightAlpha==0){
				if(sound){
					sound.engineMaxRPM = engineMaxRPM;
				}
				
				enabled=false;
				if(nosMarker!=null)
					nosMarker.gameObject.SetActiveRecursively(false);
				if(Manager.Instance!=null && !Manager.Instance.Release){
					Debug.Log("boost for car "+gameObject.name+"is done");
				}
			}
		}
		else{
			if(effect!=null){
				color = effect.color;
				color.a = alpha;
				effect.color=color;
			}
	
			if(left!=null){
				color = left.color;
				color.a = alpha;
				left.color=color;
			}
	
			if(right!=null){
				color = right.color;
				color.a = alpha;
				right.color=color;
			}
			
			// The handbrake is set again on every frame of the period.
			if(control)
				control.handbrakeInput = 1.0f;
		}
	}
	
	// Enable the boost
	public void Boost(float period){
		if(Network.isClient||Network.isServer){
			if(networkView.isMine){
				// The owner forwards the call to other peers before the enabled check; the
				// receiver's isMine is false, so it does not send it back.
				networkView.RPC("receiveBoostDown",RPCMode.Others,period);
			}
		}
		
		
		// A running slow-down is neither restarted nor extended.
		if(enabled)
			return;
		if(Manager.Instance!=null && !Manager.Instance.Release){
			Debug.Log("boost for car "+gameObject.name+"is started");
		}
		enabled=true;
		this.period=period;
		elapsed = 0;
		
		// The NOS marker is looked up again on each call.
		nosMarker=transform.FindChild("NOS");
		
		// store information about boost effect
		if(nosMarker!=null){
			nosMarker.gameObject.SetActiveRecursively(true);
			
			Transform effectTransform = nosMarker.FindChild("BoostEffect");
			if(effectTransform && effectTransform.renderer.material){
				effect = effectTransform.renderer.material;
				color = effect.color;
				color.a = 0f;
				effect.color = color;
			}
			
			Transform leftTransform = nosMarker.FindChild("NOS_Left");
			if(leftTransform && leftTransform.renderer.material){
				left = leftTransform.renderer.material;
				color = left.color;
				color.a = 0f;
				left.color =color;
			}
			
			Transform rightTransform = nosMarker.FindChild("NOS_Right");
			if(rightTransform && rightTransform.renderer.material){
				right = rightTransform.renderer.material;
				color = right.color;
				color.a = 0f;
				right.color = color;
			}
		}
		
		control = gameObject.GetComponent<CarControl>();
		if(control==null){
			enabled=false;
			return;
		}
		// Values are saved before being changed, so Update can restore them exactly.
		orginaFriction = control.ForwardWheelFriction.grip;
		orignalBrakeMax = control.brakeMax;
		
		// boost
		control.ForwardWheelFriction.grip = orginaFriction / 2.0f;
		control.brakeMax = 50.0f;
		control.handbrakeInput = 1.0f;
		// For example, a velocity of 30 drops to 20.
		rigidbody.velocity = rigidbody.velocity / 1.5f;
		
		// system is looked up again here because the comparison below needs it.
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		if(gameObject==system.carObject){
			GameObject mainCamera = GameObject.Find("MainCamera");
			
			GameObject child = new GameObject("BoostSound_temp");
			child.transform.parent = transform;
			child.transform.localPosition = Vector3.zero;
			AudioSource asr = child.AddComponent<AudioSource>();
			
			asr.clip = boostSound;
			
			asr.volume = 0.5f;
			asr.pitch = 1.0f;
			asr.rolloffMode = AudioRolloffMode.Linear;
			asr.maxDistance = 20;
			
			
			asr.Play();
			child.AddComponent<ControlAudioVolume>();
			// The temporary sound object is destroyed once the clip's length has passed.
			Destroy(child,boostSound.length);
			
			if(sound){
				// Max RPM stays halved until the fade-out finishes.
				sound.engineMaxRPM = engineMaxRPM*0.5f;
			}
		}
	}
	
	[RPC]
	void receiveBoostDown(float period){
		// Boost needs system, so a peer that has not initialised runs Init first.
		if(system==null){
			Init ();
		}
		Boost(period);
	}
}
