/*
 * On start, saves 1 under carName, an underscore and each listed object's name;
 * SetVisualFromPlayerPrefs reads the same key.
 */
using UnityEngine;

public class SetDefaultVisuals : MonoBehaviour {
	
	public GameObject[] allObjects;
	public string carName;	
	
	// Use this for initialization
	void Start () {		
		for(int i = 0; i < allObjects.Length; i++)
		{
			GameObject obj = allObjects[i];
			string newKey = carName + "_" + obj.name;
            if (Manager.Instance != null && Manager.Instance.Release == false)
            {
                Debug.Log("visual key: " + newKey);
            }
            PlayerPrefsWrapper.SetInt(newKey, 1);
		}		
	}
}
