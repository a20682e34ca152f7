using UnityEngine;

/// <summary>
/// On start, copies the pref stored under key into this object's UILabel. An empty or missing value
/// leaves the label's text unchanged.
/// </summary>
public class SetLabelFromPlayerPref : MonoBehaviour
{
    public string key;

    // Use this for initialization
    void Start()
    {
        UILabel label = gameObject.GetComponent<UILabel>();

        if (label)
        {
            string perfString = PlayerPrefsWrapper.GetString(key, string.Empty);
            if(perfString != string.Empty)
            {
                label.text = perfString;
            }
        }

    }
}
