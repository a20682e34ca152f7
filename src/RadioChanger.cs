/*
 * Plays one of a list of Resources audio clips on this object's AudioSource, keeping the index in
 * the "SelectedRadio" preference. Awake starts the stored station only if its index is in range.
 * Each click advances to the next clip and wraps to the start.
 */
using UnityEngine;
using System.Collections;

public class RadioChanger : MonoBehaviour
{
	public string[] audios;

	void Awake()
	{
		int radio = PlayerPrefsWrapper.GetInt("SelectedRadio", 0);
		
		if(radio >= 0 && radio < audios.Length)
		{
			PlayerPrefsWrapper.SetInt("SelectedRadio", radio);
			StartCoroutine(LoadAudio(audios[radio]));
		}
	}

	IEnumerator LoadAudio(string audioFile)
	{		
		// The source is stopped before its clip is swapped. The coroutine does all its work before
		// the first yield.
		audio.Stop();
		
		audio.clip = (AudioClip)Resources.Load(audioFile, typeof(AudioClip));
		audio.Play();
		
		yield return null;
	}

	// Use this for initialization
	void Start () 
	{
	}

	void OnClick()
	{
		int nextRadio = PlayerPrefsWrapper.GetInt("SelectedRadio", 0);
		nextRadio ++;
		// Wraps around: with three clips, index 2 is followed by index 0.
		if(nextRadio >= audios.Length)
		{
			nextRadio = 0;
		}
		
		PlayerPrefsWrapper.SetInt("SelectedRadio", nextRadio);
		StartCoroutine(LoadAudio(audios[nextRadio]));
	}
}
