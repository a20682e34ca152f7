/*
 * Starts a networked game through the scene's NetworkLobby: Do sets the lobby's level, moves it to
 * "DoStartGame", marks the local player ready and shows a waiting screen. OnDone, reached through
 * _OnLevelWasLoaded in the Do state, hides that screen, turns off the manager's AudioListener,
 * plays level music and tells the lobby this player has loaded. UnDo removes the commands after
 * the lobby's disconnectedLevel, loads that scene and disconnects; OnUndoDone restores the
 * listener and the menu music.
 */
using UnityEngine;

/// <summary>
/// Command to go to a 3d multiplayer game scene
/// </summary>
public class LoadMultiplayerLevelCommand : Command
{
	public string level;
	
	public override void Do()
	{
		undoOnEscape = false;
		base.Do();	
		
		NetworkLobby nl = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		// The lobby must be given the level before the state change that starts the game.
		nl.LevelToLoad = this.level;
		nl.NextState("DoStartGame");
		
		nl.SetPlayerInfo(Network.player, "ready");
		manager.ShowLoading("Wait Other Players", true, false, false);

	}
	
	public override void UnDo()
	{
		base.UnDo();

		manager.ShowLoading("Unload Level", true, false, false);

		NetworkLobby nl = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		// Commands are trimmed before the scene is loaded, and the network is closed only after
		// that load has been requested.
		manager.RemoveAllCommandsAfterScene(nl.disconnectedLevel);		

		Application.LoadLevel(nl.disconnectedLevel);
		Network.Disconnect();
	}
	
	public override void OnDone()
	{
		manager.HideLoading("Wait Other Players");

		base.OnDone();
		
		if(manager)
		{
			manager.GetComponent<AudioListener>().enabled = false;
			MusicManager m = manager.GetComponent<MusicManager>();
			m.Play(MusicManager.MusicType.LevelMusic);
		}
		
		// The lobby is only told about the load when this peer is a client or server.
		if(Network.isClient || Network.isServer)
		{
			NetworkLobby nl = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
			nl.LevelIsLoadedFor(Network.player);
		}
	}
	
	public override void OnUndoDone()
	{
		manager.HideLoading("Unload Level");

		base.OnUndoDone();

		if(manager)
		{
			manager.GetComponent<AudioListener>().enabled = true;
			MusicManager m = manager.GetComponent<MusicManager>();
			m.Play(MusicManager.MusicType.MenuMusic);
		}
	}
	
	public override void _OnLevelWasLoaded()
	{
		if(state == CommandState.Do )
		{
			OnDone();
		}
		else if(state == CommandState.UnDo )
		{
			OnUndoDone();
		}
	}

	public override Command Clone()
	{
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
		LoadMultiplayerLevelCommand command = cloneObject.AddComponent<LoadMultiplayerLevelCommand>();
		// Only level is copied on top of what CloneBaseFrom sets.
		command.CloneBaseFrom(this);
		
		command.level = level;
		
		return command;
	}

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
		LoadMultiplayerLevelCommand command = cloneObject.AddComponent<LoadMultiplayerLevelCommand>();
		
		command.level = level;
		
		command.Do();
		
		if(Manager.Instance!=null && !Manager.Instance.Release)
		{
			Debug.Log("LoadMenuCommand : Load finished  level : " + level);
		}
	}

	void OnDestroy()
	{
		// Clears the waiting screen if this command object goes away before OnDone has hidden it.
		if (Manager.Instance)
			Manager.Instance.HideLoading("Wait Other Players");
	}
}
