/*
 * Runs a scene change as an undoable command that either replaces the current scene or loads a
 * scene additively on top of it. Do picks the scene name, optionally from PlayerPrefs, shows a
 * loading screen, and then starts a single-scene async load or the doLoadAdditive coroutine. For
 * additive loads the coroutine snapshots the enabled cameras first, disables them once the new
 * scene is in, and finishes with OnDone. UnDo reverses this by destroying the named additive roots
 * and re-enabling the snapshot, or by loading currentScene again. Clone and the static Load
 * helpers build fresh commands as children of a shared "commandsRoot" object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Command to go to menu scene
/// </summary>

public class LoadMenuCommand : Command
{
	/// <summary>
	/// The name of the menu scene.
	/// </summary>
	public string menuScene = string.Empty;

	/// <summary>
	/// When true, menuScene holds a PlayerPrefs key and the scene name is read from that key at Do
	/// time, overwriting menuScene; the key is kept in prefKey, so a second Do reads it again.
	/// </summary>
	public bool frompref = false;
	/// <summary>
	/// Captured from menuScene on the first frompref read and never reset, so later reads keep
	/// using that key even though menuScene then holds a scene name.
	/// </summary>
	string prefKey;

	/// <summary>
	/// The name of the current scene.
	/// </summary>
	[HideInInspector]
	public string currentScene = string.Empty;
	
	/// <summary>
	/// should the command load a additive scene that comes on top or restart a scene and remove the orignal scene
	/// </summary>
	public bool loadAdditive = false;

	/// <summary>
	/// Names of scene objects that UnDo looks up with GameObject.Find and destroys in order to
	/// remove an additively loaded scene.
	/// </summary>
	public string[] additiveDestroy;

	/// <summary>
	/// Cameras and UICameras that were enabled just before an additive load; they are disabled
	/// after the load and switched back on by UnDo.
	/// </summary>
	private List<Camera> currentSceneActiveCamera = new List<Camera>();
	private List<UICamera> currentSceneActiveUICamera = new List<UICamera>();

	/// <summary>
	/// When true, doLoadAdditive snapshots the enabled cameras and turns them off after the new
	/// scene arrives, so only its cameras render.
	/// </summary>
	public bool disableOldCameras = false;

	/// <summary>
	/// When false, OnPress still logs but does not run Do.
	/// </summary>
	public bool enableOnPress = true;

	/// <summary>
	/// Rebuilds both lists from whatever cameras are enabled at call time, so it must run before
	/// the additive load starts or the new scene's cameras would be captured too.
	/// </summary>
	private void calculateOldCameras()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : calculateOldCameras start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
				Camera[] tempAllCameras = FindObjectsOfType( typeof(Camera) ) as Camera[];
		currentSceneActiveCamera.Clear();
		foreach (Camera c in tempAllCameras)
		{
			if (c.enabled)
				currentSceneActiveCamera.Add(c);
		}
		
		currentSceneActiveUICamera.Clear();
		
		UICamera[] tempAlluiCameras = FindObjectsOfType( typeof(UICamera) ) as UICamera[];
			foreach (UICamera c in tempAlluiCameras)
		{
			if (c.enabled)
				currentSceneActiveUICamera.Add(c);
		}

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : calculateOldCameras finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
	}

	/// <summary>
	/// Coroutine started by Do for additive loads, so Do returns before loading finishes;
	/// completion is signalled here by calling OnDone directly.
	/// </summary>
	IEnumerator doLoadAdditive()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : doLoadAdditive start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}

		if (disableOldCameras)
		{
			calculateOldCameras();
		}

		
		if(frompref == true)
		{
			if(menuScene != null && menuScene != String.Empty)
			{
				// The first call keeps the key, because the next line replaces menuScene with the
				// scene name that was stored under it.
				if(prefKey == null) prefKey = menuScene;
				menuScene = PlayerPrefsWrapper.GetString(prefKey);
			}
			else
			{
				Debug.LogError("doLoadAdditive menuScene is empty");
			}
		}
		
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("doLoadAdditive: start loading " + menuScene);
		}
		AsyncOperation async = Application.LoadLevelAdditiveAsync(menuScene);
		// Yielding the AsyncOperation suspends the coroutine until the additive scene has finished
		// loading.
		yield return async;
		
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("doLoadAdditive: finish loading " + menuScene);
		}
		
		// Only the snapshot taken before loading is disabled, so cameras that came with the new
		// scene stay on.
		if(disableOldCameras)
		{
			foreach(Camera c in currentSceneActiveCamera)
			{
				if (c!=null)
				{
							c.enabled = false;
				}
				else
				{
					Debug.LogError("camera is null");
				}
			}
			
			foreach(UICamera c in currentSceneActiveUICamera)
			{
				if (c!=null)
				{
						c.enabled = false;
				}
				else
				{
					Debug.LogError("uicamera is null");
				}
			}
		}
		
		// OnDone is only reached when manager is set; in the additive case it just hides the
		// "Loading Menu" screen and returns.
		if(manager)
		{
			manager.OnLevelWasLoaded();
			OnDone();
		}	


		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : doLoadAdditive finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
	}
	
	public override void Do()
	{
		if(Manager.Instance && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Do start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}		

		// Filled in only while empty, so a value preset by Load(current, level) or copied by Clone
		// is kept as the scene UnDo returns to.
		if(currentScene == string.Empty)
		{
			currentScene = Application.loadedLevelName;
		}
		
		base.Do();
		
		if(manager!=null)
		{
			manager.ShowLoading("Loading Menu", true, false, false);	
		}
		
		if (loadAdditive)
		{
			// Additive path; the frompref lookup and the camera handling happen inside the
			// coroutine.
			StartCoroutine(doLoadAdditive());
		}
		else
		{
			if(frompref == true)
			{
				if(prefKey == null) prefKey = menuScene;
				menuScene = PlayerPrefsWrapper.GetString(prefKey);
			}
		
			if(Manager.Instance!=null && !Manager.Instance.Release)
			{
				Debug.Log("--------- loading " + menuScene);
			}

			// Loading the scene that is already active is refused: the loading screen is hidden
			// again and an error logged instead.
			if(Application.loadedLevelName!= menuScene)
			{	
				// The load is not awaited here; its completion comes back through
				// _OnLevelWasLoaded, which calls OnDone while the state is Do.
				Application.LoadLevelAsync(menuScene);
			}
			else
			{
				if(manager!=null)
				{
					manager.HideLoading("Loading Menu");
				}

				Debug.LogError ("you are already in " + menuScene + " scene");
			}
		}

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Do finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
	}
	
	public override void UnDo()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : UnDo start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}		

		base.UnDo();
		
		if(manager)
		{
			manager.ShowLoading("Unload Menu", true, false, false);
		}
		

		// Additive undo removes objects in place instead of loading a scene, so
		// manager.OnLevelWasLoaded is called by hand afterwards.
		if(loadAdditive)
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
			{
				Debug.Log("destroy loaded scene");
			}

			foreach(string s in additiveDestroy)
			{
				GameObject o = GameObject.Find(s);
				if(o)	
				{
					// The camera lists are cleared after the first name that is found, so later
					// matches in additiveDestroy only destroy their object.
					foreach(Camera c in currentSceneActiveCamera)
					{
						if (c)
						{
							c.enabled = true;
						}
					}
					currentSceneActiveCamera.Clear();
					
					foreach(UICamera c in currentSceneActiveUICamera)
					{
						if (c)
						{
							c.enabled = true;
						}
					}
					currentSceneActiveUICamera.Clear();
			
					Destroy(o);
				}
			}
			
			if(manager)
			{
				manager.OnLevelWasLoaded();
			}
		}
		else
		{
			// Non-additive undo loads the scene recorded in currentScene by Do.
			Application.LoadLevelAsync(currentScene);
		}

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : UnDo finised currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
	}

	public override void OnDone()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : OnDone start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}		

		// Runs on both paths; the additive path stops right after it, skipping base.OnDone, the
		// audio and music setup and SetCommandLoaded.
		manager.HideLoading("Loading Menu");

		if(loadAdditive)
			return;

		base.OnDone();

		if(manager)
		{
			manager.GetComponent<AudioListener>().enabled = true;
			MusicManager m = manager.GetComponent<MusicManager>();
			m.Play(MusicManager.MusicType.MenuMusic);
		}
		// Registers this command under the name of the scene that is now loaded.
		manager.SetCommandLoaded(Application.loadedLevelName, this);
		
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : OnDone finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}

	}

	public override void OnUndoDone()
	{
		manager.HideLoading("Unload Menu");

		base.OnUndoDone();

		if(manager)
		{
			manager.ApplyLosedStateAfterLoading();
		}
	}

	//OnLevelWasLoaded is supposed to be a monoBehaviour function of each script
	public override void _OnLevelWasLoaded()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : _OnLevelWasLoaded start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}		

		// Dispatches on the base state: Do finishes with OnDone, UnDo with OnUndoDone, and any
		// other state does nothing.
		if(state == CommandState.Do )
		{
			OnDone();
		}
		else if(state == CommandState.UnDo )
		{
			OnUndoDone();
		}

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : _OnLevelWasLoaded finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}

	}

	public override Command Clone ()
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Clone start currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}
		// Additive commands are not copied; the same instance is returned, so its camera snapshot
		// and prefKey stay shared.
		if (loadAdditive)
			return this;

		// Reuses any CommandsRoot in the scene, creating a "commandsRoot" object only when none
		// exists.
		CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (cr ==null)
		{
			GameObject commandsRootGameObject = new GameObject();
			commandsRootGameObject.name = "commandsRoot";
			cr = commandsRootGameObject.AddComponent<CommandsRoot>();
		}
		
		GameObject cloneObject= new GameObject();
		cloneObject.name = "commandClone";
		cloneObject.transform.parent = cr.transform;
		LoadMenuCommand command = cloneObject.AddComponent<LoadMenuCommand>();		
		// Only currentScene, loadAdditive and menuScene are set after CloneBaseFrom; the other
		// fields keep their defaults on the copy.
		command.CloneBaseFrom(this);
		

		command.currentScene = currentScene;
		command.loadAdditive = loadAdditive;
		command.menuScene = menuScene;
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Clone finished currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}

		return command;
	}

	void OnPress(bool isPressed)
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : OnPress  currentScene : " + currentScene + "  menuSene : "+ menuScene);
		}		

		if (!enableOnPress)
			return;

		// Only the press-down event runs Do; the release event is ignored.
		if (isPressed)
		{
			if(Manager.Instance!=null && !Manager.Instance.Release)
			{
				Debug.Log("LoadMenuCommand " + name + " is pressed");
			}

			Do ();
		}
	}

	/// <summary>
	/// Builds a new command with default fields (not additive, not from prefs) and runs it at once,
	/// so currentScene is taken from the active scene in Do.
	/// </summary>
	public static void Load(string level)
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load start  level : " + level);
		}
		
			
		CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (cr ==null)
		{
			GameObject commandsRootGameObject = new GameObject();
			commandsRootGameObject.name = "commandsRoot";
			cr = commandsRootGameObject.AddComponent<CommandsRoot>();
		}
		
		GameObject cloneObject= new GameObject();
		cloneObject.name = "commandClone";
		cloneObject.transform.parent = cr.transform;
		LoadMenuCommand command = cloneObject.AddComponent<LoadMenuCommand>();

		command.menuScene = level;
		
		command.Do();

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}
	
	/// <summary>
	/// Same as Load(level), but presets currentScene so that UnDo goes back to current rather than
	/// to the scene active at Do time.
	/// </summary>
	public static void Load(string current, string level)
	{
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load start  level : " + level);
		}
		
			
		CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if (cr ==null)
		{
			GameObject commandsRootGameObject = new GameObject();
			commandsRootGameObject.name = "commandsRoot";
			cr = commandsRootGameObject.AddComponent<CommandsRoot>();
		}
		
		GameObject cloneObject= new GameObject();
		cloneObject.name = "commandClone";
		cloneObject.transform.parent = cr.transform;
		LoadMenuCommand command = cloneObject.AddComponent<LoadMenuCommand>();
		
		command.currentScene = current;
		command.menuScene = level;
		command.Do();

		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}
}
