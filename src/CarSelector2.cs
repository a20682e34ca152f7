/*
 * Shows one car prefab at a time as an inert display model and stores the choice under the
 * "car_body_model" preference. Start restores the stored name and falls back to the first prefab
 * when the name is empty or matches none. Change moves to the next prefab in array order. Both
 * rebuild the same way: destroy the old car, instantiate the chosen prefab at this object's pose,
 * disable its scripts and hide its fire and Racer children. current_body_model must be set before
 * the lookup helpers run, because they compare against it.
 */
using UnityEngine;
using System.Text;

public class CarSelector2 : MonoBehaviour {
	
	public GameObject[] carPrefabs;
	
	private string current_body_model;
	
	public GameObject car;
	
	/// <summary>
	/// Time of the last accepted Change, used for its one-second throttle.
	/// </summary>
	private float lastSwitchTime;

	// Use this for initialization
	void Start () {
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model");
		
		if (current_body_model == string.Empty) {
			PlayerPrefsWrapper.SetString("car_body_model", carPrefabs[0].name);
			current_body_model = carPrefabs[0].name;
		}
		else {
		}
		
		Destroy(car);
		
		GameObject body = getBodyModel(current_body_model);
		// A stored name that matches no prefab falls back to the first prefab and overwrites the
		// preference.
		if (body == null)
		{
			PlayerPrefsWrapper.SetString("car_body_model", carPrefabs[0].name);
			current_body_model = carPrefabs[0].name;
			body = getBodyModel(current_body_model);
		}
		
		car = (GameObject) Instantiate(body, transform.position, transform.rotation);
		
		GameObject cars = GameObject.Find("cars");
		if (cars != null) 
		{
			car.transform.parent = cars.transform;
			
			UIPanel p = car.GetComponent<UIPanel>();
			
			if (p)
				Destroy(p);
		}
		
		Transform cone = car.transform.FindChild("cone");
		if (cone != null) 
		{
			cone.gameObject.layer = LayerMask.NameToLayer("miniMap");
		}
		
		
		PlayerPrefsWrapper.SetString("car_body_model", current_body_model);
		
		MonoBehaviour[] scripts = car.GetComponents<MonoBehaviour>();
			
		// Disabling every script leaves a non-driving display model. The ForwardOnMouseDown is
		// added after this loop, so it stays enabled.
		foreach (MonoBehaviour script in scripts) {
			script.enabled = false;
		}
		
		ForwardOnMouseDown myForward = car.AddComponent<ForwardOnMouseDown>();
		myForward.to = new GameObject[1];
		// Clicks on the displayed car are pointed at this selector's own object.
		myForward.to [0] = gameObject;
		
		//remove fires
		foreach (Transform tran in car.transform) {
			if (tran.gameObject.name == "fire"
				|| tran.gameObject.name == "Racer")
			{
				tran.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	
	
	// Update is called once per frame
	void Update () {
		
	}
	
	private void Change()
	{
		//prevent car change multi times
		if (Time.time - lastSwitchTime < 1)
		{
			print(" not now ");
			return;
		}
		
		lastSwitchTime = Time.time;
		
		current_body_model = getBodyModelNextTo(current_body_model);
		
		Destroy(car);
		
		GameObject body = getBodyModel(current_body_model);
		
		car = (GameObject)Instantiate(body, transform.position, transform.rotation);
		
		GameObject cars = GameObject.Find("cars");
		if (cars != null)
		{
			car.transform.parent = cars.transform;
			
			UIPanel p = car.GetComponent<UIPanel>();
			
			if (p)
				Destroy(p);
		}
		
		//change layer
		Transform cone = car.transform.FindChild("cone");
		if (cone != null) 
		{
			cone.gameObject.layer = LayerMask.NameToLayer("miniMap");
		}
		
		PlayerPrefsWrapper.SetString("car_body_model", current_body_model);
		
		
		MonoBehaviour[] scripts = car.GetComponents<MonoBehaviour>();
			
		foreach (MonoBehaviour script in scripts)
			script.enabled = false;
		
		ForwardOnMouseDown myForward = car.AddComponent<ForwardOnMouseDown>();
		myForward.to = new GameObject[1];
		myForward.to[0] = gameObject;
		
		//remove fires
		foreach (Transform tran in car.transform) {
			if (tran.gameObject.name == "fire"
				|| tran.gameObject.name == "Racer")
			{
				tran.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	private GameObject getBodyModel(string name) {
		for (int i = 0; i < carPrefabs.Length; i++) {
			// Compares with current_body_model, so callers set that field first; returns null when
			// no prefab has that name.
			if (carPrefabs[i].name == current_body_model) {
				return carPrefabs[i];
			}
		}
		
		return null;
	}
	
	private string getBodyModelNextTo(string name) {
		int body_model_index = 0;
		
		for (int i = 0; i < carPrefabs.Length; i++) {
			if (carPrefabs[i].name == current_body_model) {
				// With prefabs A, B and C, B gives C. C, being last, gives A, and so does any name
				// that is not found, since the index stays 0.
				if (i < carPrefabs.Length - 1) {
					body_model_index = i+1;
				}
				
				break;
			}
		}
		
		return carPrefabs[body_model_index].name;
	}		
	
	private void OnGameObjectMouseDown(){
	}
	
	
	public void SelectKnightRiderCar(string carName)
	{
		// Only the preference is written; the car on display stays as it is.
		PlayerPrefsWrapper.SetString("car_body_model", carName);
	}
}
