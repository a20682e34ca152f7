using UnityEngine;

// The host's part for the ways into the multiplayer menus: "multiplayer_servers" (the persistent manager and lobby,
// MultiplayerInitializer, the physical-server grid filled by NetworkPhysicalServersFiller from an entry prefab with
// PhysicalServerInformation, and the join button it shows, hidden at first) and "multiplayer_hosts", the menu the join
// button opens (MultiplayerInit puts the lobby back to its start). Registers MultiplayerScenes' menus too.
public static class MultiplayerEntryScenes
{
	public const string Servers = "multiplayer_servers", JoinedHosts = "multiplayer_hosts";

	static GameObject Make(string name, Transform parent = null, params System.Type[] components) { return AcademyScenes.Make(name, parent, components); }

	public static void Register()
	{
		MultiplayerScenes.Register();
		Player.RegisterScene(Servers, BuildServers);
		Player.RegisterScene(JoinedHosts, () => Make("init", null, typeof(MultiplayerInit)));
	}

	static void BuildServers()
	{
		MenuScenes.Gui();
		Make("NetworkLobby", null, typeof(NetworkView), typeof(NetworkLobby));
		Make("initializer", null, typeof(MultiplayerInitializer));
		UIGridSelected grid = MultiplayerScenes.Grid("servers", out UIGridPaging paging);
		var filler = grid.gameObject.AddComponent<NetworkPhysicalServersFiller>();
		filler.grid = grid;
		filler.paging = paging;
		filler.cellSize = new Vector2(100, 0);
		filler.physicalServerIcon = Player.Prefab(() =>
		{
			GameObject entry = Make("serverIcon", null, typeof(BoxCollider));
			MenuScenes.Label(Make("hostLabel", entry.transform, typeof(UILabel)).AddComponent<UILabelDynamic>(), UILabelDynamic.Type.None);
			var info = entry.AddComponent<PhysicalServerInformation>();
			info.masterServerPort = 23466;
			info.facilatorPort = 50005;
			return entry;
		});
		filler.joinButton = Make("join", null, typeof(UIRadioButton), typeof(MultiplayerJoinButton));
		filler.joinButton.SetActive(false);
	}
}
