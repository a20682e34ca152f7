/*
 * Gives a car a timed boost by raising its forward wheel grip and showing NOS effect materials.
 * Boost runs either locally or through the receiveBoost RPC on other peers. It stores the current
 * grip, multiplies it by the player or AI factor, sets the effect alphas to 1 and enables the
 * component. For the player's car it also starts the camera effect, plays a temporary sound and
 * halves the engine sound's max RPM. While enabled, Update sets alpha from speed until period
 * ends, then restores grip and fades alphas at one unit per second, disabling itself and restoring
 * RPM once all reach zero.
 */
using UnityEngine;

public class ApplyBoost : MonoBehaviour {
	public Transform nosMarker;
	Material effect;
	Material left;
	Material right;
	Color color;
	public float period;
	public float elapsed;
	public string boostFile="Boost";
	public RacingSystem system;
	CarControl control;
	CarSound sound;
	/// <summary>
	/// Both factors are defaults, replaced in Awake by the current track's values when tracksList
	/// has an entry for it.
	/// </summary>
	float playerBoostFactor=2;  // boost factor for player
	float aiBoostFactor=5;   // boost factor for AI
	
	float engineMaxRPM;
	/// <summary>
	/// Grip measured when the boost starts; written back once the period is over.
	/// </summary>
	float orginaFriction;
	
	public AudioClip boostSound;
	public GameObject boostEffect;
	GameObject mainCamera;
	
	void Awake(){
		control=gameObject.GetComponent<CarControl>();
		sound = gameObject.GetComponent<CarSound>();
		if(sound){
			// Captured before any boost, because Boost halves engineMaxRPM and Update needs the
			// unboosted value to restore it.
			engineMaxRPM = sound.engineMaxRPM;
		}
		
		if(!gameObject.audio)
			gameObject.AddComponent<AudioSource>();
		
		if(nosMarker==null)			
			nosMarker=transform.FindChild("NOS");
		if(nosMarker!=null)
			nosMarker.gameObject.SetActiveRecursively(false);
		// Kept disabled so Update does nothing until Boost turns it on.
		enabled=false;
		
		TrackListData data = Resources.Load("tracksList",typeof(TrackListData)) as TrackListData;
		// Looked up by loaded scene name; if no entry is found, the default factors stay in use.
		TrackData info = data.GetDataOf(Application.loadedLevelName);
		if(info!=null){
			playerBoostFactor = info.playerBoostFactor;
			aiBoostFactor = info.aiBoostFactor;
		}
	}
	
	void Start(){
		// Init ends by disabling the component, so running it again after receiveBoost already
		// started a boost would stop it; the mainCamera check skips Init once it has run.
		if(mainCamera==null)
			Init();
	}
	
	/// <summary>
	/// Boost needs system (to tell the player's car apart) and mainCamera, so Init has to run
	/// before Boost.
	/// </summary>
	public void Init(){
		boostSound = Resources.Load(boostFile,typeof(AudioClip)) as AudioClip;
		boostEffect = Resources.Load("boostEffect") as GameObject;
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		mainCamera = GameObject.Find("MainCamera");
		enabled=false;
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
		// Alpha follows squared speed; for example, a speed of 20 gives 400 × 0.0005 = 0.2, and
		// the 0.5 cap is reached at a speed of about 31.6.
		float alpha = Mathf.Clamp(rigidbody.velocity.sqrMagnitude*0.0005f,0f,0.5f);
		if(Network.isClient||Network.isServer){
			// Cars owned by another peer show the effect at full alpha, whatever their speed.
			if(!networkView.isMine)
				alpha = 1.0f;
		}
		
		// Once period has passed, grip is put back on every frame while the materials fade out.
		if(elapsed>period){
			// recover
			control.ForwardWheelFriction.grip=orginaFriction;
			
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
				// Fades by deltaTime, so an alpha of 0.5 takes half a second to reach zero; a
				// missing material counts as already zero.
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
			
			// The boost ends only when all three alphas are zero, and only then is max RPM
			// restored and the component switched off.
			if(effectAlpha==0 && leftAlpha==0 && rightAlpha==0){
				if(sound){
					sound.engineMaxRPM = engineMaxRPM;
				}
				if(nosMarker!=null)
					nosMarker.gameObject.SetActiveRecursively(false);
				enabled=false;
				if(Manager.Instance!=null && !Manager.Instance.Release){
					Debug.Log("boost for car "+gameObject.name+"is done");
				}
			}
		}
		else{
			// During the period, alpha is set from speed on every frame instead of fading.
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
		}
	}
	
	// Enable the boost
	public void Boost(float period){
		// The owner forwards the call to other peers before the enabled check, so a repeated boost
		// is still sent even when it is ignored here; on the receiving side isMine is false, so
		// nothing is re-sent.
		if(Network.isClient||Network.isServer){
			if(networkView.isMine){
				networkView.RPC("receiveBoost",RPCMode.Others,period);
			}
		}
		
		// A boost that is already running is neither restarted nor extended.
		if(enabled)
			return;
		enabled=true;
		this.period=period;
		elapsed = 0;
		if(nosMarker==null)
			nosMarker=transform.FindChild("NOS");
		
		// store information about boost effect
		if(nosMarker!=null){
			nosMarker.gameObject.SetActiveRecursively(true);
			
			Transform effectTransform = nosMarker.FindChild("BoostEffect");
			// Materials start at full alpha; renderer.material gives this renderer its own
			// material instance, so other objects are unaffected.
			if(effectTransform && effectTransform.renderer.material){
				effect = effectTransform.renderer.material;
				color = effect.color;
				color.a = 1.0f;
				effect.color = color;
			}
			
			Transform leftTransform = nosMarker.FindChild("NOS_Left");
			if(leftTransform && leftTransform.renderer.material){
				left = leftTransform.renderer.material;
				color = left.color;
				color.a = 1.0f;
				left.color =color;
			}
			
			Transform rightTransform = nosMarker.FindChild("NOS_Right");
			if(rightTransform && rightTransform.renderer.material){
				right = rightTransform.renderer.material;
				color = right.color;
				color.a = 1.0f;
				right.color = color;
			}
		}
		
		control = gameObject.GetComponent<CarControl>();
		if(control==null){
			enabled=false;
			return;
		}
		// For example, a grip of 1 with the default player factor 2 becomes 2 for the period.
		orginaFriction = control.ForwardWheelFriction.grip;
		
		// boost
		if(gameObject==system.carObject){
			control.ForwardWheelFriction.grip = orginaFriction * playerBoostFactor;
		}
		else{
			control.ForwardWheelFriction.grip = orginaFriction * aiBoostFactor;			
		}
		
		if(gameObject==system.carObject){
			ApplyBoosteffect apply = mainCamera.GetComponent<ApplyBoosteffect>();
			if(apply==null){
				apply = mainCamera.AddComponent<ApplyBoosteffect>();
				apply.system = system;
				apply.boostEffect = boostEffect;
			}
			// Arguments are camera, zoom-in time 1, zoom-out time 3, hold time 1 and a
			// field-of-view increase of 20.
			apply.Boost(mainCamera.camera,1,3,1,20);
			
			// The boost sound plays on a temporary child object that follows the car and is
			// destroyed once the clip's length has passed.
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
			Destroy(child,boostSound.length);
			
			if(sound){
				sound.engineMaxRPM = engineMaxRPM*0.5f;
			}
		}
	}
	
	[RPC]
	void receiveBoost(float period){
		// Boost compares against system.carObject, so Init must run first on a peer that has not
		// initialised yet.
		if(system==null){
			Init ();
		}
		Boost(period);
	}
}
