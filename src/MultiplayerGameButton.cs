/*
 * Opens the multiplayer hosts menu on press, first making the current profile log in if it is not
 * logged in yet. For a logged-out profile, it builds a chain of command objects under a shared
 * commands root and starts it. The chain runs a profile sync, then the login screen if the sync
 * succeeds, then another sync, then loads the menu; if the first sync fails, DeActivate is sent to
 * this button. Nothing happens when the scene has no ProfileManager.
 */
using UnityEngine;

public class MultiplayerGameButton : MonoBehaviour
{
	private string game_menu = "multiplayer_hosts2";
	
	void Start()
	{
		
	}
	
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
			if(pm)
			{
				int currentIndex = PlayerPrefsWrapper.GetCurrentProfileIndex();
				if(PRMGR.Instance.IsProfileLogged(currentIndex))
				{
					LoadMenuCommand.Load(game_menu);
				}
				else
				{
					// Reuses an existing commands root or creates one, so command objects from
					// every press collect in one place.
					CommandsRoot r = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
					if(r == null)
						r = new GameObject(){name = "commandsRoot"}.AddComponent<CommandsRoot>();
					
					// The chain is built back to front so each command can hold a reference to the
					// one that runs after it; each command lives on its own GameObject.
					GameObject ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					LoadMenuCommand loadmenu = ct.AddComponent<LoadMenuCommand>();
					loadmenu.menuScene = game_menu;
					
					ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					SendMessageCommand reject = ct.AddComponent<SendMessageCommand>();
					// Targets this button through its object name rather than by reference.
					reject.ObjectName = gameObject.name;
					reject.Function = "DeActivate";
					
					ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					ShowMessageCommand message = ct.AddComponent<ShowMessageCommand>();
					message.message = "login succeed you\ncan play multiplayer now";
					message.color = Color.green;
					message.time = 4;
					
					ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					SyncProfileCommand syncprofile = ct.AddComponent<SyncProfileCommand>();
					syncprofile.profileIndex = currentIndex;
					syncprofile.clear = true;
					syncprofile.onSucceed = loadmenu;
					
					ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					ShowLoginCommand show = ct.AddComponent<ShowLoginCommand>();
					show.profileIndex = currentIndex;
					show.clear = true;
					show.onLoginSucceed = syncprofile;
					
					ct = new GameObject();
					ct.name = "commandClone";
					ct.transform.parent = r.transform;
					SyncProfileCommand resync = ct.AddComponent<SyncProfileCommand>();
					resync.profileIndex = currentIndex;
					resync.clear = true;
					resync.onSucceed = show;
					resync.onFailed = reject;
					
					// Only the first sync is started directly; the other commands run through the
					// onSucceed, onLoginSucceed and onFailed links.
					resync.Do();
				}
			}
		}
	}
	
	private void OnLogInSucceed(string name)
	{
	}
}
