/*
 * Plays engine sounds as a small state machine. Each frame, speed and throttle from CarControl
 * pick idle, accelerate, max or slowing. Each do method sets the clip, loop mode and pitch, then
 * restarts playback. The accelerate and slowing clips play once and schedule the next state after
 * their length.
 */
using UnityEngine;

public class CarSound2 : MonoBehaviour {
	private enum SoundState
	{
		Idle,Accelerate,Max,Slowing
	}
	SoundState state;
	
	CarSound sounnd;
	CarControl control;
	public AudioClip IdleAudio,AccelerateAudio,MaxAudio,SlowingAudio;
	public AudioSource engineAudio;
	
	int oldGear;
	float oldVel;
	float targetBitch = 1;

	void Start () {
		sounnd = gameObject.GetComponent<CarSound>();
		control = gameObject.GetComponent<CarControl>();
		Invoke("doIdle", 1.2f);
	}
	
	void Update () {
		float vel = rigidbody.velocity.magnitude;
		
		// A speed of 10 or less forces idle whatever the throttle, and the state guards stop Play
		// from restarting every frame.
		if (vel <= 10)
		{
			if (state != SoundState.Idle)
			{
				doIdle();
			}
		}else if (control.motorInput > 0 && vel <  20)
		{
			if (state != SoundState.Max && state != SoundState.Accelerate)
			{
				doAccelerate();
			}
		}else if (control.motorInput <= 0) {
			if (state != SoundState.Idle && state != SoundState.Slowing)
			{
				doSlowing();
			}
		}else if (vel >= 20)
		{
			// Accelerate is excluded here, so leaving it relies on the doMax scheduled after its
			// clip.
			if (state != SoundState.Max && state != SoundState.Accelerate)
			{
				doMax();
			}
		}
		oldVel = vel;
	}
	void doIdle()
	{
		if (!engineAudio.gameObject.active)
		{
			engineAudio.gameObject.active = true;
		}
		state = SoundState.Idle;
		engineAudio.clip = IdleAudio;
		engineAudio.loop = true;
		targetBitch += (1 - targetBitch) * Time.deltaTime;
		engineAudio.pitch = targetBitch;
		engineAudio.Play();
	}
	void doAccelerate()
	{
		if (!engineAudio.gameObject.active)
		{
			engineAudio.gameObject.active = true;
		}
		CancelInvoke("doIdle");
		state = SoundState.Accelerate;
		engineAudio.clip = AccelerateAudio;
		engineAudio.loop = false;
		targetBitch += (1 - targetBitch) * Time.deltaTime;
		engineAudio.pitch = targetBitch;
		engineAudio.Play();
		Invoke("doMax",AccelerateAudio.length);
	}
	void doSlowing()
	{
		if (!engineAudio.gameObject.active)
		{
			engineAudio.gameObject.active = true;
		}
		state = SoundState.Slowing;
		engineAudio.clip = SlowingAudio;
		engineAudio.Play();
		targetBitch += (1 - targetBitch) * Time.deltaTime;
		engineAudio.pitch = targetBitch;
		engineAudio.loop = false;
		CancelInvoke("doIdle");
		Invoke("doIdle",SlowingAudio.length);
	}
	void doMax()
	{
		if (!engineAudio.gameObject.active)
		{
			engineAudio.gameObject.active = true;
		}
		CancelInvoke("doIdle");
		state = SoundState.Max;
		engineAudio.clip = MaxAudio;
		engineAudio.loop = true;
		// Pitch eases toward 1.5 only when this state starts: from 1.0 with deltaTime 0.02 it
		// becomes 1.01.
		targetBitch += (1.5f - targetBitch) * Time.deltaTime;
		engineAudio.pitch = targetBitch;
		engineAudio.Play();
	}
}
