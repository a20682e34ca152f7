/*
 * Keeps a UILabel's text and a PlayerPrefsWrapper string in step: the stored value, or
 * defaultValue, is loaded into the label on Start and on each enable, and any later change to the
 * label is written back.
 */
using UnityEngine;


public class LabelPlayerPref : MonoBehaviour {

    public string key;
    public string defaultValue;

    UILabel label;
    string oldText;

	// Use this for initialization
	void Start () {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }

        label.text = PlayerPrefsWrapper.GetString(key, defaultValue);
        oldText = label.text;
	}

    void OnEnable()
    {
        if (label == null)
        {
            label = GetComponent<UILabel>();
        }

        label.text = PlayerPrefsWrapper.GetString(key, defaultValue);
        oldText = label.text;
    }

	/// <summary>
	/// Compares against the last text seen, so the preference is written only when the label
	/// actually changes, not every frame.
	/// </summary>
	void Update () {
        if (label.text != oldText)
        {
            PlayerPrefsWrapper.SetString(key, label.text);
            oldText = label.text;
        }
	}
}
