/*
 * Runs the profile selection screen and remembers which profile's details are open. Start gathers
 * every active ProfileButton, hides messageGui's children and calls applyState, which reopens the
 * detail view when the current level's loaded Command has progress "viewprofile N".
 * OnProfilePressConfirmed swaps ProfileGui for ProfileInfo through an ActivateCommand and writes
 * that progress, and OnActivateCommand clears it when this screen is activated again. Delete and
 * Load act on selectedProfileButton, then pop and undo the Manager's last Command and refresh
 * every button.
 */
using System;
using UnityEngine;

public class ProfileGui : MonoBehaviour
{
	public GameObject messageGui;
    public ProfileButton selectedProfileButton;
	/// <summary>
	/// The order here defines the N stored in "viewprofile N": it is a position in this array, not
	/// a profile key.
	/// </summary>
	private ProfileButton[] profiles;
	// Use this for initialization
	void Start ()
	{        
        profiles = FindObjectsOfType(typeof(ProfileButton)) as ProfileButton[];

	    // disable overIndicators
		foreach(Transform child in messageGui.transform)
		{
		    // Only the children are deactivated, together with their descendants; messageGui
		    // itself keeps its active state.
		    child.gameObject.SetActiveRecursively(false);
		}
        
        // Must come after the FindObjectsOfType call, because applyState indexes profiles.
        applyState();
		
	}

    /// <summary>
    /// Compares by reference and returns -1 when button is null or is not among the buttons found
    /// in Start.
    /// </summary>
    int getProfileIndex(ProfileButton button)
    {
        for (int i = 0; i < profiles.Length; i++)
        {
            if (profiles[i] == button)
            {
                return i;
            }
        }  

        return -1;
    }
    void applyState()
    {
        Manager m = FindObjectOfType(typeof (Manager)) as Manager;
        if (m)
        {
            Command c = m.GetCommandLoaded(Application.loadedLevelName);
            if (c.progress.Contains("viewprofile"))
            {
                // Example: progress "viewprofile 2" splits on the space into "viewprofile" and
                // "2", so profiles[2] becomes the selected button.
                int i = int.Parse(c.progress.Split(' ')[1]);
                selectedProfileButton = profiles[i];
                // Reopens the detail view for that profile without adding an undo entry.
                OnProfilePressConfirmed(true);
            }
        }
    }

    void _delete()
    {
        FlurryAndroid.logEvent("Profile-Delete");
        AppEngineUtility.logEvent("Profile-Delete");
        foreach (ProfileButton profile in profiles)
        {
            if (profile == selectedProfileButton)
            {
                // The prefs are wiped first, so the fallback checks below read an empty LastPlayed
                // for this profile and never reselect it.
                PlayerPrefsWrapper.DeleteAll(profile.key);

                // if selected profile is current profile , change it
                bool wasCurrent = PlayerPrefsWrapper.GetCurrentProfile() == profile.key;
                if (wasCurrent)
                {
                    PlayerPrefsWrapper.DeleteKeyFromProfile("Common","CurrentProfile");
                }

                PlayerPrefsWrapper.Save();

                // load other profile if there is

                if (wasCurrent)
                {
                    // The fallback picks the first of Profile1, Profile2 and Profile3 whose
                    // LastPlayed is non-empty, which is the value _load writes on first use; if
                    // none has one, no profile is selected here.
                    if (PlayerPrefsWrapper.GetStringFromProfile("Profile1", "LastPlayed", String.Empty) != String.Empty)
                        PlayerPrefsWrapper.SelectProfile("Profile1");
                    else if (PlayerPrefsWrapper.GetStringFromProfile("Profile2", "LastPlayed", String.Empty) != String.Empty)
                        PlayerPrefsWrapper.SelectProfile("Profile2");
                    else if (PlayerPrefsWrapper.GetStringFromProfile("Profile3", "LastPlayed", String.Empty) != String.Empty)
                        PlayerPrefsWrapper.SelectProfile("Profile3");
                }

                // Runs whether or not a fallback was found, using whatever GetCurrentProfile
                // returns at this point.
                ConfigManager.DoConfig(PlayerPrefsWrapper.GetCurrentProfile());

                // The PRMGR slot index is looked up from the key after that key's prefs have been
                // deleted.
                int profileIndex = PlayerPrefsWrapper.GetProfileIndex(profile.key);
                PRMGR.Instance.DeleteProfile(profileIndex);

            }

        }

        Manager m = (FindObjectOfType(typeof (Manager)) as Manager);
        if (m)
        {
            // This is the same pop-and-undo that ends _load; when no Manager is found, the step is
            // skipped.
            Command c = m.PopLastCommand();
            c.UnDo();
        }

        foreach (ProfileButton p in profiles)
        {
            p.OnEnable();
        }
        // FillInfo calls each button's OnEnable again and also refreshes every dynamic label.
        this.FillInfo();
    }

    void Delete()
    {
        _delete();
    }

    void ShowDeleteMessage()
    {
        GuiManager gm = FindObjectOfType(typeof (GuiManager)) as GuiManager;
        // Passes this object and "Delete", the name of the wrapper above that leads into _delete.
        gm.ShowOk_Cancel(this.gameObject,"Are you sure you want to delete profile?","Delete");
    }

