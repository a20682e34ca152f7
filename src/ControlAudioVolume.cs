/*
 * Scales every AudioSource on this GameObject by one master volume loaded from saved preferences.
 * Each source keeps its own starting volume as a base. Awake records those base volumes and
 * applies the saved "MusicVolume" or "SFXVolume" value. SetVolume, Pause and Resume all work from
 * the arrays Awake fills.
 */
using UnityEngine;

public class ControlAudioVolume : MonoBehaviour {

	public enum AudioType { SFX, Music };
	public AudioType audioType;
	public enum UpdateType {None, EveryFixedUpdate, EveryUpdate};
	public UpdateType updateType;

	private AudioSource[] audios;
	/// <summary>
	/// Matches audios index for index and holds each source's volume before scaling, so changing
	/// the master volume again never compounds.
	/// </summary>
	private float[] init_volumes;
	private float masterVolume;
	
	public float Volume{
		get{return masterVolume;}
	}

	
	// Use this for initialization
	void Awake () {
		audios = GetComponents<AudioSource>();
		if(audios != null && audios.Length > 0){
			init_volumes = new float[audios.Length];
			for(int a=0; a<audios.Length; a++){
				init_volumes[a] = audios[a].volume;
			}
			//Setting enviroment sounds = .5f
			if(audioType == AudioType.Music){
				// With no saved value the default is 0.5, so a source authored at 0.8 plays at 0.8
				// × 0.5 = 0.4.
				masterVolume = PlayerPrefsWrapper.GetFloat("MusicVolume", 0.5f);
				SetVolume(masterVolume);
			}else{
				masterVolume = PlayerPrefsWrapper.GetFloat("SFXVolume", 0.5f);
				SetVolume(masterVolume);
			}
		}
		// Disabling the component with UpdateType.None stops Update from running, and the volumes
		// set above stay in place.
		if(updateType == UpdateType.None){
			this.enabled = false;
		}
	}

	void Start(){
	}
	// sets up initial values and changes in volume
	public void SetVolume(float masterVolume){
		this.masterVolume = masterVolume;
		SetVolume();
	}

	private void SetVolume(){
		if(audios != null && audios.Length >0){
			for(int a=0; a<audios.Length; a++){
				audios[a].volume = init_volumes[a] * masterVolume;
			}
		}
	}

	private void ChangeInitVolume(GameObject obj)
	{
		if(audios != null && audios.Length >0){
			for(int a=0; a<audios.Length; a++){
				if(obj.audio == audios[a])
				{
					init_volumes[a] = obj.audio.volume;
					if(Time.timeScale == 0f){
						audios[a].volume = 0.0f;
					}else{
						audios[a].volume = init_volumes[a] * masterVolume;
					}
					break;
				}

			}
		}
	}

	public void Pause()
	{
		if(audios != null && audios.Length >0){
			for(int a=0; a<audios.Length; a++){
				audios[a].volume = 0.0f;
			}
		}
	}

	public void Resume()
	{
		if(audios != null && audios.Length >0){
			for(int a=0; a<audios.Length; a++){
				audios[a].volume = init_volumes[a] * masterVolume;
			}
		}
	}

	
	void Update () {
		if(Time.timeScale == 0f){
			audio.volume = 0.0f;
		}
	}
}
