/*
 * Keeps the burst tyre's default animation frozen at a point given by heat.heatValue, and each
 * frame moves the tyre transform onto the wheel mesh that puncherArea assigns.
 */
using UnityEngine;

public class puncherTyre : MonoBehaviour
{
	[System.Serializable]
	public class heatCtrl
	{
		public float heatValue = 0;
		public float heatUpSpeed = 5;
		public float coolDownSpeed = 5;
	}
	[HideInInspector]
	public Transform wheel;
	public float radius = 0.85f;
	public float drift = 250f;
	public  heatCtrl heat= new heatCtrl();
	public Transform tyre;
	public Transform heatVisual;
	public Transform alloy;
	public sparkMesh sparks;
	public ParticleSystem sparksParticles;
	public ParticleEmitter roundParticles;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!animation.IsPlaying(animation.clip.name))
		{
			animation.Play(animation.clip.name);
		}
		// Maps heat 0 to 255 onto normalized time 0 to 1. For example, 127.5 gives 0.5, and speed
		// 0 holds that pose.
		animation[animation.clip.name].normalizedTime = heat.heatValue/255;
		animation[animation.clip.name].speed =0;
		// wheel is set by puncherArea after instantiation, so nothing follows until then.
		if ((wheel)&&(tyre))
		{
			tyre.position = wheel.position;
			tyre.rotation = wheel.rotation;
		}
	}
}
