/*
 * Sends game statistics and event logs as form posts to a server whose base address comes from the
 * stored "ServerUrl" preference, and reads the player's IP, city and country from a web page. The
 * upload coroutines build a WWWForm, add platform and device fields, yield until the request
 * finishes, and log the response or error only when a Manager instance exists and is not in
 * release mode. logEvent and UploadLogEvents share the "AppEngineLogs" preference: logEvent builds
 * a comma-separated list of distinct event names, and UploadLogEvents sends that list and empties
 * it after a successful reply.
 */
using UnityEngine;
using System.Collections;
using System;

using System.Collections.Generic;


public class AppEngineUtility {
	
	public static string SupportEmail = "support@studio.example";
	public static string FaceBookUrl = "support@studio.example" ;
	public static string TwitterUrl = "support@studio.example"; 
	public static string YoutubeUrl = "support@studio.example"; 
	public static bool is_Ads = true;
	public static bool is_More = true;
	public static bool is_Flurry = true;
	public static bool is_InApp = true;
	public static bool is_Sms = true;
	public static bool is_Email = true;
	public static bool is_Offline = true; 
	public static bool is_Push = true;		

	/// <summary>
	/// Each key and value in stats becomes a form field, followed by a fixed game name and the
	/// device fields. The class is not a MonoBehaviour, so a caller's MonoBehaviour must run this
	/// through StartCoroutine.
	/// </summary>
	public IEnumerator UploadStats(Dictionary<string,string> stats) {
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("UploadStats started");
		}
		
