/*
 * Drives the multiplayer menus and race in a simulated host, with the master server, the network
 * and remote peers faked by test scenes, and checks scenes, lobby state and the RPCs the host
 * sends. OpenHosts is the shared entry: it sets the player name, loads the main scene, waits for
 * the lobby to learn its master server address and then opens the join menu. CreateHost builds on
 * it by storing the host's choices in prefs before pressing create. Each test ends with
 * NoExceptions, which logs every collected exception before asserting there are none.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The multiplayer lobby and race: the hosts menu from the master server, joining a host, creating one, the lobby's
// players, the start for all, the race and its ranking, the cars' state, and leaving or failing back a menu.
public class MultiplayerTests : HostTest
{
	/// <summary>
	/// Output sink for xUnit, so a failing test shows the collected exceptions' full text.
	/// </summary>
	readonly ITestOutputHelper log;
	public MultiplayerTests(ITestOutputHelper log) { this.log = log; }
	/// <summary>
	/// Writes each exception before the assert, so the failure output carries stack traces rather
	/// than only a non-empty collection.
	/// </summary>
	void NoExceptions() { foreach (var e in Player.Exceptions) log.WriteLine(e.ToString()); Assert.Empty(Player.Exceptions); }

	/// <summary>
	/// Reads a label's TextKey under the hosts panel; a missing path makes GameObject.Find return
	/// null and the test fails with a null reference.
	/// </summary>
	static string Text(string path) { return GameObject.Find("panel/hosts/" + path).GetComponent<UILabelDynamic>().TextKey; }

	// The main menu, its lobby having read network_pref.txt, then multiplayer and join pressed: the hosts menu.
	internal static NetworkLobby OpenHosts()
	{
		// The name stored here is the one the client later sends as the second addPlayer argument.
		PlayerPrefsWrapper.SetString("playerName", "Ali");
		// The scenes are registered before LoadLevel so the level names resolve.
		MultiplayerScenes.Register();
		Application.LoadLevel(MultiplayerScenes.Main);
		MenuScenes.StartUpSync();
		Player.RunSeconds(1.5f);
		// RunUntil gives false when it times out, so a lobby that never gets its master server
		// address fails here instead of on a later menu.
		Assert.True(Player.RunUntil(() => MultiplayerScenes.Lobby.MasterServerIP != ""));
		GameObject.Find("multiplayer").SendMessage("OnClick");
		MenuScenes.Press("multiplayerJoin");
		// The same lobby object is read again by the tests after later scene loads, as its state
		// checks show.
		return MultiplayerScenes.Lobby;
	}

	[Fact]
	public void Join_HostListedAndChosen_ConnectsAndListsThePlayersByName()
	{
		// The remote host is announced before the menu opens so the hosts list can include it.
		MultiplayerScenes.RemoteHost("Omar's game");
		NetworkLobby lobby = OpenHosts();
		Assert.Equal("127.0.0.1", lobby.MasterServerIP);
		Assert.Equal(23466, MasterServer.port);
		Assert.Equal("multiplayer", PlayerPrefsWrapper.GetString("selected_gameMode"));
		Assert.Equal(MultiplayerScenes.Hosts, Application.loadedLevelName);
		// Four seconds let the host list arrive and fill row host_0.
		Player.RunSeconds(4f);
		Assert.Equal("JointHostState", lobby.state);
		GameObject host = GameObject.Find("panel/hosts/host_0");
		Assert.Equal("Omar's game", Text("host_0/hostLabel"));
		Assert.Equal("Desert", Text("host_0/levelLabel"));
		Assert.Equal("hard", Text("host_0/difficultyLabel"));
		Assert.Equal("1/4", Text("host_0/playersLabel"));
		Assert.True(GameObject.Find("panel/hosts/host_0/lap").GetComponent<UITextureDynamic>().enabled);

		MenuScenes.Press("connect");                     // none chosen yet: no connection, the hosts menu stays
		Assert.False(Network.isClient);
		Assert.Equal(MultiplayerScenes.Hosts, Application.loadedLevelName);
		// Passing the row's GameObject selects it as a click on the row would.
		lobby.SendMessage("SetCurrentHost", host);
		MenuScenes.Press("connect");
		Assert.True(Network.isClient);
		Assert.Equal(MultiplayerScenes.Players, Application.loadedLevelName);
		// Single also fails if addPlayer was sent more than once; the third argument is false for
		// a client and true for the server's own entry.
		NetworkRPCRecord added = Network.HostSent.Single(r => r.name == "addPlayer");
		Assert.Equal(new object[] { Network.player, "Ali", false }, added.args);
		// A client's only connection is the server, at index 0.
		NetworkPlayer server = Network.connections[0];
		MultiplayerScenes.FromPeer(server, "addPlayer", server, "Omar", true);
		Player.RunSeconds(2.5f);
		// Rows are sorted by descending y, so the array runs top to bottom of the list.
		var rows = Object.FindObjectsOfType<MultiplayerUpdatePlayerIcon>().OrderBy(r => -r.transform.position.y).ToArray();
		Assert.Equal(new[] { "Ali", "Omar" }, rows.Select(r => r.nameLabel.TextKey));
		Assert.True(rows.Single(r => r.nameLabel.TextKey == "Omar").icon.enabled);
		// The local player's own row is the one coloured red.
		Assert.Equal(Color.red, rows.Single(r => r.nameLabel.TextKey == "Ali").nameLabel.color);
		NoExceptions();
	}

	// Create pressed on the hosts menu (the master server answers), the host's choices, then create: a registered server.
	internal static NetworkLobby CreateHost()
	{
		// These prefs are what the lobby reads back as LevelToLoad, Difficulty, Mode and
		// MaxPlayers.
		PlayerPrefsWrapper.SetString("serverName", "Ali's race");
		PlayerPrefsWrapper.SetString("selected_track", "Desert");
		PlayerPrefsWrapper.SetString("difficulty", "hard");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers", 4);
		NetworkLobby lobby = OpenHosts();
		MenuScenes.Press("create");
		// The wait lets the master server answer before the create menu is checked.
		Player.RunSeconds(1.5f);
		Assert.Equal(MultiplayerScenes.Create, Application.loadedLevelName);
		MenuScenes.Press("createServer");
		// One second for the server to start and register before the caller checks it.
		Player.RunSeconds(1f);
		return lobby;
	}

	[Fact]
	public void Create_ServerRegisteredWithTheChoices_StartLoadsTheTrackForAllWhenReady()
	{
		NetworkLobby lobby = CreateHost();
		Assert.True(Network.isServer);
		Assert.Equal(MultiplayerScenes.Players, Application.loadedLevelName);
		Assert.Equal("CreateHostState", lobby.state);
		// Lapes is 1 even though no pref sets it here.
		Assert.Equal(new object[] { "Desert", "hard", 1, "lap", 4 }, new object[] { lobby.LevelToLoad, lobby.Difficulty, lobby.Lapes, lobby.Mode, lobby.MaxPlayers });
		// With four players at most, the server accepts 3 connections: 4 minus the host itself.
		Assert.Equal(3, Network.maxConnections);

		NetworkPlayer omar = Network.HostConnectPlayer();
		MultiplayerScenes.FromPeer(omar, "addPlayer", omar, "Omar", false);
		// The list is requested as another client would, to see the registration from outside.
		MasterServer.RequestHostList("sollaNor_Racing");
		Player.RunSeconds(2.5f);
		HostData own = MasterServer.PollHostList().Single();
		Assert.Equal("Ali's race", own.gameName);
		// The comment packs the track, game type and difficulty after a leading False.
		Assert.Equal("False Desert lap hard", own.comment);
		// Two players: the host plus the one peer connected above.
		Assert.Equal(2, own.connectedPlayers);
		Assert.Equal(new[] { "Ali", "Omar" }, Object.FindObjectsOfType<MultiplayerUpdatePlayerIcon>().OrderBy(r => -r.transform.position.y).Select(r => r.nameLabel.TextKey));

		// The track is registered before start so the LoadLevel it triggers finds it.
		RaceScenes.RegisterTrack();
		PlayerPrefsWrapper.SetString("car_body_model", "car2");   // spawned with Network.Instantiate
		MenuScenes.Press("start");
		Player.RunSeconds(1f);
		Assert.Equal("14", Object.FindObjectOfType<ServerCountStart>().label.TextKey);   // Omar is not ready: 15, 14... to the start
		// LoadLevel is held back while any peer has not reported ready.
		Assert.DoesNotContain(Network.HostSent, r => r.name == "LoadLevel");
		MultiplayerScenes.FromPeer(omar, "playerIsReadyToStart", omar);
		Player.RunSeconds(1.5f);
		// Within 1.5 seconds of the last ready report the server sends LoadLevel once, with the
		// track as its first argument.
		NetworkRPCRecord load = Network.HostSent.Single(r => r.name == "LoadLevel");
		Assert.Equal("Desert", load.args[0]);
		Assert.Equal(RaceScenes.Track, Application.loadedLevelName);
		MultiplayerScenes.FromPeer(omar, "playerLevelIsLoaded", omar);
		Assert.True(Player.RunUntil(() => RaceScenes.System.raceStarted, 5f));
		// The "lap" game type chosen earlier becomes RacingSystem.GameMode.Lap.
		Assert.Equal(RacingSystem.GameMode.Lap, RaceScenes.System.mode);
		Assert.Contains(Network.HostSent, r => r.name == "receiveDoCount");
		NoExceptions();
	}

	[Fact]
	public void Failures_NoHostChosenUnreachableMasterOrGoneHost_StayOrGoBackAMenu()
	{
		NetworkLobby lobby = OpenHosts();
		Player.RunSeconds(2f);
		GameObject connect = GameObject.Find("connect");      // no host listed: join is greyed and can't be pressed
		Assert.False(connect.GetComponent<Collider>().enabled);
		Assert.Equal(Color.black, connect.transform.Find("texture").GetComponent<UITexture>().color);
		HostData gone = MultiplayerScenes.RemoteHost("Omar's game");
		Player.RunSeconds(4f);
		// Once the refreshed list shows a host, the connect button's collider is enabled again.
		Assert.True(connect.GetComponent<Collider>().enabled);

		lobby.SendMessage("SetCurrentHost", GameObject.Find("panel/hosts/host_0"));
		MasterServer.HostRemoveRemote(gone);              // the host shut down meanwhile
		MenuScenes.Press("connect", 6);                  // the players menu opens, the connection fails: back a menu
		Assert.False(Network.isClient);
		Assert.Equal(MultiplayerScenes.Hosts, Application.loadedLevelName);
		// Back from the hosts menu leads to the main scene.
		MenuScenes.Press("back");
		Assert.Equal(MultiplayerScenes.Main, Application.loadedLevelName);

		MasterServer.HostReachable = false;               // the master server doesn't answer the hosts menu
		GameObject.Find("multiplayer").SendMessage("OnClick");
		MenuScenes.Press("multiplayerJoin");
		Player.RunSeconds(2f);
		Assert.Equal(MultiplayerScenes.Main, Application.loadedLevelName);
		// The lobby from the first OpenHosts call ends in EndState when the master server does not
		// answer.
		Assert.Equal("EndState", lobby.state);
		NoExceptions();
	}
}
