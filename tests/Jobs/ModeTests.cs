/*
 * Drives the path, time-trial, free-ride and on-foot modes through their scenes and checks labels,
 * saved scores, course unlocks, spawned cars and character motion. Each test registers the scenes
 * it needs, writes any PlayerPrefsWrapper keys those scenes read, loads a level, then advances the
 * shared Player clock by frames, by seconds or until a condition holds before asserting. Path
 * tests start through StartPath and finish the fly-by before driving; time-trial tests use
 * StartTimeTrial, CollectCone and RunUntilGameOver. Every test ends by asserting that Player
 * recorded no exceptions.
 */
using UnityEngine;
using Xunit;

// Path mode, time trial, free ride and on foot, through the modes' own components as the track scene joins them.
public class ModeTests : HostTest
{
	/// <summary>
	/// The course name is written before Load because the loaded track is expected to show it at
	/// once, as the "&lt;course&gt; Path" sprite name; the returned InitializeSystem holds the
	/// labels the tests read.
	/// </summary>
	static InitializeSystem StartPath(string course)
	{
		ModeScenes.RegisterPath();
		PlayerPrefsWrapper.SetString("PathToLoad", course);
		Load(ModeScenes.Track);
		return Find<InitializeSystem>();
	}

	[Fact]
	public void PathDriveIsScoredSavedAndUnlocksTheNextPath()
	{
		PlayerPrefsWrapper.SetString("scene", "telvabex");
		InitializeSystem init = StartPath("Curve");
		Assert.Equal("Highest Score: 0", init.highScoreLabel.text);
		Assert.Equal("Curve Path", init.pathSprite.spriteName);
		// Only after the fly-by ends with StartPathMode is the returned car the same object as
		// init.playerCar with controls enabled, so every drive in these tests comes after
		// FinishFlyBy.
		GameObject car = ModeScenes.FinishFlyBy("StartPathMode");
		Assert.Same(init.playerCar, car);
		Assert.True(Find<RelayGUIInput>().enableControls);

		// With no offset argument the drive on course 0 scores the full 100, which is saved under
		// the Telvabex_Curve Path_Score key although the scene was stored as telvabex, and which
		// starts the target board's Animation Start event.
		ModeScenes.DrivePath(car, 0, 0.25f);

		Assert.Equal("Final Score: 100", init.finalScoreLabel.text);
		Assert.Equal(100f, PlayerPrefsWrapper.GetFloat("Telvabex_Curve Path_Score"));
		Assert.Contains("Animation Start", init.targetBoard.GetComponent<PlayMakerFSM>().Fsm.EventLog);

		// The path menu reads the unlock as "<Scene>_<course> Path_Status": the course just opened can be chosen.
		ModeScenes.RegisterMenu();
		Load(ModeScenes.Menu);
		GameObject circle = GameObject.Find("paths/Circle");
		Assert.Equal("", circle.transform.Find("LockLabel").GetComponent<UILabel>().text);
		Assert.False(circle.transform.Find("lock").GetComponent<UISprite>().enabled);
		// OnClick on the open course both stores Circle under PathToLoad and loads the track,
		// which two frames later shows the Circle sprite.
		circle.SendMessage("OnClick");
		Player.RunFrames(2);
		Assert.Equal("Circle", PlayerPrefsWrapper.GetString("PathToLoad"));
		Assert.Equal("Circle Path", Find<InitializeSystem>().pathSprite.spriteName);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LockedPathCannotBeChosenFromTheMenu()
	{
		ModeScenes.RegisterMenu();
		ModeScenes.RegisterPath();
		// With no Curve score saved, Circle, the course after Curve, starts locked while Curve is
		// open.
		PlayerPrefsWrapper.SetString("gameType", "path");
		PlayerPrefsWrapper.SetString("scene", "telvabex");
		Load(ModeScenes.Menu);
		GameObject circle = GameObject.Find("paths/Circle");
		Assert.Equal("LOCKED", circle.transform.Find("LockLabel").GetComponent<UILabel>().text);
		Assert.True(circle.transform.Find("lock").GetComponent<UISprite>().enabled);
		Assert.False(GameObject.Find("paths/Curve").transform.Find("lock").GetComponent<UISprite>().enabled);

		// The player picks the locked course and presses Go: the difficulty choice comes back, nothing loads.
		circle.SendMessage("OnClick");
		// Selecting the locked course and pressing Go leaves the difficulty radio active and the
		// loaded-level list holding only the menu, so nothing loads.
		Find<telvabex_pathdriftSetter>().SendMessage("OnSelectItem", circle);
		GameObject.Find("Go").SendMessage("Go");
		Player.RunFrames(2);
		Assert.True(GameObject.Find("difficulty").GetComponent<UIRadioButton>().isActive);
		Assert.Equal(new[] { ModeScenes.Menu }, Player.LoadedLevels);

		Find<telvabex_pathdriftSetter>().SendMessage("OnSelectItem", GameObject.Find("paths/Curve"));
		// Go is expected to load the level named by the scene key, so that key is pointed at the
		// track before the second press.
		PlayerPrefsWrapper.SetString("scene", ModeScenes.Track);
		GameObject.Find("Go").SendMessage("Go");
		Player.RunFrames(2);
		Assert.Equal("Curve Path", Find<InitializeSystem>().pathSprite.spriteName);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LeavingThePathAsksToGetBackAndRestartPutsTheCarAtTheStart()
	{
		InitializeSystem init = StartPath("Curve");
		GameObject car = ModeScenes.FinishFlyBy("StartPathMode");
		playerFollowPath follow = init.pfPathScript;
		MeshRenderer arrow = null;
		Player.Build(() =>
		{
			var aim = new GameObject("arrow", typeof(MeshRenderer)).AddComponent<aimAtPathStart>();
			aim.carpath = follow;
			aim.car = car.transform;
			aim.mr = arrow = aim.GetComponent<MeshRenderer>();
		});
		car.transform.position = ModeScenes.Point(0, 0) + new Vector3(0, 0, 1);
		Player.RunFrames(3);
		Assert.True(follow.isInsidePath);
		Assert.False(arrow.enabled);

		// Off the path at (20, 0, 5) the label, start marker, restart button and arrow all show,
		// and the arrow sits on the car.
		car.transform.position = new Vector3(20, 0, 5);
		Player.RunFrames(2);
		Assert.Equal("GET BACK TO START", init.isInsidePathLabel.text);
		Assert.True(init.marker.activeSelf);
		Assert.True(init.restartButton.gameObject.activeSelf);
		Assert.True(arrow.enabled);
		Assert.Equal(new Vector3(20, 0, 5), arrow.transform.position);

		// resetCarToMarker puts the car at (10, 0, -5); only back on point (0, 0) does the
		// follower report it inside again and clear the label and marker.
		init.resetCarToMarker();
		Player.RunFrames(3);
		Assert.Equal(new Vector3(10, 0, -5), car.transform.position);
		car.transform.position = ModeScenes.Point(0, 0);
		Player.RunFrames(2);
		Assert.True(follow.isInsidePath);
		Assert.Equal("", init.isInsidePathLabel.text);
		Assert.False(init.marker.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnlyABetterDriveReplacesTheBestAndNextPathMovesOn()
	{
		InitializeSystem init = StartPath("Curve");
		GameObject car = ModeScenes.FinishFlyBy("StartPathMode");
		PlayerPrefsWrapper.SetFloat("Telvabex_Curve Path_Score", 70f);
		ModeScenes.DrivePath(car, 0, 0.25f, 1f);   // 1 m off the line: accuracy 50%
		// 50 is below the stored 70, so the label shows 50 while the saved best stays 70.
		Assert.Equal("Final Score: 50", init.finalScoreLabel.text);
		Assert.Equal(70f, PlayerPrefsWrapper.GetFloat("Telvabex_Curve Path_Score"));
		Assert.True(init.continueButton.gameObject.activeSelf);

		PlayerPrefsWrapper.SetFloat("Telvabex_Circle Path_Score", 91f);
		// enableNextPath switches to Circle, moves the car to (60, 0, -5), turns controls off,
		// sends Reset to the target board and shows Circle's own saved best of 91; the fly-by is
		// finished again before a full drive on course 1 replaces 91 with 100.
		init.enableNextPath();
		Player.RunFrames(2);
		Assert.Equal("Circle Path", init.pathSprite.spriteName);
		Assert.Equal("Highest Score: 91", init.highScoreLabel.text);
		Assert.Equal(new Vector3(60, 0, -5), car.transform.position);
		Assert.False(Find<RelayGUIInput>().enableControls);
		Assert.Contains("Reset", init.targetBoard.GetComponent<PlayMakerFSM>().Fsm.EventLog);
		ModeScenes.FinishFlyBy("StartPathMode");
		ModeScenes.DrivePath(car, 1, 0.25f);
		Assert.Equal("Final Score: 100", init.finalScoreLabel.text);
		Assert.Equal(100f, PlayerPrefsWrapper.GetFloat("Telvabex_Circle Path_Score"));
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// A difficulty name clicks that button, null loads the track directly, and the Easy test shows
	/// that null plays as Easy; two frames let the scene start before its mode component is found.
	/// </summary>
	static InitializeTimeTrialMode StartTimeTrial(string difficulty)
	{
		ModeScenes.RegisterTimeTrial();
		PlayerPrefsWrapper.SetString("gameType", "time");
		if (difficulty != null)
			ModeScenes.DifficultyButton(difficulty).SendMessage("OnClick");
		else
			Application.LoadLevel(ModeScenes.Track);
		Player.RunFrames(2);
		return Find<InitializeTimeTrialMode>();
	}

	static void CollectCone(InitializeTimeTrialMode tt, float value)
	{
		tt.SendMessage("coneCollected", value);   // as the cone's pickup FSM does when the car touches it
		Player.Step();
	}

	static void RunUntilGameOver(InitializeTimeTrialMode tt)
	{
		// Capped at 5000 steps so a clock that never runs out fails the assertion instead of
		// hanging the test.
		for (int i = 0; i < 5000 && !tt.isGameOver; i++) Player.Step();
		Assert.True(tt.isGameOver);
	}

	[Fact]
	public void TimeTrialConesExtendTheClockAndTheBestCountIsKept()
	{
		InitializeTimeTrialMode tt = StartTimeTrial("Hard");
		Assert.Equal("Hard", PlayerPrefsWrapper.GetString("TimeTrialDifficult"));
		Assert.Equal("Highest Score: 0", tt.highScoreLabel.text);
		ModeScenes.FinishFlyBy("StartTimetrialMode");
		Assert.Equal("ConeHard(Clone)", tt.nextCone.name);
		Assert.Same(tt.nextCone.transform, tt.camLookAt.target);

		for (int i = 0; i < 4; i++) CollectCone(tt, 4f);   // 30 s + 4 x (4 + 1) s
		Assert.Equal("Cones: 4", tt.countLabel.text);
		// The four cones bring the clock to 30 + 4 × 5 = 50 s; after 1.05 s, 48.95 s remain and
		// the label reads 49.
		Player.RunSeconds(1.05f);
		Assert.Equal("Time Left: 49", tt.timeLeftLabel.text);
		RunUntilGameOver(tt);
		Assert.Equal("Cones: 4", tt.gameOverCountLabel.text);
		Assert.Equal("Highest Score: 4", tt.highScoreLabel.text);
		Assert.Empty(Object.FindObjectsOfType<pickableObject>());

		// Continue: the level starts again with the best of the last run shown.
		tt.ResetLevel();
		Player.RunFrames(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("Highest Score: 4", Find<InitializeTimeTrialMode>().highScoreLabel.text);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TimeTrialWithoutADifficultyIsEasyAndAWorseRunKeepsTheBest()
	{
		PlayerPrefsWrapper.SetInt("Telvabex_time_Easy", 5);
		InitializeTimeTrialMode tt = StartTimeTrial(null);
		ModeScenes.FinishFlyBy("StartTimetrialMode");
		Assert.Equal("ConeEasy(Clone)", tt.nextCone.name);
		Assert.Equal("Difficulty: Easy", tt.difficultyLabel.text);

		CollectCone(tt, 0f);                    // a cone worth nothing still gives a second, but no running total
		CollectCone(tt, 2f);
		// Both cones count on the Cones label at game over, yet ConeEasyCount is 1 after values 0
		// and 2, and the saved best of 5 beats this run's 2 and stays.
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("ConeEasyCount"));
		RunUntilGameOver(tt);
		Assert.Equal(0.25f, Time.timeScale);
		Assert.Equal("Cones: 2", tt.gameOverCountLabel.text);
		Assert.Equal("Highest Score: 5", tt.highScoreLabel.text);
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("Telvabex_time_Easy"));

		CollectCone(tt, 2f);                    // after the time is up a cone counts for nothing
		Assert.Equal("Cones: 2", tt.countLabel.text);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void FreeRideDrivesTheSavedCarWithLasersAndCameraOnIt()
	{
		ModeScenes.RegisterFree();
		// The saved body model chooses the prefab: LandCruiser(Clone) spawns at (5, 0, -5) and
		// becomes CarMain's selected, enabled car.
		PlayerPrefsWrapper.SetString("car_body_model", "LandCruiser");
		PlayerPrefsWrapper.SetFloat("Telvabex_Score", 12f);
		Load(ModeScenes.Track);
		InitializeFreeMode free = Find<InitializeFreeMode>();
		GameObject car = free.playerCar;
		CarMain carMain = Find<CarMain>();

		Assert.Equal("LandCruiser(Clone)", car.name);
		Assert.Equal(new Vector3(5, 0, -5), car.transform.position);
		Assert.Same(car.GetComponent<CarControl>(), carMain.getSelectedCar());
		Assert.True(carMain.getSelectedCar().enabled);
		Assert.Equal("Highest Score: 12", free.highScoreLabel.text);
		LookAtTarget laser = Find<LookAtTarget>();
		Assert.Same(car.transform, laser.target);
		Assert.Same(car.transform, GameObject.Find("MainCamera").GetComponent<CameraObstruct>().playerTransform);
		Assert.Same(car, ModeScenes.FinishFlyBy("StartFreeMode"));
		Assert.Same(car.transform, free.smLookAt.target);

		// One frame after the car moves to (0, 0, 20) the laser must face it within 0.1 degree.
		car.transform.position = new Vector3(0, 0, 20);
		Player.RunFrames(1);
		Assert.True(Vector3.Angle(laser.transform.forward, car.transform.position - laser.transform.position) < 0.1f);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnFootTheKeysWalkRunTurnAndJumpTheCharacterWithTheCameraFollowing()
	{
		ModeScenes.RegisterOnFoot();
		Load(ModeScenes.OnFoot);
		Transform player = GameObject.Find("World/Player").transform;
		Animation model = player.Find("model").GetComponent<Animation>();
		Transform camera = GameObject.Find("World/Camera").transform;
		Assert.True(model.IsPlaying("idle"));

		Input.SetKey(KeyCode.W, true);
		// 50 frames at 3 m/s give 3 m, so these tests treat each frame as one fiftieth of a
		// second; running covers 8 m in the same 50 frames.
		Player.RunFrames(50);                       // walking: 3 m/s
		Assert.Equal(0f, player.position.y);
		Assert.InRange(player.position.z, 2.9f, 3.1f);
		Assert.True(model.IsPlaying("walk"));
		Assert.True(camera.position.z < player.position.z);   // the follow camera eases out behind, looking at the player
		Assert.InRange(Vector3.Angle(camera.forward, player.position - camera.position), 0f, 1f);

		Input.SetKey(KeyCode.LeftShift, true);
		float z = player.position.z;
		Player.RunFrames(50);                       // running: 8 m/s
		Assert.InRange(player.position.z - z, 7.9f, 8.1f);
		Assert.True(model.IsPlaying("run"));
		Input.SetKey(KeyCode.LeftShift, false);
		Input.SetKey(KeyCode.W, false);

		Input.SetKey(KeyCode.D, true);
		// 25 frames are half a second, so 100 degrees a second turn the player 50 degrees, checked
		// as 48 to 52.
		Player.RunFrames(25);                        // turning in place: 100 degrees a second
		Input.SetKey(KeyCode.D, false);
		Player.RunFrames(2);
		Assert.InRange(player.eulerAngles.y, 48f, 52f);
		Assert.True(model.IsPlaying("idle"));

		Vector3 before = player.position;
		// Space is held for one step; Jumping is true at once and false half a second later, with
		// the player 0.4 to 1.6 m from where it jumped.
		Input.SetKey(KeyCode.Space, true);
		Player.Step();
		Input.SetKey(KeyCode.Space, false);
		Assert.True(Find<jumpLocater>().Jumping);
		Player.RunSeconds(0.5f);
		Assert.True(model.IsPlaying("jump"));
		Assert.False(Find<jumpLocater>().Jumping);
		Assert.InRange(Vector3.Distance(before, player.position), 0.4f, 1.6f);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnFootThePhoneStickTakesTheMouse()
	{
		ModeScenes.RegisterOnFoot();
		Load(ModeScenes.OnFoot);
		Transform player = GameObject.Find("World/Player").transform;
		player.GetComponent<playerControllScript>().phoneController = true;   // as on a phone
		Player.Step();
		// The press is 40 px above the point a quarter of the way across and up the screen;
		// holding it 50 frames moves the player over 1 m forward, and release zeroes mouseForce.
		Input.SetMouse(new Vector2(Screen.width / 4f, Screen.height / 4f + 40));
		Input.SetMouseButton(0, true);
		Player.RunFrames(50);
		Assert.True(player.position.z > 1f);
		Input.SetMouseButton(0, false);
		Player.Step();
		Assert.Equal(Vector3.zero, JoyStick.getForceInput("mouseForce"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnFootACameraZoneTakesTheHeadCameraAndAClickWalksTheCharacterThere()
	{
		ModeScenes.RegisterOnFoot();
		Load(ModeScenes.OnFoot);
		Transform player = GameObject.Find("World/Player").transform;
		Renderer body = player.Find("model").GetComponent<Renderer>();
		Input.SetKey(KeyCode.W, true);
		Player.RunFrames(300);                       // 18 m: into the camera zone around z = 20
		Input.SetKey(KeyCode.W, false);
		Player.RunFrames(100);
		Assert.Single(Find<cameraMan>().camTriggers);
		Assert.Equal("FPS", Find<cameraMan>().suitableCamera.name);
		Assert.False(body.enabled);                  // the head camera hides the body

		// Click to walk: a camera looking straight down at (5, 0, 25); the click lands there.
		GameObject.Find("World/Camera").tag = "Untagged";
		WalkAtClick walker = null;
		Player.Build(() =>
		{
			// Pitched 90 degrees at (5, 10, 25) the camera looks straight down, so the screen
			// centre maps to (5, 0, 25), 5 m from the walker at (0, 0, 25).
			var cam = new GameObject("ClickCamera", typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(5, 10, 25);
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			var man = new GameObject("walker", typeof(Animation));
			foreach (string clip in new[] { "walk", "idle" }) man.animation.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
			walker = man.AddComponent<WalkAtClick>();
			walker.transform.position = new Vector3(0, 0, 25);
			walker.pointObject = new GameObject("clickPoint");
			walker.locomotionObject = man;
			walker.reachDist = 0.2f;
			walker.rayLength = 100f;
		});
		Player.Step();
		Input.SetMouse(new Vector2(Screen.width / 2f, Screen.height / 2f));
		Input.SetMouseButton(0, true);
		// The walk clip must be playing when the button is released; 100 more frames cover the
		// walk, which ends within reachDist 0.2 m of the point with idle playing.
		Player.RunFrames(25);
		Input.SetMouseButton(0, false);
		Assert.True(walker.animation.IsPlaying("walk"));
		Player.RunFrames(100);
		Assert.InRange(Vector3.Distance(walker.transform.position, new Vector3(5, 0, 25)), 0f, 0.2f);
		Assert.True(walker.animation.IsPlaying("idle"));
		Assert.Empty(Player.Exceptions);
	}
}
