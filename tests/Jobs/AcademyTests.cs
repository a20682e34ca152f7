using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// The drive academy: the lesson menu lists the lessons with their stars and locks, a lesson is loaded and driven,
// its fines give the stars and the saved score, and the next lesson opens; a lesson over its time fails.
public class AcademyTests : HostTest
{
	readonly ITestOutputHelper log;
	public AcademyTests(ITestOutputHelper log) { this.log = log; DriveScenes.ResetStatics(); }
	public override void Dispose() { foreach (var e in Player.Exceptions) log.WriteLine(e.ToString()); DriveScenes.ResetStatics(); base.Dispose(); }

	static string Key(int lesson) { return DriveScenes.AppKey + "_LevelScore_Max_" + lesson; }

	static int Stars(GameObject button) { return Enumerable.Range(1, 3).Count(i => button.transform.Find(i + "/starIcon").gameObject.activeSelf); }

	[Fact]
	public void Menu_ListsLessonsWithStarsAndLocks_AndLoadsTheChosenLesson()
	{
		PlayerPrefsWrapper.SetInt(Key(0), 100);
		PlayerPrefsWrapper.SetInt(Key(1), 70);
		DriveScenes.Register(4);
		Load(DriveScenes.Menu);

		var setup = Find<DriveAcademySetup>();
		GameObject[] buttons = Enumerable.Range(0, 4).Select(i => setup.transform.GetChild(i).gameObject).ToArray();
		Assert.Equal(new[] { 3, 2, 0, 0 }, buttons.Select(Stars).ToArray());
		Assert.Equal(new[] { true, true, true, false }, buttons.Select(b => b.GetComponent<UIRadioButton>().enabled).ToArray());
		Assert.Equal("LicenseIconLocked", GameObject.Find("licence").GetComponent<UITextureDynamic>().File);
		Assert.Empty(Player.Exceptions);

		buttons[1].SendMessage("Activate");
		setup.LoadScene();
		Player.RunFrames(3);
		Assert.Equal(DriveScenes.Lesson, Player.LoadedLevels.Last());
		Assert.Equal(1, levelDAManager.currentLevelMan.currentLevel);
		Assert.Equal("Lesson1", levelDAManager.currentLevelMan.levelInstance.name);
	}

	// Opens the lesson scene, skips the lesson's intro message (its button) and runs the countdown.
	static RacingSystem StartLesson()
	{
		DriveScenes.Register();
		Load(DriveScenes.Lesson);
		var message = Find<DAFinishMessage>();
		Assert.Equal("Skip", message.buttonLabel.TextKey);
		message.SendMessage("ButtonClicked");
		RacingSystem rs = RaceScenes.System;
		Assert.True(Player.RunUntil(() => rs.raceStarted, 10f));
		return rs;
	}

	static Animation StarsPanel { get { return GameObject.Find("Panel - Center Stars").animation; } }

	[Fact]
	public void CleanLesson_ReachesTheFinish_ThreeStarsScoreSavedAndNextLessonLoaded()
	{
		RacingSystem rs = StartLesson();
		Collider car = rs.carObject.collider;
		GameObject.Find("Lesson0/test/finish").SendMessage("OnTriggerEnter", car);
		Player.RunFrames(3);

		Assert.Equal(100, PlayerPrefsWrapper.GetInt(Key(0)));
		Assert.True(StarsPanel.IsPlaying("threeStars"));
		Assert.Equal("Lesson_Passed", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);
		Assert.Equal(1, levelDAManager.currentLevelMan.currentLevel);
		Assert.Equal("Lesson1", levelDAManager.currentLevelMan.levelInstance.name);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_finesCount0"));
		Assert.Empty(Player.Exceptions);
	}

