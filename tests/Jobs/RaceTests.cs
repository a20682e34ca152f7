/*
 * Drives whole races on the host player through xUnit tests: each test stores its choices in
 * PlayerPrefsWrapper, registers and loads scenes through RaceScenes, advances time with
 * Player.Step, RunFrames or RunSeconds, and moves the player's car with RaceScenes.Drive. The
 * assertions then read RacingSystem and mode state, HUD labels and the prefs that the race and
 * results scenes write back. The Race helper stores the car, game type, laps and quick-race
 * rewards before it starts the race, so any other pref a test needs, such as the opponent count,
 * is set before calling it. Player.Exceptions collects script errors, and NoErrors checks that it
 * stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// A race: setting up, race and results in each mode, AI opponents, driving, power-ups, camera and HUD.
public class RaceTests : HostTest
{
	/// <summary>
	/// Most tests end with this, so a script error logged during the race fails the test even when
	/// every state assertion passed.
	/// </summary>
	static void NoErrors() { Assert.Empty(Player.Exceptions); }

	/// <summary>
	/// GameObject.Find returns null for a name that is not in the scene, so a misspelt name fails
	/// here with a NullReferenceException instead of an assertion.
	/// </summary>
	static void Click(string name) { GameObject.Find(name).SendMessage("OnClick"); }

	[Fact]
	public void SetUp_MenuChoicesThenGo_LoadTheTrackAndSetGameModeReadsThem()
	{
		// Both scenes are registered before the menu loads, because the GO press has to find the
		// track scene to load it.
		RaceScenes.RegisterMenu();
		RaceScenes.RegisterTrack();
		Load(RaceScenes.Menu);
		Assert.Equal("Desert", PlayerPrefsWrapper.GetString("selected_track"));   // LoadTracks activates the first track
		Click("elimination");
		Click("hard");
		Click("laps");          // shown 1: now 2
		Click("aiPlayers");     // shown 1: now 2
		// OnPress with true is the press-down that NGUI sends, and it is what starts the load.
		GameObject.Find("GO").SendMessage("OnPress", true);
		Player.RunFrames(2);

		Assert.Equal(RaceScenes.Track, Player.LoadedLevels.Last());
		var mode = Find<SetGameMode>();
		Assert.Equal(SetGameMode.GameType.Elimination, mode.currentGameType);
		Assert.True(Find<EliminationMode>().enabled);
		Assert.False(Find<LapMode>().enabled);
		RacingSystem rs = RaceScenes.System;
		Assert.Equal(RacingSystem.GameMode.Elimination, rs.mode);
		Assert.Equal(2, rs.LapNumber);
		// Both values come from the menu clicks above: one click on laps took the shown 1 to 2.
		Assert.Equal(20f, rs.eliminationTime);
		// The opponents are counted only after 1.5 s of play, not straight after the load.
		Player.RunSeconds(1.5f);
		Assert.Equal(2, rs.aiCars.Count);                                        // hard: the player's car and the next one
		Assert.Contains(rs.aiCars, car => car.name.StartsWith("car2"));
		NoErrors();
	}

	[Fact]
	public void SetUp_OtherWaysToGo_AndMistakesThatChangeNothing()
	{
		RaceScenes.RegisterMenu();
		RaceScenes.RegisterTrack();
		Load(RaceScenes.Menu);
		// With no stored track, the GO press below has nothing to load, and the final tuple
		// expects the key to read "".
		PlayerPrefsWrapper.DeleteKey("selected_track");
		var locked = Object.Instantiate(Resources.Load("TrackItem") as GameObject).GetComponent<LevelInformation>();
		locked.isLocked = true;
		locked.SendMessage("Activate");                                          // a locked track is not chosen
		GameObject.Find("GO").SendMessage("OnPress", true);                     // GO with no track does nothing
		var laps = Find<telvabex_changeLapButton>();
		// A default of -1 lets the final check tell a missing key apart from a stored 0.
		int lapsBefore = PlayerPrefsWrapper.GetInt("LapNumber", -1);
		laps.timeLabel.text = "9";                                               // a lap count not offered: no change
		laps.SendMessage("OnClick");
		Player.Step();
		// All three checks sit in one tuple: the track key is still empty, the lap count is
		// unchanged and the menu is still the loaded level.
		Assert.Equal(("", lapsBefore, RaceScenes.Menu), (PlayerPrefsWrapper.GetString("selected_track"), PlayerPrefsWrapper.GetInt("LapNumber", -1), Application.loadedLevelName));

		Player.Build(() =>                                                       // the drive menu: level grid and its go button
		{
			new GameObject("levels").AddComponent<telvabex_DriveSetter>();
			new GameObject(RaceScenes.Track).AddComponent<LevelInformation>().trackIndex = 0;
			new GameObject("go").AddComponent<Telvabex_goButton>();
		});
		// The grid gets the selected level object as its argument, and Go then loads the scene
		// named after that object.
		GameObject.Find("levels").SendMessage("OnSelectItem", GameObject.Find(RaceScenes.Track));
		GameObject.Find("go").SendMessage("Go");
		Player.RunFrames(2);
		Assert.Equal(RaceScenes.Track, Application.loadedLevelName);

		// The stored level wins over defaultToLoad, and afterwards the key holds defaultToLoad, so
		// the stored Menu value is used a single time.
		PlayerPrefsWrapper.SetString("racingLevelToLoad", RaceScenes.Menu);     // the loader scene: the stored level, once
		Player.Build(() => new GameObject("loader").AddComponent<RacingLoader>().defaultToLoad = RaceScenes.Track);
		Player.RunFrames(3);
		Assert.Equal(RaceScenes.Menu, Application.loadedLevelName);
		Assert.Equal(RaceScenes.Track, PlayerPrefsWrapper.GetString("racingLevelToLoad"));
	}

	/// <summary>
	/// The quick-race rewards of 100 money, 15 stars and 10 XP are what the payout assertions below
	/// compare against; laps default to 1 and the car to car1.
	/// </summary>
	static RacingSystem Race(string type, int laps = 1, string car = "car1")
	{
		PlayerPrefsWrapper.SetString("car_body_model", car);
		PlayerPrefsWrapper.SetString("selected_gameType", type);
		PlayerPrefsWrapper.SetInt("LapNumber", laps);
		PlayerPrefsWrapper.SetInt("quickMoney", 100);
		PlayerPrefsWrapper.SetInt("quickStar", 15);
		PlayerPrefsWrapper.SetInt("quickXP", 10);
		RaceScenes.RegisterTrack();
		return RaceScenes.StartRace();
	}

	[Fact]
	public void QuickLapRace_PlayerDrivesTwoLaps_FinishesFirstAndIsPaid()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 2);
		RacingSystem rs = Race("lap", 2);
		Assert.True(rs.raceStarted);
		Assert.Equal(2, rs.aiCars.Count);
		Assert.Equal("", PlayerPrefsWrapper.GetString("OpponentList"));   // each spawner took its opponent
		GameObject car = rs.carObject;
		// The Drive arguments read as laps driven: 0 to 1.5 leaves the car in lap 1, and 2.05 then
		// takes it just past the end of a two-lap race.
		RaceScenes.Drive(car, 0f, 1.5f);
		Assert.Equal(1, rs.checkPointChecker.lap);
		Assert.False(rs.raceFinished);
		RaceScenes.Drive(car, 1.5f, 2.05f);
		Assert.True(rs.raceFinished);
		// Positions are stored as zero-based strings, so "0" is first place.
		Assert.Equal("0", PlayerPrefsWrapper.GetString("RacePosition"));
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("TotalGameLaps"));
		// The three seconds give the finished race time to load the results scene, which pays out.
		Player.RunSeconds(3f);
		Assert.Contains(RaceScenes.Results, Player.LoadedLevels);
		Assert.Equal(100, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(15, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal(10 + 50, PlayerPrefsWrapper.GetInt("TotalXP"));   // the race's XP and A1's (a podium finish)
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("WinCount"));
		NoErrors();
	}

	[Fact]
	public void CheckpointRace_CheckpointsAddTime_PlayerIsOutAtZero()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 2);
		PlayerPrefsWrapper.SetInt("startTime", 5);
		PlayerPrefsWrapper.SetInt("time", 10);
		RacingSystem rs = Race("checkpoint");
		var mode = Find<CheckpointMode>();
		Assert.True(mode.enabled);
		Assert.Equal(5f, mode.timeLeft);
		Collider body = rs.carObject.collider;
		// The time is pushed into the checkpoint mode by sending OnTriggerEnter to each checkpoint
		// with the car's collider, just as physics would.
		foreach (string cp in new[] { "CP0", "CP1", "CP1" })    // the start gives no time; a second hit at once is ignored
		{
			GameObject.Find(cp).SendMessage("OnTriggerEnter", body);
			Player.RunSeconds(cp == "CP0" ? 0.4f : 0.1f);
		}
		// Worked number: 5 starting seconds, plus 20 from the track and 10 from DefaultTime for
		// CP1, gives 35, with the repeated CP1 adding nothing.
		Assert.Equal(5f + 20f + 10f, mode.timeLeft);   // the track's checkpoint time plus DefaultTime
		// 36 s is more than the 35 s left, so the clock runs out and the player is out.
		Player.RunSeconds(36f);
		Assert.True(rs.raceFinished);
		Assert.Equal("You were eliminated", rs.eliminationLabel.TextKey);
		Assert.Equal("2", PlayerPrefsWrapper.GetString("RacePosition"));   // out first of three: last, paid a third
		Player.RunSeconds(3f);
		// 100 quick money paid at a third for last place gives 100 / 3 = 33 in integer division.
		Assert.Equal(33, PlayerPrefsWrapper.GetInt("Money"));
		NoErrors();
	}

	[Fact]
	public void CheckpointRace_BothAIFinishFirst_ThePlayerOutAtZeroIsThird()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 2);
		PlayerPrefsWrapper.SetInt("startTime", 5);
		RacingSystem rs = Race("checkpoint");
		// Both opponents are marked finished at once, so the player, out when the 5 s run out, can
		// only take the third place.
		foreach (GameObject ai in rs.aiCars) ai.SendMessage("AddToFinishList");
		Player.RunSeconds(6f);
		Assert.True(rs.raceFinished);
		Assert.Equal(3, rs.finishedCars.Count);                                  // one place a car
		Assert.Equal("2", PlayerPrefsWrapper.GetString("RacePosition"));
		NoErrors();
	}

	[Fact]
	public void MultiplayerRace_FinishedFirst_CountsAWin()
	{
		// No opponent count is set here, and the default single lap ends at 1.05.
		RacingSystem rs = Race("multiplayer");
		Assert.Equal(RacingSystem.GameMode.Multiplayer, rs.mode);
		RaceScenes.Drive(rs.carObject, 0f, 1.05f);
		Assert.True(rs.raceFinished);
		Assert.Equal("0", PlayerPrefsWrapper.GetString("RacePosition"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("MultiplayerWinCount"));
		NoErrors();
	}

	[Fact]
	public void EliminationRace_LastCarOutEachLap_PlayerLeftAloneWins()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 2);
		RacingSystem rs = Race("elimination", 3);
		// The opponents are copied first because rs.aiCars shrinks as cars are eliminated, and the
		// last check needs every one of them.
		GameObject[] ai = rs.aiCars.ToArray();
		RaceScenes.Drive(rs.carObject, 0f, 1.05f);
		Assert.Single(rs.aiCars);
		Assert.EndsWith("was eliminated", rs.eliminationLabel.TextKey);
		// Three laps were set, but with two opponents one goes out per lap, so the race ends after
		// lap two with the player alone.
		RaceScenes.Drive(rs.carObject, 1.05f, 2.05f);
		Assert.Empty(rs.aiCars);
		Assert.True(rs.raceFinished);
		Assert.Equal("You won!", rs.eliminationLabel.TextKey);
		Assert.Equal("0", PlayerPrefsWrapper.GetString("RacePosition"));
		Assert.All(ai, car => Assert.False(car.GetComponent<AI4EdyVehiclePhysics>().applyInput));
		NoErrors();
	}

	[Fact]
	public void CareerRace_EventOpponentsAndLaps_WinPaysTheEvent()
	{
		PlayerPrefsWrapper.SetString("selected_gameMode", "career");
		PlayerPrefsWrapper.SetString("EventID", "Event 0");    // lap, 2 laps, one opponent (Fierce), 900 money, 9 stars, 1000 XP
		RacingSystem rs = Race("lap");
		// The event's two laps replace the single lap that Race stored.
		Assert.Equal(2, rs.LapNumber);
		GameObject opponent = Assert.Single(rs.aiCars);
		Assert.Equal("Fierce", opponent.GetComponentInChildren<InfoBoard>().driverLabel.TextKey);
		RaceScenes.Drive(rs.carObject, 0f, 2.05f);
		Player.RunSeconds(3f);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Event 0_Status"));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("Event 0_Rating"));
		// The event's 900 money replaces the 100 quick money that Race stored, and its stars and
		// XP do the same.
		Assert.Equal(900, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(9, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal(1000 + 50, PlayerPrefsWrapper.GetInt("TotalXP"));
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("XP"));
		NoErrors();
	}

	// The later events as eventsList sets them: the checkpoint race gives time to drive, the championship eliminates by laps.
	[Fact]
	public void CareerEvents_CheckpointRaceAndChampionship_LastTheirLaps()
	{
		PlayerPrefsWrapper.SetString("selected_gameMode", "career");
		PlayerPrefsWrapper.SetString("EventID", "Event 1");    // checkpoint, 3 laps, 30 s to start with
		RacingSystem rs = Race("checkpoint", 3);
		Player.RunSeconds(2f);
		Assert.False(rs.raceFinished);
		RaceScenes.Drive(rs.carObject, 0f, 3.05f);
		Assert.True(rs.raceFinished);
		Assert.Equal(3, rs.checkPointChecker.lap);

		// The second race starts after Restart, so its career prefs are set again below before
		// Race runs.
		Restart();
		PlayerPrefsWrapper.SetString("selected_gameMode", "career");
		PlayerPrefsWrapper.SetString("EventID", "Event 2");    // elimination, 3 laps, two opponents
		rs = Race("elimination", 3);
		Player.RunSeconds(2f);
		Assert.Equal((2, false), (rs.aiCars.Count, rs.raceFinished));
		// Two opponents out after one lap each end this three-lap race at 2.05, as in the quick
		// elimination race.
		RaceScenes.Drive(rs.carObject, 0f, 2.05f);
		Assert.Equal("You won!", rs.eliminationLabel.TextKey);
		NoErrors();
	}

	[Fact]
	public void AIOpponent_SteersTowardsItsLine_GripFollowsTheGapToThePlayer()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 1);
		PlayerPrefsWrapper.SetString("difficulty", "easy");   // easy picks the player's own car1 for the opponent
		RacingSystem rs = Race("lap");
		GameObject ai = Assert.Single(rs.aiCars);
		var control = ai.GetComponent<CarControl>();
		// Each heading is held for 15 frames so the steering has settled before its sign is
		// checked.
		ai.transform.position = RaceScenes.PointAt(0.1f);      // on the first side the lines run along +x
		ai.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, 1));    // heading left of them: steers right
		Player.RunFrames(15);
		Assert.True(control.steerInput > 0.2f, "steer " + control.steerInput);
		Assert.True(control.motorInput > 0f);
		ai.transform.rotation = Quaternion.LookRotation(new Vector3(1, 0, -1));   // heading right of them: steers left
		Player.RunFrames(15);
		Assert.True(control.steerInput < -0.2f, "steer " + control.steerInput);

		RaceScenes.Drive(rs.carObject, 0f, 0.3f);               // the player 20% ahead: grip x 1.5 x 2 x 0.9 (easy)
		// 1.5 x 2 x 0.9 = 2.7; together with the 0.9 below, this implies a base grip of 1.
		Assert.Equal(2.7f, control.ForwardWheelFriction.grip, 3);
		RaceScenes.Drive(ai, 0.1f, 0.5f);                       // the AI ahead: grip x 0.9
		Assert.Equal(0.9f, control.ForwardWheelFriction.grip, 3);
		NoErrors();
	}

	[Fact]
	public void AIOpponent_JustAheadOfThePlayer_TakesThePlayersLine()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 1);
		RacingSystem rs = Race("lap");
		GameObject ai = Assert.Single(rs.aiCars);
		var driver = ai.GetComponent<AI4EdyVehiclePhysics>().proRacingAI;
		// The pair is moved in step over about ten ticks, so the AI has time to make its line
		// choice from a steady gap.
		for (float f = 0.2f; f < 0.3f; f += 0.01f)
		{
			rs.carObject.transform.position = RaceScenes.PointAt(f, 4f);            // the player on the inside line
			ai.transform.position = RaceScenes.PointAt(f + 0.02f);                 // the AI two car lengths ahead
			Player.Step();
		}
		Assert.Equal("RacingLine3", driver.racingLine.name);
		NoErrors();
	}

	[Fact]
	public void ACarrierOnTheRacingLine_StopsAfterItsLaps()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 1);
		RacingSystem rs = Race("lap");
		var carrier = Assert.Single(rs.aiCars).AddComponent<moveOnRacingLine>();
		carrier.lapsCount = 1;
		// At 8 s the carrier is still running its one lap, and by 20 s it has switched itself off.
		Player.RunSeconds(8f);
		Assert.True(carrier.enabled);                  // into its lap
		Player.RunSeconds(12f);
		Assert.False(carrier.enabled);
		NoErrors();
	}

	[Fact]
	public void Driving_KeyboardAxes_DriveTheCarsControl()
	{
		RacingSystem rs = Race("lap");
		var relay = Find<RelayGUIInput>();
		var control = rs.carObject.GetComponent<CarControl>();
		Assert.Equal(RelayGUIInput.ControlType.Keyboard, relay.currentControl);   // nothing saved, not on a phone
		Input.SetAxis("Vertical", 1f);
		Input.SetAxis("Horizontal", -1f);
		Player.Step();
		Assert.Equal((1, 1f, 0f, -1f), (control.gearInput, control.motorInput, control.brakeInput, control.steerInput));
		Input.SetAxis("Vertical", -1f);
		Player.Step();
		// The same -1 on the Vertical axis gives reverse here and a brake below; speed alone
		// decides which.
		Assert.Equal((-1, 1f), (control.gearInput, control.motorInput));        // at a standstill, reverse drives back
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 30f;
		Player.Step();
		Assert.Equal((1, 0f, 1f), (control.gearInput, control.motorInput, control.brakeInput));   // moving on, it brakes
		// Worked number: 30 m/s against a fade speed of 75 leaves 1 - 30/75 = 0.6 of the full -1
		// steer.
		Assert.Equal(-0.6f, control.steerInput, 3);                              // steering fades with speed: 1 - 30/75
	}

	[Fact]
	public void Driving_StickAutoAccelerateFlipAndAnUnknownType()
	{
		RacingSystem rs = Race("lap");
		var relay = Find<RelayGUIInput>();
		var control = rs.carObject.GetComponent<CarControl>();
		relay.SetControlType("Joystick");
		relay.nguiStick.position = new Vector2(0.5f, 0.8f);
		Player.Step();
		// A stick held at (0.5, 0.8) steers by its x and gives full throttle instead of 0.8.
		Assert.Equal((1f, 0.5f), (control.motorInput, control.steerInput));    // turning the stick gives full throttle
		relay.nguiStick.position = new Vector2(0f, -0.5f);
		Player.Step();
		// A stick pulled back by 0.5 selects reverse, and its size becomes the throttle of 0.5.
		Assert.Equal((-1, 0.5f), (control.gearInput, control.motorInput));

		relay.SetControlType("Wheel");                                          // unknown: keyboard, saved as given
		Assert.Equal(RelayGUIInput.ControlType.Keyboard, relay.currentControl);
		Assert.Equal("Wheel", PlayerPrefsWrapper.GetString("ControlType"));
		PlayerPrefsWrapper.SetString("AutoAccelerate", "true");
		PlayerPrefsWrapper.SetString("ControlFlip", "true");
		// The two flags stored above only take effect once UpdateControlSettings reads the prefs
		// again.
		relay.UpdateControlSettings();
		Player.Step();
		Assert.Equal(1f, control.motorInput);
		Input.SetAxis("Jump", 1f);                                              // the handbrake suspends it
		Player.RunFrames(2);
		Assert.Equal((0f, 1f), (control.motorInput, control.handbrakeInput));
		// The two buttons swap their x positions of 200 and 300 when ControlFlip is on.
		Assert.Equal(200f, relay.leftButton.transform.localPosition.x);          // mirrored: left takes right's place
		Assert.Equal(300f, relay.rightButton.transform.localPosition.x);
		NoErrors();
	}

	[Fact]
	public void Driving_FuelRunsOut_AndGripFollowsSpeed()
	{
		RacingSystem rs = Race("lap");
		GameObject car = rs.carObject;
		var control = car.GetComponent<CarControl>();
		CarFuel fuel = null;
		Player.Build(() =>                                                       // the parts a car carries, with their inspector values
		{
			fuel = car.AddComponent<CarFuel>();
			// At 1 litre per km, 0.01 l lasts 10 m of driving.
			fuel.currentLiter = 0.01f; fuel.spendRate = 1f;                       // litres per km
			var grip = car.AddComponent<ChangeCarGripUpToSpeed>();
			grip.maxSpeed = 40f; grip.side_maxSpeed.grip = 0.5f;
		});
		Input.SetAxis("Vertical", 1f);
		car.rigidbody.velocity = car.transform.forward * 20f;                    // 72 km/h: 0.4 m a frame
		// Throttle is still full while fuel remains.
		Player.RunFrames(2);
		Assert.Equal(1f, control.motorInput);
		// 20 m/s is half of the maxSpeed of 40, so the side grip sits half way from 1 to 0.5.
		Assert.Equal(0.75f, control.SidewaysWheelFriction.grip, 3);               // half way to maxSpeed: half way to its grip
		// 25 frames at 0.4 m is 10 m, and with the 0.8 m of the two frames above, the 10 m of fuel
		// is gone.
		Player.RunFrames(25);                                                    // 10 m: the 0.01 l are gone
		Assert.Equal((0f, 0f, 1f), (fuel.currentLiter, control.motorInput, control.brakeInput));
		NoErrors();
	}

	[Fact]
	public void Boost_PickedUp_RaisesGripForItsPeriodThenRestores_AndCounts()
	{
		PlayerPrefsWrapper.SetInt("TotalBoostCollected", 9);
		// A fixed seed makes the random draw of both items the same on every run.
		Random.seed = 1;                                                         // the items are drawn at random from both
		RacingSystem rs = Race("lap", car: "car2");                              // the bought car picks it up as car1 does
		var manager = GameObject.Find("PowerupManager").transform;
		Assert.Equal(2, manager.childCount);
		Assert.Equal(new[] { "Boost", "Food" }, manager.Cast<Transform>().Select(t => t.GetComponent<pickableObject>().itemName).OrderBy(n => n));
		GameObject pickup = manager.Cast<Transform>().First(t => t.GetComponent<pickableObject>().itemName == "Boost").gameObject;
		var control = rs.carObject.GetComponent<CarControl>();
		float grip = control.ForwardWheelFriction.grip;
		pickup.SendMessage("OnTriggerEnter", rs.carObject.transform.Find("Body/BodyCollider").collider);
		// The pickup is triggered by sending OnTriggerEnter with the body collider, the same
		// collider physics would report.
		Assert.Equal(2f * grip, control.ForwardWheelFriction.grip);              // the track's player boost factor
		Assert.True(rs.carObject.GetComponent<ApplyBoost>().enabled);
		Assert.Equal(10, PlayerPrefsWrapper.GetInt("TotalBoostCollected"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("BoostCollected"));
		// The count goes from 9 to 10 and reaches the ten-boost mark, which adds its 30 XP.
		Assert.Equal(30, PlayerPrefsWrapper.GetInt("TotalXP"));                   // A48 for ten boosts
		Player.Step();
		Assert.Equal(1, manager.childCount);                                      // the pickup is gone
		Camera camera = GameObject.Find("MainCamera").camera;
		float fov = camera.fieldOfView;
		Player.RunSeconds(1f);
		Assert.True(camera.fieldOfView > fov + 10f, "fov " + camera.fieldOfView);  // the camera kick widens the view
		// By now 4.2 s have passed since the pickup, which is past the boost period, so the grip
		// is back to its stored value.
		Player.RunSeconds(3.2f);
		Assert.Equal(grip, control.ForwardWheelFriction.grip);
		Assert.False(rs.carObject.GetComponent<ApplyBoost>().enabled);
		Player.RunSeconds(1f);
		// Counting from the pickup, 1 + 3.2 + 1 = 5.2 s have passed, which is past the 5 s
		// respawn.
		Assert.Equal(2, manager.childCount);                                      // respawned after 5 s
		Assert.InRange(camera.fieldOfView, fov - 1f, fov + 2f);
		NoErrors();
	}

	/// <summary>
	/// The countdown sprites live under a fixed path in the racingCounter object, and enabled is
	/// what shows or hides each one.
	/// </summary>
	static bool Shown(string sprite) { return GameObject.Find("racingCounter/Camera/Anchor/Panel/" + sprite).GetComponent<UISprite>().enabled; }

	[Fact]
	public void Hud_CountdownThenSpeedLapPositionAndTime()
	{
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 2);
		RacingSystem rs = Race("lap", 2);
		Assert.True(Shown("Sprite (0s)"));                                        // GO, for a second
		Player.RunSeconds(1.1f);
		Assert.False(Shown("Sprite (0s)"));
		RaceScenes.Drive(rs.carObject, 0f, 0.1f);
		rs.carObject.rigidbody.velocity = rs.carObject.transform.forward * 20f;  // 72 km/h
		Player.RunFrames(6);
		var hud = Find<RacingHUD>();
		Assert.Equal("72", hud.speedLabel.TextKey);
		// 72 km/h of a 300 km/h dial sweeping -270 degrees is -64.8; DeltaAngle maps the stored
		// 295.2 back into the -180 to 180 range.
		Assert.Equal(-270f * 72f / 300f, Mathf.DeltaAngle(0f, hud.speedoNeedle.transform.localEulerAngles.x), 1);
		// The label uses NGUI colour codes, with the current lap in orange and the total in white.
		Assert.Equal("[FFA31D]1[FFFFFF]/2", hud.lapCounter.TextKey);
		Assert.Equal("[FFA31D]1[FFFFFF]/3", hud.order.TextKey);                   // ahead of both opponents
		Assert.Equal("0 : 0 : " + (int)rs.raceTime, hud.time.TextKey);
		var miniMap = GameObject.Find("miniMap/Camera");                          // the minimap follows the car from above
		Assert.Equal(rs.carObject.transform.position + new Vector3(0, 50, 0), miniMap.transform.position);
		Assert.Equal(80f, miniMap.camera.orthographicSize);
		RaceScenes.Drive(rs.carObject, 0.1f, 1.05f);
		Assert.True(Shown("finalLap"));
		Player.RunFrames(6);
		Assert.Equal("[FFA31D]2[FFFFFF]/2", hud.lapCounter.TextKey);
		NoErrors();
	}

	[Fact]
	public void Fines_WrongWayAndOffRoad_AreCountedIntoTheResults()
	{
		RacingSystem rs = Race("lap");
		GameObject car = rs.carObject;
		var control = car.GetComponent<CarControl>();
		RaceScenes.Drive(car, 0f, 0.35f);
		// About 25 ticks of backward driving are needed, since only every few ticks count toward
		// the wrong-way fine.
		for (float f = 0.35f; f > 0.1f; f -= 0.01f) { car.transform.position = RaceScenes.PointAt(f); Player.Step(); }   // the driver updates every 3rd tick on a slow device
		Assert.Equal(1, rs.wrongWayFinesNumber);                                  // more than 5 ticks backwards
		// Two wheels on sand give one fine, back on the road clears it, and one wheel on sand adds
		// none, so the count stays 1.
		foreach (string[] wheels in new[] { new[] { "Sand", "Sand", "Default", "Default" }, new[] { "Default", "Default", "Default", "Default" },
			new[] { "Sand", "Default", "Default", "Default" } })                  // one wheel off is still on the road
		{
			control.wheelsHitMaterial = wheels;
			Player.Step();
		}
		Assert.Equal(1, rs.outOfRoadFinesNumber);
		RaceScenes.Drive(car, 0.1f, 1.05f);
		Player.RunSeconds(3f);
		var results = Find<RaceResults>();
		Assert.Equal(("1", "1"), (results.labelFineWrongWay.TextKey, results.labelFineOutOfTrack.TextKey));
		// Three achievement keys are read after this race: 0, 0 and 1.
		Assert.Equal((0, 0, 1), (PlayerPrefsWrapper.GetInt("A30"), PlayerPrefsWrapper.GetInt("A33"), PlayerPrefsWrapper.GetInt("A31")));
		NoErrors();
	}

	[Fact]
	public void PracticeRace_Finished_PaysNothing()
	{
		// No opponent count is set, and in practice mode the lap mode stays off.
		RacingSystem rs = Race("practice");
		Assert.False(Find<LapMode>().enabled);
		RaceScenes.Drive(rs.carObject, 0f, 1.05f);
		Player.RunSeconds(3f);
		Assert.True(rs.raceFinished);
		// Race stored 100 quick money and 15 stars, but a finished practice race still leaves both
		// at 0.
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal("", PlayerPrefsWrapper.GetString("OpponentList"));
	}
}
