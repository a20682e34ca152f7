/*
 * Each test builds its objects inside Player.Build, steps the hosted player and then checks prefs,
 * component fields, label text, drawn GUI text or logged lines, with Player.Exceptions required to
 * stay empty. The tools are driven as the game's UI would drive them: characters typed into an
 * input, messages sent by name, or GUI buttons clicked by their labels. CheatMode reads what is
 * typed into its input, CarControlDebug edits the CarControl listed first in CarMain, and
 * TestEvents, TestLiveTiming and TestRaceSummary report from the checkpoint manager that
 * TimingTrack builds.
 */
using System.Collections.Generic;
using System.Linq;
using Net.Lasik.ProRacing;
using UnityEngine;
using Xunit;
using static MediaScenes;

// Debug tools: the money cheat (CheatMode), the grip tuning panel (CarControlDebug), the FPS label, the message counter
// (DebugControls) and ProRacing's timing tools (TestEvents, TestLiveTiming, TestRaceSummary) over its checkpoint manager.
public class DebugToolsTests : HostTest
{
	[Fact]
	public void CheatWordsGiveOrTakeMoneyXpAndStars()
	{
		UIInputDynamic input = null;
		Player.Build(() => { input = Make("cheat", null, typeof(UIInputDynamic)).GetComponent<UIInputDynamic>(); input.gameObject.AddComponent<CheatMode>(); });
		PlayerPrefsWrapper.SetInt("Money", 500);
		Player.Step();
		// The trailing newline submits the word, so CheatMode acts as soon as Type returns.
		input.Type("GiveMore\n");
		// GiveMore adds 10000 to the 500 set above, giving 10500.
		Assert.Equal(10500, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(1000, PlayerPrefsWrapper.GetInt("TotalXP"));
		Assert.Equal(100, PlayerPrefsWrapper.GetInt("Star"));

		// Harmless mistake: another word changes nothing.
		input.text = "";
		input.Type("give\n");
		Assert.Equal(10500, PlayerPrefsWrapper.GetInt("Money"));

		input.text = "";
		input.Type("giveless\n");
		// With a default of -1, a deleted key would read -1, so the check needs each key still
		// present and set to 0.
		PlayerPrefs.Reload();
		Assert.Equal(new[] { 0, 0, 0 }, new[] { "Money", "TotalXP", "Star" }.Select(k => PlayerPrefsWrapper.GetInt(k, -1)));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TuningPanelShowsAndSetsTheChosenGripOfTheFirstCar()
	{
		CarControl car = null;
		CarControlDebug panel = null;
		GameObject fields = null;
		Player.Build(() =>
		{
			car = Car("car").GetComponent<CarControl>();
			// CarMain's Cars array is where the panel finds the car it tunes.
			Make("MAIN", null, typeof(CarMain)).GetComponent<CarMain>().Cars = new[] { car };
			panel = Make("tuning").AddComponent<CarControlDebug>();
			panel.carControlDebugObject = fields = Make("fields", null);
			panel.theInput = Make("value", fields.transform, typeof(UIInput)).GetComponent<UIInput>();
			panel.currentValue = Make("current", fields.transform, typeof(UILabel)).GetComponent<UILabel>();
		});
		Player.Step();
		// Choosing a property shows its current value; this car's drift slope starts at 0.
		panel.SendMessage("SetCarControlType", "DriftRange");
		Assert.Equal("0", panel.currentValue.text);
		panel.theInput.text = "0.25";
		panel.SendMessage("UpdateCarControl");
		Assert.Equal(0.25f, car.SidewaysWheelFriction.driftSlope);

		panel.SendMessage("SetCarControlType", "RearSideWaysGrip");
		panel.SendMessage("SetCarControlType", "Brakes");          // unknown: the rear grip stays chosen
		panel.theInput.text = "1.5";
		panel.SendMessage("UpdateCarControl");
		Assert.Equal(1.5f, car.rearSidewaysGrip);
		Assert.Equal(1f, car.frontSidewaysGrip);
		panel.SendMessage("SetCarControlType", "Grip");
		Assert.Equal("1", panel.currentValue.text);

		// Disabling the panel also hides its fields object.
		panel.enabled = false;
		Assert.False(fields.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void FpsLabelCountsFramesOutsideReleaseAndCounterCountsMessages()
	{
		UILabelDynamic label = null;
		GameObject counter = null;
		Player.Build(() =>
		{
			label = MenuScenes.Label(Make("fps", null, typeof(UILabel)).AddComponent<UILabelDynamic>(), UILabelDynamic.Type.None);
			label.gameObject.AddComponent<FPSNGUILabel>();
			counter = Make("debug", null, typeof(DebugControls));
		});
		// At 50 frames a second, 1.1 s covers one full second, so the label reads 50 or 51.
		Player.RunSeconds(1.1f);
		Assert.InRange(int.Parse(label.GetComponent<UILabel>().text), 50, 51);   // 50 frames a second
		counter.SendMessage("recieveMessage");
		Assert.Equal(0, counter.GetComponent<DebugControls>().count);   // counts only where it logs (not release)

		// Reset empties the scene so that the second build stands alone; the loaded manager marks
		// the build as release.
		Player.Reset();
		Player.Build(() =>
		{
			Object.Instantiate(Resources.Load("manager"));              // release build
			label = Make("fps", null, typeof(UILabel)).AddComponent<UILabelDynamic>();
			label.gameObject.AddComponent<FPSNGUILabel>();
		});
		Player.Step();
		// In a release build the label turns itself off on its first frame.
		Assert.False(label.gameObject.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TimingToolsLogTheRaceEventsAndShowSectorAndLapTimes()
	{
		var log = new List<string>();
		// Every logged text is collected so that the event lines can be searched afterwards.
		Application.RegisterLogCallback((text, trace, type) => log.Add(text));
		BaseCheckpointManager cm = null;
		Player.Build(() =>
		{
			MenuScenes.Gui().GetComponentInParent<Manager>().Release = false;   // its GUI root tells the start-up profile sync's failure
			cm = TimingTrack(2, "player", "rival");
			GameObject.Find("player").GetComponent<AI4EdyVehiclePhysics>().proRacingAI.vehicleType = ProRacingAI.VehicleType.PLAYER;
			GameObject tools = Make("timing", null, typeof(TestEvents), typeof(TestLiveTiming), typeof(TestRaceSummary));
		});
		GameObject player = GameObject.Find("player"), rival = GameObject.Find("rival");
		Player.Step();
		Drive(player, 1, 35);
		Assert.Contains(log, l => l.StartsWith("LAP COMPLETED EVENT") && l.Contains("Vehicle = player") && l.Contains("Lap = 0"));
		Drive(player, 0, 35, 2);
		Drive(rival, 1, 35, 0.5f);
		Drive(rival, 0, 35);
		Assert.Contains(log, l => l.StartsWith("RACE COMPLETED EVENT") && l.Contains("Vehicle = rival"));
		// The race-end event lists the finishing order from position 0.
		Assert.Contains("RACE END EVENT: \n\n0\tplayer\n1\trival\n", log);
		string sector = log.First(l => l.StartsWith("CHECKPOINT REACHED EVENT") && l.Contains("Vehicle = player"));
		Assert.Contains("Sector Time = 0:00.200", sector);

		Player.RunFrames(10);
		// The buttons are pressed by their labels; the next Step draws both windows, so GUI.Texts
		// holds their text.
		Input.ClickGUI("Live Timming");
		Input.ClickGUI("Race Summary");
		Player.Step();
		IList<string> shown = GUI.Texts;
		Assert.Contains("2 / 2", shown);
		Assert.Contains("BEST LAP:", shown);
		Assert.Equal(new[] { "Gap", "1", "player", "0:00.220", "0:00.100", "0:00.100", "0:00.420", "0:01.020", "2", "rival" }, shown.SkipWhile(t => t != "Gap").Take(10));
		// The summary ends with the player's two laps: three sectors of 0.200 making 0:00.600,
		// then 0.220 + 0.100 + 0.100 = 0:00.420, and a total of 0:01.020.
		Assert.Equal(new[] { "0:00.200", "0:00.200", "0:00.200", "0:00.600", "0:00.220", "0:00.100", "0:00.100", "0:00.420", "TOTAL TIME:", "0:01.020" }, shown.Skip(shown.Count - 10));
		Assert.Empty(Player.Exceptions);
	}
}
