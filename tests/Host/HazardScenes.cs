using UnityEngine;

// The braking test's own screen: the race track of RaceScenes with the car's spawn point and the braking area
// (breakSpeedArea: its two target labels, the tests' speeds and times, and its result panel).
public static class HazardScenes
{
	public const string Brake = "brakeTest";

	public static void RegisterBrakeTest(params float[] speedsAndTimes)
	{
		Player.RegisterScene(Brake, () =>
		{
			PlayerPrefsWrapper.SetString("selected_gameType", "practice");
			RaceScenes.BuildTrack(1);
			AcademyScenes.Make("carSpawnPoint").transform.position = RaceScenes.PointAt(0.99f);
			var area = AcademyScenes.Make("brakeArea", null, typeof(BoxCollider), typeof(breakSpeedArea)).GetComponent<breakSpeedArea>();
			area.speedLabel = AcademyScenes.Make("speedLabel", null, typeof(UILabel)).GetComponent<UILabel>();
			area.timeLabel = AcademyScenes.Make("timeLabel", null, typeof(UILabel)).GetComponent<UILabel>();
			area.carmainObject = GameObject.Find("MAIN").GetComponent<CarMain>();
			area.driveTestResPanel = AcademyScenes.Make("driveTestResPanel");
			AcademyScenes.Make("testResultLabel", area.driveTestResPanel.transform, typeof(UILabel), typeof(UILabelDynamic));
			area.driveTestResPanel.SetActive(false);
			area.bstValue = new breakSpeedArea.breakSpeedTest[speedsAndTimes.Length / 2];
			for (int i = 0; i < area.bstValue.Length; i++)
				area.bstValue[i] = new breakSpeedArea.breakSpeedTest { speed = speedsAndTimes[2 * i], time = speedsAndTimes[2 * i + 1] };
		});
	}
}
