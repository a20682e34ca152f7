using System;
using System.Linq;
using UnityEngine;

// The host's part for the multiplayer menus: "mainMenu" (the GUI, the persistent NetworkLobby with its NetworkView,
// the multiplayer radio button that shows the hidden join button), "multiplayer_hosts2" (the host grid filled by
// NetworkHostsFiller from a host-entry prefab, connect, create and back buttons), "multiplayer_quick_race_menu" (the
// multiplayer_change* buttons forwarding to ButtonMultiplayerInit, the create button) and "multiplayer_players" (the
// player grid filled by NetworkPlayersFiller, Start/Ready, garage, back, the start counter). Choosing a host entry
// calls the lobby's SetCurrentHost with it, as the entry's UIButtonMessage does.
public static class MultiplayerScenes
{
	public const string Main = "mainMenu", Hosts = "multiplayer_hosts2", Create = "multiplayer_quick_race_menu", Players = "multiplayer_players";

	static GameObject Make(string name, Transform parent = null, params Type[] components) { return AcademyScenes.Make(name, parent, components); }
	static UILabelDynamic Label(string name, Transform parent) { return MenuScenes.Label(Make(name, parent, typeof(UILabel)).AddComponent<UILabelDynamic>(), UILabelDynamic.Type.None); }
	static UITextureDynamic Texture(string name, Transform parent) { return Make(name, parent, typeof(UITexture)).AddComponent<UITextureDynamic>(); }

	public static void Register()
	{
		Player.RegisterScene(0, Main, BuildMain);
		Player.RegisterScene(1, Hosts, BuildHosts);
		Player.RegisterScene(2, Create, BuildCreate);
		Player.RegisterScene(3, Players, BuildPlayers);
	}

	public static NetworkLobby Lobby { get { return UnityEngine.Object.FindObjectOfType<NetworkLobby>(); } }

	static void BuildMain()
	{
		MenuScenes.Gui();                                            // the persistent manager, there since the game's first menu, with the GUI root
		Make("NetworkLobby", null, typeof(NetworkView), typeof(NetworkLobby));
		GameObject join = Make("multiplayerJoin", null, typeof(Telvabex_multiplayerButton), typeof(ButtonMultiplayerTestMasterServer));
		Make("texture", join.transform, typeof(UITexture));
		var radio = Make("multiplayer", null, typeof(Telvabex_multiplayerButton)).AddComponent<UIRadioButton>();
		radio.onActivateEnable = new[] { join };
	}

	// A grid (UIGridSelected + UIGrid under a panel) whose children the filler makes, and its paging dots.
	public static UIGridSelected Grid(string name, out UIGridPaging paging)
	{
		GameObject grid = Make(name, Make("panel").transform, typeof(UIGrid));
		var selected = grid.AddComponent<UIGridSelected>();
		selected.forwardOnSelect = new GameObject[0];
		paging = Make("paging").AddComponent<UIGridPaging>();
		paging.target = selected;
		paging.page_icon = paging.page_selected = paging.page_icon_locked = paging.page_selected_locked =
			Player.Prefab(() => Make("page", null, typeof(UITexture), typeof(UITextureDynamic)));
		return selected;
	}

	static void Back(Transform parent) { Make("back", parent, typeof(ButtonMultiplayerEnd), typeof(PopLastCommand)); }

	static void BuildHosts()
	{
		UIGridSelected grid = Grid("hosts", out UIGridPaging paging);
		var filler = grid.gameObject.AddComponent<NetworkHostsFiller>();
		filler.grid = grid;
		filler.paging = paging;
		filler.cellSize = new Vector2(100, 0);
		filler.hostIcon = Player.Prefab(() =>
		{
			GameObject host = Make("hostIcon", null, typeof(UIRadioButton), typeof(HostInformation));
			var icon = host.AddComponent<MultiplayerUpdateHostIcon>();
			icon.hostLabel = Label("hostLabel", host.transform);
			icon.levelLabel = Label("levelLabel", host.transform);
			icon.difficultyLabel = Label("difficultyLabel", host.transform);
			icon.playersLabel = Label("playersLabel", host.transform);
			icon.modessIcon = new[] { "lap", "elimination" }.Select(m => new MultiplayerUpdateHostIcon.ModeIcon { mode = m, icon = Texture(m, host.transform) }).ToArray();
			return host;
		});
		GameObject connect = Make("connect", null, typeof(BoxCollider), typeof(UIRadioButton), typeof(ButtonMultiplayerDoConnect));
		Make("texture", connect.transform, typeof(UITexture));
		connect.AddComponent<LoadMenuCommand>();   // its menu is set by ButtonMultiplayerDoConnect once a host is chosen
		Make("create", null, typeof(UIRadioButton), typeof(MultiplayerCreateHostButton));
		Back(null);
	}

