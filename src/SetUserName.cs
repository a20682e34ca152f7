using UnityEngine;

/// <summary>
/// Keeps a UIInputDynamic field in step with a stored string. Refreshing on both Start and OnEnable
/// reloads the value each time the object is shown. An empty profileKey uses the plain pref key;
/// otherwise the profile store is used, with profileKey as the default. Every typed character saves
/// the text through OnSubmit.
/// </summary>
public class SetUsername : MonoBehaviour
{
    public string key;
    public UIInputDynamic input;

    //profile
    public string profileKey = string.Empty;

   
    // Use this for initialization
    void Start()
    {
        RefreshText();   
    }

    void OnEnable()
    {
        RefreshText();
    }

    public void RefreshText()
    {
        input = GetComponent<UIInputDynamic>();

        if (profileKey == string.Empty)
        {
            input.text = PlayerPrefsWrapper.GetString(key, string.Empty);
        }
        else
        {
            input.text = PlayerPrefsWrapper.GetStringFromProfile(profileKey, key, profileKey);
        }
    }

    void OnSubmit()
    {
        if (profileKey == string.Empty)
        {
            PlayerPrefsWrapper.SetString(key, input.text);
        }
        else
        {
            PlayerPrefsWrapper.SetStringToProfile(profileKey, key, input.text);
        }
        if ((Manager.Instance != null) && (Manager.Instance.Release == false))
        {
            Debug.Log("UIButtonSetPlayerPref : key is " + key + " -- val is   " + input.text);
        }
        // Saves at once, so the value is kept even if the game closes before the next save.
        PlayerPrefsWrapper.Save();
    }

    void OnInputChanged(char c)
    {
        OnSubmit();
    }
}
