/*
 * Applies this level's fog on Start after saving the scene's current fog settings. While the
 * headlight checkbox is on, density eases toward 75% of fogDensity, and the saved settings come
 * back when the level manager broadcasts ToDestroy.
 */
using UnityEngine;

public class localFog : MonoBehaviour 
{
	public float fogDensity = 0.01f;
	public bool fog = true;
	float lastFogDensity;
	bool lastFog = true;
	
	UIImageCheckBox headLight;
	
	// Use this for initialization
	void Start () 
	{
		driveAcademyInterface dai =FindObjectOfType(typeof(driveAcademyInterface)) as driveAcademyInterface;
		if (dai != null)
		{
			headLight = utiles.findChildByName<UIImageCheckBox>(dai.transform, "Head Light");
		}
		
		lastFogDensity = RenderSettings.fogDensity;
		lastFog = RenderSettings.fog;
		
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fog = fog;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (headLight == null)
			return;
		if (headLight.checkedValue)
		{
			
			// Moves at most 0.01 per second. For example, fogDensity 0.02 gives a target of 0.015,
			// which is reached in 0.5 s.
			RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity,fogDensity*0.75f,0.01f * Time.deltaTime);
		}
		else
		{
			
			RenderSettings.fogDensity = Mathf.MoveTowards(RenderSettings.fogDensity,fogDensity,0.01f * Time.deltaTime);
		}
	}
	
	void ToDestroy ()
	{
		RenderSettings.fogDensity = lastFogDensity;
		RenderSettings.fog = lastFog;
		enabled = false;
	}
}