	static T Change<T>(string name, string pref, GameObject forward, string function) where T : Component
	{
		GameObject button = Make(name);
		Label("Label", button.transform);
		T change = button.AddComponent<T>();
		typeof(T).GetField("forward").SetValue(change, forward);
		typeof(T).GetField("function").SetValue(change, function);
		typeof(T).GetField("pref").SetValue(change, pref);
		return change;
	}

	static void BuildCreate()
	{
		GameObject init = Make("multiplayerInit", null, typeof(UIRadioButton), typeof(ButtonMultiplayerInit));
		var mode = Change<multiplayer_changeModeButton>("mode", "selected_gameType", init, "OnModeChanged");
		mode.modes = new[] { new multiplayer_changeModeButton.Mode { name = "lap" }, new multiplayer_changeModeButton.Mode { name = "elimination" } };
		mode.label = mode.transform.Find("Label").GetComponent<UILabel>();
		Change<multiplayer_changeLap>("laps", "LapNumber", init, "OnLapesChanged").lapes = new[] { 1, 2, 3 };
		Change<multiplayer_changeMaxPlayers>("maxPlayers", "multiplayerMaxPlayers", init, "OnMaxPlayerChanged").players = new[] { 2, 4 };
		var difficulty = Change<multiplayer_changeDifficultyButton>("difficulty", "difficulty", null, null);
		difficulty.difficulties = new[] { new multiplayer_changeDifficultyButton.Difficulty { name = "easy" }, new multiplayer_changeDifficultyButton.Difficulty { name = "hard" } };
		difficulty.label = difficulty.transform.Find("Label").GetComponent<UILabel>();
		GameObject create = Make("createServer", null, typeof(ButtonMultiplayerCreate));
		create.GetComponent<ButtonMultiplayerCreate>().serverLabel = Make("serverName", create.transform, typeof(UILabel)).GetComponent<UILabel>();
		var next = create.AddComponent<LoadMenuCommand>();
		next.menuScene = Players;
		Back(null);
	}

	static void BuildPlayers()
	{
		UIGridSelected grid = Grid("players", out UIGridPaging paging);
		var filler = grid.gameObject.AddComponent<NetworkPlayersFiller>();
		filler.grid = grid;
		filler.paging = paging;
		filler.cellHeight = 30;
		filler.playerPos = Make("playerPos").transform;
		filler.playerPref = Player.Prefab(() =>
		{
			GameObject row = Make("playerRow", null, typeof(MultiplayerPlayerInformation));
			var icon = row.AddComponent<MultiplayerUpdatePlayerIcon>();
			icon.icon = Texture("serverIcon", row.transform);
			icon.background = Texture("background", row.transform);
			icon.background.File = "player_bg";
			icon.nameLabel = Label("name", row.transform);
			icon.stateLabel = Label("state", row.transform);
			return row;
		});
		GameObject start = Make("start", null, typeof(ButtonMultiplayerStart));
		Label("Label", start.transform).gameObject.AddComponent<UILocalize2>();
		Make("garageButton", null, typeof(UIRadioButton), typeof(ButtonMultiplayerGarage));
		var count = Make("serverCount").AddComponent<ServerCountStart>();
		count.titleLabel = Make("title", count.transform, typeof(UILabel)).GetComponent<UILabel>();
		count.label = Label("count", count.transform);
		Back(null);
	}

	/// <summary>A server of another process, registered with the master server with the lobby's comment form.</summary>
	public static HostData RemoteHost(string name, string track = "Desert", string mode = "lap", string difficulty = "hard", int players = 1, int limit = 4)
	{
		var host = new HostData
		{
			gameType = "sollaNor_Racing", gameName = name, comment = "False " + track + " " + mode + " " + difficulty,
			ip = new[] { "127.0.0.1" }, port = 40000, connectedPlayers = players, playerLimit = limit
		};
		MasterServer.HostAddRemote(host);
		return host;
	}

	/// <summary>Another peer's RPC reaching the lobby's view of this process.</summary>
	public static void FromPeer(NetworkPlayer sender, string rpc, params object[] args)
	{
		Network.HostDeliverRPC(Lobby.networkView, rpc, sender, args);
	}

