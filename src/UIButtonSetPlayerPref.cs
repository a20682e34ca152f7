using UnityEngine;

/// <summary>
/// Stores val under key in PlayerPrefsWrapper when the button goes down.
/// </summary>
public class UIButtonSetPlayerPref : MonoBehaviour {

    public string key;
    public string val;
    
	// Use this for initialization
	void Start () {
	
	}

    
    void OnPress(bool isPressed)
    {
        // A disabled component ignores presses, and a release never writes.
        if (!enabled) return;

        if (isPressed)
        {
            PlayerPrefsWrapper.SetString(key, val);
            if (Manager.Instance != null && !Manager.Instance.Release)
                Debug.Log("UIButtonSetPlayerPref : key is " + key + " -- val is   " + val);
        }
    }
    
}
