using System;
using UnityEngine;

// The host's part for the drive academy, its theory quiz and traffic fines, and the career menu: each builds the
// objects of the scene with the names, children and inspector fields the game's code looks up.
public static class AcademyScenes
{
	public static GameObject Make(string name, Transform parent = null, params Type[] components)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	// The persistent manager object as the menus bring it (Manager with its loading overlay).
	public static void Manager()
	{
		GameObject manager = Make("manager", null, typeof(AudioSource), typeof(AudioListener), typeof(MusicManager));
		Transform panel = Make("Panel", Make("Anchor", Make("Camera1", Make("Loading", manager.transform).transform, typeof(Camera)).transform).transform).transform;
		Make("loadingProgress", panel); Make("syncingProgress", panel);
		Make("loadingLabel", panel, typeof(UILabelDynamic)); Make("syncingLabel", panel, typeof(UILabelDynamic));
		manager.AddComponent<Manager>().Release = true;
	}

	// The quiz scene: ControlPanel (question number, counts), MCQsPanel (question, four options, Next), ResultPanel.
	public static void Quiz(int questions)
	{
		Player.RegisterScene("quiz", () =>
		{
			GameObject control = Make("ControlPanel");
			Make("Label", Make("QuestionNumber", control.transform).transform, typeof(UILabel));
			Make("CorrectAnsCount", control.transform, typeof(UILabel));
			Make("WrongAnsCount", control.transform, typeof(UILabel));
			GameObject mcqs = Make("MCQsPanel");
			GameObject question = Make("Question", mcqs.transform, typeof(UILabel), typeof(UITextureDynamic));
			for (int i = 1; i <= 4; i++)
			{
				GameObject option = Make("Option" + i, mcqs.transform, typeof(BoxCollider));
				Make("Background", option.transform, typeof(UISlicedSprite));
				Make("Label", option.transform, typeof(UILabel));
			}
			Make("Next", mcqs.transform, typeof(BoxCollider), typeof(UIImageButton), typeof(UISprite));
			Make("resultLabel", Make("AnchorC", Make("ResultPanel").transform).transform, typeof(UILabel));
			var quiz = Make("QuizManager", null, typeof(QuizManager)).GetComponent<QuizManager>();
			quiz.numOfQuestion = questions;
			quiz.databaseEnglish = (QuizDataBase)Resources.Load("QuizDataBaseEnglish", typeof(QuizDataBase));
			quiz.databaseArabic = (QuizDataBase)Resources.Load("QuizDataBaseArabic", typeof(QuizDataBase));
			quiz.englishAlighn = Make("englishAlighn").transform;
			quiz.arabicAlighn = Make("arabicAlighn").transform;
		});
	}
}

public static class CareerScenes
{
	/// <summary>Opens the career menu as Unity loads it (Awake, Start).</summary>
	public static CareerSetup Open()
	{
		Register();
		Application.LoadLevel("career_menu");
		Player.RunFrames(2);
		return UnityEngine.Object.FindObjectOfType<CareerSetup>();
	}

	// The career menu: the event table (CareerSetup, UITable) beside "View Camera" and "TopLeft", the track buttons
	// (LevelInformation + UIRadioButton) under trackParent, and the event's info labels. Also registers the scenes
	// LoadScene goes to: the shared dialog scene and the track.
	public static void Register()
	{
		Player.RegisterScene("career_menu", () =>
		{
			AcademyScenes.Manager();
			Transform root = AcademyScenes.Make("CareerMenu").transform;
			AcademyScenes.Make("View Camera", root, typeof(Camera), typeof(UIDraggableCamera));
			AcademyScenes.Make("TopLeft", root);
			Transform tracks = AcademyScenes.Make("Tracks", root).transform;
			GameObject desert = AcademyScenes.Make("Desert", tracks, typeof(LevelInformation), typeof(UIRadioButton));
			desert.GetComponent<LevelInformation>().isLocked = false;
			desert.GetComponent<UIRadioButton>().myGroup = 2;
			var setup = AcademyScenes.Make("Table", root, typeof(UITable), typeof(CareerSetup)).GetComponent<CareerSetup>();
			setup.trackParent = tracks;
			setup.dialogScene = "dialog";
			Func<string, UILabelDynamic> label = n => AcademyScenes.Make(n, root, typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
			setup.gameTypeLabel = label("gameType"); setup.oppLabel = label("opponents"); setup.lapsLabel = label("laps");
			setup.xpLabel = label("xp"); setup.moneyLabel = label("money"); setup.starLabel = label("stars");
		});
		Player.RegisterScene("dialog", () => AcademyScenes.Make("DialogRoot"));
		Player.RegisterScene("Desert", () => AcademyScenes.Make("TrackRoot"));
	}
}

// The drive academy: the lesson menu (DriveAcademySetup over the lessons of GameLevels, the licence badge) and the lesson
// scene: the race track of RaceScenes with the academy's parts (driveAcademyInterface and its labels, the result panel,
// DAFinishMessage, the fines' message system, levelDAManager with its lesson prefabs and the in-lesson GameMenuController).
public static class DriveScenes
{
	public const string Menu = "academy_menu", Lesson = "DrivingAcademy", AppKey = "DriveAcademy";
	public const float MaxTime = 30f;

