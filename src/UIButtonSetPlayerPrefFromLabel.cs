using UnityEngine;

/// <summary>
/// On click, stores the label's TextKey, not its displayed text, under key in PlayerPrefsWrapper,
/// and logs it outside release builds.
/// </summary>
public class UIButtonSetPlayerPrefFromLabel : MonoBehaviour {

    public string key;

    public UILabelDynamic label;


	// Use this for initialization
	void Start () {
	}
	
    void OnClick()
    {
        PlayerPrefsWrapper.SetString(key, label.TextKey);
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("UIButtonSetPlayerPref : key is " + key + " -- val is   " + label.TextKey);
    }
	
}
