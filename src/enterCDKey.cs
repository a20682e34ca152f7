/*
 * Compares an entered key with a fixed value, saving it and loading scene 1 on a match; a saved
 * key is checked at startup, so a matching one skips the prompt.
 */
using UnityEngine;

public class enterCDKey : MonoBehaviour {
	
	bool userHasHitReturn;
	string cdkeyvalue=string.Empty;
	string checkvalue=string.Empty;
	public UILabel cdkeylabel;
	public UILabel wrongAnswer;
	string keyValue="502568382217";
	
	bool checkCDKeyValue(bool saveit)
	{
		bool correct = false;
		if(cdkeyvalue == keyValue)
		{
			correct = true;
		}
		if(correct){
			if(saveit){
				PlayerPrefs.SetString("CDKey",cdkeyvalue);
			}
			Application.LoadLevel(1);
		}
		
		return correct;
	}
	
	void Awake(){
		string lang = Language.CodeToName(LanguageCode.AR);
		string defaultLang = "none";
		
		// Language is written only when none has been stored yet.
		if(PlayerPrefsWrapper.GetString("CurrentLanguage",defaultLang) == defaultLang)
			PlayerPrefsWrapper.SetString("CurrentLanguage",lang);
		
		start();
	}
	
	void start () {
		wrongAnswer.gameObject.GetComponent<UILabelDynamic>().enabled = false;
		wrongAnswer.enabled = false;
		cdkeyvalue = PlayerPrefs.GetString("CDKey");
		checkCDKeyValue(false);
		cdkeyvalue = string.Empty;
	}
	
	void OnClick()
	{	
		cdkeyvalue = cdkeylabel.text;
		// A failed attempt is kept in checkvalue, so it equals cdkeyvalue below and the
		// wrong-answer animation plays.
		if(!checkCDKeyValue(true))
		{
			checkvalue = cdkeyvalue;
		}
		
		if(checkvalue != string.Empty)
		{
			if(checkvalue == cdkeyvalue)
			{
				wrongAnswer.animation.Play();
			}
			else{
				checkvalue = string.Empty;
			}
		}
	
	}
}
