using System;
using System.Reflection;
using UnityEngine;

// The host's part for scores, leaderboards, shout, analytics and sharing: the game's web server stand-in with its
// addresses in the current profile's prefs, the config data (ConfigManager) for the rest, and the objects the scripts look up.
public static class SocialScenes
{
	public static GameServer Server()
	{
		var server = new GameServer();
		string url = server.Start();
		PlayerPrefsWrapper.SetString("ServerUrl", url);
		PlayerPrefsWrapper.SetString("MoreGamesUrl", url);
		Player.Build(() => new GameObject("config").AddComponent<ConfigManager>());
		// Prefs is a process-wide singleton over persistentDataPath/prefs.db: a new test is a new process.
		typeof(Prefs).GetField("prefs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		return server;
	}

	/// <summary>An object with the component T; setup makes its children and sets its inspector fields before Awake.</summary>
	public static T Object<T>(string name, Action<T> setup = null) where T : Component
	{
		T made = null;
		Player.Build(() =>
		{
			made = new GameObject(name).AddComponent<T>();
			setup?.Invoke(made);
		});
		return made;
	}

	/// <summary>The profile leaderboard: a rows table (UITable) beside its "View Camera".</summary>
	public static LeaderboardManager ProfileLeaderboard()
	{
		return Object<LeaderboardManager>("Leaderboard", lb =>
		{
			MenuScenes.Child(lb.gameObject, "Panel/View Camera", typeof(Camera), typeof(UIDraggableCamera));
			lb.dataRowParent = MenuScenes.Child(lb.gameObject, "Panel/Table", typeof(UITable));
		});
	}

	/// <summary>The leaderboard panel: the players' table at the path the script reads, six column anchors, the level and time selectors.</summary>
	public static telvabex_leaderBoard LeaderBoardPanel()
	{
		return Object<telvabex_leaderBoard>("LeaderBoard", lb =>
		{
			MenuScenes.Child(lb.gameObject, "Camera/Anchor/Panel/window/playersView/Anchor/players");
			lb.colomns = new Transform[6];
			for (int i = 0; i < 6; i++) lb.colomns[i] = MenuScenes.Child(lb.gameObject, "column" + i).transform;
			lb.levels = MenuScenes.Child(lb.gameObject, "levels");
			lb.times = MenuScenes.Child(lb.gameObject, "times");
		});
	}
}