	static GameObject Make(string name, Transform parent = null, params Type[] components) { return AcademyScenes.Make(name, parent, components); }
	static GameObject Make(string name, GameObject parent, params Type[] components) { return AcademyScenes.Make(name, parent.transform, components); }
	static GameObject Make(string name) { return AcademyScenes.Make(name); }

	// The lessons as the inspector holds them: stars at 40, 70 and 100 points, switched inside the lesson scene.
	public static GameLevels Levels(int count)
	{
		var levels = Make("GameLevels", (Transform)null, typeof(GameLevels)).GetComponent<GameLevels>();
		levels.appKey = AppKey;
		levels.levels = new GameLevels.Level[count];
		for (int i = 0; i < count; i++)
			levels.levels[i] = new GameLevels.Level { levelName = "Lesson" + i, levelOpts = "inSceneCalling", firstStar = 40, secondStart = 70, thirdStart = 100 };
		return levels;
	}

	// The academy's statics outlive a scene (and a test): the pending lesson, the last result, the stopped race.
	public static void ResetStatics()
	{
		typeof(levelDAManager).GetField("levelTogo", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, -1);
		levelDAManager.successLevel = false;
		driveAcademyInterface.stopRacingSystem = false;
		puncherArea.puncheredWheel = -1;
	}

	public static void Register(int lessons = 3)
	{
		Player.RegisterScene(Menu, () =>
		{
			AcademyScenes.Manager();
			Transform root = Make("AcademyMenu").transform;
			Make("View Camera", root, typeof(Camera), typeof(UIDraggableCamera));
			Make("moneyLabel", root, typeof(UILabel)); Make("xpLabel", root, typeof(UILabel));
			Make("licence", root, typeof(UITextureDynamic), typeof(LicenseIconCheck));
			var setup = Make("Table", root, typeof(UITable), typeof(DriveAcademySetup)).GetComponent<DriveAcademySetup>();
			setup.levels = Levels(lessons);
		});
		Player.RegisterScene(Lesson, () => BuildLesson(lessons));
	}

	static Animation Clips(GameObject go, params string[] names)
	{
		var anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string n in names) anim.AddClip(new AnimationClip { name = n, length = 0.5f }, n);
		return anim;
	}

	static UILabel Label(string name, Transform parent, string text = "0")
	{
		var label = Make(name, parent, typeof(UILabel)).GetComponent<UILabel>();
		label.text = text;
		return label;
	}

	// A lesson: its start message, the timed test (testDriveTimeLimit) with its finish line, and an obstacle area
	// with two still obstacles and a walking one.
	static levelDA LessonPrefab(int i)
	{
		return Player.Prefab(() =>
		{
			var lesson = Make("Lesson" + i, (Transform)null, typeof(levelDA)).GetComponent<levelDA>();
			lesson.messageID = new FinesMessagesDataBase.MessageIndecator { Id = 1 };
			var test = Make("test", lesson.gameObject, typeof(testDriveTimeLimit)).GetComponent<testDriveTimeLimit>();
			test.maxTime = MaxTime; test.maxSpeed = 60f;
			Make("finish", test.gameObject, typeof(BoxCollider), typeof(testFinishLine));
			GameObject area = Make("obstacles", lesson.gameObject, typeof(BoxCollider), typeof(obslaclesArea));
			Make("cone", area, typeof(Rigidbody), typeof(BoxCollider), typeof(carObstacles));
			Make("barrel", area, typeof(Rigidbody), typeof(BoxCollider), typeof(carObstacles));
			Make("walker", area, typeof(Rigidbody), typeof(BoxCollider), typeof(carObstacles)).GetComponent<carObstacles>().alife = true;
			Make("sign", lesson.gameObject, typeof(BoxCollider), typeof(msgTrigger)).GetComponent<msgTrigger>().messageID = new FinesMessagesDataBase.MessageIndecator { Id = 6 };
			Make("bump", lesson.gameObject, typeof(BoxCollider), typeof(SpeedBreaker));
			return lesson.gameObject;
		}).GetComponent<levelDA>();
	}

