/*
 * Starts a profile sync from a button press and shows the result. OnPress takes the profile
 * selected in ProfileGui, empties ProfileManager's success and failure command lists, and fills
 * them with commands that call back this object's OnSyncFinished or OnSyncFailed. For a profile
 * that is not logged in, a login command goes first on the success list, and its own success runs
 * a SyncProfileCommand for the same index. SyncProfileCommand lets any command start a sync with
 * chosen success and failure commands.
 */
using System.Collections.Generic;
using UnityEngine;



public class SyncProfileButton:MonoBehaviour
{
	public UILabelDynamic error;
	
	void Awake()
	{
		error.enabled=false;
	}
	void Start()
	{
	
	}
	void OnEnable()
	{
		error.enabled=false;
		error.TextKey=string.Empty;
	}
	
/// <summary>
/// Acts on press down only. ProfileGui, ProfileManager and later ProfileInfo are looked up in the
/// scene and used without null checks. Both lists are cleared before being filled so that callbacks
/// from an earlier press do not fire again.
/// </summary>
void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			FlurryAndroid.logEvent("Profile-Sync");
			AppEngineUtility.logEvent("Profile-Sync");
			
			error.enabled=false;
			ProfileGui gui=GameObject.FindObjectOfType(typeof(ProfileGui))as ProfileGui;
			int index= PlayerPrefsWrapper.GetProfileIndex(gui.selectedProfileButton.key);
			
			ProfileManager man=GameObject.FindObjectOfType(typeof(ProfileManager))as ProfileManager;
			man.ProfileViewIndex=index;
			man.OnSyncSucceedCommand.Clear();
			man.OnSyncFaildCommand.Clear();
			
			if(! PRMGR.Instance.IsProfileLogged(index))
			{
				CommandsRoot root=GameObject.FindObjectOfType(typeof(CommandsRoot))as CommandsRoot;
				if(!root)
					root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
				
				GameObject g=new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				ShowLoginCommand show=g.AddComponent<ShowLoginCommand>();
				
				g=new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				SyncProfileCommand syncprofile= g.AddComponent<SyncProfileCommand>();
				syncprofile.profileIndex=index;
				// After login succeeds, syncprofile syncs the same profile index that was chosen
				// here.
				show.onLoginSucceed=syncprofile;
				show.profileIndex=index;
				
				// A fresh list holds the login command first, so it runs before the OnSyncFinished
				// message added below.
				man.OnSyncSucceedCommand=new List<Command>();
				man.OnSyncSucceedCommand.Add(show);
				
				
				g=new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				
				SendMessageCommand msg=g.AddComponent<SendMessageCommand>();
				// Callbacks address this button by its GameObject name and a function name; both
				// target methods take one string.
				msg.ObjectName=this.gameObject.name;
				msg.Function="OnSyncFinished";
				
				g=new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				
				SendMessageCommand msg2=g.AddComponent<SendMessageCommand>();
				msg2.ObjectName=this.gameObject.name;
				msg2.Function="OnSyncFailed";
				
				man.OnSyncSucceedCommand.Add(msg);
				man.OnSyncFaildCommand.Add(msg2);
				
			}
			else
				
			{
				CommandsRoot root = GameObject.FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
				if(!root)
					root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
				
				GameObject g = new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				
				SendMessageCommand msg=g.AddComponent<SendMessageCommand>();
				msg.ObjectName=this.gameObject.name;
				msg.Function="OnSyncFinished";
				
				g=new GameObject();
				g.name="commandClone";
				g.transform.parent=root.transform;
				
				SendMessageCommand msg2=g.AddComponent<SendMessageCommand>();
				msg2.ObjectName=this.gameObject.name;
				msg2.Function="OnSyncFailed";
				
				// For a logged-in profile, only the two result messages are queued.
				man.OnSyncSucceedCommand.Add(msg);
				man.OnSyncFaildCommand.Add(msg2);
			}
			
			man.DoProfileSync();
		}
	}
	
	
	/// <summary>
	/// Reuses the error label in green for the success text. Refresh re-applies every dynamic label
	/// so that text bound to player preferences shows the synced values.
	/// </summary>
	void OnSyncFinished(string data)
	{
		error.enabled=true;
		error.color=Color.green;
		error.TextKey=data;
		this.gameObject.SendMessage("DeActivate");
		UILabelDynamic.Refresh();
		
		ProfileInfo info=GameObject.FindObjectOfType(typeof(ProfileInfo))as ProfileInfo;
		info.FillInfo();
		
	}
	
	void OnSyncFailed(string data)
	{
		this.gameObject.SendMessage("DeActivate");
	}
	
}

/// <summary>
/// Command wrapper that starts a ProfileManager sync for profileIndex; onSucceed and onFailed
/// default to Empty.
/// </summary>
public class SyncProfileCommand:Command
{	
	public bool clear=false;
	public Command onSucceed=Empty;
	public Command onFailed=Empty;
	
	public int profileIndex=-1;
	
	public override void Do ()
	{	
		
		addToStack=false;
		base.Do ();
		
		ProfileManager man=GameObject.FindObjectOfType(typeof(ProfileManager))as ProfileManager;
		// Without a ProfileManager in the scene nothing is synced, although base.Do has already
		// run.
		if(man)
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
				Debug.Log("call sync");
			
			// With clear, callbacks left by earlier syncs are dropped; without it, onSucceed and
			// onFailed are appended after them.
			if(clear)
			{
				man.OnSyncSucceedCommand.Clear();
				man.OnSyncFaildCommand.Clear();
			}
			
			man.OnSyncSucceedCommand.Add(onSucceed);
			man.OnSyncFaildCommand.Add(onFailed);
			man.ProfileViewIndex=profileIndex;
			man.DoProfileSync();	
		}
	}
	
	public override void UnDo ()
	{		
		base.UnDo ();	
	}
	
	public override Command Clone ()
	{
		CommandsRoot root = GameObject.FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if(!root)
			root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		
		GameObject g = new GameObject();
		g.name="commandClone";
		g.transform.parent=root.transform;
		
		SyncProfileCommand cm=g.AddComponent<SyncProfileCommand>();
		cm.CloneBaseFrom(this);
		return cm;
	}
}
