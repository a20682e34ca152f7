/*
 * Loads car prefabs from asset bundles in the streaming assets folder and shows one of them as a
 * selectable preview at this object's position. The loadCars coroutine started from Start first
 * reads a list of car names from an index bundle, then loads one bundle per name into body_models,
 * so body_models[i] belongs to body_models_names[i]. Each click moves to the next name, replaces
 * the preview and saves the choice in player prefs under car_body_model. Loaded car bundles are
 * kept in loaded and unloaded when this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CarSelector : MonoBehaviour {
	
	public GameObject[] body_models;
	
	public string[] body_models_names;
	private string current_body_model;
	
	
	public GameObject car;

	public UILabel loadingLabel;
	private string extension;
	/// <summary>
	/// Requests for the per-car bundles, kept so UnLoad can release them; the request for the index
	/// bundle is not added.
	/// </summary>
	private List<WWW> loaded;
	// Use this for initialization
	void Start () {
		loaded = new List<WWW>();
		StartCoroutine(loadCars());
	}
	
	
	IEnumerator loadCars()
	{
		loadingLabel.text = "start Loading Cars";
		extension = "assetBundle";
		extension = "assetBundle_android";
		
		string streamingAssetsPath = Application.streamingAssetsPath + "/";
		
		if( (Application.platform != RuntimePlatform.OSXWebPlayer)
			&&
			(Application.platform != RuntimePlatform.WindowsWebPlayer) 
			&&
			!streamingAssetsPath.Contains("://") )
		{
			streamingAssetsPath = "file://" + streamingAssetsPath;
		}
		
		loadingLabel.text = "befor get files of cars "+streamingAssetsPath;
		WWW www = new WWW(streamingAssetsPath + "cars/allCars."+extension);
		
		
		// The yield waits for the request to finish, so the loop body runs once with the finished
		// download; a null main asset ends the coroutine with a message.
		while (!www.isDone) { 
			yield return www; // wait until the file has been fetched...
			GameObject allCars =  (GameObject)www.assetBundle.mainAsset;
			if(allCars == null){
				loadingLabel.text = "all cars is null";
				yield break;
			}
			body_models_names = allCars.GetComponent<CarBodyModels>().cars;
		} 
		loadingLabel.text = "after get files of cars";
		if(body_models_names.Length == 0){
			loadingLabel.text = "no cars found";
			yield break;
		}
		loadingLabel.text = body_models_names.Length+" files found";
		
		body_models = new GameObject[body_models_names.Length];
		float startTime = Time.realtimeSinceStartup;
		for(int i = 0;i<body_models_names.Length;i++){
			string file = streamingAssetsPath + body_models_names[i]+"."+extension;
			
			loadingLabel.text = "loading "+file;
			www = new WWW(file); 
			while (!www.isDone) { 
				yield return www; // wait until the file has been fetched...
				body_models[i] =  (GameObject)www.assetBundle.mainAsset;// Load specific asset from the bundle
				loaded.Add(www);
			} 
		}
		
		current_body_model =  PlayerPrefsWrapper.GetString("car_body_model");
		
		// With no stored choice, the first name becomes the default and is saved.
		if (current_body_model == string.Empty) {
			PlayerPrefsWrapper.SetString("car_body_model", body_models_names[0]);
			current_body_model = body_models_names[0];
		}

		if( Manager.Instance != null && !Manager.Instance.Release)
		{
				Debug.Log ("setting car body model "+current_body_model);
		}
		
		Destroy (car);
		
		GameObject model = getBodyModel(current_body_model);
		if(model != null){
			car = (GameObject)Instantiate(model,
		                              transform.position,
		                              transform.rotation);
		}
		else{
			// Falls back to the first car when the stored name matches none of the loaded ones.
			loadingLabel.text = "stored Car is null";
			current_body_model = body_models_names[0];
			model = getBodyModel(current_body_model);
			car = (GameObject)Instantiate(model,
		                              transform.position,
		                              transform.rotation);
		}
		
		// The preview's own scripts are switched off first, and ForwardOnMouseDown is added
		// afterwards so that it stays enabled.
		MonoBehaviour[] comps = car.GetComponents<MonoBehaviour>();
		foreach(MonoBehaviour m in comps)
		{
			m.enabled = false;
		}
		
		ForwardOnMouseDown f = car.AddComponent<ForwardOnMouseDown>();
		f.to = new GameObject[1];
		f.to[0] = this.gameObject;
		loadingLabel.text = "loading done";
	}
	
	void  OnMouseDown (){
		
		current_body_model = getBodyModelNextTo( current_body_model);
		
		Destroy (car);
		
		GameObject model = getBodyModel(current_body_model);
		car = (GameObject)Instantiate(model,
		                              transform.position,
		                              transform.rotation);
		
		PlayerPrefsWrapper.SetString("car_body_model",current_body_model);
		
		MonoBehaviour[] comps = car.GetComponents<MonoBehaviour>();
		foreach(MonoBehaviour m in comps)
		{
			m.enabled = false;
		}
		
		ForwardOnMouseDown f = car.AddComponent<ForwardOnMouseDown>();
		f.to = new GameObject[1];
		f.to[0] = this.gameObject;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Scans body_models_names for current_body_model and returns the model at the same index, or
	/// null if none matches.
	/// </summary>
	GameObject getBodyModel (string name)
	{
		for (int i = 0; i < body_models_names.Length; i++) {
			if (body_models_names [i] == current_body_model) {
				return body_models [i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the name after current_body_model and wraps to the first: with names a, b, c,
	/// current b gives c and current c gives a; a name that isn't in the list also gives the first.
	/// </summary>
	string getBodyModelNextTo (string name)
	{
		int next = 0;
		for (int i = 0; i < body_models_names.Length; i++) {
			if (body_models_names [i] == current_body_model) {
				if (i < body_models_names.Length - 1) {
					next = i + 1;
				}
				break;
			}
		}
		
		return body_models_names [next];
	}
	
	void OnGameObjectMouseDown ()
	{
		OnMouseDown ();
	}
	
	void OnDestroy ()
	{
		if (loaded != null) {
			UnLoad ();
		}
	}
	
	void UnLoad ()
	{
		if( (Manager.Instance != null) && (!Manager.Instance.Release) )
		{
				Debug.Log ("OnDestroy is called ... loaded objects count is "+loaded.Count);
		}
		// Unload(true) also unloads the assets loaded from each bundle.
		foreach (WWW w in loaded) {
			w.assetBundle.Unload(true);
		}
	}
}
