using UnityEngine;
using Xunit;

// The parts of path mode beside InitializeSystem: pathFollowGUI as the HUD of a path scene, aimAtPathStart's arrow,
// the drift rule of wayPointsPath (its orientation curve), and moveOnPath moving an object along paths once a race starts.
public class PathModeTests : HostTest
{
	[Fact]
	public void PathHudTimesTheRunShowsLeavingItAndItsRestartPutsTheCarBack()
	{
		ModeScenes.RegisterPathHud();
		Load(ModeScenes.PathHud);
		pathFollowGUI gui = Find<pathFollowGUI>();
		Transform car = GameObject.Find("car").transform;
		Transform arrow = GameObject.Find("arrow").transform;
		Assert.Equal("Curve Path", gui.pathSprite.spriteName);
		Assert.False(gui.restartButton.activeSelf);
		Assert.False(gui.continueButton.activeSelf);
		// Before the car reaches the course, the arrow stands at the car and points at the course's first point.
		Assert.True(arrow.renderer.enabled);
		Assert.Equal(car.position, arrow.position);
		Assert.True(Vector3.Angle(arrow.forward, ModeScenes.Point(0, 0) - car.position) < 0.1f);
		Assert.False(GameObject.Find("arrow2").renderer.enabled);   // an arrow left without its car stays hidden

		car.position = ModeScenes.Point(0, 0) + new Vector3(0, 0, 1);
		Player.RunSeconds(1.1f);
		Assert.Equal("Current time: 1", gui.currentTimeLabel.text);
		Assert.False(arrow.renderer.enabled);

		car.position = new Vector3(20, 0, 5);
		Player.RunFrames(2);
		Assert.Equal("GET BACK TO START", gui.isInsidePathLabel.text);
		Assert.Equal("", gui.currentTimeLabel.text);
		Assert.True(gui.marker.activeSelf);
		Assert.True(gui.restartButton.activeSelf);

		gui.restartButton.SendMessage("OnClick");
		Assert.Equal(new Vector3(10, 0, -5), car.position);          // the course's SpawnPoint
		car.position = ModeScenes.Point(0, 0);
		Player.RunFrames(2);
		Assert.Equal("", gui.isInsidePathLabel.text);
		Assert.False(gui.marker.activeSelf);
		Assert.False(gui.restartButton.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ADriftCourseWantsTheCarAcrossItAndCostsDrivingStraight()
	{
		ModeScenes.RegisterPath();
		Load(ModeScenes.Track);
		InitializeSystem init = Find<InitializeSystem>();
		foreach (GameObject course in init.pfPathScript.paths)   // both courses ask the car turned 90 degrees to the line
			course.transform.GetChild(0).GetComponent<wayPointsPath>().pathOrienationCurve = new AnimationCurve(new Keyframe(0, 90), new Keyframe(10, 90));
		GameObject car = ModeScenes.FinishFlyBy("StartPathMode");

		ModeScenes.DrivePath(car, 0, 0.25f);            // on the line but straight: 90 degrees off, 0.2 of penalty a segment
		Assert.Equal("Final Score: 80", init.finalScoreLabel.text);
		Assert.Equal(80f, PlayerPrefsWrapper.GetFloat("Telvabex_Curve Path_Score"));

		init.enableNextPath();
		ModeScenes.FinishFlyBy("StartPathMode");
		ModeScenes.DrivePath(car, 1, 0.25f, 0f, 90f);   // sideways, as asked
		Assert.Equal("Final Score: 100", init.finalScoreLabel.text);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void MoverWaitsForTheRaceThenRunsItsPathsAtTheirCurvesSpeedAndLoops()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		ModeScenes.RegisterMover();
		Application.LoadLevel(RaceScenes.Track);
		Player.RunSeconds(3f);
		moveOnPath mover = Find<moveOnPath>();
		Assert.False(RaceScenes.System.raceStarted);
		Assert.Equal(new Vector3(50, 0, 50), mover.transform.position);   // still during the countdown

		Assert.True(Player.RunUntil(() => RaceScenes.System.raceStarted, 5f));
		Player.Step();
		Assert.Equal("lane0", mover.path.name);
		Assert.InRange(mover.transform.position.z, 0f, 0.1f);                // put at the first point
		Player.RunSeconds(2.5f);                                           // up to speed (5 m/s a second) by now
		float z = mover.transform.position.z;
		Player.RunSeconds(0.5f);
		Assert.InRange(mover.transform.position.z - z, 4.9f, 5.1f);          // 10 m/s: curve 100 is full speed
		Player.RunSeconds(1.5f);
		Assert.Equal("lane1", mover.path.name);                            // past its last point: the next path
		Player.RunSeconds(1f);
		z = mover.transform.position.z;
		Player.RunSeconds(1f);
		Assert.InRange(mover.transform.position.z - z, 4.9f, 5.1f);          // curve 50: half speed
		Player.RunSeconds(6f);
		Assert.Equal("lane0", mover.path.name);                            // after the last path, the first again
		Assert.Empty(Player.Exceptions);
	}
}
