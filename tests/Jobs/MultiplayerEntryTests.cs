/*
 * Covers the ways into multiplayer against a local GameServer, which is started per test and
 * stopped in Dispose. It also uses a fake DNS map and a master server reachability switch.
 * ProfileMenuWith loads the profile menu with every profile pointing at the server and adds the
 * chosen multiplayer button. OpenServers loads the physical servers scene and returns the lobby
 * before it reads its settings file. Answered waits for SDNet's pending request to finish and then
 * lets a few frames pass so that scenes react to the reply.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The ways into multiplayer: the multiplayer buttons that want a logged-in profile first (MultiplayerGameButton,
// MultiplayerGameButton2, against GameServer), the physical servers found by DNS (MultiplayerInitializer,
// NetworkPhysicalServersFiller, PhysicalServerInformation), the join button's master server check (MultiplayerJoinButton,
// MultiplayerInit), the NAT test (NetworkTestConnectionCommand), and the default car on the cones track with its driver.
public class MultiplayerEntryTests : HostTest
{
	/// <summary>
	/// Logs each exception before the emptiness check, so a failing run shows what went wrong.
	/// </summary>
	readonly ITestOutputHelper log;
	readonly GameServer server = new GameServer();
	public MultiplayerEntryTests(ITestOutputHelper log) { this.log = log; }
	/// <summary>
	/// The server is stopped before the base cleanup runs.
	/// </summary>
	public override void Dispose() { server.Stop(); base.Dispose(); }
	void NoExceptions() { foreach (var e in Player.Exceptions) log.WriteLine(e.ToString()); Assert.Empty(Player.Exceptions); }

	static string Notice { get { return ProfileScenes.Notice; } }
	/// <summary>
	/// RunUntil must report success, so a request that never finishes fails the test.
	/// </summary>
	static void Answered() { Assert.True(Player.RunUntil(() => !SDNet.Instance.IsBussy)); Player.RunFrames(5); }
	static void Type(string path, string text) { ProfileScenes.Type(path, text); }

	// The profile menu (the manager with ProfileManager) against the server, its start-up sync answered, with the multiplayer button T.
	GameObject ProfileMenuWith<T>() where T : Component
	{
		server.Accounts["ann@example.com"] = new GameServer.Account { Login = "ann@example.com", Password = "pw" };
		string url = server.Start();
		// All three profiles point at the same server, so whichever profile is current talks to
		// it.
		foreach (string p in new[] { "Profile1", "Profile2", "Profile3" }) PlayerPrefsWrapper.SetStringToProfile(p, "ServerUrl", url);
		MultiplayerScenes.Register();
		ProfileScenes.Register();
		Load(ProfileScenes.Menu);
		// A short run lets the start-up sync request begin before Answered waits for its reply.
		Player.RunSeconds(0.2f);
		Answered();
		GameObject button = null;
		// A UIRadioButton sits beside the tested button because the second test reads its
		// isActive.
		Player.Build(() => button = new GameObject("multiplayerGame", typeof(UIRadioButton), typeof(T)));
		return button;
	}

	[Fact]
	public void MultiplayerButton_NotLoggedIn_AsksForTheLoginThenSyncsAndOpensTheHosts_LoggedInOpensThemAtOnce()
	{
		GameObject button = ProfileMenuWith<MultiplayerGameButton>();
		button.SendMessage("OnPress", true);
		Answered();
		Assert.Equal("log_in_menu", Application.loadedLevelName);
		Assert.False(PRMGR.Instance.IsProfileLogged(0));

		Type("LogInButton/name", "ann@example.com"); Type("LogInButton/password", "wrong");
		GameObject.Find("LogInButton").SendMessage("OnPress", true);
		Answered();
		Assert.Equal("log_in_menu", Application.loadedLevelName);   // a wrong password: still at the login
		Type("LogInButton/password", "pw");
		GameObject.Find("LogInButton").SendMessage("OnPress", true);
		Answered();
		// Waiting twice lets another request that starts after the login finish before the checks.
		Answered();
		Assert.True(PRMGR.Instance.IsProfileLogged(0));
		// The server stored the new profile under the local profile's UUID with the account's
		// login.
		Assert.Equal("ann@example.com", server.Profiles[PRMGR.Instance.GetProfileUUID(0)].Login);
		Assert.Equal(MultiplayerScenes.Hosts, Application.loadedLevelName);

		Application.LoadLevel(ProfileScenes.Menu);
		Player.RunFrames(3);
		int levels = Player.LoadedLevels.Count;
		Player.Build(() => new GameObject("multiplayerGame", typeof(MultiplayerGameButton)));
		MenuScenes.Press("multiplayerGame");               // logged in now: no login, the hosts at once
		// Skip keeps only the loads after the press: exactly one hosts scene.
		Assert.Equal(new[] { MultiplayerScenes.Hosts }, Player.LoadedLevels.Skip(levels));
		NoExceptions();
	}

	[Fact]
	public void MultiplayerButton2_ServerLost_SyncFailsAndTheButtonIsDeactivated()
	{
		GameObject button = ProfileMenuWith<MultiplayerGameButton2>();
		button.SendMessage("Activate");
		// The server stops after activation but before the click, so the sync that the click
		// starts has nothing to reach.
		server.Stop();
		button.SendMessage("OnClick");
		Answered();
		Assert.StartsWith("sync failed", ProfileScenes.Notice);
		Assert.False(button.GetComponent<UIRadioButton>().isActive);
		Assert.Equal(ProfileScenes.Menu, Application.loadedLevelName);
		NoExceptions();
	}

	NetworkLobby OpenServers()
	{
		PlayerPrefsWrapper.SetString("playerName", "Ali");
		PlayerPrefsWrapper.SetString("ServerUrl", server.Start());
		MultiplayerEntryScenes.Register();
		Load(MultiplayerEntryScenes.Servers);
		MenuScenes.StartUpSync();                        // its "sync succeed" comes before the initializer's notice (at 0.6 s)
		Player.RunSeconds(0.55f);                        // before the lobby reads network_pref.txt (at 1 s)
		return MultiplayerScenes.Lobby;
	}

	[Fact]
	public void PhysicalServers_FoundByDns_OneChosenByPing_JoinChecksTheMasterServerAndOpensTheHosts()
	{
		foreach (string host in new[] { "srv1.gameserver.example", "srv1.gameservers.example", "srv2.gameservers.example" })
			Dns.HostAddresses[host] = "127.0.0.1";   // this machine's resolver answering for the game's servers
		// The last host has no DNS entry, and the checks below find two server entries.
		NetworkLobby lobby = OpenServers();
		Assert.Equal(new object[] { "127.0.0.1", 23466, "127.0.0.1", 50005, 30 },
			new object[] { lobby.MasterServerIP, lobby.MasterServerPort, lobby.FacilitatorIP, lobby.FacilitatorPort, lobby.SendRate });
		Assert.Equal("InitState", lobby.state);
		// After 3.2 seconds the filler has placed its entries, which are then sorted by x
		// position.
		Player.RunSeconds(3.2f);
		var entries = Object.FindObjectsOfType<PhysicalServerInformation>().OrderBy(e => e.transform.localPosition.x).ToArray();
		Assert.Equal(new[] { "server_1", "server_2" }, entries.Select(e => e.name));
		Assert.Equal("Server 2", entries[1].transform.Find("hostLabel").GetComponent<UILabelDynamic>().TextKey);
		GameObject join = GameObject.Find("join");
		Assert.Null(join);

		// A wrong port is set before the click, and the click writes the lobby settings back to
		// 23466.
		lobby.MasterServerPort = 1;
		entries[1].SendMessage("OnClick");
		Player.RunFrames(2);
		Assert.Equal(23466, lobby.MasterServerPort);
		join = GameObject.Find("join");
		Assert.True(join.activeSelf);

		var test = join.AddComponent<NetworkTestConnectionCommand>();
		var failed = join.AddComponent<ShowMessageCommand>();
		failed.message = "connection test failed";
		test.OnFailed.Add(failed);
		test.Do();                                   // polled while Undetermined, then a private address with NAT punchthrough: nothing to report
		Player.RunSeconds(1.1f);
		// The empty data shows that the failure command received nothing.
		Assert.Equal("", failed.data);

		MenuScenes.Press("join");
		Player.RunSeconds(1.1f);
		Assert.Equal(MultiplayerEntryScenes.JoinedHosts, Application.loadedLevelName);
		// Joining also stores the game mode pref.
		Assert.Equal("multiplayer", PlayerPrefsWrapper.GetString("selected_gameMode"));
		Player.RunSeconds(1f);
		// After another second the lobby is back in its initial state.
		Assert.Equal("InitState", lobby.state);
		NoExceptions();
	}

	[Fact]
	public void PhysicalServers_NoneResolve_NoServerAvaliable_UnreachableMasterDeactivatesJoin_NoLobbyIsReported()
	{
		NetworkLobby lobby = OpenServers();
		Assert.Equal("No Physical Server Avaliable", Notice);   // the initializer's lookup
		// Because no host resolved, the lobby has no master server address.
		Assert.Equal("", lobby.MasterServerIP);
		Player.RunSeconds(3.2f);
		Assert.Equal("No Physical Server Avaliable", Notice);   // the filler's srv1..srv5
		Assert.Empty(Object.FindObjectsOfType<PhysicalServerInformation>());

		GameObject join = Object.FindObjectOfType<NetworkPhysicalServersFiller>().joinButton;
		// The join button is forced on, since with no servers the filler leaves it hidden.
		join.SetActive(true);
		join.SendMessage("Activate");
		MasterServer.HostReachable = false;
		var test = join.AddComponent<NetworkTestConnectionCommand>();
		var failed = join.AddComponent<ShowMessageCommand>();
		test.OnFailed.Add(failed);
		test.Do();
		Player.RunSeconds(1.1f);
		// The second Do runs after the unreachable master is set and the first test has had time,
		// and it passes "Error" to the failure command.
		test.Do();
		Assert.Equal("Error", failed.data);

		MenuScenes.Press("join");
		Player.RunSeconds(2.1f);
		Assert.Equal("failed to connect masterserver", Notice);
		// The failed master server check deactivates the join button and leaves the servers scene
		// loaded.
		Assert.False(join.GetComponent<UIRadioButton>().isActive);
		Assert.Equal(MultiplayerEntryScenes.Servers, Application.loadedLevelName);

		Object.Destroy(lobby.gameObject);                // the hosts menu opened without a lobby
		Application.LoadLevel(MultiplayerEntryScenes.JoinedHosts);
		Player.RunFrames(3);
		Assert.Equal("MultiplayerInit lobby is null", Notice);
		NoExceptions();
	}

	[Fact]
	public void Cones_NoCarChosen_TheDefaultCarJoinsTheMatchWithItsDriver()
	{
		// The host is created first so the cones track starts a hosted match.
		MultiplayerTests.CreateHost();
		MultiplayerScenes.RegisterCones(RaceScenes.Track);
		MenuScenes.Press("start");
		Player.RunSeconds(0.5f);
		GameObject car = Object.FindObjectOfType<InitializeMultiplayerTimeTrialMode>().playerCar;
		Assert.Equal("LandCruiser(Clone)", car.name);
		// The car belongs to this player and sits under "cars". It was created through a buffered
		// Network.Instantiate whose first argument is the prefab name.
		Assert.Equal(Network.player, car.GetComponent<NetworkRigidbody>().owner);
		Assert.Same(GameObject.Find("cars").transform, car.transform.parent);
		Assert.Contains(Network.HostBuffered, r => r.name == "Network.Instantiate" && (string)r.args[0] == "LandCruiser");
		PrepareRacer driver = car.transform.Find("RacerSeatPosition").GetComponentInChildren<PrepareRacer>();
		Assert.NotNull(driver);                          // a plain copy of the Racer prefab: no receiveRacer, its own suit
		Assert.StartsWith("racerSuit", driver.transform.Find("body").GetComponent<SkinnedMeshRenderer>().material.name);
		NoExceptions();
	}
}
