/*
 * A clickable popup that polls the server's "shout" endpoint every 15 seconds and slides out to
 * show the returned message, or back when there is none or it must be hidden. The two coroutines
 * started in Start share forceHide and the TweenPosition: IsNeedForceHide checks every second and
 * moves the tween target, while PingProc chooses the direction from each reply. A click pauses the
 * game and asks the player about multiplayer; GoToMP then either loads the menu or builds a chain
 * of login and sync commands.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class ShoutPopup : MonoBehaviour {

	public class ShoutReply{
		public bool succeed;
		public string message;
	}

	public UILabelDynamic label;
	TweenPosition tweenPosition;
	bool forceHide = false;
	bool hasOnline = false;
	string game_menu = "multiplayer_hosts2";

	void Start () {
		tweenPosition = GetComponent<TweenPosition> ();
		// PingProc runs only when both the label and the tween exist; the hide check starts
		// regardless.
		if(label!=null && tweenPosition!=null)
			StartCoroutine (PingProc());

		StartCoroutine(IsNeedForceHide());

		// Every child starts inactive; ShowArrow switches them all back on.
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			t.gameObject.SetActive(false);
		}
	}



	IEnumerator IsNeedForceHide () {
		while (true) {
			forceHide = false;			
			if(GameObject.Find("HideShout")!=null){
				forceHide = true;
			}
			if(NetworkLobby.IsMultiplayer()){
				forceHide = true;
			}
			
			// A forced hide pushes the tween target to x = -20 and plays forward toward it.
			if(forceHide){
				tweenPosition.to = new Vector3(-20,0,0);
				tweenPosition.Play(true);
			}
			else if(tweenPosition.to.x<-10){
				tweenPosition.to = new Vector3(0,0,0);
				tweenPosition.Play(true);
			}
			yield return new WaitForSeconds(1);
		}
	}

	void ShowArrow() {
		for (int i = 0; i < transform.childCount; ++i) {
			Transform t = transform.GetChild(i);
			t.gameObject.SetActive(true);
		}
	}

	IEnumerator PingProc () {
		while(true){
			string ServerUrl = PlayerPrefsWrapper.GetString ("ServerUrl");
			WWW www = new WWW (ServerUrl + "/" + "shout");
			yield return www;

			// Reset on every poll, so it stays true only while the latest reply holds another
			// player's message; OnClick uses it to pick between the "Play_Multiplayer" and
			// "Go_Multiplayer" texts.
			hasOnline = false;

			if(www.error==null){
				try {
					ShoutReply reply = JsonMapper.ToObject<ShoutReply>(www.text);
					if(reply.succeed && !forceHide){
						label.TextKey = reply.message;

						// A message equal to the stored player name plays forward like a failure
						// and leaves hasOnline false; only another name plays in reverse.
						if(PlayerPrefsWrapper.GetString("playerName")!=reply.message){
							tweenPosition.Play (false);
							hasOnline = true;
						}
						else{
							tweenPosition.Play (true);
						}
					}
					else{
						tweenPosition.Play (true);
					}
				}
				catch (JsonException e) {
					e.ToString();
					tweenPosition.Play (true);
				}
			}
			else{
				tweenPosition.Play (true);
			}

			yield return new WaitForSeconds(15);
		}
	}

	/// <summary>
	/// Does nothing beyond restoring the time scale when no ProfileManager is in the scene. For a
	/// logged-in profile it loads the menu at once.
	/// </summary>
	void GoToMP () {
		Time.timeScale = 1;
		ProfileManager profile_manager = FindObjectOfType(typeof(ProfileManager)) as ProfileManager;
		if(profile_manager){
			int currentProfileIndex = PlayerPrefsWrapper.GetCurrentProfileIndex ();
			if(PRMGR.Instance.IsProfileLogged(currentProfileIndex)){
				LoadMenuCommand.Load(game_menu);
			}
			else{
				
				CommandsRoot commandsRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
				// A command root is created when the scene has none, so the command objects always
				// have a parent.
				if(commandsRoot==null)
					commandsRoot = new GameObject(){name = "commandsRoot"}.AddComponent<CommandsRoot>();
				
				GameObject commandClone;
				LoadMenuCommand loadMenuCommand;
				SendMessageCommand sendCommand;
				ShowMessageCommand showMessageCommand;
				SyncProfileCommand syncProfileCommand;
				ShowLoginCommand showLoginCommand;
				
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				loadMenuCommand = commandClone.AddComponent<LoadMenuCommand>();
				loadMenuCommand.menuScene = game_menu;
				
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				sendCommand = commandClone.AddComponent<SendMessageCommand>();
				sendCommand.ObjectName = gameObject.name;
				sendCommand.Function = "DeActivate";
				
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				showMessageCommand = commandClone.AddComponent<ShowMessageCommand>();
				showMessageCommand.message = "login succeed you\ncan play multiplayer now";	
				showMessageCommand.color = Color.green;	
				showMessageCommand.time = 4f;
				
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				syncProfileCommand = commandClone.AddComponent<SyncProfileCommand>();
				syncProfileCommand.profileIndex = currentProfileIndex;
				syncProfileCommand.clear = true;
				syncProfileCommand.onSucceed = loadMenuCommand;
				
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				showLoginCommand = commandClone.AddComponent<ShowLoginCommand>();
				showLoginCommand.profileIndex = currentProfileIndex;
				showLoginCommand.clear = true;
				// The chain is wired through these fields: noaccSync leads to showLoginCommand on
				// success and sendCommand on failure; showLoginCommand leads to
				// syncProfileCommand, which leads to loadMenuCommand.
				showLoginCommand.onLoginSucceed = syncProfileCommand;
				
				
				SyncProfileCommand noaccSync;
				commandClone = new GameObject();
				commandClone.name = "commandClone";
				commandClone.transform.parent = commandsRoot.transform;
				noaccSync = commandClone.AddComponent<SyncProfileCommand>();
				noaccSync.profileIndex = currentProfileIndex;
				noaccSync.clear = true;
				noaccSync.onSucceed = showLoginCommand;
				noaccSync.onFailed = sendCommand;

				// Only the first sync is started here; the rest of the chain hangs off its result
				// fields.
				noaccSync.Do();
			}
		}
	}




	void OnClick () {
		GuiManager guiManager = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		// GoToMP and ReleaseGame are passed as the method names for the two buttons, and both set
		// the time scale back to 1 after the pause below.
		guiManager.ShowMessageTwoButtons(gameObject, hasOnline?"Play_Multiplayer":"Go_Multiplayer", "Yes", "No", "GoToMP", "ReleaseGame", string.Empty);
		Time.timeScale = 0;
	}

	void ReleaseGame () {
		Time.timeScale = 1;
	}

	void OnLogInSucceed(string name){
	}
}
