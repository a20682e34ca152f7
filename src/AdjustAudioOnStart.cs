/*
 * Applies the saved music and sound-effect volumes, defaulting to 0.5 each, to the
 * ControlAudioVolume components that exist when Start runs. Objects whose audioType is Music get
 * the music value and SFX objects get the other value. Objects created after Start are not
 * adjusted.
 */
using UnityEngine;

public class AdjustAudioOnStart : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{	
		float currentMusicVolume = PlayerPrefsWrapper.GetFloat ("MusicVolume", 0.5f);
		ControlAudioVolume[] controlAudioFoundObjects2 = FindObjectsOfType (typeof(ControlAudioVolume)) as ControlAudioVolume[];
		if (controlAudioFoundObjects2 != null && controlAudioFoundObjects2.Length > 0)
		{
			foreach (ControlAudioVolume controlAudio in controlAudioFoundObjects2)
			{
				if (controlAudio.audioType == ControlAudioVolume.AudioType.Music) 
				{
					controlAudio.SetVolume(currentMusicVolume);
				}
			}
		}
		
		float currentSFXVolume = PlayerPrefsWrapper.GetFloat ("SFXVolume", 0.5f);
		controlAudioFoundObjects2 = FindObjectsOfType (typeof(ControlAudioVolume)) as ControlAudioVolume[];
		if (controlAudioFoundObjects2 != null && controlAudioFoundObjects2.Length > 0)
		{
			foreach (ControlAudioVolume controlAudio in controlAudioFoundObjects2)
			{
				if (controlAudio.audioType == ControlAudioVolume.AudioType.SFX) 
				{
					controlAudio.SetVolume(currentSFXVolume);
				}
			}
		}	
	}	
}
