using System.Linq;
using UnityEngine;
using Xunit;

// Hazards and fines in a lesson (puncture area, speed breaker, message sign, running someone over) and the braking
// test on its own screen (breakSpeedArea).
public class HazardsTests : HostTest
{
	public HazardsTests() { DriveScenes.ResetStatics(); }
	public override void Dispose() { DriveScenes.ResetStatics(); base.Dispose(); }

	static RacingSystem StartLesson()
	{
		DriveScenes.Register();
		Load(DriveScenes.Lesson);
		Find<DAFinishMessage>().SendMessage("ButtonClicked");   // skip the lesson's intro
		RacingSystem rs = RaceScenes.System;
		Assert.True(Player.RunUntil(() => rs.raceStarted, 10f));
		return rs;
	}

	static Collider Body(RacingSystem rs) { return rs.carObject.transform.Find("Body/BodyCollider").collider; }
	static string Result() { return GameObject.Find("testResultLabel").GetComponent<UILabelDynamic>().TextKey; }

	[Fact]
	public void Puncture_BurstsAWheelThatPullsTheSteering_FlippedCarFails_RestartRestoresAndFines()
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car2");   // the bought car: its body collider, wheels and visuals
		RacingSystem rs = StartLesson();
		GameObject car = rs.carObject;
		puncherArea area = null;
		Player.Build(() =>                                   // a puncture strip in the lesson, with its burst tyre prefab
		{
			area = AcademyScenes.Make("nails", GameObject.Find("Lesson0").transform, typeof(BoxCollider), typeof(puncherArea)).GetComponent<puncherArea>();
			area.puncheredTyre = Player.Prefab(() =>
			{
				GameObject tyre = AcademyScenes.Make("burstTyre", null, typeof(BoxCollider), typeof(Animation), typeof(puncherTyre));
				tyre.animation.clip = new AnimationClip { name = "heat", length = 1f };
				tyre.GetComponent<puncherTyre>().tyre = AcademyScenes.Make("alloy", tyre.transform).transform;
				return tyre;
			});
		});
		car.rigidbody.velocity = car.transform.forward * 25f;   // 90 km/h
		Player.RunFrames(2);
		area.SendMessage("OnTriggerEnter", Body(rs));
		int w = puncherArea.puncheredWheel;
		Assert.InRange(w, 0, 3);
		string side = new[] { "FL", "FR", "RL", "RR" }[w];
		Transform mesh = car.transform.Find("Wheel" + side + "/Mesh");
		Assert.Equal(0.25f, car.transform.Find("Wheel" + side).GetComponent<WheelCollider>().radius);
		Assert.False(mesh.renderer.enabled);
		Assert.Equal(0.5f, mesh.localScale.x);
		GameObject burst = area.burstedAlloyObject;
		Assert.Equal(w < 2, burst.collider.enabled);            // only a front tyre collides, above 75
		Assert.Equal(0.95f, burst.transform.localScale.x, 3);   // 0.5 + 90/200; the alloy keeps its size
		Assert.Equal(1f, burst.transform.Find("alloy").lossyScale.x, 3);
		var dai = Find<driveAcademyInterface>();
		Assert.Equal((1, 200, 2), (dai.finesCount, dai.finesMoney, dai.blackPoints));   // the tyre fine, in this lesson
		area.SendMessage("OnTriggerEnter", Body(rs));            // one puncture at a time
		Assert.Equal((w, 1), (puncherArea.puncheredWheel, dai.finesCount));
		Player.Step();
		Assert.Equal(w == 0 ? -0.5f : 0.5f, car.GetComponent<CarControl>().steerInput);
		Assert.Equal(mesh.position, burst.transform.Find("alloy").position);   // the burst tyre follows the hidden wheel

		car.transform.rotation = Quaternion.Euler(0, 0, 180);   // upside down: failed after 5 s, the finish line no longer counts
		Player.RunSeconds(4f);
		GameObject.Find("Lesson0/test/finish").SendMessage("OnTriggerEnter", car.collider);
		Assert.Null(GameObject.Find("driveTestResPanel"));
		Player.RunSeconds(1.5f);
		Assert.Equal("you flipped the car", Result());
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_LevelScore_Max_0"));

