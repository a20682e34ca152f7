using UnityEngine;

public enum AudioTypeJava { SFX, Music };

/// <summary>
/// The counterpart of ControlAudioVolume for sources whose volume is set directly.
/// </summary>
public class ControlAudioVolumeJava : MonoBehaviour
{
	public AudioTypeJava audioType;
	
	public void SetVolume(float volume)
	{
		foreach (AudioSource source in GetComponents<AudioSource>())
			source.volume = volume;
	}
}
