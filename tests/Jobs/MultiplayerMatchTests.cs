/*
 * Exercises the networked cones match from the host side and from a client's, the car-state stream
 * between copies, the lobby's profile data and the lobby flow. Other peers are simulated: FromPeer
 * and HostDeliverRPC bring RPCs in as if from them, HostSent and HostBuffered record what this
 * side sent, and HostWriteState with HostReadState moves one car's serialized state into another
 * copy. JoinOnCones makes the local player, named Ali in the rankings and lobby, a client in
 * Omar's game on the cones track, while the host test creates the server itself. Every test ends
 * through NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The multiplayer match on a cones track (InitializeMultiplayerTimeTrialMode beside MultiplayerMode): the start, cones,
// timer, the score and ranking RPCs and the winner; the cars' state through NetworkRigidbody; the lobby's profile data.
public class MultiplayerMatchTests : HostTest
{
	/// <summary>
	/// NoExceptions writes each exception's text here before asserting, so a failing run shows them
	/// rather than only a non-empty collection.
	/// </summary>
	readonly ITestOutputHelper log;
	public MultiplayerMatchTests(ITestOutputHelper log) { this.log = log; }
	void NoExceptions() { foreach (var e in Player.Exceptions) log.WriteLine(e.ToString()); Assert.Empty(Player.Exceptions); }

	/// <summary>
	/// Looked up by name on every access, not cached, so after a restart reloads the track Cones
	/// returns the new MAIN's component.
	/// </summary>
	static GameObject Main { get { return GameObject.Find("MAIN"); } }
	static InitializeMultiplayerTimeTrialMode Cones { get { return Main.GetComponent<InitializeMultiplayerTimeTrialMode>(); } }

	[Fact]
	public void Match_HostCollectsMoreCones_RankedFirstAndWinsWhenTheTimeIsUp()
	{
		PlayerPrefsWrapper.SetInt("gameTime", 3);      // as the host's time button saves it
		MultiplayerTests.CreateHost();
		MultiplayerScenes.RegisterCones(RaceScenes.Track);
		NetworkPlayer omar = Network.HostConnectPlayer();
		MultiplayerScenes.FromPeer(omar, "addPlayer", omar, "Omar", false);
		MultiplayerScenes.FromPeer(omar, "playerIsReadyToStart", omar);
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		MenuScenes.Press("start");
		Player.RunSeconds(0.5f);
		Assert.Equal(RaceScenes.Track, Application.loadedLevelName);
		InitializeMultiplayerTimeTrialMode tt = Cones;
		// The host owns its car's NetworkRigidbody, and the car's seat holds exactly one driver.
		Assert.Equal(Network.player, tt.playerCar.GetComponent<NetworkRigidbody>().owner);
		Assert.Single(Network.HostBuffered, r => r.name == "receiveRacer");   // one driver for the peers
		Assert.Equal(1, utiles.findChildByName(tt.playerCar, "RacerSeatPosition").transform.childCount);
		MultiplayerScenes.RemoteCar(omar, "Omar", new Vector3(10, 0, 0));

		// The start press hides the button, stops the fly-by and buffers StartMultiplayerMode and
		// fixCameraAndStart for every peer; the test then calls StartMultiplayerMode itself.
		Main.SendMessage("PreStartMultiplayerMode");   // the host's start button
		Assert.False(tt.startMultButton.gameObject.activeSelf);
		Assert.Contains("StopFlyBy", tt.targetFSMObject.GetComponent<PlayMakerFSM>().Fsm.EventLog);
		Assert.Equal(new object[] { 1 }, Network.HostBuffered.Single(r => r.name == "StartMultiplayerMode").args);   // the laps, for all
		Assert.Contains(Network.HostBuffered, r => r.name == "fixCameraAndStart");
		tt.StartMultiplayerMode();                      // the fly-by FSM at its end
		Player.RunSeconds(0.2f);
		GameObject cone = tt.nextCone;
		Assert.Equal("ConeMulti(Clone)", cone.name);
		Assert.Same(cone.transform, tt.camLookAt.target);

		// Each rank label has three lines, places, names and scores; Omar's 2 against the host's 0
		// puts him first, and MultiplayerMode's own board leaves the score line empty.
		MultiplayerScenes.FromPeer(omar, "updateScore", omar, 2);
		Assert.Equal(new[] { "\n1\n2", "\nOmar\nAli", "\n2\n0" }, MultiplayerScenes.Ranking(tt.rankObject));
		Assert.Equal(new[] { "\n1\n2", "\nOmar\nAli", "\n\n" }, MultiplayerScenes.Ranking(Main.GetComponent<MultiplayerMode>().rankObject));
		for (int i = 0; i < 3; i++) { Main.SendMessage("coneCollected", 1f); Player.Step(); }   // as the cone's pickup does
		Assert.Equal("Cones Collected: 3", tt.countLabel.text);
		// Unity's overloaded == reports a destroyed object as null, which Assert.Null would not;
		// the collected cone is gone and one new pickable replaces it.
		Assert.True(cone == null);
		Assert.Single(Object.FindObjectsOfType<pickableObject>());
		// The last updateScore sent carries the host's player and 3, which puts Ali above Omar's
		// 2.
		Assert.Equal(new object[] { Network.player, 3 }, Network.HostSent.Last(r => r.name == "updateScore").args);
		Assert.Equal(new[] { "\n1\n2", "\nAli\nOmar", "\n3\n2" }, MultiplayerScenes.Ranking(tt.rankObject));

		Player.RunSeconds(1f);
		Assert.Equal("Time Left: 0:2:0", tt.timeLeftLabel.text);
		// Game over follows within 5 s and names Ali, the higher score; time runs at a quarter and
		// the orbit camera targets the winner's car, here the host's own.
		Assert.True(Player.RunUntil(() => tt.isGameOver, 5f));
		Assert.Equal("Ali WINS!!!", tt.gameOverLabel.text);
		Assert.Equal(0.25f, Time.timeScale);
		Assert.True(tt.restartButton.gameObject.activeSelf);
		Assert.Same(tt.playerCar.transform, Object.FindObjectOfType<CamMouseOrbit>().target);
		Assert.Empty(Object.FindObjectsOfType<pickableObject>());

		tt.sendRestartGameRPC();                        // the host's restart button: the track again for all
		Player.RunFrames(3);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Cones.isGameOver);
		Assert.Single(Object.FindObjectsOfType<InitializeMultiplayerTimeTrialMode>());
		NoExceptions();
	}

	// Ali joins Omar's game, both ready: Omar's server loads the cones track here.
	static InitializeMultiplayerTimeTrialMode JoinOnCones(out NetworkPlayer server)
	{
		// The 4 s wait lets the announced game reach the lobby's host list before host_0 is chosen
		// and connect pressed; the server is then the first connection.
		MultiplayerScenes.RemoteHost("Omar's game");
		NetworkLobby lobby = MultiplayerTests.OpenHosts();
		MultiplayerScenes.RegisterCones(RaceScenes.Track);
		Player.RunSeconds(4f);
		lobby.SendMessage("SetCurrentHost", GameObject.Find("panel/hosts/host_0"));
		MenuScenes.Press("connect");
		server = Network.connections[0];
		MultiplayerScenes.FromPeer(server, "addPlayer", server, "Omar", true);
		// The server's LoadLevel brings the track up, and 0.5 s lets it load before Cones is read.
		MultiplayerScenes.FromPeer(server, "LoadLevel", RaceScenes.Track, 1, 0f);
		Player.RunSeconds(0.5f);
		return Cones;
	}

	[Fact]
	public void Match_AsClient_TheServerSpawnsConesKeepsTheTimeAndEndsTheRound()
	{
		PlayerPrefsWrapper.SetInt("gameTime", 3);       // only a server reads it
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		InitializeMultiplayerTimeTrialMode tt = JoinOnCones(out NetworkPlayer server);
		Assert.Equal(RaceScenes.Track, Application.loadedLevelName);
		// With no updateTimer yet the client shows 16:40:0, which is 1000 s in the same
		// minutes-and-seconds form as the 1:0:0 that 60 from the server produces.
		Assert.Equal("Time Left: 16:40:0", tt.timeLeftLabel.text);
		GameObject omarCar = MultiplayerScenes.RemoteCar(server, "Omar", new Vector3(10, 0, 0));
		Network.HostDeliverRPC(Main.networkView, "updateTimer", server, 60);
		Assert.Equal("Time Left: 1:0:0", tt.timeLeftLabel.text);

		tt.StartMultiplayerMode();                       // a client asks for a cone but doesn't spawn one
		Assert.Contains(Network.HostSent, r => r.name == "coneHit");
		Assert.Null(tt.nextCone);
		// The server's spawn is simulated with HostInstantiate; lookAtCurrentCone sends only the
		// cone's name, which the client resolves to that object.
		GameObject cone = Network.HostInstantiate(tt.conePrefab[0], Vector3.zero, Quaternion.identity, server);
		Network.HostDeliverRPC(Main.networkView, "lookAtCurrentCone", server, cone.name);
		Player.RunSeconds(0.2f);
		Assert.Same(cone, tt.nextCone);
		Assert.Same(cone.transform, tt.camLookAt.target);

		// Omar's 4 beat the client's 1, so game over names Omar; a client gets no restart button,
		// loses its controls and has the orbit camera on Omar's car.
		MultiplayerScenes.FromPeer(server, "updateScore", server, 4);
		Main.SendMessage("coneCollected", 1f);
		Network.HostDeliverRPC(Main.networkView, "showMultiGameOver", server);
		Assert.Equal("Omar WINS!!!", tt.gameOverLabel.text);
		Assert.False(tt.restartButton.gameObject.activeSelf);
		Assert.False(Main.GetComponent<RelayGUIInput>().enableControls);
		Assert.Same(omarCar.transform, Object.FindObjectOfType<CamMouseOrbit>().target);
		// Counted before the late cone, so the check shows no further updateScore went out.
		int sent = Network.HostSent.Count(r => r.name == "updateScore");
		Main.SendMessage("coneCollected", 1f);           // a cone touched after the time is up counts nothing
		Assert.Equal("Cones Collected: 1", tt.countLabel.text);
		Assert.Equal(sent, Network.HostSent.Count(r => r.name == "updateScore"));
		Assert.Equal(new[] { "\n1\n2", "\nOmar\nAli", "\n4\n1" }, MultiplayerScenes.Ranking(tt.rankObject));
		NoExceptions();
	}

	[Fact]
	public void CarState_WrittenBySenderReadByTheRemoteCopy_PutsItWhereTheSendersWasThenExtrapolates()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		InitializeMultiplayerTimeTrialMode tt = JoinOnCones(out NetworkPlayer server);
		GameObject mine = tt.playerCar, omarCar = MultiplayerScenes.RemoteCar(server, "Omar", new Vector3(30, 0, 0));
		Assert.Equal("Omar", omarCar.GetComponent<NetworkRigidbody>().name);
		Assert.Equal("Omar", omarCar.transform.Find("InfoBoard/Label(name)").GetComponent<UILabelDynamic>().TextKey);   // his board data
		Assert.Same(GameObject.Find("cars").transform, omarCar.transform.parent);

		mine.transform.position = new Vector3(5, 0, 7);
		mine.transform.rotation = Quaternion.Euler(0, 90, 0);
		mine.rigidbody.velocity = new Vector3(10, 0, 0);
		CarControl c = mine.GetComponent<CarControl>();
		c.motorInput = 0.8f; c.steerInput = -0.5f; c.gearInput = 2; c.brakeInput = 0.1f; c.handbrakeInput = 1f; c.flagOut = true;
		// One BitStream carries the local car's pose, velocity and every CarControl input; it is
		// read into Omar's copy as if from the server.
		BitStream state = Network.HostWriteState(mine.networkView);
		Network.HostReadState(omarCar.networkView, state, server);   // as the remote peer receives it
		CarControl remote = omarCar.GetComponent<CarControl>();
		remote.motorInput = 0f;                                      // local code between packets
		// After a step the streamed inputs have replaced the local motorInput of 0, while the copy
		// sits at the sender's position and rotation.
		Player.Step();
		Assert.Equal(new Vector3(5, 0, 7), omarCar.transform.position);
		Assert.True(Quaternion.Angle(mine.transform.rotation, omarCar.transform.rotation) < 0.01f);
		Assert.Equal(new object[] { 0.8f, -0.5f, 2, 0.1f, 1f, true }, new object[] { remote.motorInput, remote.steerInput, remote.gearInput, remote.brakeInput, remote.handbrakeInput, remote.flagOut });
		Assert.Equal(new Vector3(5, 0, 7), mine.transform.position);   // the sender's own car follows its physics, not the stream

		Player.RunSeconds(0.3f);                                     // no newer state: carried on at its speed, for at most 0.5 s
		float x = omarCar.transform.position.x;
		// From x = 5 at 10 m/s, 0.3 s carries the copy to about 8, checked as 6 to 9; one more
		// second adds no more than the rest of 0.5 s, 5 + 10 × 0.5 = 10, checked as up to 10.5.
		Assert.InRange(x, 6f, 9f);
		Player.RunSeconds(1f);
		Assert.InRange(omarCar.transform.position.x, x, 10.5f);
		NoExceptions();
	}

	[Fact]
	public void ProfileData_TheHostsDataReachesTheClientsLobby_BrokenDataIsRefused()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		JoinOnCones(out NetworkPlayer server);
		// The profile is dumped to one string for SetDataRPC; the lobby's static getters then
		// return each typed entry, and an absent key returns the default passed in.
		var data = new Profile("host", Profile.ProfileType.SaveMemory);   // the host's difficulty choice, dumped on its server start
		data.SetInt("quickXP", 40); data.SetInt("quickMoney", 500); data.SetInt("quickStar", 3);
		data.SetString("hostCar", "car2"); data.SetFloat("bonus", 1.5f);
		MultiplayerScenes.FromPeer(server, "SetDataRPC", data.Dump());
		Assert.Equal(40, NetworkLobby.GetInt("quickXP", 0));
		Assert.Equal("car2", NetworkLobby.GetString("hostCar"));
		Assert.Equal(1.5f, NetworkLobby.GetFloat("bonus"));
		Assert.Equal(-1f, NetworkLobby.GetFloat("none", -1f));
		MultiplayerScenes.FromPeer(server, "SetIntRPC", "quickMoney", 800);   // the host changed its difficulty
		Assert.Equal(800, NetworkLobby.GetInt("quickMoney", 0));

		NetworkLobby.Set("quickXP.type.2-key-");                     // an entry without its value: refused, the rest kept
		Assert.Equal(40, NetworkLobby.GetInt("quickXP", 0));
		NoExceptions();
	}

	static string StateOf(string player)
	{
		// Single fails if no icon, or more than one, shows the player's name.
		return Object.FindObjectsOfType<MultiplayerUpdatePlayerIcon>().Single(r => r.nameLabel.TextKey == player).stateLabel.TextKey;
	}

	[Fact]
	public void Lobby_ContinueNamesTheServer_GarageMarksTheCarChoiceForAll_EndLeaves()
	{
		NetworkLobby lobby = MultiplayerTests.OpenHosts();
		GameObject next = null;
		Player.Build(() =>                               // the server-name menu's continue button
		{
			next = new GameObject("continue");
			next.AddComponent<telvabex_multplayerContinue>().serverLabel = new GameObject("serverName", typeof(UILabel)).GetComponent<UILabel>();
			next.AddComponent<LoadMenuCommand>().menuScene = MultiplayerScenes.Players;
		});
		var label = next.GetComponent<telvabex_multplayerContinue>().serverLabel;
		// The typed name becomes the server's game name, saved under serverName and, 2.5 s later,
		// returned by the master server's host list.
		Assert.Equal("enter server name", label.text);
		label.text = "Sara's race";
		MenuScenes.Press("continue");
		Assert.True(Network.isServer);
		Assert.Equal("Sara's race", PlayerPrefsWrapper.GetString("serverName"));
		Player.RunSeconds(2.5f);
		MasterServer.RequestHostList(lobby.gameType);
		Player.RunFrames(2);
		Assert.Equal("Sara's race", MasterServer.PollHostList().Single().gameName);

		Assert.Equal(MultiplayerScenes.Players, Application.loadedLevelName);
		Player.RegisterScene("garage_menu", () => new GameObject("garage_menu").AddComponent<PopLastCommand>());
		// Opening the garage buffers "selecting car" for every peer; leaving it through
		// PopLastCommand changes Ali's state to "selecting done", each seen after 2.5 s.
		MenuScenes.Press("garageButton");
		Assert.Equal(new object[] { Network.player, "selecting car" }, Network.HostBuffered.Last(r => r.name == "setPlayerInfo").args);
		Assert.NotNull(GameObject.Find("garage_menu"));
		Player.RunSeconds(2.5f);
		Assert.Equal("selecting car", StateOf("Ali"));
		MenuScenes.Press("garage_menu");                 // back from the garage
		Assert.Null(GameObject.Find("garage_menu"));
		Player.RunSeconds(2.5f);
		Assert.Equal("selecting done", StateOf("Ali"));

		// Back disconnects the server, returns to the hosts scene and leaves the lobby in EndState
		// with an empty player list.
		MenuScenes.Press("back");
		Player.RunFrames(10);
		Assert.Equal(MultiplayerScenes.Hosts, Application.loadedLevelName);
		Assert.False(Network.isServer);
		Assert.Equal("EndState", lobby.state);
		Assert.Empty(lobby.playerList);
		NoExceptions();
	}
}
