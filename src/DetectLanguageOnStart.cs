/*
 * On start, reads the saved language name (English when none is stored), switches the Language
 * system to that language's code, and logs the choice outside release builds.
 */
using UnityEngine;

public class DetectLanguageOnStart : MonoBehaviour {

    public string lan;


	// Use this for initialization
	void Start () {

        lan = PlayerPrefsWrapper.GetString("CurrentLanguage", "English");
        Language.SwitchLanguage(Language.NameToCode(lan));

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("telvabex_mainMenu_init : you select language " + lan);
	}
}
