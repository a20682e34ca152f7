using UnityEngine;
using System.Collections.Generic;
//state = day / night
//stateTimeBegin = time to start
//timeLength = lengh of the state;
//fly color = sky color
//fogcolor = ground top color
/*!
 * skybox = back
 * fog = ground
 * 
 * 
 * fog color have to be darker
 * ground with out light are dark
 * sky should be more white, everything should reflect in the sky and should be bright 
 * 
 * 2 State:
 * 
 * day : sky bright
 * night : sky dark
 * 
 * night : sky should be star
 * 
 *
 * day : fog should be more white
 * night : fog should be more dark
 * sky will be night sky
 *
 * 
 * day : ambient light normal
 * night : ambient more blueish - starlight
 * 
 * sky indicate the time of day
 * fog will indicate the time of day
 * 
 * light < color>
 * 
 * 
 * 
 */

public class DayNightController : MonoBehaviour {
	
	public bool autoTimeProgress;

	public float dayPercentage;

	public string currentState;
	float darkPower;
	
	[System.Serializable]
	public class DayNightVal{
		public string name;
		public Color fogColor;
		public float fogDensity;
		public Color ambientColor;
		
		public Material skyBoxMaterial;
		public Color skyBoxColor;
		public float timeLength;
		public float dark;
	}
	//Fog -> sky
	//Material skyBoxColor , first -> second;
	//Fog density and fog color - fog color have to be darker 
	
	public List<DayNightVal> dayNight = new List<DayNightVal>();
	
	Texture2D ssTexture;

	private class lightPower{
		public Light light;
		public float power;
	}
	
	void addDayNightVa(string dname , Color fogColor , float fogDensity, Color ambientColor , Material skyBoxMaterial , float timeLength , float dark){
		DayNightVal newDay = new DayNightVal();
		newDay.name = dname;
		newDay.fogColor = fogColor;
		newDay.fogDensity = fogDensity;
		newDay.ambientColor = ambientColor;
		newDay.skyBoxMaterial = skyBoxMaterial;
		newDay.timeLength = timeLength;
		// The skybox tint starts as the ambient colour.
		newDay.skyBoxColor = ambientColor;
		newDay.dark = dark;
		dayNight.Add(newDay);
	}
	
	List <lightPower> lights = new List<lightPower>();
	void Initialize (){
		ssTexture = new Texture2D (2, 2, TextureFormat.RGB24, false);
		for(int x=0 ; x < 1 ;x++) for(int y=0 ; y < 1 ;y++) ssTexture.SetPixel(x,y , new Color(1f,1f,1f));
		ssTexture.Apply ();
		Light [] lightsInScene = FindObjectsOfType(typeof(Light)) as Light[] ;
		
		for(int a=0 ; a< lightsInScene.Length ; a++)
		{
			lightPower lp = new lightPower();
			lp.light = lightsInScene[a];
			// Each light's starting intensity is stored so dimming always scales from that value
			// instead of compounding.
			lp.power = lp.light.intensity;
			lights.Add(lp);
		}
	}
	
	Material findSkyBoxMat(string sbName){
		// Searches loaded assets as well as scene objects, so skybox materials that are not in use
		// are still found.
		Material [] materialsInScene = (FindObjectsOfTypeIncludingAssets(typeof(Material))as Material []);
		foreach(Material m in materialsInScene){
			if(m.name ==sbName)
				return m;
		}
		return null;
	}
	
	/// <summary>
	/// Reset fills in four default phases, each 25 units long, giving a cycle of 100; the list is
	/// appended to, not cleared.
	/// </summary>
	void Reset(){
		addDayNightVa("Night" ,			 	new Color(0 , 0, 0,1f),					0.1f,		new Color(0.1f,0.1f,0.1f,1f),	findSkyBoxMat("StarryNight Skybox"),25f,0.8f);
		addDayNightVa("Dawn" ,         		new Color(0.3F, 0.3f, 0.3f , 1f),		0.01f ,		new Color(0.3f,0.3f,0.3f,1f),	findSkyBoxMat("DawnDusk Skybox"),	25f,0.5f);
		addDayNightVa("Day" ,         		new Color(0.5F, 0.5f, 0.5f , 1f),		0.001f ,	new Color(0.9f,0.9f,0.9f,1f),	findSkyBoxMat("Sunny2 Skybox"),		25f,0.1f);
		addDayNightVa("Dust" ,         		new Color(0.3F, 0.3f, 0.3f , 1f),		0.01f ,		new Color(0.3f,0.3f,0.3f,1f),	findSkyBoxMat("Sunny2 Skybox"),		25f,0.5f);
	}
	
	void Start () {
		Initialize();
	}
	
	/// <summary>
	/// Wraps dayPercentage into one cycle, then returns the phase it falls in and its progress in
	/// timePassed, from 0 to 1; e.g. with four 25-unit phases, 130 wraps to 30 and gives phase 1
	/// with 0.2.
	/// </summary>
	int getCurrentMod(ref float timePassed){
		float allTimeLength = 0;
		for(int a=0 ; a < dayNight.Count ;a++)
		{
			allTimeLength += dayNight[a].timeLength;
		}
		float p = dayPercentage;
		for(;p > allTimeLength ;p-= allTimeLength){
		}
		
		float timeSum = 0;
		for(int a=0 ; a < dayNight.Count ;a++)
		{
			// Phase bounds are inclusive, so a boundary value such as 25 belongs to the earlier
			// phase with progress 1.
			if(p >= timeSum && p <= timeSum + dayNight[a].timeLength){
				timePassed = (p - timeSum)/dayNight[a].timeLength;
				return a;
			}
			timeSum += dayNight[a].timeLength;
		}
		timePassed = 0;
		return 0;
	}
	
	int lastModeId = -1;
	
	void applyMode(int modeId , float timePassed)
	{
		if(lastModeId != modeId){
			if(Manager.Instance != null && !Manager.Instance.Release){
				Debug.Log (dayNight[modeId].name);
			}
			lastModeId = modeId;
		}
		
		DayNightVal current = dayNight[modeId];
		// The last phase blends toward the first, so the cycle wraps without a jump.
		DayNightVal next =  dayNight[modeId < dayNight.Count-1 ? modeId+1 : 0];
		currentState = current.name;
		RenderSettings.fog = true;
		RenderSettings.ambientLight = Color.Lerp(current.ambientColor,next.ambientColor,timePassed);
		RenderSettings.fogColor = Color.Lerp(current.fogColor,next.fogColor,timePassed);
		RenderSettings.fogDensity = Mathf.Lerp(current.fogDensity , next.fogDensity,timePassed);
		if(RenderSettings.skybox != null) RenderSettings.skybox.SetColor("_Tint",Color.Lerp(current.skyBoxColor , next.skyBoxColor,timePassed));
		darkPower = Mathf.Lerp(current.dark , next.dark,timePassed);
		foreach(lightPower lp in lights){
			// Light intensity falls as dark rises; dark 0.8 leaves 20% of the starting intensity.
			lp.light.intensity = lp.power*(1-darkPower);
		}
	}
	
	void Update () {
		
		float timePassed = 0f;
		int modeId = getCurrentMod(ref timePassed);
		applyMode (modeId , timePassed);
		if(autoTimeProgress){
			// Adds 10 units per second, so a 100-unit cycle lasts 10 seconds.
			dayPercentage += Time.deltaTime*10f;
		}
	}
	
	void OnGUI(){
		if(ssTexture){
			
		}
	}
}