		WWWForm form = new WWWForm();
		foreach(string key in stats.Keys)
		{
			form.AddField(key,stats[key]); 
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(key+" : "+stats[key]);
			}
		}
		form.AddField("game", "Racing Khalifa");
		form.AddField("platform", Application.platform.ToString());
		form.AddField("device_model", SystemInfo.deviceModel.ToString());
		form.AddField("device_name", SystemInfo.deviceName.ToString());
		form.AddField("device_type", SystemInfo.deviceType.ToString());
		// The endpoint is the stored base plus "/gamestats/", so a base of "X" posts to
		// "X/gamestats/" and an empty base leaves just "/gamestats/".
		string ServerUrl = PlayerPrefsWrapper.GetString ("ServerUrl");
		WWW www = new WWW(ServerUrl+"/"+"gamestats/", form); 
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("URL : "+www.url);
		}
		// Suspends the coroutine until the request completes; the response is only read after this
		// point.
		yield return www;
		try {
			// A null or empty error string is treated as success.
			if (string.IsNullOrEmpty(www.error)) {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log(www.text);
				}
			} else {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("Error: "+www.error);
				}
			}
	    } catch (Exception e) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.Message);
			}
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.StackTrace);
			}
		}
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("UploadStats finished");
		}

	}
		
	/// <summary>
	/// All five values are sent as the caller passes them, with no conversion or checking, then the
	/// same device fields as UploadStats.
	/// </summary>
	public IEnumerator UploadMultiplayerStats(string serverName, string noOfPlayers, string playTime, string controlType, string language ) {
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("UploadMultiplayerStats started");
		}

		WWWForm form = new WWWForm();
		form.AddField("server_name",serverName); 
		form.AddField("no_of_players",noOfPlayers); 
		form.AddField("play_time",playTime); 
		form.AddField("control_type",controlType);
		form.AddField("language",language); 
		form.AddField("platform", Application.platform.ToString());
		form.AddField("device_model", SystemInfo.deviceModel.ToString());
		form.AddField("device_name", SystemInfo.deviceName.ToString());
		form.AddField("device_type", SystemInfo.deviceType.ToString());
		string ServerUrl = PlayerPrefsWrapper.GetString ("ServerUrl");
		WWW www = new WWW(ServerUrl+"/"+"multistats/", form);
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("URL : "+www.url);
		}
		yield return www;
		try { 
			if (string.IsNullOrEmpty(www.error)) {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log(www.text); 
				}
			} else {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("Error: "+www.error);
				}
			}
		} catch (Exception e) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.Message);
			}
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.StackTrace);
			}
		}
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("UploadMultiplayerStats finished");
		}
		
	}

	/// <summary>
	/// Unlike the other uploads, this sends no platform or device fields and logs no start or
	/// finish messages.
	/// </summary>
	public IEnumerator UploadPackageInfo(string player, string package, string type, string reqXP) {
		WWWForm form = new WWWForm();
		form.AddField("player",player); 
		form.AddField("package",package); 
		form.AddField("type",type); 
		form.AddField("required_xp",reqXP); 
		string ServerUrl = PlayerPrefsWrapper.GetString ("ServerUrl");
		WWW www = new WWW(ServerUrl+"/"+"packagestats/", form);
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("URL : " + www.url);
		}
		yield return www;
		try { 
			if (string.IsNullOrEmpty(www.error)) {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log(www.text); 
				}
			} else {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("Error: "+www.error);
				}
			}
		} catch (Exception e) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.Message);
			}
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.StackTrace);
			}
		}
	}
	
	/// <summary>
	/// Filled only by getLocation, and only once its parsing succeeds.
	/// </summary>
	public static string ip;
	public static string city;
	public static string country;
	
	/// <summary>
	/// All parsing runs after the single yield, so the three fields are written together once the
	/// page arrives. If a marker is missing, IndexOf returns -1 and Substring throws, which ends
	/// the coroutine before ip is assigned.
	/// </summary>
	public IEnumerator getLocation() {
		WWW myExtIPWWW = new WWW("http://www.ip-adress.com/");
		yield return myExtIPWWW;
		
		string myIP = string.Empty;
		myIP = myExtIPWWW.text;
		
		// The second argument of Substring is a length, taken here as the position of the first
		// "</h3>" in the whole page, not an end index.
		myIP = myIP.Substring(myIP.IndexOf("Your IP address is:"), myIP.IndexOf("</h3>"));
		myIP = myIP.Substring(myIP.IndexOf(":")+1);
		myIP = myIP.Substring(0, myIP.IndexOf("<"));
		
		string myLocation = myExtIPWWW.text;
		
		city = myLocation;
		country = myLocation;
		
		city = city.Substring(city.IndexOf("Your IP Address Location:"), city.IndexOf("</h3>"));
		city = city.Substring(city.IndexOf(":")+1);
		city = city.Substring(0, city.IndexOf("<"));
		// The city is the text after the colon, cut at the next tag and then before " in".
		city = city.Substring(0, city.IndexOf(" in"));
		
		country = country.Substring(country.IndexOf("<img src=\"/flags/"), country.IndexOf("</h3>"));
		country = country.Substring(0, country.IndexOf("</h3>"));
		// Skips the '>' and the one character after it, so a segment ending in "> Name" yields
		// "Name".
		country = country.Substring(country.IndexOf(">")+2);
		
		ip = myIP;
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("get locations : ip"+ip);
		}
	}

	/// <summary>
	/// With stored "a,b", logging "b" leaves it unchanged and logging "c" gives "a,b,c"; the first
	/// event is stored without a leading comma. Every call writes and saves the preference.
	/// </summary>
	public static void logEvent(string eventName) {
		string logs = PlayerPrefsWrapper.GetString("AppEngineLogs", string.Empty);
		if(logs == string.Empty){
			logs = eventName;
		}
		else if(Array.IndexOf(logs.Split(','), eventName) < 0){
			logs = logs+","+eventName;
		}
		PlayerPrefsWrapper.SetString("AppEngineLogs", logs);
		PlayerPrefsWrapper.Save();
	}

	/// <summary>
	/// Not a coroutine: it can be called directly and waits for the request inside the call.
	/// </summary>
	public static void UploadLogEvents() {
		string logs = PlayerPrefsWrapper.GetString("AppEngineLogs", string.Empty);
		if(logs == string.Empty){
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("AppEngine : No Log events to upload");
			}
			return;
		}

		WWWForm form = new WWWForm();			
		form.AddField("AppEngineLogs", PlayerPrefsWrapper.GetString("AppEngineLogs", string.Empty)); 
		form.AddField("platform", Application.platform.ToString());
		form.AddField("device_model", SystemInfo.deviceModel.ToString());
		form.AddField("device_name", SystemInfo.deviceName.ToString());
		form.AddField("device_type", SystemInfo.deviceType.ToString());
		string ServerUrl = PlayerPrefsWrapper.GetString ("ServerUrl");
		WWW www = new WWW(ServerUrl+ "/" +"gamelogs/", form);
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("URL : "+www.url);
		}
		// Busy-waits on isDone, blocking the caller until the request finishes.
		while (!www.isDone) {
		}
		try {
			if (string.IsNullOrEmpty(www.error)) {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log(www.text);
				}
				// The stored events are cleared only on success, so after an error they stay
				// stored and are sent again on the next call.
				PlayerPrefsWrapper.SetString("AppEngineLogs", string.Empty);
			} else {
				if (Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("Error: "+www.error);
				}
			}
		} catch (Exception e) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.Message);
			}
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log(e.StackTrace);
			}
		}
	}
}
