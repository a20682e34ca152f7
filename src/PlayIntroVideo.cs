/*
 * Starts the intro sequence. On iPhone and Android, it plays the movie full screen, but only when
 * fileName_high is non-empty. On other platforms, after one second it either skips the movie or
 * writes introVideo into the PlayMaker FSM's "videoFile" variable and fires its "PlayTheMovie"
 * event. Every path that finishes sends OnPress to the FSM's object.
 */
using UnityEngine;
using System.Collections;

public class PlayIntroVideo : MonoBehaviour {
	
	public PlayMakerFSM playMovieFsm;
	public AudioClip audioClip;
	public string fileName_low = string.Empty;
	public string fileName_high = string.Empty;
	
	public string introVideo = "intro.mp4";
	public Color bgColor = Color.black;
	
	void Start(){
		
		if ( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android ) {
			// MobileGraphics
			if ( fileName_high.Length > 0 ) {
			
				Handheld.PlayFullScreenMovie( introVideo, bgColor, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit );
				// Unity pauses while a handheld full-screen movie plays, so OnPress is sent once
				// it ends or is cancelled by input.
				playMovieFsm.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				
			}		
		} else {
			// DesktopGraphics
			StartCoroutine("PlayTheMovie");
		}
		
	}
	
	
	IEnumerator PlayTheMovie(){
		yield return new WaitForSeconds(1.0f);

		if(playMovieFsm!=null) {
			HutongGames.PlayMaker.FsmString file = playMovieFsm.FsmVariables.GetFsmString("videoFile");

			int screenReselution = QualityManager.ScreenReselutionQuality;
			// A quality of 10 or less, for example 10, skips the movie. At 11 to 50 and above 50,
			// both branches choose the same introVideo.
			if(screenReselution <= 10){
				//skip intro video
				playMovieFsm.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				yield break;

			}

			if (screenReselution <= 50) {
				file.Value = introVideo;
			} else {
				file.Value = introVideo;
			}

			playMovieFsm.Fsm.Event("PlayTheMovie");
			
		} else {
			Debug.LogError("playMovieFsm is null.");
		}
		
	}
	
	IEnumerator PlayTheAudio(){
		
		
		if(playMovieFsm!=null) {
			
			if(playMovieFsm.gameObject.audio != null) {
				AudioSource source = playMovieFsm.gameObject.GetComponent<AudioSource>();
				source.clip = audioClip;
				source.Play();
			}
			
		} else {
			Debug.LogError("playMovieFsm is null.");
		}
		
		// Waits the clip's full length before moving on, so audioClip must be assigned.
		yield return new WaitForSeconds(audioClip.length);
		
		if(playMovieFsm!=null) {
			playMovieFsm.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	IEnumerator LoadLevel(){
		
		yield return new WaitForSeconds(1.0f);
		
		if(playMovieFsm!=null) {
			playMovieFsm.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}

	}
	
}
