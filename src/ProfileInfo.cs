/*
 * Fills the profile detail panel for ProfileGui's selectedProfileButton. It applies that profile's
 * config, shows its Money and Star values, points profileName at its key, tells ProfileManager
 * which slot is being viewed and shows the login state. OnActivateCommand clears the level
 * Command's progress when the panel is deactivated.
 */
using System;
using UnityEngine;

public class ProfileInfo : MonoBehaviour
{
    public UILabelDynamic moneyLabel;
    public UILabelDynamic xpLabel;

    public UILabelDynamic loginState;
    public GameObject input;
	public SetUsername profileName;
    // Use this for initialization
    void OnEnable()
    {
        
    }
    void Start()
    {

    }
    public void FillInfo()
    {
        ProfileGui profile = FindObjectOfType(typeof(ProfileGui)) as ProfileGui;
        if (profile)
        {
            ConfigManager.DoConfig(profile.selectedProfileButton.key);
            moneyLabel.TextKey = PlayerPrefsWrapper.GetIntFromProfile(profile.selectedProfileButton.key,"Money",0).ToString();
            // xpLabel is given the "Star" value, not an XP value.
            xpLabel.TextKey = PlayerPrefsWrapper.GetIntFromProfile(profile.selectedProfileButton.key, "Star", 0).ToString();
	        profileName.profileKey = profile.selectedProfileButton.key;
	        profileName.RefreshText();

	        ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;

	        int index = PlayerPrefsWrapper.GetProfileIndex(profileName.profileKey);
	        // The ProfileViewIndex setter ignores values outside 0..2, so an unknown key leaves
	        // the previously viewed slot in place.
	        pm.ProfileViewIndex = index;

	        if (PRMGR.Instance.IsProfileLogged(index))
	        {
	            loginState.color = Color.green;
                loginState.TextKey = "logged";
	            // The login input is hidden once the slot is logged in and shown otherwise.
	            input.SetActiveRecursively(false);
	        }
	        else
	        {
                loginState.color = Color.red;
                loginState.TextKey = "not\nlogged";
                input.SetActiveRecursively(true);
	            
	        }

        }
    }

    void OnActivateCommand(bool activate)
    {
        if (!activate)
        {
            Manager m = (FindObjectOfType(typeof (Manager)) as Manager);
            if (m)
            {
                Command c = m.GetCommandLoaded(Application.loadedLevelName);
                c.progress = String.Empty;
            }

        }
    }
}
