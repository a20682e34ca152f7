using UnityEngine;
using Xunit;

// Traffic fines: a SpeedCamera radar fines a car passing it too fast (into its CarSpeedFines), and messageShowSystem
// shows a fine's message and voice from FinesMessagesDataBase.
public class FinesTests : HostTest
{
	[Fact]
	public void RadarFinesASpeedingCarAndTheFinesMessageIsShown()
	{
		GameObject car = null; messageShowSystem messages = null; SpeedCamera radar = null, slowRadar = null;
		Player.Build(() =>
		{
			car = AcademyScenes.Make("MAIN", null, typeof(Rigidbody), typeof(BoxCollider), typeof(CarSpeedFines));
			car.rigidbody.velocity = new Vector3(0f, 0f, 20f); // 72 km/h
			radar = AcademyScenes.Make("radar60", null, typeof(SpeedCamera)).GetComponent<SpeedCamera>();
			radar.speed = 60f;
			slowRadar = AcademyScenes.Make("radar100", null, typeof(SpeedCamera)).GetComponent<SpeedCamera>();
			slowRadar.speed = 100f;
			Transform panel = AcademyScenes.Make("panel", AcademyScenes.Make("Hints").transform).transform;
			AcademyScenes.Make("msgText", panel, typeof(UILabel), typeof(UILabelDynamic));
			AcademyScenes.Make("iconImage", panel, typeof(UISprite));
			messages = AcademyScenes.Make("msgSystem").AddComponent<messageShowSystem>();
			messages.textItem = AcademyScenes.Make("textItem", panel, typeof(UITextureDynamic)).GetComponent<UITextureDynamic>();
			messages.enterAnim = new AnimationClip { name = "enter" };
			messages.exitAnim = new AnimationClip { name = "exit" };
			messages.fmDB = FinesMessagesDataBase.loadInstance();
		});
		Player.RunFrames(2);

		slowRadar.SendMessage("OnTriggerEnter", car.collider);
		radar.SendMessage("OnTriggerEnter", car.collider);
		Assert.Single(car.GetComponent<CarSpeedFines>().fines);
		Assert.Equal(72f, car.GetComponent<CarSpeedFines>().fines[0].speed, 3);

		var runOver = messages.fmDB.GetMessageId("RunOver", FinesMessagesDataBase.eMessageType.fail);
		messageShowSystem.ShowMessage(1f, 1f, null, null, runOver);
		Assert.True(messages.msgInScreen);
		Assert.Equal("RunOver_Fail", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);

		// A second fine waits for the first message to go.
		messageShowSystem.ShowMessage(1f, 1f, null, null, messages.fmDB.GetMessageId("Collision", FinesMessagesDataBase.eMessageType.start));
		Assert.Single(messages.pendingMsgs);
		Player.RunSeconds(1.5f);
		Assert.Equal("Collision_Fine", GameObject.Find("msgText").GetComponent<UILabelDynamic>().TextKey);
		Assert.Empty(Player.Exceptions);
	}

	// Fines in a race: each time the car leaves the road (OutOfRoadChecking) RacingSystem counts an off-road fine;
	// at the end RaceResults turns 4 fines into a black point, and at the limit (24) revokes the licence.
	static RacingSystem RaceWithOffRoads(int offRoads)
	{
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		PlayerPrefsWrapper.SetString("selected_gameType", "lap");
		PlayerPrefsWrapper.SetInt("LapNumber", 1);
		PlayerPrefsWrapper.SetInt("gameAIPlayers", 1);
		RaceScenes.RegisterTrack(1);
		RacingSystem rs = RaceScenes.StartRace();
		CarControl car = rs.carObject.GetComponent<CarControl>();
		for (int i = 0; i < offRoads; i++)
		{
			car.wheelsHitMaterial = new[] { "Sand", "Sand", "Default", "Default" };
			Player.RunFrames(2);
			car.wheelsHitMaterial = new[] { "Default", "Default", "Default", "Default" };
			Player.RunFrames(2);
		}
		RaceScenes.Drive(rs.carObject, 0f, 1.05f);
		// The results screen comes up and judges the licence 1.5 s later (before its profile sync).
		Assert.True(Player.RunUntil(() => GameObject.Find(RaceScenes.Results) != null, 10f));
		Player.RunSeconds(1.6f);
		return rs;
	}

	[Fact]
	public void OffRoadFinesInARace_AddBlackPoints_AndPastTheLimitRevokeTheLicence()
	{
		PlayerPrefsWrapper.SetInt(RaceResults.LicenseValidKey, 1);
		PlayerPrefsWrapper.SetInt("BlackPoints", 2);
		RacingSystem rs = RaceWithOffRoads(4);
		Assert.Equal(4, rs.outOfRoadFinesNumber);
		Assert.Equal("4", GameObject.Find("outOfTrack").GetComponent<UILabelDynamic>().TextKey);
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("BlackPoints"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(RaceResults.LicenseValidKey));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void BlackPointsReachTheLimit_LicenceRevoked()
	{
		PlayerPrefsWrapper.SetInt(RaceResults.LicenseValidKey, 1);
		PlayerPrefsWrapper.SetInt("BlackPoints", 23);
		RaceWithOffRoads(4);
		Assert.Equal(0, PlayerPrefsWrapper.GetInt(RaceResults.LicenseValidKey));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt(RaceResults.LicenseInvalidKey));
		Assert.Equal(0, PlayerPrefsWrapper.GetInt("BlackPoints"));
		Assert.Equal("LicenseIconLocked", GameObject.Find("nolicense").GetComponent<UITextureDynamic>().File);
		Assert.Empty(Player.Exceptions);
	}
}
