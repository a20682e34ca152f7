/*
 * Only holds audio clips, some as arrays of variants; Start does nothing.
 */
using UnityEngine;

public class Sounds : MonoBehaviour {
	
	public AudioClip buzzer;
	public AudioClip[] clap;
	public AudioClip[] cheer;
	public AudioClip[] loose;
	public AudioClip timer;
	public AudioClip timeUp;
	
	void Start ()
	{
	}
}
