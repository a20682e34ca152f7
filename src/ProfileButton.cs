/*
 * Shows one profile slot and reacts to presses on it. On enable it finds its child widgets once.
 * When its key is the current profile, it records the current date and time as LastPlayed and
 * activates itself. It then fills the labels: a never-played slot shows a localized Create label,
 * and a played one shows the player's name and last-played text. Pressing hands the button to
 * ProfileGui and calls its OnProfilePressConfirmed(false).
 */
using System;
using UnityEngine;

public class ProfileButton : MonoBehaviour {
    public string key;
    public bool isActive;

    [HideInInspector]
    public UITextureDynamic icon;
    [HideInInspector]
    public UITextureDynamic icon_d;
    [HideInInspector]
    public UILabelDynamic profileLabel;
    [HideInInspector]
    public UILabelDynamic lastPlayedLabel;
    [HideInInspector]
    public UILabelDynamic dateLabel;
	
	public GameObject profileInfo;

    public void OnEnable()
    {
        // Widgets are looked up only while icon is unset, so the children must be named icon,
        // icon_d, label, labelLastPlayed and labeldate.
        if (icon == null)
        {
            icon = transform.FindChild("icon").GetComponent<UITextureDynamic>();
            icon_d = transform.FindChild("icon_d").GetComponent<UITextureDynamic>();
            profileLabel = transform.Find("label").GetComponent<UILabelDynamic>();
            lastPlayedLabel = transform.Find("labelLastPlayed").GetComponent<UILabelDynamic>();
            dateLabel = transform.Find("labeldate").GetComponent<UILabelDynamic>();
        }
        string cp = PlayerPrefsWrapper.GetCurrentProfile();
        if (cp == key)
        {
            DateTime d = System.DateTime.Now;
            // Stored as an escaped \n marker, the date as dd/MM/yyyy, another marker, the time as
            // HH:mm and a final marker.
            PlayerPrefsWrapper.SetString("LastPlayed", "\\n" + d.ToString("dd/MM/yyyy") + "\\n" + d.ToString("HH:mm")+"\\n");
            gameObject.SendMessage("Activate");
        }
        FillInfo(key);
    }
    public void FillInfo(string profile)
    {
        string lp = PlayerPrefsWrapper.GetStringFromProfile(profile, "LastPlayed", string.Empty);
        // An empty LastPlayed marks the slot as never played.
        if (lp == string.Empty)
        {
            profileLabel.language = LanguageCode.N;
            profileLabel.type = UILabelDynamic.Type.Localization;
            profileLabel.TextKey = "Create";
            icon.enabled = false;
            icon_d.enabled = false;
            lastPlayedLabel.gameObject.SetActiveRecursively(false);
            dateLabel.gameObject.SetActiveRecursively(false);
        }
        else
        {
            profileLabel.language = LanguageCode.EN;
            profileLabel.type = UILabelDynamic.Type.None;
			string profileName = PlayerPrefsWrapper.GetStringFromProfile(profile, "playerName", string.Empty);
			// Falls back to the Name entry, and to the profile key itself when that entry is
			// missing too.
			if(profileName == string.Empty)
			{
				profileName = PlayerPrefsWrapper.GetStringFromProfile(profile, "Name", profile);
			}
            profileLabel.TextKey = profileName;
            icon.enabled = false;
            icon_d.enabled = false;
            lastPlayedLabel.language = LanguageCode.EN;
            lastPlayedLabel.gameObject.SetActiveRecursively(true);
            dateLabel.gameObject.SetActiveRecursively(true);
            dateLabel.language = LanguageCode.EN;
            dateLabel.TextKey = lp;
        }
    }
    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            ProfileGui pg = FindObjectOfType(typeof(ProfileGui)) as ProfileGui;
            pg.selectedProfileButton = this;
            pg.OnProfilePressConfirmed(false);
        }
    }
    /// <summary>
    /// Activate and DeActivate are reached by message and only set isActive.
    /// </summary>
    private void Activate()
    {
        isActive = true;
    }
    private void DeActivate()
    {
        isActive = false;
    }
}
