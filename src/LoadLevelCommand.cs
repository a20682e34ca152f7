/*
 * A Command that loads menuScene either as a replacement level or additively. Do records the
 * current scene, shows the loading screen and starts the load. For additive loads, a coroutine
 * optionally disables the enabled cameras, loads the scene, then calls manager.OnLevelWasLoaded
 * and OnDone. _OnLevelWasLoaded routes to OnDone or OnUndoDone by state; OnDone hides the loading
 * screen, registers the command with the manager and plays level music, and OnUndoDone plays menu
 * music. UnDo reloads currentScene, or for additive loads destroys the named roots and re-enables
 * the saved cameras; the static Load helpers create a fresh instance under a CommandsRoot and run
 * Do.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LoadLevelCommand : Command
{
	/// <summary>
	/// The scene a non-additive UnDo returns to. Do fills it from the loaded level only while it is
	/// empty, so values from Load(current, level) or Clone survive.
	/// </summary>
	[HideInInspector]
	public string currentScene = string.Empty;
	public string menuScene;

	public bool loadAdditive = false;
	/// <summary>
	/// Root object names that an additive UnDo finds and destroys. It is iterated unconditionally
	/// there, so it must be set for additive commands.
	/// </summary>
	public string[] additiveDestroy;
	public bool disableOldCameras = false;

	public bool frompref;
	// The key frompref reads, kept because menuScene is overwritten with the stored name.
	string prefKey;

	/// <summary>
	/// Cameras this command turned off, kept so UnDo can turn the same ones back on.
	/// </summary>
	List<Camera> currentSceneActiveCamera = new List<Camera>();
	List<UICamera> currentSceneActiveUICamera = new List<UICamera>();

	IEnumerator doLoadAdditive()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand doLoadAdditive : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}
		currentSceneActiveCamera.Clear();

		Camera[] cams = (Camera[])FindObjectsOfType(typeof(Camera));

		if (disableOldCameras)
		{
			foreach (Camera c in cams)
			{
				// Only cameras enabled at this moment are recorded, so ones that were already off
				// stay off after UnDo.
				if (c.enabled)
				{
					currentSceneActiveCamera.Add(c);
					c.enabled = false;					
				}
			}
		}

		if (disableOldCameras)
		{
			currentSceneActiveUICamera.Clear();
			UICamera[] Uicams = (UICamera[])FindObjectsOfType(typeof(UICamera));
			foreach (UICamera c in Uicams)
			{
				if (c.enabled)
				{
					currentSceneActiveUICamera.Add(c);
					c.enabled = false;
				}
			}
		}

		// Overwrites menuScene with the stored name, which Manager matches scenes on; a second run
		// reads the key again from prefKey.
		if (frompref)
		{
			if (prefKey == null) prefKey = menuScene;
			menuScene = PlayerPrefsWrapper.GetString(prefKey);
		}

		//load new level

		AsyncOperation async = Application.LoadLevelAdditiveAsync(menuScene);
		// Suspends the coroutine until the additive load finishes.
		yield return async;

		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand doLoadAdditive finish sync: currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		//done
		if (manager)
		{
			manager.OnLevelWasLoaded();

			OnDone();
		}
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand doLoadAdditive done : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

	}

	public override void Do()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand Do : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		// Recorded before base.Do so the scene being left is known; an empty value means none was
		// supplied.
		if (currentScene == string.Empty)
		{
			currentScene = Application.loadedLevelName;
		}

		base.Do();

		if (manager != null)
		{
			manager.ShowLoading("Load Level", true, false, false);
		}
		// The additive path finishes through the coroutine. The other branch relies on
		// _OnLevelWasLoaded to call OnDone while state is Do.
		if (loadAdditive)
		{
			StartCoroutine(doLoadAdditive());
		}
		else
		{
			if (frompref)
			{
				if (prefKey == null) prefKey = menuScene;
				menuScene = PlayerPrefsWrapper.GetString(prefKey);
			}

			// A missing key reads as HD. Otherwise an SD variant is preferred when it can be
			// loaded: a menuScene of level1 tries level1SD and falls back to level1.
			string themeResolution = PlayerPrefs.GetString("gui_theme_reselution", "HD");
			if(themeResolution == "HD")
			{
				Application.LoadLevelAsync(menuScene);
			}
			else
			{
				if(Application.CanStreamedLevelBeLoaded(menuScene + "SD"))
				{
					Application.LoadLevelAsync(menuScene + "SD");
				}
				else
				{
					Application.LoadLevelAsync(menuScene);
				}
			}
		}
	}

	public override void UnDo()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand UnDo : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		base.UnDo();
		manager.ShowLoading("Unload Level", true, false, false);
		if (loadAdditive)
		{
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log("destroy loaded scene");
			}

			// Saved cameras come back with the first listed root that exists, and the lists are
			// cleared at that point, so later roots are only destroyed. If no root exists, the
			// cameras stay off.
			foreach (string sceneObj in additiveDestroy)
			{
				GameObject levelRoot = GameObject.Find(sceneObj);
				if (levelRoot)
				{					
					foreach (Camera c in currentSceneActiveCamera)
					{
						c.enabled = true;
					}

					currentSceneActiveCamera.Clear();

					foreach (UICamera c in currentSceneActiveUICamera)
					{
						c.enabled = true;
					}

					currentSceneActiveUICamera.Clear();

					Destroy(levelRoot);
				}
			}

			// No level load happens on this path, so the manager is signalled here directly.
			if (manager)
			{
				manager.OnLevelWasLoaded();
			}
		}
		else
		{
			// A full reload of the recorded scene; OnUndoDone then comes through _OnLevelWasLoaded
			// when state is UnDo.
			Application.LoadLevelAsync(currentScene);
		}
	}

	public override void OnDone()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand OnDone : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		// The label matches the one given to ShowLoading in Do, just as Unload Level pairs UnDo
		// with OnUndoDone.
		manager.HideLoading("Load Level");

		base.OnDone();

		if (manager)
		{
			// Keyed by the name Unity reports as loaded, which after a non-additive SD load
			// carries the SD suffix rather than matching menuScene.
			manager.SetCommandLoaded(Application.loadedLevelName, this);
			// Disabled here and re-enabled in OnUndoDone, with level music playing in between.
			manager.GetComponent<AudioListener>().enabled = false;

			MusicManager music = manager.GetComponent<MusicManager>();
			music.Play(MusicManager.MusicType.LevelMusic);
		}
	}

	public override void OnUndoDone()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand OnUndoDone : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		manager.HideLoading("Unload Level");

		base.OnUndoDone();
		if (manager)
		{
			manager.GetComponent<AudioListener>().enabled = true;

			MusicManager music = manager.GetComponent<MusicManager>();
			music.Play(MusicManager.MusicType.MenuMusic);
		}
	}

	public override void _OnLevelWasLoaded()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand _OnLevelWasLoaded : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		if (state == CommandState.Do)
		{
			OnDone();
		}
		else if (state == CommandState.UnDo)
		{
			OnUndoDone();
		}
	}

	public override Command Clone()
	{
		// Additive commands return themselves, so whatever stores the result keeps the instance
		// that holds the saved cameras.
		if (loadAdditive)
		{
			return this;
		}
		CommandsRoot commandsRoot = (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
		if (commandsRoot == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			commandsRoot = go.AddComponent<CommandsRoot>();
		}

		// push on stack commands
		GameObject commadnClone = new GameObject();
		commadnClone.name = "commandClone";
		commadnClone.transform.parent = commandsRoot.transform;
		LoadLevelCommand comLoad = commadnClone.AddComponent<LoadLevelCommand>();

		// frompref, prefKey, additiveDestroy and disableOldCameras are not copied. After a
		// frompref run menuScene already holds the stored name, so the clone loads that scene
		// directly.
		comLoad.CloneBaseFrom(this);
		comLoad.currentScene = currentScene;
		comLoad.loadAdditive = loadAdditive;
		comLoad.menuScene = menuScene;

		return comLoad;
	}

	void OnPress(bool isPressed)
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("loadLevelCommand OnPress : currentScene : " + currentScene + " loaded scene : " + menuScene);
		}

		// Runs on press down only; the release call with false does nothing.
		if (isPressed)
		{
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log("loadLevelCommand is pressed : currentScene : " + currentScene + " loaded scene : " + menuScene);
			}

			Do();
		}
	}

	/// <summary>
	/// Leaves addToStack and currentScene at their defaults, so Do records the scene that is active
	/// at that moment.
	/// </summary>
	public static void Load(string level)
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load start  level : " + level);
		}
		CommandsRoot commandsRoot = (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
		if (commandsRoot == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			commandsRoot = go.AddComponent<CommandsRoot>();
		}

		// push on stack commands
		GameObject commadnClone = new GameObject();
		commadnClone.name = "commandClone";
		commadnClone.transform.parent = commandsRoot.transform;
		LoadLevelCommand comLoad = commadnClone.AddComponent<LoadLevelCommand>();

		comLoad.menuScene = level;
		comLoad.Do();
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}

	public static void Load(string level, bool addToStack)
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load start  level : " + level);
		}
		CommandsRoot commandsRoot = (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
		if (commandsRoot == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			commandsRoot = go.AddComponent<CommandsRoot>();
		}

		// push on stack commands
		GameObject commadnClone = new GameObject();
		commadnClone.name = "commandClone";
		commadnClone.transform.parent = commandsRoot.transform;
		LoadLevelCommand comLoad = commadnClone.AddComponent<LoadLevelCommand>();

		comLoad.addToStack = addToStack;
		comLoad.menuScene = level;
		comLoad.Do();
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}

	/// <summary>
	/// Presets currentScene, so a non-additive UnDo reloads current instead of the scene that was
	/// active at Do.
	/// </summary>
	public static void Load(string current, string level)
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load start  level : " + level);
		}
		CommandsRoot commandsRoot = (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
		if (commandsRoot == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			commandsRoot = go.AddComponent<CommandsRoot>();
		}

		// push on stack commands
		GameObject commadnClone = new GameObject();
		commadnClone.name = "commandClone";
		commadnClone.transform.parent = commandsRoot.transform;
		LoadLevelCommand comLoad = commadnClone.AddComponent<LoadLevelCommand>();

		comLoad.currentScene = current;
		comLoad.menuScene = level;
		comLoad.Do();
		if (Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}
}
