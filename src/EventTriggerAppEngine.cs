/*
 * Reports end-of-race data to analytics and a stats server. PushInfo logs the player name and the
 * current car's part choices through AppEngineUtility.logEvent, spawns a GameObject carrying this
 * component, and then sends a batch of Flurry events and closes the Flurry session. The new
 * component's Start caches whether this peer is the network server and runs Push. Push uploads
 * either multiplayer stats or a dictionary of single-race stats, then uploads the stored log text,
 * and finally destroys its own GameObject. All data comes from PlayerPrefsWrapper keys and the
 * track list, so PushInfo must run while the race scene is still the loaded level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EventTriggerAppEngine : MonoBehaviour {
	
	private int instance = 0;
	
	/// <summary>
	/// Cached in Start so that Push picks its upload branch from the state at spawn time.
	/// </summary>
	private bool isServer	= false;
	
	void Start(){
		// Keeps the uploader alive if the scene changes while its coroutines wait on the network;
		// Push destroys it when done.
		DontDestroyOnLoad(gameObject);	
		isServer = Network.isServer;
		StartCoroutine(Push());
	}
	
	public static void PushInfo(){
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("start PushInfo");	
		string carModel = PlayerPrefsWrapper.GetString("car_body_model","N/A");
		
		// With no saved model, the first entry of carsList is used, so that list needs at least
		// one car.
		if(carModel == "N/A") {
			CarListData datasCar = (CarListData) Resources.Load("carsList", typeof(CarListData));				
			carModel = datasCar.cars[0].model;
		} 	
		// Each Item's changeTo is read without a check, so the model must have an item of each of
		// these four kinds.
		Item bodyExhaust = Item.GetItem(carModel, "exhaust");
		Item bodyTexture = Item.GetItem(carModel, "bodyTexture");
		Item bodyLights = Item.GetItem(carModel, "lights");
		Item tyreTexture = Item.GetItem(carModel, "tyreTexture");
		AppEngineUtility.logEvent(PlayerPrefsWrapper.GetString("playerName", string.Empty));
		AppEngineUtility.logEvent(bodyExhaust.changeTo);
		AppEngineUtility.logEvent(bodyTexture.changeTo);
		AppEngineUtility.logEvent(bodyLights.changeTo);
		AppEngineUtility.logEvent(tyreTexture.changeTo);
		// Start on the new component runs after this call returns, so the Flurry events below are
		// sent before Push begins.
		new GameObject("eventTrigger").AddComponent<EventTriggerAppEngine>();
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("start LogFlurryEvents");	
		LogFlurryEvents();
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("finish PushInfo");
	}
	
	private static void LogFlurryEvents() {			
		TrackListData datas = (TrackListData) Resources.Load("tracksList", typeof(TrackListData));
		// The lowercased scene name must be in tracksList, because the result is dereferenced on
		// the next line.
		TrackData current = datas.GetDataOf(Application.loadedLevelName.ToLower());
		string sceneName = current.readableName;
		
		string carModel = PlayerPrefsWrapper.GetString("car_body_model","N/A");
		
		if(carModel == "N/A") {
			CarListData datasCar = (CarListData) Resources.Load("carsList", typeof(CarListData));				
			carModel = datasCar.cars[0].model;
		} 			
		
		Item bodyExhaust = Item.GetItem(carModel, "exhaust");
		Item bodyTexture = Item.GetItem(carModel, "bodyTexture");
		Item bodyLights = Item.GetItem(carModel, "lights");
		Item tyreTexture = Item.GetItem(carModel, "tyreTexture");
		
		// The player name is prefixed so it can be told apart from the plain setting values sent
		// after it.
		FlurryAndroid.logEvent("PlayerName-" + PlayerPrefsWrapper.GetString("playerName", string.Empty));
		FlurryAndroid.logEvent(sceneName);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("selected_track","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("selected_gameMode","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("selected_gameType","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("driver_flag_texture","N/A"));			
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("difficulty","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("car_body_model","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("gameType","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("driver_helmet_texture","N/A"),false);
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("driver_body_texture","N/A"),false);	
		FlurryAndroid.logEvent("OutOfTrack - " + PlayerPrefsWrapper.GetInt("outOfTrackCount",0).ToString(),false);
		FlurryAndroid.logEvent("SpeedFines - " + PlayerPrefsWrapper.GetInt("speedFinesCount",0).ToString(),false);	
		FlurryAndroid.logEvent("WrongWayCount - " + PlayerPrefsWrapper.GetInt("wrongwayCount",0).ToString(),false);						
		FlurryAndroid.logEvent("Controls-" + PlayerPrefsWrapper.GetString("ControlType","N/A"),false);				
		FlurryAndroid.logEvent(PlayerPrefsWrapper.GetString("CurrentLanguage","N/A"),false);
		FlurryAndroid.logEvent(bodyExhaust.changeTo);
		FlurryAndroid.logEvent(bodyTexture.changeTo);
		FlurryAndroid.logEvent(bodyLights.changeTo);
		FlurryAndroid.logEvent(tyreTexture.changeTo);	
		FlurryAndroid.logEvent("Race Position : " + PlayerPrefsWrapper.GetString("RacePosition","N/A"));
		FlurryAndroid.logEvent("Controls-Flip-" + PlayerPrefsWrapper.GetString("ControlFlip","false"));
		FlurryAndroid.logEvent("Controls-AutoAccelerate-" + PlayerPrefsWrapper.GetString("AutoAccelerate"));		
		// Tilt and steering sensitivity each go out as a one-entry parameter map, with 0 as the
		// default.
		Dictionary<string,string> TiltparamsMap = new  Dictionary<string,string>();		
		TiltparamsMap.Add("Sensitivity", PlayerPrefsWrapper.GetFloat ("AccelerometerSensitivity",0.0f).ToString());					
		FlurryAndroid.logEvent("Controls-Tilt",TiltparamsMap);		
		Dictionary<string,string> SteeringparamsMap = new  Dictionary<string,string>();		
		SteeringparamsMap.Add("Sensitivity", PlayerPrefsWrapper.GetFloat ("SteeringSensitivity",0.0f).ToString());					
		FlurryAndroid.logEvent("Controls-Steering",SteeringparamsMap);
		// Reads Network.isServer live, unlike Push, which uses the value cached in Start.
		if (Network.isServer){
			FlurryAndroid.logEvent("Multi Player", false);
		}
		else{
			FlurryAndroid.logEvent("Single Player", false);
		}
		// Closes the Flurry session once every event above has been queued.
		FlurryAndroid.onEndSession();	
	}
	 
	IEnumerator Push(){
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("Push started ");
		AppEngineUtility app = new AppEngineUtility();
		// The cast binds before the division, so 135.7 seconds becomes 135, giving 2 minutes and
		// 15 seconds, or "2min 15secs".
		int min = (int) Time.timeSinceLevelLoad / 60;
		int sec = (int) Time.timeSinceLevelLoad % 60;
		string time = min + "min " + sec + "secs";
		
		if(isServer){
			// Clears the cached flag once the branch has been chosen.
			isServer = false;
			// A NetworkLobby must exist in the scene, since its server name and player count are
			// read without a check.
			NetworkLobby nl = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			yield return StartCoroutine(app.UploadMultiplayerStats(nl.serverName, nl.playerList.Count.ToString(), time, PlayerPrefsWrapper.GetString("ControlType","N/A"),PlayerPrefsWrapper.GetString("CurrentLanguage","N/A")));
		} else {
			// global stats
			TrackListData datas = (TrackListData) Resources.Load("tracksList", typeof(TrackListData));
			TrackData current = datas.GetDataOf(Application.loadedLevelName.ToLower());
			// Uses the track's name here, whereas the Flurry events use its readableName.
			string sceneName = current.name;
		
			
			Dictionary<string,string> dict = new Dictionary<string, string>();		
			dict.Add("player", PlayerPrefsWrapper.GetString("playerName","Anonymous"));
			// Joins the track, mode and type with underscores, for example "track_mode_type".
			dict.Add("level" , sceneName + "_" + PlayerPrefsWrapper.GetString("selected_gameMode","N/A") + "_" + PlayerPrefsWrapper.GetString("selected_gameType","N/A"));
			dict.Add("play_time", time);	
			dict.Add("difficulty", PlayerPrefsWrapper.GetString("difficulty","N/A"));
			dict.Add("played_completely", PlayerPrefsWrapper.GetString("played_completely","false"));
			dict.Add("position", PlayerPrefsWrapper.GetString("RacePosition","N/A"));
			dict.Add("cash",PlayerPrefsWrapper.GetInt("Money",0).ToString());
			dict.Add("xp", PlayerPrefsWrapper.GetInt("TotalXP",0).ToString());
			dict.Add("stars", PlayerPrefsWrapper.GetInt("Star",0).ToString());
			// car information
			
			CarListData datasCar = (CarListData) Resources.Load("carsList", typeof(CarListData));
			
			string currentCarName = datasCar.getCarReadableName(PlayerPrefsWrapper.GetString("car_body_model"));
			
			// An empty readable name, such as for a model missing from carsList, is reported as
			// "N/A".
			if(currentCarName.Length == 0)
				currentCarName = "N/A";
			
			dict.Add("car", currentCarName);
			dict.Add("helmet",PlayerPrefsWrapper.GetString("driver_helmet_texture","N/A"));
			dict.Add("driver_suit", PlayerPrefsWrapper.GetString("driver_body_texture","N/A"));
			dict.Add("music", PlayerPrefsWrapper.GetString("musicName","N/A"));
			dict.Add("car_crash", PlayerPrefsWrapper.GetInt("crashFinesCount",0).ToString());
			dict.Add("out_of_track", PlayerPrefsWrapper.GetInt("outOfTrackCount",0).ToString());
			dict.Add("speed_fines", PlayerPrefsWrapper.GetInt("speedFinesCount",0).ToString());
			dict.Add("wrong_way", PlayerPrefsWrapper.GetInt("wrongwayCount",0).ToString());
			dict.Add("controller",PlayerPrefsWrapper.GetString("ControlType","N/A"));
			dict.Add("language", PlayerPrefsWrapper.GetString("CurrentLanguage","N/A"));
			// Reset after being read so the next race starts as not completed, even if the upload
			// below fails.
			PlayerPrefsWrapper.SetString("played_completely","false");
			yield return StartCoroutine(app.UploadStats(dict));
		}
		// Runs after the stats upload in both branches, so log upload always waits for the stats
		// request.
		yield return StartCoroutine(UploadLogEvents());
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("start destroy object ");	
		// Destroy takes effect at the end of the frame, so the log line below still runs.
		Destroy(this.gameObject);
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("Push finished ");
	}	
	
	IEnumerator UploadLogEvents(){						
		string logEvents = PlayerPrefsWrapper.GetString("AppEngineLogs", string.Empty);
		// Logs are left to build up and are only sent once the stored text reaches 255 characters.
		if (logEvents == string.Empty || logEvents.Length < 255) {
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("AppEngine : No Log events to upload");			
			yield break;
		}
		
		WWWForm form = new WWWForm();
		form.AddField("AppEngineLogs", PlayerPrefsWrapper.GetString("AppEngineLogs", string.Empty));
		form.AddField("platform" , Application.platform.ToString());
		form.AddField("device_model", SystemInfo.deviceModel.ToString());
		form.AddField("device_name", SystemInfo.deviceName.ToString());
		form.AddField("device_type", SystemInfo.deviceType.ToString());	
		string ServerUrl=PlayerPrefsWrapper.GetString("ServerUrl");
		// Posts the logs and device details to the gamelogs path under the stored ServerUrl.
		WWW www = new WWW(ServerUrl + "/gamelogs/", form);
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("URL : " + www.url);		
		yield return www;		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("UploadLogEvents almost finished");		
		try {
			// Stored logs are cleared only on a successful response, so after an error the same
			// text is sent again on a later push.
			if(string.IsNullOrEmpty(www.error)) {
				if(Manager.Instance != null && !Manager.Instance.Release)
					Debug.Log(www.text);
				PlayerPrefsWrapper.SetString("AppEngineLogs", string.Empty);
			} else {
				if(Manager.Instance != null && !Manager.Instance.Release)
					Debug.Log("Error: " + www.error);
			}
		} catch(System.Exception e) {
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log(e.Message);
			
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log(e.StackTrace);			
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("UploadLogEvents finished");
	}	
}
