/*
 * Runs the same login-then-open flow as MultiplayerGameButton, but on click instead of on press.
 */
using UnityEngine;

public class MultiplayerGameButton2 : MonoBehaviour
{
	private string game_menu = "multiplayer_hosts2";
	
	void Start()
	{
		
	}
	
	void OnClick()
	{
		ProfileManager pm = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		if(pm)
		{
			int currentIndex = PlayerPrefsWrapper.GetCurrentProfileIndex();
			// A logged-in profile goes straight to the hosts menu, and no commands are created.
			if(PRMGR.Instance.IsProfileLogged(currentIndex))
			{
				LoadMenuCommand.Load(game_menu);
			}
			else
			{
				CommandsRoot r = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
				if(r == null)
					r = new GameObject(){name = "commandsRoot"}.AddComponent<CommandsRoot>();
				
				// Commands are created back to front so that each one can point at the next: sync,
				// then login, then sync again, then load the menu.
				GameObject ct = new GameObject();
				ct.name = "commandClone";
				ct.transform.parent = r.transform;
				LoadMenuCommand loadmenu = ct.AddComponent<LoadMenuCommand>();
				loadmenu.menuScene = game_menu;
				
				ct = new GameObject();
				ct.name = "commandClone";
				ct.transform.parent = r.transform;
				SendMessageCommand reject = ct.AddComponent<SendMessageCommand>();
				// On failure of the first sync, this button is told to DeActivate by its object
				// name.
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
				// This first sync is the entry point; it moves on to the login screen on success
				// and to the reject command on failure.
				SyncProfileCommand resync = ct.AddComponent<SyncProfileCommand>();
				resync.profileIndex = currentIndex;
				resync.clear = true;
				resync.onSucceed = show;
				resync.onFailed = reject;
				
				// Starting only this command sets the whole chain going.
				resync.Do();
			}
		}
		
	}
	
	private void OnLogInSucceed(string name)
	{
	}
}
