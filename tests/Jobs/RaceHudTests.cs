using System;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// The race's HUD and camera scripts at a known car speed and race state: the speedometer and rev needle (the car's
// CarSound), the field of view and time scale with speed, the navigation signs, the fly-by over the grid and its
// hand-over to the race, and the restart button's dialog.
public class RaceHudTests : HostTest
{
	// A quick lap race against one opponent on the track of RaceScenes, with the scene's own extra parts.
	static RacingSystem Race(Action extra)
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		PlayerPrefsWrapper.SetInt("LapNumber", 1);
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 1);
		RaceScenes.RegisterTrack(2);
		Player.RegisterScene(RaceScenes.Track, () => { RaceScenes.BuildTrack(2); extra(); });
		return RaceScenes.StartRace();
	}

	static Collider Body(GameObject car) { return car.transform.Find("Body/BodyCollider").collider; }

	[Fact]
	public void SpeedoRevNeedleAndFieldOfView_FollowTheCarsSpeed()
	{
		RpmPointer needle = null;
		RacingSystem rs = Race(() =>
		{
			new GameObject("speedo").AddComponent<speedMeterGUI>();
			needle = new GameObject("rpmNeedle").AddComponent<RpmPointer>();
			needle.rotationAxis = ConstraintAxis.Z;
			needle.maxAngle = 180f;
		});
		GameObject car = rs.carObject, ai = rs.aiCars[0];
		Player.Step();
		Assert.False(needle.enabled);                                   // no car yet: it waits
		needle.Car = car;                                               // as the HUD hands it the player's car
		Assert.True(needle.enabled);
		car.rigidbody.velocity = car.transform.forward * 20f;          // 72 km/h: second gear, 2/3 of its span
		Player.RunFrames(2);
		var speedo = Find<speedMeterGUI>();
		Assert.Equal((72, 64), (speedo.speedValue, speedo.rpmValue));   // 4267 rpm / 100 x 1.5
		Assert.Equal(96f, needle.transform.localEulerAngles.z, 1);       // 4267 / 8000 x 180
		Assert.Null(ai.GetComponent<AttachSpeedo>());                   // an opponent's speed is not shown

		Camera camera = GameObject.Find("MainCamera").camera;
		float fov = camera.fieldOfView;
		Player.Build(() =>
		{
			foreach (GameObject c in new[] { car, ai })
			{
				var view = c.AddComponent<ApplyFieldOfView>();
				view.fovIncrease = 20f; view.maxVelocity = 10f; view.timeScaleFactor = 0.5f;
			}
		});
		Player.Step();
		Assert.False(ai.GetComponent<ApplyFieldOfView>().enabled);      // only the player's car moves the camera
		Assert.Equal(fov + 20f * 0.02f, camera.fieldOfView, 3);          // a step of the way to fov + 20 at full speed
		Assert.Equal(1.5f, Time.timeScale);
		Player.RunFrames(50);
		Assert.InRange(camera.fieldOfView, fov + 10f, fov + 20f);
		Find<CarMain>().PauseGame();
		Player.Step();
		Assert.Equal(0f, Time.timeScale);                               // a pause stays a pause
		Find<CarMain>().PauseGame();
		car.rigidbody.velocity = car.transform.forward * 5f;
		Player.Step();
		Assert.Equal(1.25f, Time.timeScale);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void NavigationSign_ShownWhileThePlayersCarIsInItsTrigger()
	{
		RacingSystem rs = Race(() =>
		{
			var nav = new GameObject("navigation").AddComponent<NavigationManager>();
			nav.navigationSprite = new GameObject("navSign", typeof(UITexture)).AddComponent<UITextureDynamic>();
			nav.navSigns = new[] { new NavigationManager.NavigationSign { name = "Left", image = "signLeft" } };
			new GameObject("turnLeft", typeof(BoxCollider)).AddComponent<Navigator>().navSignString = "left";
			new GameObject("turnOdd", typeof(BoxCollider)).AddComponent<Navigator>().navSignString = "roundabout";
		});
		var sign = Find<NavigationManager>().navigationSprite;
		Assert.False(sign.enabled);
		GameObject left = GameObject.Find("turnLeft"), odd = GameObject.Find("turnOdd");
		left.SendMessage("OnTriggerEnter", Body(rs.aiCars[0]));         // an opponent: no sign
		Assert.False(sign.enabled);
		left.SendMessage("OnTriggerEnter", Body(rs.carObject));
		Assert.Equal((true, true, "signLeft"), (sign.gameObject.activeSelf, sign.enabled, sign.File));
		left.SendMessage("OnTriggerExit", Body(rs.carObject));
		Assert.False(sign.gameObject.activeSelf);
		odd.SendMessage("OnTriggerEnter", Body(rs.carObject));          // a sign with no entry: shown with the last image
		Assert.Equal((true, "signLeft"), (sign.gameObject.activeSelf, sign.File));
		Assert.Empty(Player.Exceptions);
	}

	// The fly-by camera's FSM is scene data: the host plays its part, calling GotoNextCar after each "NextCar" and
	// StopFlyByCall on "StopFlyby", as the graph does.
	[Fact]
	public void FlyBy_ToursTheOccupiedGridInOrder_ThenHandsTheRaceBack()
	{
		GameObject controls = null;
		SetPathForTween tween = null;
		var toured = new List<string>();
		bool hudHidden = false;
		RacingSystem rs = Race(() =>
		{
			foreach (Transform spawn in GameObject.Find("spawnPoints").transform) new GameObject("CameraPos").transform.parent = spawn;
			GameObject.Find("spawnPoints/spawn1").GetComponent<OtherCarSpawner>().id = 0;    // the grid order is by id
			GameObject.Find("spawnPoints/spawn0").GetComponent<OtherCarSpawner>().id = 1;
			controls = GameObject.Find("GUI/anchorRight/panel");
			GameObject.Find("GUI").AddComponent<GUIManager>().restoreObjects = new[] { controls };
			new GameObject("skipButton");
			var fly = new GameObject("flyCamera", typeof(Camera));
			PlayMakerFSM fsm = fly.AddComponent<PlayMakerFSM>();
			fsm.FsmName = "FSM";
			tween = fly.AddComponent<SetPathForTween>();
			tween.infoPanel = new GameObject("infoPanel");
			fsm.Fsm.EventReceived = e =>
			{
				if (e == "NextCar")
				{
					toured.Add(fsm.FsmVariables.GetFsmGameObject("lookPosition").Value.name);
					Assert.Equal("CameraPos", fsm.FsmVariables.GetFsmGameObject("Position").Value.name);
					hudHidden = !controls.transform.Find("accelerateButton").gameObject.activeSelf;   // the HUD hides for the tour
					tween.GotoNextCar();
				}
				else if (e == "StopFlyby") tween.StopFlyByCall();
			};
		});
		Player.RunSeconds(2.1f);

		Assert.Equal(new[] { "spawn1", "spawn0" }, toured);
		Assert.True(hudHidden);
		Assert.Equal("spawnPoints", tween.cameraFlyFsm.FsmVariables.GetFsmGameObject("rootObject").Value.name);
		Assert.Equal("NextCar,NextCar,StopFlyby", string.Join(",", tween.cameraFlyFsm.Fsm.EventLog));
		Assert.True(tween.IsFinished);
		Assert.False(tween.gameObject.activeSelf);
		Assert.Null(GameObject.Find("skipButton"));
		Assert.True(rs.enabled && rs.aiCars[0].GetComponent<AI4EdyVehiclePhysics>().proRacingAI.commonParameters.respawn.respawnOnStuck);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void RestartButton_AsksFirst_YesReloadsTheTrack_NoStays()
	{
		MenuScenes.Gui();                                                 // the persistent manager the menus brought
		RacingSystem rs = Race(() => new GameObject("restart", typeof(BoxCollider)).AddComponent<restartButton>());
		MenuScenes.Popups();
		GameObject.Find("restart").SendMessage("OnPress", true);
		Player.RunFrames(2);
		Assert.Equal("Restart the race?", MenuScenes.Text("messageTowButtons/Message"));
		MenuScenes.Press("messageTowButtons/Button2");                  // No
		Assert.Single(Player.LoadedLevels, RaceScenes.Track);
		GameObject.Find("restart").SendMessage("OnPress", true);
		Player.RunFrames(2);
		MenuScenes.Press("messageTowButtons/Button1");                  // Yes: the same track again
		Assert.Equal(2, Player.LoadedLevels.FindAll(l => l == RaceScenes.Track).Count);
		Assert.Empty(Player.Exceptions);
	}
}
