/*
 * Replaces the scene's car with the one named by the "car_body_model" preference, loaded from an
 * asset bundle file of that name in the streaming assets folder. The controller, input relay,
 * racing system, HUD and mini map are then pointed at the new instance. Nothing is loaded when the
 * preference is empty.
 */
using UnityEngine;
using System.Collections;

public class SelectedCar : MonoBehaviour {
	public GameObject car;
	// Use this for initialization
	void Start () {
		string selectedCar = PlayerPrefsWrapper.GetString("car_body_model");
		if (selectedCar != string.Empty) {
			StartCoroutine(loadCar(selectedCar));
		}
	}

	
	// Update is called once per frame
	void Update () {
	
	}
	
	private string extension;
	
	IEnumerator loadCar(string selected) {
		
		extension = "assetBundle";
		extension = "assetBundle_android";
		
		string streamingAssetsPath = Application.streamingAssetsPath + "/";
		if (! streamingAssetsPath.Contains("://")) 
			streamingAssetsPath =  "file://" + streamingAssetsPath;
		
		string file = streamingAssetsPath + selected + "." + extension;
		
		WWW www = new WWW(file);
		
		while (!www.isDone) {
			yield return www;
			
			if (car != null)
				Destroy(car);
			
			GameObject model = (GameObject)(www.assetBundle.mainAsset);
			car = (GameObject) Instantiate(model, transform.position, transform.rotation);
			
			// Unloading with false frees the bundle but keeps the instantiated car and the assets
			// it already loaded.
			www.assetBundle.Unload(false);
			
			// Each target is found by name and skipped when the object or component is absent.
			GameObject main = GameObject.Find("MAIN");
			if (main)
			{
				// player car
				CarMain mainScript = main.GetComponent<CarMain>();
				
				if (mainScript)
				{
					// The new car takes slot 0 of CarMain.Cars and is then selected.
					mainScript.Cars[0] = car.GetComponent<CarControl>();
					mainScript.SelectCar(car.GetComponent<CarControl>());
				}
				
				// gui input
				RelayGUIInput relay = main.GetComponent<RelayGUIInput>();
				
				if (relay)
				{
					relay.CarObject = car;
				}
			}
			
			GameObject racingSystem = GameObject.Find("racingSystem");
			if (racingSystem)
			{
				RacingSystem system = racingSystem.GetComponent<RacingSystem>();
				
				if (system)
				{
					system.CarObject = car;
				}
			}
			
			//  HUD
			GameObject racingHud = GameObject.Find("racingHUD");
			if (racingHud)
			{
				RacingHUD hud = racingHud.GetComponent<RacingHUD>();
				
				if (hud)
				{
					hud.car = car;
				}
			}
			GameObject miniMapCamera = GameObject.Find("miniMap/Camera");
			//  miniMap camera
			if (miniMapCamera)
			{
				MiniMap miniMap = miniMapCamera.GetComponent<MiniMap>();
				
				if (miniMap)
				{
					miniMap.target = car;
				}
			}
		}
	}
}
