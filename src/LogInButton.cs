/*
 * Login button: on press it clears the error label, registers this object as the ProfileManager's
 * forward target and passes the name and password label keys to DoLogIn. OnError sends DeActivate
 * to this object and shows the message in red through GuiManager.
 */
using UnityEngine;



public class LogInButton : MonoBehaviour {

    public UILabelDynamic name;
    public UILabelDynamic password;

    public UILabelDynamic error;

    void Awake ()
    {
        error.enabled = false;

    }

	void Start () {
	
	}

    void OnPress(bool isPressed)
    {
        if (isPressed)
        {
			ProfileManager am = (ProfileManager)FindObjectOfType(typeof(ProfileManager));
			if(am)
			{
				error.enabled = false;
                error.TextKey = string.Empty;
				am.forwardTo = gameObject;
				am.DoLogIn(name.TextKey, password.TextKey);
			}
        }
    }

    void OnError(string e)
    {
		gameObject.SendMessage("DeActivate");
		GuiManager guiManager = (GuiManager)FindObjectOfType(typeof(GuiManager));
     	if(guiManager)
     		guiManager.ShowMessage("error in login \n"+e , 9f, Color.red);	
    }
}