		Find<DAFinishMessage>().SendMessage("ButtonClicked");    // Restart: the lesson is torn down, the wheel comes back
		Player.RunFrames(3);
		Assert.Equal((-1, 0.5f, true, 1f), (puncherArea.puncheredWheel, car.transform.Find("Wheel" + side).GetComponent<WheelCollider>().radius, mesh.renderer.enabled, mesh.localScale.x));
		Assert.Null(GameObject.Find("burstTyre(Clone)"));
		Assert.Equal(0, dai.finesCount);                         // the restarted lesson starts clean
		Assert.Empty(Player.Exceptions);
	}

	// The lesson's speed bump holds the car while it is on it; its sign shows the hint once, for the player's car only;
	// running over the walker fines 1000 and fails the lesson 5 s later.
	[Fact]
	public void Lesson_SpeedBumpHoldsTheCar_SignShowsItsHint_RunningOverFails()
	{
		RacingSystem rs = StartLesson();
		var control = rs.carObject.GetComponent<CarControl>();
		GameObject bump = GameObject.Find("Lesson0/bump");
		Input.SetAxis("Vertical", 1f);
		bump.SendMessage("OnTriggerEnter", Body(rs));
		Player.Step();
		Assert.Equal((0f, 1f), (control.motorInput, control.brakeInput));
		bump.SendMessage("OnTriggerExit", Body(rs));
		Player.Step();
		Assert.Equal((1f, 0f), (control.motorInput, control.brakeInput));
		Input.SetAxis("Vertical", 0f);

		GameObject sign = GameObject.Find("Lesson0/sign");
		sign.SendMessage("OnTriggerEnter", GameObject.Find("Lesson0/obstacles/cone").collider);   // not the player's car: nothing
		Assert.True(sign.activeSelf);
		sign.SendMessage("OnTriggerEnter", Body(rs));
		Assert.False(sign.activeSelf);
		Assert.Equal("SpeedLimit_Hint", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);

		Player.RunSeconds(3f);
		GameObject.Find("Lesson0/obstacles/walker").SendMessage("OnCollisionEnter", new Collision { collider = rs.carObject.collider, relativeVelocity = Vector3.forward });
		var dai = Find<driveAcademyInterface>();
		Assert.Equal((1, 1000, 12), (dai.finesCount, dai.finesMoney, dai.blackPoints));
		Assert.Equal("RunOver_Fail", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);
		Assert.NotNull(GameObject.Find("Lesson0/obstacles/walker"));                                 // it stays where it was hit
		GameObject.Find("Lesson0/test/finish").SendMessage("OnTriggerEnter", rs.carObject.collider); // the finish no longer passes
		Player.RunSeconds(5.1f);
		Assert.Equal("RunOver_Fail", Result());
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(DriveScenes.AppKey + "_LevelScore_Max_0"));
		Assert.Empty(Player.Exceptions);
	}

	// The braking test: reach the target speed (within 5 km/h), stop inside the area; passed moves to the next target,
	// a click starts it again from the spawn point; too fast fails at once, and so does leaving the area.
	[Fact]
	public void BrakingTest_PeakNearTheTargetAndStopInTheArea_PassesThenTooFastFails()
	{
		HazardScenes.RegisterBrakeTest(40f, 20f, 60f, 20f);
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		Application.LoadLevel(HazardScenes.Brake);
		Assert.True(Player.RunUntil(() => GameObject.Find("racingSystem") != null && RaceScenes.System.raceStarted, 10f));
		RacingSystem rs = RaceScenes.System;
		GameObject car = rs.carObject, area = GameObject.Find("brakeArea");
		Assert.Equal("Desired Speed \n40", area.GetComponent<breakSpeedArea>().speedLabel.text);
		car.rigidbody.velocity = car.transform.forward * 11.5f;        // 41.4 km/h
		Player.RunFrames(3);
		area.SendMessage("OnTriggerEnter", car.collider);
		car.rigidbody.velocity = Vector3.zero;
		Player.RunFrames(3);
		Assert.Equal("Passed wooowowowowo", Result());
		Assert.Equal(("Desired Speed \n60", "Desired Time \n20"), (area.GetComponent<breakSpeedArea>().speedLabel.text, area.GetComponent<breakSpeedArea>().timeLabel.text));
		Assert.False(rs.raceStarted);

		car.transform.position = RaceScenes.PointAt(0.3f);
		Input.SetMouseButton(0, true);                                   // a click starts the next target
		Player.Step();
		Input.SetMouseButton(0, false);
		Assert.Null(GameObject.Find("testResultLabel"));
		Assert.Equal(RaceScenes.PointAt(0.99f), car.transform.position);
		Assert.True(Player.RunUntil(() => rs.raceStarted, 10f));
		area.SendMessage("OnTriggerEnter", car.collider);                // in the area, then out of it before stopping
		area.SendMessage("OnTriggerExit", car.collider);
		Player.Step();
		Assert.Equal("left the area", Result());

		Input.SetMouseButton(0, true);
		Player.Step();
		Input.SetMouseButton(0, false);
		Assert.True(Player.RunUntil(() => rs.raceStarted, 10f));
		car.rigidbody.velocity = car.transform.forward * 18.5f;        // 66.6 km/h: over 60 + 5
		Player.RunFrames(2);
		Assert.Equal("Exceeding maximum speed", Result());
		Assert.Equal((0, 1f), (car.GetComponent<CarControl>().gearInput, car.GetComponent<CarControl>().brakeInput));
		Assert.Empty(Player.Exceptions);
	}
}
