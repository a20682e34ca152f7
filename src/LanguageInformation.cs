/*
 * When this item is selected, it switches the active language, saves the language name under
 * CurrentLanguage and sends OnLocalize to every scene object carrying one of three localizing
 * components.
 */
using UnityEngine;

public class LanguageInformation : MonoBehaviour
{
	public LanguageCode language;

	void Start()
	{
	}
	
	void OnSelectItem()
	{
		Language.SwitchLanguage(language);

		string lang = Language.CodeToName(language);
		PlayerPrefsWrapper.SetString("CurrentLanguage", lang);

		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("you select language " + lang);
		}

		GameObject[] obj = (GameObject[])FindObjectsOfType(typeof(GameObject));
		// The else-if chain sends at most one message per object.
		foreach (GameObject go in obj)
		{
			if (go.GetComponent<UILocalize2>())
			{
				go.SendMessage("OnLocalize");
			}
			else if (go.GetComponent<UILabelDynamic>())
			{
				go.SendMessage("OnLocalize");
			}
			else if (go.GetComponent<LocalizeTexture>())
			{
				go.SendMessage("OnLocalize");
			}
		}
	}
}
