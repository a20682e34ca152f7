using System.Collections.Generic;
using System.Linq;
using Net.Lasik.ProRacing;
using UnityEngine;

// The host's part for a track scene: MAIN (CarMain, RelayGUIInput, SetGameMode and the mode components), racingSystem,
// spawn points (SelectedCar2 in slot 0, OtherCarSpawner in the others), "cars", CheckPoint triggers in name order,
// the racing lines (a 400 m square loop) and racingHUD. The host moves the cars along the loop, as physics would.
public static class RaceScenes
{
	public const string Track = "Desert";
	public const float Side = 100f;

	public const string Results = "RaceResult";

	public static void RegisterTrack(int spawners = 3)
	{
		Player.RegisterScene(Track, () => BuildTrack(spawners));
		Player.RegisterScene(Results, BuildResults);
	}

	static UILabelDynamic[] Labels(string name, Transform parent, int n)
	{
		var list = new UILabelDynamic[n];
		for (int i = 0; i < n; i++) list[i] = Label(name + i, parent);
		return list;
	}

	// The race results screen, loaded on top of the track by the HUD's LoadMenuCommand.
	static void BuildResults()
	{
		var go = new GameObject(Results, typeof(AudioSource));
		Child("fbtwButton", go.transform);
		var rr = go.AddComponent<RaceResults>();
		rr.labelPosition = Label("position", go.transform);
		rr.labelPositionTextA = Label("positionText", go.transform);
		rr.labelFineWrongWay = Label("wrongWay", go.transform);
		rr.labelFineOutOfTrack = Label("outOfTrack", go.transform);
		rr.labelFineCrash = Label("crash", go.transform);
		rr.textureXP = Child("xp", go.transform, typeof(UITexture)).AddComponent<UITextureDynamic>();
		rr.labelLeaderboardPos = Labels("pos", go.transform, 4);
		rr.labelLeaderboardDriver = Labels("driver", go.transform, 4);
		rr.labelLeaderboardStars = Labels("stars", go.transform, 4);
		rr.labelLeaderboardMoney = Labels("money", go.transform, 4);
		rr.licenseImages = new UITextureDynamic[4];
		for (int i = 0; i < 4; i++) rr.licenseImages[i] = Child("licence" + i, go.transform, typeof(UITexture)).AddComponent<UITextureDynamic>();
		rr.quickracePanel = Child("quickracePanel", go.transform).transform;
		rr.careerPanel = Child("careerPanel", go.transform).transform;
		rr.serverPanel = Child("serverPanel", go.transform).transform;
		rr.clientPanel = Child("clientPanel", go.transform).transform;
		rr.championButton = Child("championButton", go.transform);
		// The licence and black points of the player, and the multiplier badges of the rows (academy fines).
		rr.nolicenseImage = Child("nolicense", go.transform, typeof(UITexture)).AddComponent<UITextureDynamic>();
		rr.labelBlackPoints = Label("blackPoints", go.transform);
		rr.multiImages = new GameObject[4];
		for (int i = 0; i < 4; i++) rr.multiImages[i] = Child("multi" + i, go.transform);
		rr.multiplerValue = 1;
	}

	static UILabelDynamic Label(string name, Transform parent)
	{
		var go = new GameObject(name, typeof(UILabel));
		go.transform.parent = parent;
		return go.AddComponent<UILabelDynamic>();
	}

	static GameObject Child(string name, Transform parent, params System.Type[] types)
	{
		var go = new GameObject(name, types);
		go.transform.parent = parent;
		return go;
	}

	// The touch controls RelayGUIInput moves and shows: two anchored panels of buttons, sliders, stick and wheel.
	public static void Controls(RelayGUIInput relay)
	{
		var gui = new GameObject("GUI");
		Transform left = Child("panel", Child("anchorLeft", gui.transform, typeof(UIAnchor)).transform).transform;
		Transform right = Child("panel", Child("anchorRight", gui.transform, typeof(UIAnchor)).transform).transform;
		relay.leftButton = Child("leftButton", left);
		relay.leftButton.transform.localPosition = new Vector3(-300, 0, 0);
		relay.rightButton = Child("rightButton", left);
		relay.rightButton.transform.localPosition = new Vector3(-200, 0, 0);
		relay.accToRevFactor = 0.2f;     // the stick's dead zone: forward above it, reverse below
		relay.nguiSteering = Child("steering", left, typeof(UISteering)).GetComponent<UISteering>();
		relay.nguiStick = Child("joystick", left, typeof(UIJoystick)).GetComponent<UIJoystick>();
		relay.steeringSlider = Child("steeringSlider", left, typeof(UISlider)).GetComponent<UISlider>();
		relay.accelerateButton = Child("accelerateButton", right);
		relay.reverseButton = Child("reverseButton", right);
		relay.handbrakeButton = Child("handbrakeButton", right);
		relay.boostButton = Child("boostButton", right);
		relay.accelerateSlider = Child("accelerateSlider", right, typeof(UISlider)).GetComponent<UISlider>();
		relay.mainCamera = new GameObject("MainCamera", typeof(Camera));
	}