	// The in-lesson menu (daLevelsMenu + GameMenuController): pages of level buttons (GameMenuButton, UIButtonMessageParam).
	static GameObject MenuPrefab(GameLevels levels)
	{
		GameObject button = Player.Prefab(() =>
		{
			var b = Make("levelButton", (Transform)null, typeof(GameMenuButton), typeof(UIButtonMessageParam));
			var gmb = b.GetComponent<GameMenuButton>();
			gmb.label = Label("label", b.transform, "");
			gmb.backImage = Make("back", b, typeof(UISprite)).GetComponent<UISprite>();
			gmb.block = Make("block", b, typeof(UISprite)).GetComponent<UISprite>();
			gmb.soon = Make("soon", b, typeof(UISprite)).GetComponent<UISprite>();
			gmb.oneStar = Make("oneStar", b, typeof(UISprite)).GetComponent<UISprite>();
			gmb.twoStars = Make("twoStars", b, typeof(UISprite)).GetComponent<UISprite>();
			gmb.threeStars = Make("threeStars", b, typeof(UISprite)).GetComponent<UISprite>();
			b.GetComponent<UIButtonMessageParam>().functionName = "LoadLevel";
			return b;
		});
		GameObject page = Player.Prefab(() =>
		{
			var p = Make("page");
			Clips(p, "PanelHideToRight", "PanelHideToLeft");
			Make("table", p, typeof(UITable)).GetComponent<UITable>().columns = 5;
			return p;
		});
		return Player.Prefab(() =>
		{
			var m = Make("levelsMenu", (Transform)null, typeof(daLevelsMenu), typeof(GameMenuController));
			var gmc = m.GetComponent<GameMenuController>();
			gmc.scenes = Make("scenes", m, typeof(GameScenes)).GetComponent<GameScenes>();
			gmc.scenes.appKey = AppKey;
			gmc.scenes.scenes = new[] { new GameScenes.Scene { sceneName = "city", sceneLevels = levels } };
			gmc.welcomePanel = Make("welcome", m).transform;
			gmc.levelsPanel = Make("levels", m).transform;
			gmc.gameOverPanel = Make("gameOver", m).transform;
			foreach (string n in new[] { "left", "right", "next", "back" }) Make(n, m);
			gmc.leftButton = m.transform.Find("left"); gmc.rightButton = m.transform.Find("right");
			gmc.nextButton = m.transform.Find("next"); gmc.backButton = m.transform.Find("back");
			gmc.panelPrefab = gmc.panelScenesPrefab = page;
			gmc.buttonPrefabs = new[] { button, button };
			return m;
		});
	}

	static void BuildLesson(int lessons)
	{
		PlayerPrefsWrapper.SetString("selected_gameType", "practice");
		RaceScenes.BuildTrack(1);
		Make("carSpawnPoint");
		GameLevels levels = Levels(lessons);

		// The lesson's HUD: fines cash and black points beside their icons, the level, the stars panel.
		var dai = Make("academyGUI").AddComponent<driveAcademyInterface>();
		Transform hud = dai.transform;
		Make("Sprite (Cash)", Make("cash", hud).transform, typeof(UISprite), typeof(Animation));
		Label("label(Cash)", hud.Find("cash"));
		Make("Sprite (BP)", Make("bp", hud).transform, typeof(UISprite), typeof(Animation));
		Label("label(BP)", hud.Find("bp"));
		Label("label(Level)", hud);
		Clips(Make("Panel - Center Stars", hud, typeof(UIPanel)), "threeStars", "twoStars", "oneStar", "noStars");
		GameObject results = Make("driveTestResPanel", hud);
		Make("testResultLabel", results, typeof(UILabel), typeof(UILabelDynamic));
		Make("Passed", results); Make("Failed", results);
		dai.finishMessage = Make("finishMessage", hud, typeof(DAFinishMessage)).GetComponent<DAFinishMessage>();
		dai.finishMessage.background = Make("background", dai.finishMessage.gameObject, typeof(UITextureDynamic)).GetComponent<UITextureDynamic>();
		dai.finishMessage.buttonLabel = Make("button", dai.finishMessage.gameObject, typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
		dai.levels = levels;

		// The fines' messages (messageShowSystem on the Hints panel).
		Transform panel = Make("panel", Make("Hints").transform).transform;
		Make("msgText", panel, typeof(UILabel), typeof(UILabelDynamic));
		Make("iconImage", panel, typeof(UISprite));
		var messages = Make("msgSystem").AddComponent<messageShowSystem>();
		messages.textItem = Make("textItem", panel, typeof(UITextureDynamic)).GetComponent<UITextureDynamic>();
		messages.enterAnim = new AnimationClip { name = "enter" };
		messages.exitAnim = new AnimationClip { name = "exit" };
		messages.fmDB = FinesMessagesDataBase.loadInstance();

		// The level manager, saved with the first lesson in place as the editor leaves it.
		var man = Make("levelManager", (Transform)null, typeof(levelDAManager)).GetComponent<levelDAManager>();
		Make("levels_menuBack", man.gameObject);
		man.levels = new levelDA[lessons];
		for (int i = 0; i < lessons; i++) man.levels[i] = LessonPrefab(i);
		man.gmController = MenuPrefab(levels).GetComponent<daLevelsMenu>();
		man.levelInstance = (GameObject)UnityEngine.Object.Instantiate(man.levels[0].gameObject);
		man.levelInstance.name = "Lesson0";
	}
}
