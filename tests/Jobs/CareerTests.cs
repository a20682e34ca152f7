using System.Linq;
using UnityEngine;
using Xunit;

// Career: CareerSetup builds one CareerButton per event of eventsList, locks them by stars and by the previous
// event, selects the next event (SetLevel writes its setup to the prefs); a click on a button selects it,
// LoadScene goes to the pre-race dialog or the track.
public class CareerTests : HostTest
{
	static bool[] Locks(CareerSetup setup) { return setup.gameList.Select(e => !e.button.GetComponent<UIRadioButton>().enabled).ToArray(); }

	static bool Lit(GameObject button, string star) { return button.transform.Find(star + "/starIcon").gameObject.activeSelf; }

	[Fact]
	public void FirstEventIsSetUpAndItsDialogSceneLoads()
	{
		CareerSetup setup = CareerScenes.Open();

		Assert.Empty(Player.Exceptions);
		Assert.Equal(new[] { false, true, true }, Locks(setup));
		Assert.Equal("lap", PlayerPrefsWrapper.GetString("selected_gameType"));
		Assert.Equal("easy", PlayerPrefsWrapper.GetString("difficulty"));
		Assert.Equal(2, PlayerPrefsWrapper.GetInt("LapNumber"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("gameAIPlayers"));
		Assert.Equal("Dialog1", PlayerPrefsWrapper.GetString("PreScene"));
		Assert.Equal("Dialog2", PlayerPrefsWrapper.GetString("PostScene"));
		Assert.Equal("DialogLost1", PlayerPrefsWrapper.GetString("LostScene"));
		Assert.Equal(1, PlayerPrefsWrapper.GetInt("RequiredPosition"));
		Assert.Equal("Event 0", PlayerPrefsWrapper.GetString("EventID"));
		Assert.Equal("Desert", PlayerPrefsWrapper.GetString("selected_track"));
		Assert.True(GameObject.Find("Desert").GetComponent<UIRadioButton>().isActive);
		// The championship shows its label instead of stars.
		Assert.True(setup.gameList[2].button.transform.Find("championlabel").gameObject.activeSelf);

		setup.LoadScene();
		Player.RunFrames(3);

		Assert.Equal("Dialog1", PlayerPrefsWrapper.GetString("DialogID"));
		Assert.Equal("dialog", Player.LoadedLevels.Last());
	}

	// A won event (status and rating as RaceResults stores them) unlocks the next one, the player having its stars.
	[Fact]
	public void WonEventUnlocksTheNextAndAClickSelectsAnEvent()
	{
		PlayerPrefsWrapper.SetInt("Event 0_Status", 1);
		PlayerPrefsWrapper.SetInt("Event 0_Rating", 2);
		PlayerPrefsWrapper.SetInt("Star", 9);
		CareerSetup setup = CareerScenes.Open();

		Assert.Empty(Player.Exceptions);
		Assert.Equal(new[] { false, false, true }, Locks(setup));
		Assert.True(Lit(setup.gameList[0].button, "2"));
		Assert.False(Lit(setup.gameList[0].button, "3"));
		Assert.Equal("Event 1", PlayerPrefsWrapper.GetString("EventID"));

		// A click on the locked championship changes nothing; a click on the first event selects it again.
		setup.gameList[2].button.SendMessage("OnClick");
		Assert.Equal("Event 1", PlayerPrefsWrapper.GetString("EventID"));
		setup.gameList[0].button.SendMessage("OnClick");
		Assert.Equal("Event 0", PlayerPrefsWrapper.GetString("EventID"));
		Assert.Equal("Dialog1", PlayerPrefsWrapper.GetString("PreScene"));

		// The next event has no pre-race scene: LoadScene goes straight to its track.
		setup.gameList[1].button.SendMessage("OnClick");
		Assert.Equal("checkpoint", PlayerPrefsWrapper.GetString("selected_gameType"));
		setup.LoadScene();
		Player.RunFrames(3);
		Assert.Equal("Desert", Player.LoadedLevels.Last());
	}

	// A career race won through the game's own results: RaceResults stores the event's status and rating and the
	// points (the opponent's under its name), ChampionshipResult ranks the drivers by points, ChangeLevel continues to
	// the post-race dialog, and back in the career menu the next event is open.
	[Fact]
	public void WonCareerRace_RaceResultsStoresTheEvent_StandingsAndTheNextEventOpens()
	{
		CareerSetup setup = CareerScenes.Open();
		PlayerPrefsWrapper.SetString("selected_gameMode", "career");   // the main menu's career button
		PlayerPrefsWrapper.SetString("car_body_model", "car1");
		RaceScenes.RegisterTrack(2);
		RacingSystem rs = RaceScenes.StartRace();                      // as the pre-race dialog goes on to the track
		RaceScenes.Drive(rs.carObject, 0f, 2.05f);
		Assert.True(Player.RunUntil(() => GameObject.Find(RaceScenes.Results) != null, 10f));
		Player.RunFrames(2);

		Assert.Equal(1, PlayerPrefsWrapper.GetInt("Event 0_Status"));
		Assert.Equal(3, PlayerPrefsWrapper.GetInt("Event 0_Rating"));
		Assert.Equal(9, PlayerPrefsWrapper.GetInt("Brave_Points"));
		Assert.Equal(9, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal(900, PlayerPrefsWrapper.GetInt("Money"));

		ChampionshipResult standings = null; ChangeLevel change = null;
		Player.Build(() =>
		{
			GameObject board = new GameObject("championship");
			standings = board.AddComponent<ChampionshipResult>();
			System.Func<string, UILabelDynamic[]> rows = n => Enumerable.Range(0, 10).Select(i => AcademyScenes.Make(n + i, board.transform, typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>()).ToArray();
			standings.labelLeaderboardPos = rows("pos"); standings.labelLeaderboardDriver = rows("driver"); standings.labelLeaderboardStars = rows("points");
			standings.cupImages = Enumerable.Range(0, 3).Select(i => AcademyScenes.Make("cup" + i, board.transform, typeof(UITextureDynamic)).GetComponent<UITextureDynamic>()).ToArray();
			change = AcademyScenes.Make("continue", board.transform, typeof(ChangeLevel)).GetComponent<ChangeLevel>();
			change.dialogScene = "dialog";
		});
		Player.RunFrames(1);
		standings.ShowChampionsipResult();
		Assert.Equal(new[] { "Brave", "Fierce" }, standings.labelLeaderboardDriver.Take(2).Select(l => l.TextKey).ToArray());
		Assert.Equal(new[] { "9", "6" }, standings.labelLeaderboardStars.Take(2).Select(l => l.TextKey).ToArray());
		Assert.True(standings.cupImages[2].gameObject.activeSelf);

		change.SendMessage("LoadLevelOnContinue", "");
		Player.RunFrames(2);
		Assert.Equal("dialog", Player.LoadedLevels.Last());
		Assert.Equal("Dialog2", PlayerPrefsWrapper.GetString("DialogID"));

		setup = CareerScenes.Open();
		Assert.Equal(new[] { false, false, true }, Locks(setup));
		Assert.True(Lit(setup.gameList[0].button, "3"));
	}
}