	public static void BuildTrack(int spawners)
	{
		var rsGo = new GameObject("racingSystem", typeof(AudioSource));
		var rs = rsGo.AddComponent<RacingSystem>();
		rs.eliminationLabel = Label("eliminationLabel", rsGo.transform);
		rs.timeLeftLabel = Label("timeLeftLabel", rsGo.transform);
		rs.disableAtFinish = new GameObject[0];

		var main = new GameObject("MAIN", typeof(CarMain));
		Controls(main.AddComponent<RelayGUIInput>());
		var sgm = main.AddComponent<SetGameMode>();
		sgm.racingSystem = rs;
		var cpm = main.AddComponent<CheckpointMode>();
		cpm.timeLeftLabel = new GameObject("cpTimeLeft", typeof(UILabel)).GetComponent<UILabel>();
		cpm.timeLeftLabel.transform.parent = main.transform;
		main.AddComponent<LapMode>();
		main.AddComponent<EliminationMode>();
		main.AddComponent<MultiplayerMode>();
		main.AddComponent<PracticeMode>();
		var counter = new GameObject("racingCounter");
		Transform panel = Child("Panel", Child("Anchor", Child("Camera", counter.transform).transform).transform).transform;
		foreach (string sprite in new[] { "Sprite (1s)", "Sprite (2s)", "Sprite (3s)", "Sprite (0s)", "finalLap" }) Child(sprite, panel, typeof(UISprite));
		counter.AddComponent<RacingCounter>();
		rs.forwardCountingTo = new[] { main, counter };

		var hudGo = new GameObject("racingHUD");
		var hud = hudGo.AddComponent<RacingHUD>();
		hud.racingSystem = rs;
		hud.shakingObjects = new GameObject[0];
		hud.speedoMaxSpeed = 300;
		hud.speedoMaxAngle = 270;
		hud.speedoNeedle = Child("needle", hudGo.transform);
		new GameObject("UI Root (3D)").transform.parent = hudGo.transform;
		var results = hudGo.AddComponent<LoadMenuCommand>();
		results.menuScene = Results;
		results.loadAdditive = true;
		if (Object.FindObjectOfType<Manager>() == null) AcademyScenes.Manager();
		hud.speedLabel = Label("speed", hudGo.transform);
		hud.lapCounter = Label("lap", hudGo.transform);
		hud.order = Label("order", hudGo.transform);
		hud.time = Label("time", hudGo.transform);
		hudGo.transform.parent = rsGo.transform;

		new GameObject("cars");
		var miniMap = Child("Camera", new GameObject("miniMap").transform, typeof(Camera)).AddComponent<MiniMap>();
		miniMap.followTargetPosition = true;
		new GameObject("miniMapTarget").AddComponent<miniMapInfo>().cameraSize = 80;
		var points = new GameObject("spawnPoints");
		for (int i = 0; i < spawners; i++)
		{
			var sp = new GameObject("spawn" + i);
			sp.transform.parent = points.transform;
			sp.transform.position = PointAt(0.99f - 0.005f * i);
			sp.transform.rotation = Quaternion.LookRotation(Vector3.right);
			sp.AddComponent<OtherCarSpawner>().spawnAtLine = (OtherCarSpawner.LineType)(i % 3);
			if (i == 0) sp.AddComponent<SelectedCar2>();
		}

		foreach (var (name, inset) in new[] { ("RacingLine", 0f), ("RacingLine2", -4f), ("RacingLine3", 4f) })   // centre, outside, inside
		{
			var line = new GameObject(name).AddComponent<RacingLine>();
			line.nodes = new List<RacingLineNode>();
			for (int i = 0; i < 40; i++) line.nodes.Add(new RacingLineNode { position = PointAt(i / 40f, inset) });
		}
		for (int i = 0; i < 4; i++)
		{
			var cp = new GameObject("CP" + i, typeof(BoxCollider)).AddComponent<CheckPoint>();
			cp.transform.position = PointAt(i / 4f + 0.01f);
		}

		// Boost pickups: PowerupManager spawns its prefab at each coneSpawnPoints child; itemsDesc lists the items.
		var powerups = new GameObject("PowerupManager").AddComponent<PowerupsManager>();
		powerups.powerupPrefabs = Player.Prefab(() =>
		{
			var p = new GameObject("pickup", typeof(MeshRenderer), typeof(BoxCollider), typeof(NetworkView));   // a networked race instantiates it
			p.AddComponent<pickableObject>().hideDuration = 5f;
			return p;
		});
		var cones = new GameObject("coneSpawnPoints");
		for (int i = 0; i < 2; i++) Child("cone" + i, cones.transform).transform.position = PointAt(0.2f + 0.1f * i);
		var items = new GameObject("itemsDesc").AddComponent<ItemsDesc>();
		items.items = new[] { "Boost", "Food" }.Select(n => new ItemsDesc.allItems
		{
			name = n, itemObject = Player.Prefab(() => new GameObject(n)), itemEffect = Player.Prefab(() => new GameObject(n + "Effect"))
		}).ToArray();
	}