    void _load()
    {
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("ProfileGui _load started");

        foreach (ProfileButton profile in profiles)
        {
            if (profile == selectedProfileButton)
            {
                // Any signed-in social session is ended before the switch, so it does not stay
                // attached when another profile is selected.
                if (TwitterAndroid.isLoggedIn())
                {
                    TwitterAndroid.logout();
                    TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
                }
                if (FacebookAndroid.isSessionValid())
                {
                    FacebookAndroid.logout();
                }
                PlayerPrefsWrapper.SelectProfile(profile.key);

                string LastPlayed = PlayerPrefsWrapper.GetStringFromProfile(profile.key, "LastPlayed", String.Empty);

                if (LastPlayed == String.Empty)
                {
                    // no one played before
                    FlurryAndroid.logEvent("Profile-Create");
                    AppEngineUtility.logEvent("Profile-Create");
                    DateTime now = DateTime.Now;
                    // The escaped "\\n" stores a backslash followed by n, not a line break, around
                    // the dd/MM/yyyy date and the HH:mm time. Any non-empty LastPlayed later marks
                    // the profile as used for _delete's fallback.
                    String currentTime = "\\n"+now.ToString("dd/MM/yyyy")+"\\n"+now.ToString("HH:mm")+"\\n";
                    PlayerPrefsWrapper.SetStringToProfile(profile.key, "LastPlayed", currentTime);
                    PlayerPrefsWrapper.Save();
                }
                else
                {
                    FlurryAndroid.logEvent("Profile-Select");
                    AppEngineUtility.logEvent("Profile-Select");
                }

            }

        }

        Manager m = (FindObjectOfType(typeof (Manager)) as Manager);
        if (m)
        {
            Command c = m.PopLastCommand();
            c.UnDo();
        }

        // The selected button receives Activate by SendMessage; this step is skipped when nothing
        // is selected.
        if (selectedProfileButton)
            selectedProfileButton.SendMessage("Activate");

        foreach (ProfileButton p in profiles)
        {
            p.OnEnable();
        }
        this.FillInfo();

        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("ProfileGui _load finished");
    }
    void Load()
    {
        // Runs _load 0.2 seconds later. Invoke finds the method by name, so renaming _load breaks
        // this call.
        Invoke("_load",0.2f);
    }

    void Import()
    {
        
    }

    
	/// <summary>
	/// Builds a one-off ActivateCommand under commandsRoot, creating that root if it is missing.
	/// The command turns ProfileInfo on and ProfileGui off recursively. The method then fills the
	/// info panel and stores "viewprofile N" in the level's loaded Command.
	/// </summary>
	public void OnProfilePressConfirmed(bool ghostDo)
	{   // build messageCommand
		
	    CommandsRoot cRoot = FindObjectOfType(typeof (CommandsRoot)) as CommandsRoot;
	    if(cRoot == null)
	    {
	        GameObject cr = new GameObject();
            cr.name = "commandsRoot";
            cRoot = cr.AddComponent<CommandsRoot>();
	    }
        GameObject c = new GameObject();
		c.name = "commandClone";
        c.transform.parent = cRoot.transform;
		ActivateCommand ac = c.AddComponent<ActivateCommand>() ;
		ac.activateList = new System.Collections.Generic.List<ActivateCommand.Activate>() ;
		ActivateCommand.Activate a = new ActivateCommand.Activate() ;
		a.activate = true;
		a.objectName = "ProfileInfo";
		a.recursively = true;
		ac.activateList.Add(a);

		ActivateCommand.Activate b = new ActivateCommand.Activate() ;
		b.activate = false;
		b.objectName = "ProfileGui";
		b.recursively = true;
		ac.activateList.Add(b);
		// When the user presses a profile, ghostDo is false and the command goes on the undo
		// stack; when applyState replays it, the command does not.
		ac.addToStack = !ghostDo;
		ac.Do();
        messageGui.GetComponent<ProfileInfo>().FillInfo();

	    int pIndex =  getProfileIndex(selectedProfileButton);

        Manager m = (FindObjectOfType(typeof(Manager)) as Manager);
        Command cmd  = m.GetCommandLoaded(Application.loadedLevelName);
        // Example: a selected button at index 1 stores "viewprofile 1", which applyState parses on
        // the next Start.
        cmd.progress =  "viewprofile " + pIndex;
	}
	
	public void FillInfo()
	{
	    foreach (ProfileButton profile in profiles)
	    {
	        profile.OnEnable();
	    }
	    UILabelDynamic.Refresh();
	}

    void OnActivateCommand(bool activate)
    {
        // Clearing progress when this screen becomes active means applyState will not reopen the
        // detail panel after the user has come back here.
        if (activate)
        {
            Manager m = (FindObjectOfType(typeof (Manager)) as Manager);
            if (m)
            {
                Command c  = m.GetCommandLoaded(Application.loadedLevelName);
                c.progress = String.Empty;
            }

        }
    }
}