	// Fines during a lesson: two obstacles hit (collisions) and leaving the road (the car's OutOfRoadChecking through RacingSystem); the score
	// drops 15 a fine, the cash and black points are saved with the lesson.
	[Fact]
	public void LessonReplayedWithAFine_KeepsItsBestScore()
	{
		PlayerPrefsWrapper.SetInt(Key(0), 100);                                   // passed before without fines
		RacingSystem rs = StartLesson();
		GameObject car = rs.carObject;
		GameObject.Find("Lesson0/obstacles").SendMessage("OnTriggerEnter", car.collider);
		GameObject.Find("Lesson0/obstacles/cone").SendMessage("OnCollisionEnter", new Collision { collider = car.collider, relativeVelocity = Vector3.forward });
		GameObject.Find("Lesson0/test/finish").SendMessage("OnTriggerEnter", car.collider);
		Player.RunFrames(3);
		Assert.Equal(100, PlayerPrefsWrapper.GetInt(Key(0)));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LessonWithFines_FewerStarsAndTheFinesSaved()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car2");   // the bought car, its own off-road checker bound by RacingSystem
		RacingSystem rs = StartLesson();
		GameObject car = rs.carObject;
		GameObject.Find("Lesson0/obstacles").SendMessage("OnTriggerEnter", car.collider);
		Assert.True(GameObject.Find("Lesson0/obstacles/cone").GetComponent<carObstacles>().enabled);
		foreach (string obstacle in new[] { "cone", "barrel" })
			GameObject.Find("Lesson0/obstacles/" + obstacle).SendMessage("OnCollisionEnter", new Collision { collider = car.collider, relativeVelocity = Vector3.forward });
		car.GetComponent<CarControl>().wheelsHitMaterial = new[] { "Grass", "Grass", "Default-Road", "Default-Road" };
		Player.RunFrames(3);
		Assert.Equal(1, rs.outOfRoadFinesNumber);
		var dai = Find<driveAcademyInterface>();
		Assert.Equal(3, dai.finesCount);
		Assert.Equal(600, dai.finesMoney);
		Assert.Equal(6, dai.blackPoints);
		Player.RunFrames(80);   // the HUD counts up to the total
		Assert.Equal("- 600", dai.finesMoneyLabel.text);

		GameObject.Find("Lesson0/test/finish").SendMessage("OnTriggerEnter", car.collider);
		Player.RunFrames(3);
		Assert.Equal(55, PlayerPrefsWrapper.GetInt(Key(0)));
		Assert.True(StarsPanel.IsPlaying("oneStar"));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_finesCount0"));
		Assert.Equal("Collision", PlayerPrefsWrapper.GetString(DriveScenes.AppKey + "_fineName[1]0"));
		Assert.Equal(600, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_PlayerFinesCash0"));
		Assert.Equal(1, levelDAManager.currentLevelMan.currentLevel);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LessonOverItsTime_FailsAndRestartsTheSameLesson()
	{
		RacingSystem rs = StartLesson();
		Player.RunSeconds(DriveScenes.MaxTime - 1f);
		Assert.Null(GameObject.Find("driveTestResPanel"));
		Assert.True(Player.RunUntil(() => GameObject.Find("driveTestResPanel") != null, 5f));

		GameObject panel = GameObject.Find("driveTestResPanel");
		Assert.Equal("exceed the time limit", panel.transform.Find("testResultLabel").GetComponent<UILabelDynamic>().TextKey);
		Assert.Null(GameObject.Find("driveTestResPanel/Passed"));
		Assert.False(levelDAManager.successLevel);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(Key(0)));
		Assert.Equal("Lesson_Failed", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);

		// The result's Restart button reloads the lesson.
		var message = Find<DAFinishMessage>();
		Assert.Equal("Restart", message.buttonLabel.TextKey);
		message.SendMessage("ButtonClicked");
		Player.RunFrames(3);
		Assert.Equal(0, levelDAManager.currentLevelMan.currentLevel);
		Assert.Empty(Player.Exceptions);
	}

	// The last lesson passed: the road test is done, the licence is granted and the badge shows it back in the menu.
	[Fact]
	public void LastLessonPassed_GrantsTheLicenceAndReturnsToTheMenu()
	{
		PlayerPrefsWrapper.SetInt(Key(0), 100);
		PlayerPrefsWrapper.SetInt(Key(1), 40);
		DriveScenes.Register();
		Player.RegisterScene("main_menu", AcademyScenes.Manager);
		Load("main_menu");
		LoadLevelCommand.Load(DriveScenes.Menu);   // the main menu's academy button
		Player.RunFrames(3);
		Find<DriveAcademySetup>().transform.GetChild(2).SendMessage("Activate");
		Find<DriveAcademySetup>().LoadScene();
		Player.RunFrames(3);
		Find<DAFinishMessage>().SendMessage("ButtonClicked");
		RacingSystem rs = RaceScenes.System;
		Assert.True(Player.RunUntil(() => rs.raceStarted, 10f));
		GameObject.Find("Lesson2/test/finish").SendMessage("OnTriggerEnter", rs.carObject.collider);
		Player.RunFrames(3);

		Assert.Equal(100, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "RoadTestDone"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(RaceResults.LicenseValidKey));
		Assert.Equal(DriveScenes.Menu, Player.LoadedLevels.Last());
		Assert.Equal("LicenseIcon", GameObject.Find("licence").GetComponent<UITextureDynamic>().File);
		Assert.Empty(Player.Exceptions);
	}

	// The in-lesson menu (levelDAManager.showGameMenu): GameMenuController pages the lessons with stars and locks;
	// a locked lesson's button does nothing, an open one switches the lesson in the scene.
	[Fact]
	public void InLessonMenu_PagesTheLessons_AndAButtonSwitchesTheLesson()
	{
		PlayerPrefsWrapper.SetInt(Key(0), 70);
		DriveScenes.Register(17);
		Load(DriveScenes.Lesson);
		levelDAManager.showGameMenu();
		Player.RunFrames(2);

		Assert.Equal(0f, Time.timeScale);
		var menu = Find<GameMenuController>();
		GameMenuButton[] buttons = menu.GetComponentsInChildren<GameMenuButton>(true);
		Assert.Equal(30, buttons.Length);                 // two pages of 15
		Assert.Equal("1", buttons[0].label.text);
		Assert.True(buttons[0].twoStars.gameObject.activeSelf);
		Assert.False(buttons[1].block.gameObject.activeSelf);
		Assert.True(buttons[2].block.gameObject.activeSelf);
		Assert.True(buttons[20].soon.gameObject.activeSelf); // past the last lesson
		Assert.False(GameObject.Find("levelsMenu(Clone)/left") != null);
		Assert.True(GameObject.Find("levelsMenu(Clone)/right") != null);
		menu.SendMessage("GoRight");
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_Page"));

		buttons[2].SendMessage("OnClick");                // locked
		Player.RunFrames(2);
		Assert.Equal(0f, Time.timeScale);
		buttons[1].SendMessage("OnClick");
		Player.RunFrames(10);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("levelsMenu(Clone)"));
		Assert.Equal("Lesson1", levelDAManager.currentLevelMan.levelInstance.name);
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_LevelIndex"));
		Assert.Empty(Player.Exceptions);
	}
}
