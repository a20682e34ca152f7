/*
 * Gathers Error and Exception log messages through Unity's log callback and groups them by stack
 * trace in the addedErrors dictionary. The groups are saved to PlayerPrefs under "crash_list", and
 * each unsent group is posted as a form to the "ServerUrl" preference plus "/crashlogs/".
 * CaptureLog adds or counts an entry, saves, then starts the SendCrashListToServer coroutine. That
 * coroutine marks entries in flight and afterwards as sent or ready to retry. Both paths share
 * addedErrors, which is loaded from preferences on first use and written back after each send pass
 * and on destroy. The TestType setting raises deliberate test errors at chosen points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CrashReport : MonoBehaviour{

/// <summary>
/// One crash group. The two flags record whether its current count has reached the server and
/// whether a request for it is pending.
/// </summary>
private class ErrorDescription {
		public string loadedScene;
		public LogType type;
		public string time;
		public string condition;
		public string stacktrace;
		public int count;
		public bool sendedToServer;
		public bool tryingToSendToServer;

		public int totalErrorCount;
		
		public ErrorDescription(){
			time = string.Empty;
			loadedScene = string.Empty;
			condition = string.Empty;
			stacktrace = stacktrace;
			count = 0;
			sendedToServer = false;
			tryingToSendToServer = false;
			totalErrorCount = 0;
		}

		public ErrorDescription (LogType type, string loadedScene ,string condition ,string stacktrace){
			this.type = type;

			time = System.DateTime.Now.ToString();

			this.loadedScene = loadedScene;
			this.condition = condition;
			this.stacktrace = stacktrace;
			count = 0;
			sendedToServer = false;
			tryingToSendToServer = false;
		}

		/// <summary>
		/// Joins seven fields with sperator in the order FromString reads them, and the second
		/// field is the moment of serialization. totalErrorCount and tryingToSendToServer are not
		/// written, so they start fresh after a reload.
		/// </summary>
		public string ToString (){
			return type.ToString() + sperator + System.DateTime.Now.ToString() + sperator + loadedScene + sperator + condition + sperator + stacktrace + sperator + count.ToString() + sperator + sendedToServer.ToString();
		}

		public bool FromString (string data){
			if(data == null || data == string.Empty)
				return false;
			// If any field contains sperator, the split yields more than seven parts and the
			// record is rejected.
			string [] parts = data.Split (new string[]{sperator} , StringSplitOptions.None);
			if(parts.Length != 7)
				return false;
			type = (LogType)System.Enum.Parse (typeof(LogType), parts [0]);
			time = parts [1];
			loadedScene = parts [2];
			condition = parts [3];
			stacktrace = parts [4];
			count = int.Parse (parts [5]);
			sendedToServer = bool.Parse (parts [6]);

			return true;
		}

	}

	//To test crash report
	public TestType testType;
	public enum TestType{
		None, OnWake, OnStart, AfterInit, OnUpdate, InsideCaptureLog, InsideSendingToServer
	}
	public bool logInEditor;
	public int maxLog = 100;

	private string application;
	private string version;
	//key is exeption using define [stacktrace]
	private Dictionary<string,ErrorDescription> addedErrors;

	/// <summary>
	/// Separates fields inside one record, while whole records are joined with "-crash-" in
	/// SaveFromMemoryToPref.
	/// </summary>
	static string sperator = "-seperator-";
	void Awake(){
		DontDestroyOnLoad(this);
		// Registering in Awake routes later error logs from any object to CaptureLog, and
		// DontDestroyOnLoad keeps this object across scene loads.
		Application.RegisterLogCallback(new Application.LogCallback(CaptureLog));
		if(testType == TestType.OnWake || testType == TestType.InsideCaptureLog || testType == TestType.InsideSendingToServer)
			Debug.LogError("test crash report test type is "+testType);
	}

	void DoInit () {
		if(addedErrors == null)
			addedErrors = LoadFromPrefToMemory();

		application = PlayerPrefs.GetString("application",string.Empty);
		version = PlayerPrefs.GetString("version",string.Empty);
		StartCoroutine(SendCrashListToServer());
		if(testType == TestType.AfterInit)
			Debug.LogError("test crash report test type is "+testType);
	}

	void Start(){
		DontDestroyOnLoad(this);
		// Reading application and version and starting the first send pass happen 0.1 seconds
		// after Start.
		Invoke("DoInit",0.1f);
		if(testType == TestType.OnStart)
			Debug.LogError("test crash report test type is "+testType);
	}


	private IEnumerator SendCrashListToServer () {
		if(testType == TestType.InsideSendingToServer)
			Debug.LogError("test crash report test type is "+testType);
		// Keys are copied first because the loop below yields during requests, and CaptureLog can
		// add entries meanwhile. Enumerating the dictionary directly would then throw
		// InvalidOperationException.
		string [] keys;
		lock(addedErrors){
			if(addedErrors.Keys.Count == 0)
				yield break;
			keys = new string[addedErrors.Keys.Count];
			int index = 0;
			foreach(string key in addedErrors.Keys){
				keys[index] = key;
				index ++;
			}
		}

		foreach(string key in keys){
			lock(addedErrors){
				int errorCount = addedErrors[key].count;
				// Entries that are already sent or in flight are skipped, so several running
				// passes never post the same group twice.
				if(addedErrors[key].sendedToServer || addedErrors[key].tryingToSendToServer)
					continue;
			}

			string postURL = PlayerPrefsWrapper.GetString("ServerUrl") + "/crashlogs/";    
			WWWForm form = new WWWForm();

			ErrorDescription e = null;
			lock(addedErrors){
				e = addedErrors[key];
			}
			if(e == null)
				continue;		
			lock(addedErrors){
				// The flag is set before the request so that concurrent passes and CaptureLog
				// treat the entry as pending.
				addedErrors[key].tryingToSendToServer = true;
			}
			string scene = e.loadedScene;
			string type = e.type.ToString();
			string clientDate = e.time.ToString();
			string condition = e.condition;
			string stacktrace = e.stacktrace;
			string count = e.count.ToString();

			form.AddField("application",application);
			form.AddField("version",version);
			form.AddField("scene",scene);
			form.AddField("type",type);
			form.AddField("clientDate",clientDate);
			form.AddField("condition",condition);
			form.AddField("stacktrace",stacktrace);
			form.AddField("count",count);
			form.AddField("platform",(Application.platform).ToString());
			form.AddField("device_model", SystemInfo.deviceModel.ToString());
			form.AddField("device_name", SystemInfo.deviceName.ToString());
			form.AddField("device_type", SystemInfo.deviceType.ToString());
			WWW www= new WWW(postURL , form);
			yield return www;

			// On success the entry is marked sent. On failure both flags are cleared, so the next
			// pass, started by a new or milestone error or by DoInit, retries it.
			if(www.error == null){
				if(Manager.Instance != null && !Manager.Instance.Release){
					Debug.Log (www.text);
				}
				lock(addedErrors){
					addedErrors[key].sendedToServer = true;
					addedErrors[key].tryingToSendToServer = false;
				}
			}
			else{
				if(Manager.Instance != null && !Manager.Instance.Release){
					Debug.Log (www.error.ToString());
				}
				lock(addedErrors){
					if(addedErrors.ContainsKey(key)){
						addedErrors[key].sendedToServer = false;
						addedErrors[key].tryingToSendToServer = false;
					}
				}
			}
		}
		lock(addedErrors){
			// Saving after the loop keeps the sent flags, so groups already posted are not posted
			// again after a restart.
			SaveFromMemoryToPref(addedErrors);
		}
	}

	/// <summary>
	/// Only Error and Exception entries count, and editor logs are skipped unless logInEditor is
	/// set. Once maxLog groups exist the method returns early, which also stops repeats of existing
	/// traces from being counted.
	/// </summary>
	private void CaptureLog(string condition, string stacktrace, LogType type){
		if(type == LogType.Exception || type == LogType.Error){
			if(!logInEditor && Application.isEditor)
				return;
			if(addedErrors == null)
				addedErrors = LoadFromPrefToMemory();
			if(addedErrors.Count >= maxLog)
				return;

			if(testType == TestType.InsideCaptureLog)
				Debug.LogError("test crash report test type is "+testType);
			if(Manager.Instance!= null && !Manager.Instance.Release)
			{
				Debug.Log ("add error condition : " + condition + " \n stacktrace : " + stacktrace + " \n type : " + type);
			}


			lock(addedErrors){
				if(addedErrors.ContainsKey(stacktrace))
				{
					// The counter stops at 10,000,000 so it cannot overflow.
					if(addedErrors[stacktrace].count < 10000000)
						addedErrors[stacktrace].count ++; 
					
					int messageCount = addedErrors[stacktrace].count;
					// A milestone count clears the sent flag so the new count is posted. For
					// example, the fifth repeat of a trace (count 5) triggers a send and the sixth
					// does not.
					if(messageCount == 5 || messageCount == 10 || messageCount == 20 || messageCount == 50 || messageCount == 100 ||
					   messageCount == 500 || messageCount == 1000 || messageCount == 2000 || messageCount == 5000 || messageCount == 10000 || messageCount == 100000 ||
					   messageCount == 1000000 || messageCount ==10000000){
						addedErrors[stacktrace].sendedToServer = false;
					}
				}
				else{
					ErrorDescription e = new ErrorDescription(type,Application.loadedLevelName ,condition,stacktrace);
					e.totalErrorCount = addedErrors.Count;
					addedErrors[stacktrace] = e;
				}
				// Groups that are already sent or in flight return here without saving or starting
				// a coroutine, so only new groups and milestone counts cause network work.
				if(addedErrors[stacktrace].sendedToServer || addedErrors[stacktrace].tryingToSendToServer)
					return;
				SaveFromMemoryToPref(addedErrors);
			}
			StartCoroutine(SendCrashListToServer());
		}
	}

	/// <summary>
	/// Rebuilds the dictionary from "crash_list" using at most maxLog records. Unparseable records
	/// are skipped, and a stack trace that appears twice raises the count of the stored entry
	/// instead of replacing it.
	/// </summary>
	private Dictionary<string,ErrorDescription> LoadFromPrefToMemory(){
		Dictionary<string,ErrorDescription> _errors = new Dictionary<string,ErrorDescription>();
		string data = PlayerPrefs.GetString("crash_list",string.Empty);
		if(data == string.Empty)
			return _errors;
		string [] dataParts = data.Split (new string[]{"-crash-"} , StringSplitOptions.None);
		for(int a = 0; a < Math.Min(dataParts.Length,maxLog); a++){
			ErrorDescription e = new ErrorDescription();
			if(e.FromString(dataParts[a])){
				if(_errors.ContainsKey(e.stacktrace))
				{
					_errors[e.stacktrace].count ++;
				}
				else{
					_errors[e.stacktrace] = e;
				}
			}
		}
		return _errors;
	}

	/// <summary>
	/// Writes up to maxLog entries in dictionary order as one string joined by "-crash-", then
	/// saves preferences at once.
	/// </summary>
	private void SaveFromMemoryToPref(Dictionary<string,ErrorDescription> errors){
		int counter = 0;
		string _data = string.Empty;
		foreach(string key in errors.Keys){
			if(_data == string.Empty)
				_data = errors[key].ToString();
			else
				_data = _data + "-crash-" + errors[key].ToString();
			counter++;
			if(counter >= maxLog)
				break;
		}
		PlayerPrefs.SetString("crash_list",_data);
		PlayerPrefs.Save();
	}

	void Update () {
		if(testType == TestType.OnUpdate)
			Debug.LogError("test crash report test type is "+testType);
	}

	private void OnDestroy(){
		if(addedErrors!=null)
		{
			lock(addedErrors){
				SaveFromMemoryToPref(addedErrors);
			}
		}
	}
}
