/*
 * Prepares the main menu on start. It seeds default prefs for money, car body and control type,
 * restores normal time scale, switches to the saved language and tells every UILocalize2 object to
 * refresh, then activates the single-player radio button.
 */
using UnityEngine;

public class telvabex_mainMenu_init : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
    {
        // The default of -1 stands for no saved value, so only a missing or negative balance is
        // reset to 10000.
        if (PlayerPrefsWrapper.GetInt("Money", -1) < 0)
            PlayerPrefsWrapper.SetInt("Money", 10000);

        // A time scale set elsewhere, such as 0 for pause, persists across scene loads, so it is
        // restored here.
        Time.timeScale = 1.0f;

        string lang = PlayerPrefsWrapper.GetString("CurrentLanguage", "English");

        LanguageCode code = Language.NameToCode(lang);

    
            Language.SwitchLanguage(code);


        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("telvabex_mainMenu_init : you select language " + lang);

        object[] objs = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];

        foreach (GameObject obj in objs)
        {
            if (obj.GetComponent<UILocalize2>())
            {
                obj.SendMessage("OnLocalize");
            }
        }

        string car_body_model = PlayerPrefsWrapper.GetString("car_body_model");
        if (car_body_model == string.Empty)
        {
            car_body_model = "LandCruiser";
            PlayerPrefsWrapper.SetString("car_body_model", car_body_model);
        }

        // The selected car, including the LandCruiser default, is always marked unlocked.
        string car_body_key = car_body_model + "_locked_status";

        PlayerPrefsWrapper.SetString(car_body_key, "false");

        string controlType = null;

        controlType = "Joystick";

        string defaultControl = PlayerPrefsWrapper.GetString("ControlType");
        if (defaultControl == string.Empty)
        {
            PlayerPrefsWrapper.SetString("ControlType", controlType);
        }

        GameObject.Find("Button(single)").GetComponent<UIRadioButton>().Activate();
	}
}
