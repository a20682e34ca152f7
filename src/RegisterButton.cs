/*
 * On press-down, clears the error label, makes this object ProfileManager's forwardTo and calls
 * DoRegister with the texts of the name, password and email labels. Failures come back as OnError
 * via SendMessage.
 */
using System;
using UnityEngine;

public class RegisterButton : MonoBehaviour
{
	public UILabelDynamic name;
	public UILabelDynamic password;
	public UILabelDynamic email;
    public UILabelDynamic error;

	// Use this for initialization
    void Awake()
    {
        error.enabled = false;
        error.TextKey = string.Empty;
    }
	void Start ()
	{
		
	}
	
    void OnPress(bool isPressed)
    {
        // Only the press-down event starts a request; the release is ignored.
        if(isPressed)
        {
            
            
            ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
            if (pm)
            {
                error.enabled = false;
                error.TextKey = String.Empty;
                pm.forwardTo = this.gameObject;
                pm.DoRegister(name.TextKey, password.TextKey, email.TextKey);
            }
        }
    }


    void OnError(string e)
    {
        // This object receives DeActivate before the error message is shown.
        gameObject.SendMessage("DeActivate");
        GuiManager gm = FindObjectOfType(typeof(GuiManager)) as GuiManager;
        if (gm)
        {
            gm.ShowMessage("error in register \n" + e,9,Color.red);
        }

    }
}