	// The cones track of a multiplayer time trial: MAIN (CarMain, RelayGUIInput with the controls of RaceScenes, its
	// NetworkView, InitializeMultiplayerTimeTrialMode beside MultiplayerMode and a disabled CheckpointMode as on the race
	// tracks' MAIN), "cars", spawn
	// points, the cameras ("MainCamera" looking at the car, "Main Camera" following the cone, an orbit camera), the fly-by
	// FSM, the HUD labels and buttons, the cone prefab "ConeMulti" and each mode's rank panel (Panel/rank, name, count).
	public static void RegisterCones(string track)
	{
		Player.RegisterScene(track, () =>
		{
			var main = Make("MAIN", null, typeof(CarMain), typeof(NetworkView));
			var relay = main.AddComponent<RelayGUIInput>();
			RaceScenes.Controls(relay);
			relay.mainCamera.AddComponent<LookAtTheTarget>().enabled = false;
			var tt = main.AddComponent<InitializeMultiplayerTimeTrialMode>();
			var mm = main.AddComponent<MultiplayerMode>();
			main.AddComponent<CheckpointMode>().enabled = false;   // the cars' CheckPointChecker reads its time
			Make("cars");
			var spawn = Make("spawn");
			for (int i = 0; i < 4; i++) Make("spawn" + i, spawn.transform).transform.position = new Vector3(10 * i, 0, 0);
			tt.spawnPosition = mm.spawnPosition = spawn.transform;
			tt.camLookAt = Make("Main Camera", null, typeof(Camera), typeof(CamSmoothLookAtFromPos)).GetComponent<CamSmoothLookAtFromPos>();
			Make("orbit", null, typeof(CamMouseOrbit));
			tt.smLookAt = relay.mainCamera.GetComponent<LookAtTheTarget>();
			tt.targetFSMObject = mm.targetFSMObject = Make("StartCameraPath");
			tt.targetFSMObject.AddComponent<PlayMakerFSM>().FsmName = "CameraFlyBy";
			tt.laserLookAtTarget = new LookAtTarget[0];
			tt.conePrefab = new[] { Player.Prefab(() => Make("ConeMulti", null, typeof(BoxCollider), typeof(NetworkView), typeof(pickableObject))) };
			tt.coneSpawnPoint = Make("coneSpawn").transform;
			tt.coneSpawnRadius = 20f;
			foreach (string l in new[] { "timeLeft", "count", "highScore", "gameOver", "totalTime", "difficulty" }) Make(l, null, typeof(UILabel));
			UILabel L(string n) { return GameObject.Find(n).GetComponent<UILabel>(); }
			tt.timeLeftLabel = L("timeLeft"); tt.countLabel = L("count"); tt.highScoreLabel = L("highScore");
			tt.gameOverLabel = mm.gameOverLabel = L("gameOver"); tt.totalTimeLabel = mm.totalTimeLabel = L("totalTime"); tt.difficultyLabel = L("difficulty");
			tt.gameOverWindow = Make("gameOverWindow");
			tt.continueButton = Make("continueButton", null, typeof(UIImageButton)).GetComponent<UIImageButton>();
			tt.startMultButton = mm.startMultButton = Make("startMultButton", null, typeof(UIImageButton)).GetComponent<UIImageButton>();
			tt.restartButton = mm.restartButton = Make("restartButton", null, typeof(UIImageButton)).GetComponent<UIImageButton>();
			tt.rankObject = RankPanel("rank");
			mm.rankObject = RankPanel("rankMulti");
		});
	}

	static UIAnchor RankPanel(string name)
	{
		var anchor = Make(name, null, typeof(UIAnchor));
		var panel = Make("Panel", anchor.transform);
		foreach (string l in new[] { "rank", "name", "count" }) Make(l, panel.transform, typeof(UILabel));
		anchor.SetActive(false);
		return anchor.GetComponent<UIAnchor>();
	}

	/// <summary>The rows of a rank panel: rank, name and count labels' text.</summary>
	public static string[] Ranking(UIAnchor panel)
	{
		return new[] { "rank", "name", "count" }.Select(l => panel.transform.Find("Panel/" + l).GetComponent<UILabel>().text).ToArray();
	}

	/// <summary>Another peer's car: its Network.Instantiate of the car prefab, then the buffered RPCs its NetworkRigidbody sends.</summary>
	public static GameObject RemoteCar(NetworkPlayer owner, string name, Vector3 at, string car = "car1")
	{
		GameObject go = Network.HostInstantiate((GameObject)Resources.Load(car), at, Quaternion.identity, owner);
		NetworkView view = go.GetComponent<NetworkView>();
		Network.HostDeliverRPC(view, "receiveInit", owner);
		Network.HostDeliverRPC(view, "receiveOwner", owner, owner);
		Network.HostDeliverRPC(view, "receiveName", owner, name);
		Network.HostDeliverRPC(view, "receiveBoardInfo", owner, car, name, "");
		return go;
	}
}
