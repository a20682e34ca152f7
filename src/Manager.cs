/*
 * Keeps one persistent controller across scene loads. It owns a stack of undoable menu commands, a
 * history of commands that were undone or recorded, and a stacked loading overlay. Commands are
 * pushed with AddCommandToStack and popped by DoPopLastCommand or by the Escape key, and popping
 * undoes them. DoPopLastCommand also records each popped command in history, so OnLevelWasLoaded
 * can notify the matching commands once the next scene is in. ShowLoading and HideLoading share
 * loading_list, whose newest remaining entry decides which label and spinner are visible and
 * whether UI input is frozen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class Manager: MonoBehaviour
{
	/// <summary>
	/// When true, the debug logs guarded by Instance.Release here and in the multiplayer buttons
	/// are skipped.
	/// </summary>
	[SerializeField]
	private bool release = false;
	public bool Release
	{
		get{return release;}
		set{release = value;}
	}
	
	/// <summary>
	/// Returns 0 rather than throwing when called before Awake has created the stack.
	/// </summary>
	public int GetStackCommandsCount()
	{
		if(menu_stack == null) return 0;
		return menu_stack.Count;
	}
	
	/// <summary>
	/// Scene that DoPopLastCommand returns to when the stack is empty; when that scene is already
	/// loaded, the player is asked to quit instead.
	/// </summary>
	public string firstScene = "main_menu";
	
	public string levelToLoad = string.Empty;
	
	private bool dontDestroy = false;
	
	[HideInInspector]
	public GameObject loading;
	
	private GameObject loadingProgress;
	private GameObject syncingProgress;
	private UILabelDynamic loadingLabel;
	private UILabelDynamic syncingLabel;
	/// <summary>
	/// UI cameras that SetLoading disabled to freeze input; HideLoading re-enables them only once
	/// loading_list is empty.
	/// </summary>
	private List<UICamera> toHoldInput = new List<UICamera>();
	
	private static Manager instance = null;
	
	/// <summary>
	/// Awake assigns the instance and OnDestroy clears it. The getter searches the scene again
	/// whenever it is null, so after a duplicate manager is destroyed the surviving one is found.
	/// </summary>
	public static Manager Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType(typeof(Manager)) as Manager;
			return instance;
		}
	}
	
	private bool pushLoadedToStack = false;
	
	private Stack<Command> menu_stack;
	private List<Command> history;
	/// <summary>
	/// Maps a scene name to the command registered for it; GetCommandLoaded returns the
	/// Command.Empty sentinel for unknown scenes.
	/// </summary>
	private Dictionary<string,Command> whichCommandLoadedScene;
	
	/// <summary>
	/// Open loading requests in call order; the last entry is what the overlay shows.
	/// </summary>
	private List<LoadingCommand> loading_list;
	public List<Command> menu_stack_debug;
	
	private class LoadingCommand
	{
		public bool freezUser = false;
		public bool ableToCancel = false;
		public string loadingText = string.Empty;
		public bool localize = true;
		public string type = "normal";
	}
	
	private void Awake()
	{		
		instance = this;
		
		// Marks the shared sentinel that GetCommandLoaded hands out for scenes with no registered
		// command.
		Command.Empty.isEmpty = true;
		
		if(Instance != null && !Instance.Release)
			Debug.Log("manager wake");
		
		menu_stack = new Stack<Command>();
		menu_stack_debug = new List<Command>();
		loading_list = new List<LoadingCommand>();
		history = new List<Command>();
		whichCommandLoadedScene = new Dictionary<string, Command>();
		levelToLoad = string.Empty;
		// A value of -1 keeps the screen from dimming while the app runs.
		Screen.sleepTimeout = -1;
	}
	
	private void Start()
	{
		
		//store the instance of manager in array
		Manager[] temp = FindObjectsOfType(typeof(Manager)) as Manager[];
		// A lone manager claims the persistent role. When a later scene brings a second manager,
		// the original already has the flag and the newcomer does not, so the loop destroys the
		// newcomer. Its Start then returns at the flag check below, and its OnDestroy clears
		// instance so the getter finds the original again.
		if(temp.Length == 1)
		{
			temp[0].dontDestroy = true;
		}
		
		//destroy unnecessary managers
		for(int i = 0; i < temp.Length; i++)
		{
			if(!temp[i].dontDestroy)
				DestroyImmediate(temp[i].gameObject);
		}
		
		if(!dontDestroy) return;
		
		DontDestroyOnLoad(this);
				
		Transform gui_loading = transform.FindChild("Loading");
		if(gui_loading)
		{
			loading = gui_loading.gameObject;
		}
		
		// Starts with the overlay hidden; with loading_list empty this only turns the overlay
		// camera off and releases no held input.
		HideLoading(string.Empty);
		
		loadingProgress = GameObject.Find("loadingProgress");
		syncingProgress = GameObject.Find("syncingProgress");
		
		GameObject lbl_loading = GameObject.Find("loadingLabel");
		if(lbl_loading)
		{
			loadingLabel = lbl_loading.GetComponent<UILabelDynamic>();
		}
		
		GameObject lbl_sync = GameObject.Find("syncingLabel");
		if(lbl_sync)
		{
			syncingLabel = lbl_sync.GetComponent<UILabelDynamic>();
		}
		
		// Adds an AudioSource when none exists, so that this Play call and the clips played by
		// DoingCommand and UnDoingCommand have a source.
		if(audio == null)
		{
			gameObject.AddComponent<AudioSource>();
		}
		
		audio.Play();
		
		StartCoroutine("checkListeners");
	}
	
	private void OnEnable()
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("manager enable");
		DateTime dt = DateTime.Now;
		// Records when the manager was enabled. The backslash is escaped, so the date and time are
		// separated by literal backslash-n pairs, not by newlines.
		PlayerPrefsWrapper.SetString("LastPlayed",
			"\\n"+
			dt.ToString("dd/MM/yyyy")+
			"\\n"+
			dt.ToString("HH:mm")+"\\n");
		PlayerPrefsWrapper.Save();
	}
	
	private void OnDisable()
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("manager disable");
	}
	
	public void ShowLoading(string loadingText,
		bool localize = true,
		bool freezUser = false,
		bool ableToCancel = false)
	{
		LoadingCommand l = new LoadingCommand();
		l.loadingText = loadingText;
		l.localize = localize;
		l.freezUser = freezUser;
		l.ableToCancel = ableToCancel;
		
		// Any text containing "sync" in any case, such as "Syncing profile", goes to the syncing
		// label and spinner; all other text uses the loading ones.
		if(loadingText.ToLower().Contains("sync"))
		{
			l.type = "sync";
		}
		
		
		// Appended before being shown, so HideLoading can later fall back to the previous request.
		loading_list.Add(l);
		
		SetLoading(l);
	}
	
	private void SetLoading(LoadingCommand lc)
	{
		// Turning on Camera1 under the Loading object shows the overlay; Update spins the icons
		// only while their camera is enabled.
		if(loading)
		{
			Camera c = loading.findChildByName<Camera>("Camera1");
			if(c != null) c.enabled = true;
		}
		
		// Only one label and spinner pair is visible at a time: the pair matching the request type
		// is filled in and the other is hidden.
		if(loadingLabel && lc.type == "normal")
		{
			if(lc.localize)
			{
				loadingLabel.type = UILabelDynamic.Type.Localization;
			}
			else
			{
				loadingLabel.type = UILabelDynamic.Type.None;
			}
			
			loadingLabel.TextKey = lc.loadingText;
			
			syncingProgress.SetActive(false);
			syncingLabel.enabled = false;
			
			loadingLabel.enabled = true;
			loadingProgress.SetActive(true);
			
		}
		else if(syncingLabel && lc.type == "sync")
		{
			if(lc.localize)
			{
				syncingLabel.type = UILabelDynamic.Type.Localization;
			}
			else
			{
				syncingLabel.type = UILabelDynamic.Type.None;
			}
			
			syncingLabel.TextKey = lc.loadingText;
			
			loadingLabel.enabled = false;
			loadingProgress.SetActive(false);
			
			syncingProgress.SetActive(true);
			syncingLabel.enabled = true;
		}
		
		// Only cameras that are still enabled are disabled and remembered. A second freezing
		// request therefore adds no duplicates, and HideLoading won't switch on cameras that were
		// already off.
		if(lc.freezUser)
		{
			UICamera[] ui_cams = FindObjectsOfType(typeof(UICamera)) as UICamera[];
			for(int i = 0; i < ui_cams.Length; i++)
			{
				if(ui_cams[i].enabled)
				{
					ui_cams[i].enabled = false;
					toHoldInput.Add(ui_cams[i]);
				}
			}
		}
	}
	
	public void HideLoading(string loadingStr)
	{
		// Removes only the first entry with exactly this text. A string that matches nothing
		// leaves the list unchanged but still runs the steps below.
		for(int i = 0; i < loading_list.Count; i++)
		{
			if(loading_list[i].loadingText == loadingStr)
			{
				loading_list.RemoveAt(i);
				break;
			}
		}
		
		// Example: ShowLoading("A"), then ShowLoading("Sync B"), then HideLoading("Sync B") leaves
		// "A", which is shown again on the normal label. The overlay and any held input stay until
		// "A" is hidden too.
		if(loading_list.Count > 0)
		{
			SetLoading(loading_list[loading_list.Count-1]);
			return;
		}
		
		if(loading)
		{
			Camera c = loading.findChildByName<Camera>("Camera1");
			if(c != null) c.enabled = false;
		}
		
		for(int i = 0; i < toHoldInput.Count; i++)
		{
			if(toHoldInput[i] != null)
				toHoldInput[i].enabled = true;
		}
		
		toHoldInput.Clear();
		
	}
	
	public void AddCommandToStack(Command sender)
	{
		if(sender.manager == null)
			sender.manager = this;
		
		menu_stack.Push(sender);		
	}
	public bool HasCommand()
	{
		if(menu_stack != null && menu_stack.Count > 0)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Returns null on an empty stack instead of letting Stack.Pop throw.
	/// </summary>
	public Command PopLastCommand()
	{
		if(menu_stack.Count == 0) return null;
		
		return menu_stack.Pop();
	}
	
	public void AddCommandToHistory(Command sender)
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("history value is : "+history);
		if(Instance != null && !Instance.Release)
			Debug.Log("history count is : "+history.Count);
		// Appends without checking for duplicates; OnLevelWasLoaded reads this list from its end.
		history.Add(sender);
	}
	
	void FixedUpdate()
	{
		if(menu_stack == null)
			return;
		
		// Mirrors the stack into the inspector-visible list, in the Editor only, with the top
		// command first because Stack enumerates in pop order.
		if(Application.isEditor)
		{
			menu_stack_debug.Clear();
			foreach(Command c in menu_stack)
			{
				menu_stack_debug.Add(c);
			}
		}
	}
	
	void Update()
	{
		// Spins each icon at 500 degrees per second by decreasing z, but only while the camera
		// three parents above it is enabled.
		if(loadingProgress.transform.parent.parent.parent.camera.enabled)
		{
			Vector3 v = loadingProgress.transform.localEulerAngles;
			v.z -= Time.deltaTime * 500;
			loadingProgress.transform.localEulerAngles = v;
		}
		
		if(syncingProgress.transform.parent.parent.parent.camera.enabled)
		{
			Vector3 v = syncingProgress.transform.localEulerAngles;
			v.z -= Time.deltaTime * 500;
			syncingProgress.transform.localEulerAngles = v;
		}
		
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape undoes the top command only when that command allows it. Unlike
			// DoPopLastCommand, the command is not added to history, and an empty stack does
			// nothing.
			if(menu_stack.Count > 0)
			{
				Command c = menu_stack.Peek();
				if(c.undoOnEscape)
				{
					menu_stack.Pop();
					c.UnDo();
				}
			}
		}
		else if(Input.GetKeyDown(KeyCode.Home))
		{
		}
		
	}
	
	private IEnumerator checkListeners()
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("checkListeners started");
		
		// Unity expects one active AudioListener. The manager's listener is switched off when more
		// than one is found and switched on when exactly one is counted.
		AudioListener[] listiners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
		
		if(listiners.Length > 1)
		{
			base.gameObject.GetComponent<AudioListener>().enabled = false;
		}
		else if(listiners.Length == 1)
		{
			base.gameObject.GetComponent<AudioListener>().enabled = true;
		}
		
		// Checks again after the frame ends, so listeners created later in the same frame are
		// counted.
		yield return new WaitForEndOfFrame();
		
		listiners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];
		
		if(listiners.Length > 1)
		{
			base.gameObject.GetComponent<AudioListener>().enabled = false;
		}
		else if(listiners.Length == 1)
		{
			base.gameObject.GetComponent<AudioListener>().enabled = true;
		}
		
		if(Instance != null && !Instance.Release)
			Debug.Log("checkListeners ended");
	}
	
	public void OnLevelWasLoaded()
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("manager OnLevelWasLoaded started "+Application.loadedLevelName);
		
		// The newest history entry is always notified. An older entry is notified only if its
		// menuScene or currentScene is the scene just loaded and it is a LoadMenuCommand or
		// LoadLevelCommand, matched by exact type so subclasses are skipped.
		if(history.Count > 0)
		{
			Command rt = history[history.Count-1];
		
			rt._OnLevelWasLoaded();
			
			for(int i = history.Count-2; i >= 0; i--)
			{
				rt = history[i];
				if(rt.GetType() == typeof(LoadMenuCommand))
				{
					LoadMenuCommand mc = (LoadMenuCommand)rt;
					if(mc.menuScene == Application.loadedLevelName || mc.currentScene == Application.loadedLevelName)
						mc._OnLevelWasLoaded();
				}
				else if(rt.GetType() == typeof(LoadLevelCommand))
				{
					LoadLevelCommand mc = (LoadLevelCommand)rt;
					if(mc.menuScene == Application.loadedLevelName || mc.currentScene == Application.loadedLevelName)
						mc._OnLevelWasLoaded();
				}
			}
		}
		
		if(Instance != null && !Instance.Release)
			Debug.Log("manager OnLevelWasLoaded the scene is "+Application.loadedLevelName);
		
		// References whose objects were destroyed with the old scene compare as null and are
		// looked up again; references that still exist are kept.
		if(loading == null)
		{
			Transform gui_loading = transform.FindChild("Loading");
			if(gui_loading)
			{
				loading = gui_loading.gameObject;
			}
		}
		
		if(loadingProgress == null)
		{
			loadingProgress = GameObject.Find("loadingProgress");
		}
		
		if(loadingLabel == null)
		{
			GameObject lbl_loading = GameObject.Find("loadingLabel");
			if(lbl_loading)
			{
				loadingLabel = lbl_loading.GetComponent<UILabelDynamic>();
			}
		}
		
		if(syncingProgress == null)
		{
			syncingProgress = GameObject.Find("syncingProgress");
		}
		
		if(syncingLabel == null)
		{
			GameObject lbl_sync = GameObject.Find("syncingLabel");
			if(lbl_sync)
			{
				syncingLabel = lbl_sync.GetComponent<UILabelDynamic>();
			}
		}
		
		StartCoroutine("checkListeners");
		
		if(Instance != null && !Instance.Release)
			Debug.Log("manager OnLevelWasLoaded finished");
		
		
	}
	
	public void DoingCommand(Command c)
	{
		if(c.doAudio)
		{
			audio.PlayOneShot(c.doAudio);
		}
	}
	
	public void UnDoingCommand(Command c)
	{
		if(c.undoAudio)
		{
			audio.PlayOneShot(c.undoAudio);
		}
	}
	
	public void SetCommandLoaded(string scene,Command c)
	{
		// Overwrites any command already registered for the scene.
		whichCommandLoadedScene[scene] = c;
	}
	public Command GetCommandLoaded(string scene)
	{
		if(whichCommandLoadedScene.ContainsKey(scene))
			return whichCommandLoadedScene[scene];
		else
			return Command.Empty;
	}
	
	public void ApplyLosedStateAfterLoading()
	{

	}
	
	public void DoPopLastCommand()
	{
		// With nothing to undo, Back either offers to quit from the first scene or loads the first
		// scene from anywhere else.
		if(GetStackCommandsCount() == 0)
		{
			if(Application.loadedLevelName == firstScene)
			{
				AskForQuit();
			}
			else
			{
				Application.LoadLevel(firstScene);
			}
			return;
		}
		
		Command c = PopLastCommand();
		// Goes into history before UnDo runs, so if the undo loads a scene, OnLevelWasLoaded sees
		// this command as the newest entry.
		AddCommandToHistory(c);
		c.UnDo();
	}
	
	public void RemoveAllCommandsAfterScene(string scene)
	{
		if(Instance != null && !Instance.Release)
			Debug.Log("RemoveAllCommandsAfterScene start scene is : "+scene);
		
		// ToArray lists the stack top first, so the loop walks from the oldest command upward and
		// stops at the first one that loads this scene. That command's index equals the number of
		// commands above it. Example: top to bottom [C, B for this scene, A] gives the array [C,
		// B, A]; the loop stops at i = 1, and one Pop removes C, leaving B on top. With no match,
		// every command is popped.
		int stopClearIndex = menu_stack.Count;
		Command[] commands = menu_stack.ToArray();
		for(int i = commands.Length-1; i >= 0; i--)
		{
			if(commands[i].GetType() == typeof(LoadLevelCommand))
			{
				LoadLevelCommand l = (LoadLevelCommand)commands[i];
				if(l.menuScene == scene)
				{
					stopClearIndex = i;
					break;
				}
			}
			if(commands[i].GetType() == typeof(LoadMenuCommand))
			{
				LoadMenuCommand l = (LoadMenuCommand)commands[i];
				if(l.menuScene == scene)
				{
					stopClearIndex = i;
					break;
				}
			}
			// Multiplayer level commands are matched on level rather than on menuScene.
			if(commands[i].GetType() == typeof(LoadMultiplayerLevelCommand))
			{
				LoadMultiplayerLevelCommand l = (LoadMultiplayerLevelCommand)commands[i];
				if(l.level == scene)
				{
					stopClearIndex = i;
					break;
				}
			}
		}
		for(int j = 0; j < stopClearIndex; j++)
		{
			menu_stack.Pop();
		}
		
		if(Instance != null && !Instance.Release)
			Debug.Log("RemoveAllCommandsAfterScene finished scene is : "+scene);
	}
	
	public void AskForQuit()
	{
		// There is no quit prompt on iPhone; the method simply returns.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
			return;
		
		GuiManager gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		// The callback names are passed as strings and must match OnQuitYes and OnQuitNo below.
		gui.ShowMessageTwoButtons(gameObject,
			"Application Quit",
			"Yes",
			"No",
			"OnQuitYes",
			"OnQuitNo",string.Empty);
	}
	
	private void OnQuitYes()
	{
		Application.Quit();
	}
	
	private void OnQuitNo()
	{
		
	}
	
	private void OnApplicationQuit()
	{
		
		
		Time.timeScale = 1;
		
		if(Instance != null && !Instance.Release)
			Debug.Log("Manager : OnApplicationQuit");
	}
	
	void OnDestroy()
	{
		// Clears the static reference so the Instance getter searches again instead of returning a
		// destroyed manager.
		instance = null;
	}
}
