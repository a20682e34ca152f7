/*
 * Dresses a rider with body, face, helmet and flag textures and animates it from the car's
 * steering. Texture paths come from prefs, with defaults. Offline with loadFromPrefs, Start
 * applies them. On network instantiate, the owner applies its own choice and sends it to the other
 * players in a buffered RPC. Update chooses an animation each frame from CarControl's steerInput
 * and flagOut.
 */
using UnityEngine;

public class PrepareRacer : MonoBehaviour {

	public bool loadFromPrefs;

	public Transform body, face, helmet, flag;

	public string defaultBodyTexture = "racerDiff1";
	public string defaultFaceTexture = "racerFaceDiff";
	public string defaultHelmetTexture = "racerHelmet";
	public string defaultFlagTexture = "uae_flag";

	public string vehicleType = string.Empty;

	//network
	void OnNetworkInstantiate(NetworkMessageInfo info){
		if(networkView != null && networkView.isMine){
            // Pref values are Resources paths; the default is folder plus name, for example
            // "Body/" + "racerDiff1" gives "Body/racerDiff1".
            string r_body = PlayerPrefsWrapper.GetString("driver_body_texture", "Body/"+ defaultBodyTexture);
            string r_face = PlayerPrefsWrapper.GetString("driver_face_texture", "Face/"+ defaultFaceTexture);
            string r_helmet = PlayerPrefsWrapper.GetString("driver_helmet_texture", "Helmet/" + defaultHelmetTexture);
            // Networked racers send an empty flag path, unlike ConfigureRacerOnLocal, which reads
            // driver_flag_texture.
            string r_flag = string.Empty; //no flag by default
			
			updatePlayerTextureMaterial(r_body, r_face, r_helmet, r_flag);
			
			// Buffered RPCs are replayed to players who connect later, so they also get these
			// textures.
			networkView.RPC("receiveRacer", RPCMode.OthersBuffered, r_body, r_face, r_helmet, r_flag);
		}
	}
	
	[RPC]
	void receiveRacer(string body, string face, string helmet, string flag){
		updatePlayerTextureMaterial(body, face, helmet, flag);
	}


	CarControl carControl;
	NetworkLobby netLobby;
	void Start () {

		//find car
		carControl = transform.parent.parent.gameObject.GetComponent<CarControl>();
		if(carControl == null){
			if(Manager.Instance != null &&  !Manager.Instance.Release)Debug.Log("CarControl script not found on car.");
			return;
		}

		// Only non-networked sessions configure here; networked racers are configured through
		// OnNetworkInstantiate and receiveRacer.
		if (!Network.isServer && !Network.isClient) {
			if(loadFromPrefs){
				ConfigureRacerOnLocal();
			}
		}
	}

	public void ConfigureRacerOnLocal(){
		if(Manager.Instance != null &&  !Manager.Instance.Release)Debug.Log("ConfigureRacerOnLocal");
        string r_body = PlayerPrefsWrapper.GetString("driver_body_texture", "Body/" + defaultBodyTexture);
        string r_face = PlayerPrefsWrapper.GetString("driver_face_texture", "Face/"+ defaultFaceTexture);
        string r_helmet = PlayerPrefsWrapper.GetString("driver_helmet_texture", "Helmet/" + defaultHelmetTexture);
        string r_flag = PlayerPrefsWrapper.GetString("driver_flag_texture", "Flags/" + defaultFlagTexture);
		
		updatePlayerTextureMaterial(r_body, r_face, r_helmet, r_flag);
	}

	void updatePlayerTextureMaterial(string c_body_t, string c_face_t, string c_helmet_t, string c_flag_t){
        // Each call creates four new Diffuse materials. A texture missing at its path leaves that
        // material's mainTexture null, because the `as` cast yields null.
        Material new_material_body = new Material(Shader.Find("Diffuse"));
		new_material_body.mainTexture = Resources.Load(c_body_t, typeof(Texture2D)) as Texture2D;
        Material new_material_face = new Material(Shader.Find("Diffuse"));
		new_material_face.mainTexture = Resources.Load(c_face_t, typeof(Texture2D)) as Texture2D;
        Material new_material_helmet = new Material(Shader.Find("Diffuse"));
		new_material_helmet.mainTexture = Resources.Load(c_helmet_t, typeof(Texture2D)) as Texture2D;
        Material new_material_flag = new Material(Shader.Find("Diffuse"));
		new_material_flag.mainTexture = Resources.Load(c_flag_t, typeof(Texture2D)) as Texture2D;

		
		SkinnedMeshRenderer body_smr = body.GetComponent<SkinnedMeshRenderer>();
		SkinnedMeshRenderer face_smr = face.GetComponent<SkinnedMeshRenderer>();
		SkinnedMeshRenderer helmet_smr = helmet.GetComponent<SkinnedMeshRenderer>();

        //flags mesh
		SkinnedMeshRenderer plagsmr = null;
		// The flag is optional; body, face and helmet must be assigned.
		if(flag != null)
			plagsmr = flag.GetComponent<SkinnedMeshRenderer>();

		// A part without a SkinnedMeshRenderer keeps its current material.
		if (new_material_body != null && body_smr != null)
			body_smr.renderer.material = new_material_body;
		if (new_material_face != null && face_smr != null)
			face_smr.renderer.material = new_material_face;
		if (new_material_helmet != null && helmet_smr != null)
			helmet_smr.renderer.material = new_material_helmet;
		if (new_material_flag != null && plagsmr != null)
			plagsmr.renderer.material = new_material_flag;
	}

	// Update is called once per frame
	void Update () {
		DoRacerAnimation();
	}

	void DoRacerAnimation(){
		if (carControl == null) {
			return;
		}
		string anmString = "Idle";

        //steering right
		if(carControl.steerInput>0.3f) {
			// With flagOut, a flag variant is chosen only if a flag transform exists; otherwise
			// anmString stays "Idle" even while turning.
			if(carControl.flagOut){
				if(flag != null) {
					flag.gameObject.SetActiveRecursively(true);
					anmString = "rightFlag";
				}
			}else{
				if(flag != null)
					flag.gameObject.SetActiveRecursively(false);
				anmString = "Right";
			}
			
		}else if(carControl.steerInput<-0.3f){
            //steering left
			if(carControl.flagOut){
				if(flag != null) {
					flag.gameObject.SetActiveRecursively(true);
					
					anmString = "leftFlag";
				}
			}else{
				if(flag != null)
					flag.gameObject.SetActiveRecursively(false);
				anmString = "Left";
			}
			
		}else{
            //steering straight - no steer
			if(carControl.flagOut){
				if(flag != null) {
					flag.gameObject.SetActiveRecursively(true);
					anmString = "idleFlag";
				}
			}else{
				if(flag != null)
					flag.gameObject.SetActiveRecursively(false);
				anmString = "Idle";
			}
			
		}
		
		// The current clip is renamed to anmString before CrossFade, which needs a clip with that
		// name on this Animation.
		if (animation && animation.clip)
		{
			animation.clip.name = anmString;
			animation.CrossFade(anmString);
		}
	}
}