	public const string Menu = "quickRaceMenu";

	static T Option<T>(string name) where T : Component
	{
		var go = new GameObject(name, typeof(UIRadioButton));
		return go.AddComponent<T>();
	}

	/// <summary>The quick race menu: the track list (LoadTracks), game type and difficulty radio options, the lap and
	/// AI cycling buttons and GO (GoInfo on "selected_track"). The race menu's gameTypeInfo carries key "selected_gameType".</summary>
	public static void RegisterMenu()
	{
		Player.RegisterScene(Menu, () =>
		{
			new GameObject("TrackSelection").AddComponent<LoadTracks>();
			foreach (string type in new[] { "lap", "checkpoint", "elimination", "practice" })
			{
				var t = Option<gameTypeInfo>(type);
				t.key = "selected_gameType";
				t.name = type;
			}
			var hard = Option<difficultyInfo>("hard");
			hard.diffValue = "hard"; hard.lapValue = 3; hard.oppValue = 2; hard.eliminationTimeValue = 20;
			var laps = new GameObject("laps").AddComponent<telvabex_changeLapButton>();
			laps.times = new[] { 1, 2, 3 };
			laps.timeLabel = Child("label", laps.transform, typeof(UILabel)).GetComponent<UILabel>();
			var ai = new GameObject("aiPlayers").AddComponent<telvabex_changeAIPlayerButton>();
			ai.aiPlayers = new[] { 1, 2, 3 };
			ai.aiLabel = Child("label", ai.transform, typeof(UILabel)).GetComponent<UILabel>();
			new GameObject("GO").AddComponent<GoInfo>().key = "selected_track";
		});
	}

	// A point of the loop at a fraction of its length: a square from (0,0,0) going +x, +z, -x, -z; inset moves it inwards.
	public static Vector3 PointAt(float fraction, float inset = 0f)
	{
		float side = Side - 2f * inset;
		float d = Mathf.Repeat(fraction, 1f) * 4f * side;
		int n = (int)(d / side);
		float t = d - n * side;
		switch (n)
		{
			case 0: return new Vector3(inset + t, 0, inset);
			case 1: return new Vector3(Side - inset, 0, inset + t);
			case 2: return new Vector3(Side - inset - t, 0, Side - inset);
			default: return new Vector3(inset, 0, Side - inset - t);
		}
	}

	public static RacingSystem System { get { return GameObject.Find("racingSystem").GetComponent<RacingSystem>(); } }

	/// <summary>Loads the track, runs the 3-2-1-go countdown and returns the racing system.</summary>
	public static RacingSystem StartRace()
	{
		Application.LoadLevel(Track);
		Player.RunUntil(() => GameObject.Find("racingSystem") != null && System.raceStarted, 10f);
		return System;
	}

	/// <summary>Moves the car along the loop by steps of 1% (so its driver keeps its place on the line), a frame each.</summary>
	public static void Drive(GameObject car, float from, float to)
	{
		for (float f = from; f <= to + 1e-4f; f += 0.01f)
		{
			car.transform.position = PointAt(f);
			Player.Step();
		}
	}
}
