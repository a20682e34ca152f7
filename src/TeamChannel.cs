/*
 * Plays a channel's movie and audio only while the camera looks at it. Start primes both and mutes
 * the audio. Each frame, Update plays or pauses the movie and mutes or unmutes the audio according
 * to the CameraLookAtYou flag. Once a non-looping clip has stopped, Update asks the
 * TeamChannelManager to hide this channel by its GameObject name.
 */
using UnityEngine;

[AddComponentMenu("Team Channel/Channel")]
public class TeamChannel : MonoBehaviour
{
	public GameObject movieObject;

	bool cameraLookingAtMe = false;
	
 	bool attention = false; 	
 	public bool Attention {
		get {
			return attention;
		}
		set {
			attention = value;
		}
 	}
	
	Transform prev = null;	
	public Transform Prev {
		get {
			return prev;
		}
		set {
			prev = value;
		}
	}
	
	void Start ()
	{
		if (movieObject != null) {
			MovieTextureProxy m = movieObject.GetComponent<MovieTextureProxy> ();
			if (m != null) {
				m.Play ();
				m.Pause ();
			}
		}
		AudioSource a = gameObject.GetComponent<AudioSource> ();
		if (a != null) {
			// The audio starts at once but muted, so it keeps advancing while nobody is watching.
			a.Play ();
			a.mute = true;
		}
	}
	   
	void Update ()
	{
		if (movieObject != null) {
			MovieTextureProxy m = movieObject.GetComponent<MovieTextureProxy> ();
			if (m != null) {	
				if (cameraLookingAtMe) {
					m.Play ();
				} else {
					m.Pause ();
				}
			}		
		}
		AudioSource a = gameObject.GetComponent<AudioSource> ();
		if (a != null) {
			a.mute = !cameraLookingAtMe;
			if(!a.loop && !a.isPlaying ) {
				TeamChannelManager manager = (TeamChannelManager)FindObjectOfType(typeof(TeamChannelManager));
				if(manager)
					manager.HideChannel(gameObject.name);
			}
		}
	}
	

	public void CameraLookAtYou(bool on){
		cameraLookingAtMe = on;
	}

	public bool Finished {		
		get {
			AudioSource a = gameObject.GetComponent<AudioSource>();
			// Finished is true only while watched and with the audio stopped; without an
			// AudioSource it is never true.
			if(a != null && cameraLookingAtMe) {
				return !a.isPlaying;	
			}
			return false;
		}
	}
	
}
