/*
 * Seeds player preferences with defaults. The static constructor fills them once and subscribes to
 * the profile-created event, which fills them again and skips the once-only flag. Each default is
 * written only when no value is stored, so existing choices are kept.
 */
using UnityEngine;

public static class DataInit{

    static bool inited = false;

    static DataInit(){
        //recognize we have new prefs...
        ProfilePrefs.ProfileCreated += SetDefaultPrefsForce;
        SetDefaultPrefs();
    }

    /// <summary>
    /// Reads the key with defValue as the fallback and writes the result back, so a stored value
    /// survives and a missing key gets defValue.
    /// </summary>
    private static void setIDef(string keyName, int defValue) {
        defValue = PlayerPrefsWrapper.GetInt(keyName,defValue);
        PlayerPrefsWrapper.SetInt(keyName,defValue);
    }

    private static void setSDef(string keyName, string defValue) {
        defValue = PlayerPrefsWrapper.GetString(keyName,defValue);
        PlayerPrefsWrapper.SetString(keyName,defValue);
    }

    public static void SetDefaultPrefsForce() {
        string arabic = Language.CodeToName(LanguageCode.AR);
        // Language is set, switched and the labels refreshed only when no language key exists yet;
        // this check uses Unity's PlayerPrefs directly.
        if (!PlayerPrefs.HasKey("CurrentLanguage")) {
            PlayerPrefs.SetString("CurrentLanguage", arabic);
            Language.SwitchLanguage(LanguageCode.AR);
            UILabelDynamic.Refresh();
        }

        setSDef("ControlType","Joystick");

        setIDef("femaleUpperPart",2);
        setIDef("maleUpperPart",3);

        setIDef("femaleDownPart",2);
        setIDef("maleDownPart",1);
    }

    public static void SetDefaultPrefs() {
        if (inited)
        {
            return;
        }
        inited = true;
        SetDefaultPrefsForce();
    }
}
