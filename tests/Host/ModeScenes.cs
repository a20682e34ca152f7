using UnityEngine;
using Xunit;

// The host's part for the single-player modes: a track scene whose MAIN holds CarMain, RelayGUIInput (controls from
// RaceScenes) and one Initialize*Mode component, the HUD labels it writes, "Main Camera" (look-at scripts), the police
// laser, the fly-by FSM "CameraFlyBy" on StartCameraPath; for path mode PathGame/carPathScroringObj and two courses;
// for the time trial two cone prefabs; and the path menu. The fly-by FSM is scene data: FinishFlyBy calls back as it would.
public static class ModeScenes
{
	public const string Track = "Telvabex";
	public const string Menu = "PathMenu";
	public static readonly string[] Courses = { "Curve", "Circle" };

	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}
	static Transform Node(string name, Transform parent = null)
	{
		var t = new GameObject(name).transform;
		t.parent = parent;
		return t;
	}
	static UILabel Label(string name) { return Add<UILabel>(name); }
	static GameObject Fsm(string name, string fsm)
	{
		var go = new GameObject(name);
		go.AddComponent<PlayMakerFSM>().FsmName = fsm;
		return go;
	}

	// MAIN with the car slot and controls, the cameras, the laser and the fly-by FSM.
	static T MakeMain<T>() where T : Component
	{
		var main = new GameObject("MAIN", typeof(CarMain));
		var relay = main.AddComponent<RelayGUIInput>();
		RaceScenes.Controls(relay);
		relay.mainCamera.AddComponent<CameraObstruct>().cameraTransform = relay.mainCamera.transform;
		var cam = new GameObject("Main Camera", typeof(Camera), typeof(CamSmoothLookAtFromPos), typeof(LookAtTheTarget));
		cam.GetComponent<LookAtTheTarget>().enabled = false;
		var laser = Add<LookAtTarget>("policeLaser");
		laser.gameObject.tag = "Laser";
		Fsm("StartCameraPath", "CameraFlyBy");
		Node("spawn").position = new Vector3(5, 0, -5);
		return main.AddComponent<T>();
	}
	static Camera MainCamera { get { return GameObject.Find("Main Camera").GetComponent<Camera>(); } }

	// ---- path mode ----
	public static void RegisterPath() { Player.RegisterScene(Track, BuildPath); }

	// Course i: "<name>" holding "<name> Path" (wayPointsPath over 4 points 10 m apart along +z, at x = 10 + 50 i),
	// "SpawnPoint" before its start and "StartMarker".
	public static Vector3 Point(int course, int i) { return new Vector3(10 + 50 * course, 0, 10 * i); }

	static void BuildPath()
	{
		var init = MakeMain<InitializeSystem>();
		PathGame().gameObject.SetActive(false);
		init.spawnPosition = GameObject.Find("spawn").transform;
		init.camLookAt = MainCamera.GetComponent<CamSmoothLookAtFromPos>();
		init.smLookAt = MainCamera.GetComponent<LookAtTheTarget>();
		init.laserLookAtTarget = new[] { Object.FindObjectOfType<LookAtTarget>() };
		init.targetFSMObject = GameObject.Find("StartCameraPath");
		init.targetBoard = Fsm("TargetBoard", "Explosion");
		init.highScoreLabel = Label("highScore");
		init.finalScoreLabel = Label("finalScore");
		init.currentScoreLabel = Label("currentScore");
		init.currentTimeLabel = Label("currentTime");
		init.isInsidePathLabel = Label("isInsidePath");
		init.continueButton = Add<UIImageButton>("continueButton");
		init.restartButton = Add<UIImageButton>("restartButton");
		init.pathSprite = Add<UISprite>("pathSprite");
	}

	// PathGame/carPathScroringObj (playerFollowPath) over the courses.
	static playerFollowPath PathGame()
	{
		var scoring = new GameObject("carPathScroringObj");
		scoring.transform.parent = new GameObject("PathGame").transform;
		var follow = scoring.AddComponent<playerFollowPath>();
		follow.paths = new GameObject[Courses.Length];
		for (int c = 0; c < Courses.Length; c++)
		{
			var course = new GameObject(Courses[c]);
			course.transform.parent = scoring.transform.parent;
			var path = Add<wayPointsPath>(Courses[c] + " Path", course.transform);
			path.pathDuration = 1.62f;   // the time DrivePath at 0.25 m a frame takes to reach the last segment: a clean drive scores 100
			for (int i = 0; i < 4; i++) Node("p" + i, path.transform).position = Point(c, i);
			var spawn = Node("SpawnPoint", course.transform);
			spawn.position = Point(c, 0) - new Vector3(0, 0, 5);
			Node("StartMarker", course.transform).gameObject.SetActive(false);
			follow.paths[c] = course;
		}
		return follow;
	}

	/// <summary>Drives the car (as physics would) along course c's points, a step of `step` metres a frame, sideways by `offset`,
	/// turned `yaw` degrees from the course's direction.</summary>
	public static void DrivePath(GameObject car, int course, float step, float offset = 0f, float yaw = 0f)
	{
		car.transform.rotation = Quaternion.Euler(0, yaw, 0);
		Vector3 from = Point(course, 0), to = Point(course, 3) + new Vector3(0, 0, 1);
		for (Vector3 p = from; p.z <= to.z; p.z += step)
		{
			car.transform.position = p + new Vector3(offset, 0, 0);
			Player.Step();
		}
	}

	// ---- path mode with pathFollowGUI as its HUD: MAIN (CarMain with the scene's car in slot 0), the courses with
	// playerFollowPath on "Curve Path" following the car, "pathGUI" with its labels, buttons (restart: a UIButtonMessage
	// calling resetCarToMarker) and FSMs, and two aimAtPathStart arrows, "arrow" wired and "arrow2" left without its car ----
	public const string PathHud = "PathHud";
	public static void RegisterPathHud() { Player.RegisterScene(PathHud, BuildPathHud); }

	static void BuildPathHud()
	{
		var car = new GameObject("car", typeof(Rigidbody)).AddComponent<CarControl>();
		car.transform.position = new Vector3(0, 0, -20);
		new GameObject("MAIN").AddComponent<CarMain>().Cars[0] = car;
		var cam = new GameObject("Main Camera", typeof(Camera), typeof(CamSmoothLookAtFromPos), typeof(LookAtTheTarget));
		cam.GetComponent<LookAtTheTarget>().enabled = false;
		var follow = PathGame();
		follow.path = follow.paths[0].transform.Find("Curve Path").gameObject;
		follow.m_playerTransform = car.transform;
		var gui = Add<pathFollowGUI>("pathGUI");
		gui.player = follow;
		gui.smLookAt = cam.GetComponent<LookAtTheTarget>();
		gui.camLookAt = cam.GetComponent<CamSmoothLookAtFromPos>();
		gui.finalScoreLabel = Label("finalScore");
		gui.currentScoreLabel = Label("currentScore");
		gui.currentTimeLabel = Label("currentTime");
		gui.isInsidePathLabel = Label("isInsidePath");
		gui.highScoreLabel = Label("highScore");
		gui.pathSprite = Add<UISprite>("pathSprite");
		gui.continueButton = Add<UIImageButton>("continueButton").gameObject;
		var restart = Add<UIButtonMessage>("restartButton");
		restart.target = gui.gameObject;
		restart.functionName = "resetCarToMarker";
		gui.restartButton = restart.gameObject;
		gui.targetFSMObject = Fsm("StartCameraPath", "CameraFlyBy");
		gui.targetBoard = Fsm("TargetBoard", "Explosion");
		foreach (string name in new[] { "arrow", "arrow2" })
		{
			var aim = Add<aimAtPathStart>(name);
			aim.mr = aim.gameObject.AddComponent<MeshRenderer>();
			aim.carpath = follow;
			if (name == "arrow") aim.car = car.transform;
		}
	}

	// ---- moveOnPath on a race track (RaceScenes): "mover" at (50, 0, 50) over two lanes of 3 points, "lane0" from (0, 0, 0)
	// and "lane1" from (20, 0, 0), each 20 m along +z then 10 m along +x, whose orientation curves ask 100 and 50 ----
	public static void RegisterMover()
	{
		Player.RegisterScene(RaceScenes.Track, () =>
		{
			RaceScenes.BuildTrack(1);
			var mover = Add<moveOnPath>("mover");
			mover.transform.position = new Vector3(50, 0, 50);
			mover.maxSpeed = 10;
			mover.paths = new GameObject[2];
			for (int l = 0; l < 2; l++)
			{
				var lane = Add<wayPointsPath>("lane" + l);
				lane.pathOrienationCurve = new AnimationCurve(new Keyframe(0, 100 - 50 * l), new Keyframe(100, 100 - 50 * l));
				for (int i = 0; i < 3; i++) Node("p" + i, lane.transform).position = new Vector3(20 * l + (i == 2 ? 10 : 0), 0, i == 0 ? 0 : 20);
				mover.paths[l] = lane.gameObject;
			}
		});
	}

	// ---- path menu: LoadLevelPath on "Telvabex" over the course buttons (LockLabel, UIButtonScale, a disabled
	// UIButtonMessageParam calling LoadTrack), the same buttons as telvabex_pathdriftSetter's items ("lock" sprite,
	// LevelInformation), and the Go button (Telvabex_goButton with its difficulty radio button) ----
	public static void RegisterMenu() { Player.RegisterScene(Menu, BuildMenu); }

	static void BuildMenu()
	{
		var loadTrack = Add<LoadTrack>("loadTrack");
		var menu = Add<LoadLevelPath>(Track);
		var root = new GameObject("paths");
		menu.paths = new GameObject[Courses.Length];
		foreach (string name in Courses)
		{
			var item = new GameObject(name, typeof(LevelInformation), typeof(UIButtonScale));
			item.transform.parent = root.transform;
			Add<UILabel>("LockLabel", item.transform).text = "LOCKED";
			Add<UISprite>("lock", item.transform);
			var msg = item.AddComponent<UIButtonMessageParam>();
			msg.target = loadTrack.gameObject;
			msg.functionName = "loadTrackWithPath";
			msg.parameter = name;
			msg.enabled = false;
			menu.paths[System.Array.IndexOf(Courses, name)] = item;
		}
		Add<telvabex_pathdriftSetter>("pathSetter").root = root;
		Add<Telvabex_goButton>("Go").difficultyButton = Add<UIRadioButton>("difficulty");
	}

	// ---- time trial: two cone prefabs ("ConeEasy", "ConeHard", pickableObject), the labels and game-over window ----
	public static void RegisterTimeTrial() { Player.RegisterScene(Track, BuildTimeTrial); }

	static void BuildTimeTrial()
	{
		var tt = MakeMain<InitializeTimeTrialMode>();
		tt.spawnPosition = GameObject.Find("spawn").transform;
		tt.laserLookAtTarget = new[] { Object.FindObjectOfType<LookAtTarget>() };
		tt.smLookAt = MainCamera.GetComponent<LookAtTheTarget>();
		tt.camLookAt = MainCamera.GetComponent<CamSmoothLookAtFromPos>();
		tt.targetFSMObject = GameObject.Find("StartCameraPath");
		tt.conePrefab = new[] { Cone("ConeEasy"), Cone("ConeHard") };
		tt.coneSpawnPoint = Node("coneSpawn");
		tt.timeLeftLabel = Label("timeLeft");
		tt.countLabel = Label("count");
		tt.gameOverCountLabel = Label("gameOverCount");
		tt.highScoreLabel = Label("highScore");
		tt.gameOverLabel = Label("gameOver");
		tt.totalTimeLabel = Label("totalTime");
		tt.difficultyLabel = Label("difficulty");
		tt.gameOverWindow = new GameObject("gameOverWindow");
		tt.continueButton = Add<UIImageButton>("continueButton");
	}

	/// <summary>The menu's difficulty button: a UIButtonMessageParam calling LoadLevelWithDifficulty with the difficulty.</summary>
	public static GameObject DifficultyButton(string difficulty)
	{
		GameObject button = null;
		Player.Build(() =>
		{
			var menu = Add<LoadLevelWithDifficulty>("difficultyMenu");
			menu.levelToLoad = Track;
			var msg = Add<UIButtonMessageParam>(difficulty);
			msg.target = menu.gameObject;
			msg.functionName = "loadLevelWithDifficulty";
			msg.parameter = difficulty;
			button = msg.gameObject;
		});
		return button;
	}

	static GameObject Cone(string name)
	{
		return Player.Prefab(() => new GameObject(name, typeof(BoxCollider), typeof(pickableObject)));
	}

	// ---- free ride ----
	public static void RegisterFree() { Player.RegisterScene(Track, BuildFree); }

	static void BuildFree()
	{
		var free = MakeMain<InitializeFreeMode>();
		free.spawnPosition = GameObject.Find("spawn").transform;
		free.highScoreLabel = Label("highScore");
		GameObject.Find("MainCamera").AddComponent<LookAtTheTarget>().enabled = false;
	}

	/// <summary>Plays the fly-by FSM's part: it was sent StartFlyBy with the car, and at its end calls setCamToPlayer and the mode's start.</summary>
	public static GameObject FinishFlyBy(string startMethod)
	{
		var fsm = GameObject.Find("StartCameraPath").GetComponent<PlayMakerFSM>();
		Assert.Contains("StartFlyBy", fsm.Fsm.EventLog);
		GameObject car = fsm.FsmVariables.GetFsmGameObject("storePlayerCar").Value;
		GameObject main = GameObject.Find("MAIN");
		main.SendMessage("setCamToPlayer", car);
		main.SendMessage(startMethod);
		return car;
	}

	// ---- on foot: World holding Player (layer 8: CharacterController, animationStateController, playerControllScript,
	// child "model" with the clips), PlayerController (JoyStick: the phone's "mouseForce" stick over the lower left
	// quarter), jumpLocater (two landing candidates), cameraMan (cameras
	// "Cam0" behind and "FPS" at the head), a cameraTrigger box choosing camera 1 around (0, 0, 20), the main Camera,
	// and a flat floor at y = 0 that the host's raycast finds below. ----
	public const string OnFoot = "OnFoot";
	public static void RegisterOnFoot() { Player.RegisterScene(OnFoot, BuildOnFoot); }

	static AnimationClip Clip(string name) { return new AnimationClip { name = name, length = 1f }; }

	static void BuildOnFoot()
	{
		Transform world = Node("World");
		var player = new GameObject("Player", typeof(CharacterController), typeof(animationStateController));
		player.layer = 8;
		player.transform.parent = world;
		var model = Add<Animation>("model", player.transform);
		model.gameObject.AddComponent<MeshRenderer>();
		var pc = player.AddComponent<playerControllScript>();
		pc.walkForward = Clip("walk"); pc.walkBackward = Clip("walkBack"); pc.runForward = Clip("run"); pc.idle = Clip("idle");
		pc.jumpInPlace = Clip("jump"); pc.jumpWalk = Clip("jumpWalk"); pc.jumpRun = Clip("jumpRun");
		foreach (AnimationClip c in new[] { pc.walkForward, pc.runForward, pc.idle, pc.jumpInPlace, pc.jumpWalk, pc.jumpRun }) model.AddClip(c, c.name);
		foreach (string loop in new[] { "walk", "run", "idle" }) model[loop].wrapMode = WrapMode.Loop;
		player.GetComponent<animationStateController>().target = model;
		var stick = Add<JoyStick>("PlayerController", world);
		stick.commandName = "mouseForce";
		stick.effectiveArea = new Rect(0, 0.5f, 0.5f, 0.5f);
		stick.joyTexture = new Texture2D(64, 64);
		var jl = Add<jumpLocater>("jumpLocater", world);
		jl.source = player.transform;
		for (int i = 0; i < 2; i++) Add<MeshRenderer>("spot" + i, jl.transform).transform.localPosition = new Vector3(0, 0, 1 + i);
		var cm = Add<cameraMan>("cameraMan", world);
		cm.player = player.transform;
		cm.playerRenderer = model.GetComponent<MeshRenderer>();
		Node("Cam0", cm.transform).localPosition = new Vector3(0, 2, -4);
		Node("FPS", cm.transform).localPosition = new Vector3(0, 0.3f, 0.1f);
		var cam = Add<Camera>("Camera", world);
		cam.tag = "MainCamera";
		cm.camera = cam.transform;
		var trigger = Add<cameraTrigger>("cameraTrigger", world);
		trigger.cameraId = 1;
		trigger.transform.position = new Vector3(0, 0, 20);
		trigger.transform.localScale = new Vector3(10, 4, 10);
		var floor = Add<BoxCollider>("floorHit");
		Physics.HostRaycast = (from, dir, max) =>
		{
			Vector3 d = dir.normalized;
			if (d.y >= 0f || from.y < -0.001f || from.y / -d.y > max) return null;
			floor.transform.position = from + d * (from.y / -d.y);
			return floor;
		};
	}
}
