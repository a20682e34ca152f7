/*
 * Activates obj and its children when the key of car, an underscore and obj's name holds 1, and
 * deactivates them otherwise. It rechecks on Awake, OnEnable and Start, and does nothing while car
 * is empty.
 */
using UnityEngine;

public class SetVisualFromPlayerPrefs : MonoBehaviour {
	
	public GameObject obj;
	public string car = "";	
	
	void OnEnable() {
		checkPlayerPrefs();
	}
	
	// Use this for initialization
	void Awake () {		
		checkPlayerPrefs();
	}
		
	void Start () {
		checkPlayerPrefs();
	}	
		
	public void checkPlayerPrefs() {
		if(car.Length == 0) return;
			
		int v = PlayerPrefsWrapper.GetInt(car + "_" +  obj.name, 0);		
		if(v == 1) {
			if(obj!=null) {
				obj.SetActiveRecursively(true);
			}
		} else {
			if(obj!= null) {
				obj.SetActiveRecursively(false);
			}
		}
	}
}
