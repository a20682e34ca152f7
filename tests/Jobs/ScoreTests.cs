/*
 * Runs the score and leaderboard flow end to end against a local GameServer. Scores go in through
 * ScoreManager in the order NewLevel, PushLevel, Submit (which opens the name dialog), setting the
 * name label, then DoSubmit. The tests then read back the server's stored scores, the local best
 * kept by Prefs.Manager, and the rows the panels build as child labels. The telvabex_leaderBoard
 * panel is driven by arena, level and mode messages, either sent directly or through
 * telvabex_selectFromList selectors, and the profile board by LeaderboardManager. The last test
 * stops the server first, to check that the score stays local and both boards stay empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Scores and leaderboards: ScoreManager -> Prefs (prefs.db through CsharpSqlite, newscore.php), telvabex_leaderBoard (score.php),
// LeaderboardManager (TotalXP, profile sync, /leaderboard and the player's own rank).
public class ScoreTests : HostTest
{
	/// <summary>
	/// xUnit makes a new instance for each test, so the constructor starts a server per test and
	/// Dispose stops it.
	/// </summary>
	readonly GameServer server;

	public ScoreTests() { server = SocialScenes.Server(); }

	/// <summary>
	/// The last test stops the server itself, so Stop is called twice there.
	/// </summary>
	public override void Dispose() { server.Stop(); base.Dispose(); }

	/// <summary>
	/// The name dialog and its label are child objects made here; key becomes the Application that
	/// the server records for each score, as the first test checks.
	/// </summary>
	static ScoreManager Scoring(string key = "Racing")
	{
		return SocialScenes.Object<ScoreManager>("ScoreManager", s =>
		{
			s.applicationKey = key;
			s.inputNameDlg = MenuScenes.Child(s.gameObject, "NameDialog");
			s.inputName = MenuScenes.Child(s.inputNameDlg, "Name", typeof(UILabel)).GetComponent<UILabel>();
		});
	}

	/// <summary>
	/// Plays one finished level through the game's order of calls: the level is opened and pushed
	/// with 3 laps, and Submit shows the dialog. The name is typed in between Submit and DoSubmit,
	/// as a player would do in the open dialog.
	/// </summary>
	static void Finish(ScoreManager scoring, string name, string level, float score)
	{
		scoring.NewLevel(level);
		scoring.PushLevel(new ScoreManager.Level(level, "Easy", score, 3));
		scoring.Submit();
		scoring.inputName.text = name;
		scoring.DoSubmit();
	}

	[Fact]
	public void SubmittedScoresAreStoredAndListedBestFirst()
	{
		ScoreManager scoring = Scoring();
		Player.RunFrames(2);
		Finish(scoring, "Ali", "Desert_path_Easy", 120f);
		Finish(scoring, "Sara", "Desert_path_Easy", 150f);
		// The uploads finish over later frames; the bool that RunUntil returns is asserted, so a
		// run that never reaches two scores fails here.
		Assert.True(Player.RunUntil(() => server.Scores.Count == 2));

		// The local store keeps the best per level: 150 beats 120.
		Assert.Equal(150f, Prefs.Manager.LevelMax("Desert_path_Easy"));
		Assert.Equal("Sara", PlayerPrefsWrapper.GetString("LastSubmitName"));
		GameServer.Score first = server.Scores.Single(s => s.Name == "Ali");
		// Stored with the manager's key, the level name, the value as a double, the 3 laps from
		// Finish and an empty FbId.
		Assert.Equal(("Racing", "Desert_path_Easy", 120.0, 3, ""), (first.Application, first.Level, first.Value, first.Laps, first.FbId));

		telvabex_leaderBoard board = SocialScenes.LeaderBoardPanel();
		Player.RunFrames(1);
		// Arena, level and mode together name the level Desert_path_Easy that the scores were
		// filed under.
		board.SendMessage("onArenaChanged", new[] { "Desert" });
		board.SendMessage("onLevelChanged", new[] { "Easy" });
		board.SendMessage("onModeChanged", new[] { "path" });
		Transform players = board.transform.Find("Camera/Anchor/Panel/window/playersView/Anchor/players");
		// Each row is six labels (rank, name, score, mode, arena, level), so two scores make 12
		// children.
		Assert.True(Player.RunUntil(() => players.childCount == 12));

		string[] cells = players.Cast<Transform>().Select(t => t.GetComponent<UILabel>().text).ToArray();
		Assert.Equal(new[] { "1", "Sara", "150", "path", "Desert", "Easy", "2", "Ali", "120", "path", "Desert", "Easy" }, cells);
		Assert.Empty(Player.Exceptions);
	}

	static telvabex_selectFromList Selector(telvabex_leaderBoard board, GameObject parent, string function, params string[] list)
	{
		return SocialScenes.Object<telvabex_selectFromList>(function, s =>
		{
			s.transform.parent = parent.transform;
			s.list = list; s.prefKey = function; s.forwardTo = board.gameObject; s.function = function;
			s.label = s.gameObject.AddComponent<UILabel>();
		});
	}

	[Fact]
	public void TheSelectorsSwitchTheListAndAllMergesTheLevels()
	{
		// Two scores share one player on the Hard level, and one belongs to another application
		// key.
		server.Scores.Add(new GameServer.Score { Application = "Racing", Level = "Desert_path_Easy", Name = "Ali", Value = 90 });
		server.Scores.Add(new GameServer.Score { Application = "Racing", Level = "Desert_path_Hard", Name = "Sara", Value = 95 });
		server.Scores.Add(new GameServer.Score { Application = "Racing", Level = "Desert_path_Hard", Name = "Sara", Value = 40 });
		server.Scores.Add(new GameServer.Score { Application = "Other", Level = "Desert_path_Easy", Name = "Omar", Value = 99 });
		telvabex_leaderBoard board = SocialScenes.LeaderBoardPanel();
		Selector(board, board.gameObject, "onArenaChanged", "Desert");
		// The level selector is parented to board.levels, which is shown in path mode while times
		// stays hidden.
		telvabex_selectFromList level = Selector(board, board.levels, "onLevelChanged", "Easy", "Hard", "All");
		Selector(board, board.gameObject, "onModeChanged", "path", "time");
		Transform players = board.transform.Find("Camera/Anchor/Panel/window/playersView/Anchor/players");
		// With Easy selected, only the one Easy score of this application shows: six labels.
		Assert.True(Player.RunUntil(() => players.childCount == 6));
		Assert.Equal("Ali", players.GetChild(1).GetComponent<UILabel>().text);
		Assert.True(board.levels.activeSelf);
		Assert.False(board.times.activeSelf);

		// Two clicks step the list from Easy through Hard to All; the choice is stored under the
		// selector's prefKey.
		level.SendMessage("OnClick");
		level.SendMessage("OnClick");
		Assert.Equal("All", PlayerPrefsWrapper.GetString("onLevelChanged"));
		Assert.True(Player.RunUntil(() => players.childCount == 12));
		Player.RunFrames(2);
		string[] cells = players.Cast<Transform>().Select(t => t.GetComponent<UILabel>().text).ToArray();
		// All merges both levels and keeps one row per player at their best (95, not 40). It ranks
		// across levels and leaves out the other application's 99.
		Assert.Equal(new[] { "1", "Sara", "95", "path", "Desert", "Hard", "2", "Ali", "90", "path", "Desert", "Easy" }, cells);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ACancelledSubmitSendsNothingAndTheQueueGoesOnce()
	{
		ScoreManager scoring = Scoring();
		Player.RunFrames(2);
		scoring.PushLevel(new ScoreManager.Level("Desert_path_Easy", "Easy", 70f, 2));
		scoring.Submit();
		Assert.True(scoring.inputNameDlg.activeSelf);
		// Cancelling closes the dialog with the level still queued, so the next Submit sends it.
		scoring.SubmitCancel();
		Assert.False(scoring.inputNameDlg.activeSelf);

		scoring.Submit();
		scoring.inputName.text = "Ali";
		scoring.DoSubmit();
		// A second DoSubmit right after the first does not send the level again; the extra frames
		// give any late duplicate time to arrive.
		scoring.DoSubmit();
		Assert.True(Player.RunUntil(() => server.Received.Length == 1));
		Player.RunFrames(5);

		Assert.Equal("Ali", server.Scores.Single().Name);
		Assert.Equal(70f, Prefs.Manager.LevelMax("Desert_path_Easy"));
	}

	[Fact]
	public void TheProfileBoardShowsTheTopTenAndThePlayersRank()
	{
		PlayerPrefsWrapper.SetString("playerName", "Ali");
		// Two profiles already on the server, with scores 900 and 100.
		server.Profiles["a"] = new GameServer.Profile { Uuid = "a", Name = "Sara", Score = 900, Data = new byte[1] };
		server.Profiles["b"] = new GameServer.Profile { Uuid = "b", Name = "Omar", Score = 100, Data = new byte[1], Order = 1 };
		MenuScenes.Gui();
		LeaderboardManager board = SocialScenes.ProfileLeaderboard();
		// The rows arrive from the server over frames, so the count is awaited.
		Assert.True(Player.RunUntil(() => board.dataRowParent.transform.childCount == 6));

		// A later visit: the XP earned since is pushed with the profile's sync.
		PlayerPrefsWrapper.SetInt("TotalXP", 500);
		// The TotalXP set before Restart is still there after it, and the new board pushes it with
		// the profile sync.
		Restart();
		MenuScenes.Gui();
		board = SocialScenes.ProfileLeaderboard();
		Assert.True(Player.RunUntil(() => board.dataRowParent.transform.childCount == 7));

		string[] rows = board.dataRowParent.transform.Cast<Transform>()
			.Select(t => t.Find("Label - Title").GetComponent<UILabel>().text + " " + t.Find("Label - Value").GetComponent<UILabel>().text).ToArray();
		// The player's own profile now ranks at 500 between the other two, in both lists around
		// the position row.
		Assert.Equal(new[] { "1 - Sara 900", "2 - Ali 500", "3 - Omar 100", "Your position 0", "1 - Sara 900", "2 - Ali 500", "3 - Omar 100" }, rows);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void WithTheServerDownTheScoreStaysLocalAndTheBoardsStayEmpty()
	{
		// Stopped before anything is built, so every request in this test fails.
		server.Stop();
		GuiManager gui = MenuScenes.Gui();
		ScoreManager scoring = Scoring();
		LeaderboardManager profileBoard = SocialScenes.ProfileLeaderboard();
		Player.RunFrames(2);
		Finish(scoring, "Ali", "Desert_path_Easy", 120f);
		telvabex_leaderBoard board = SocialScenes.LeaderBoardPanel();
		Player.RunFrames(1);
		board.SendMessage("onArenaChanged", new[] { "Desert" });
		board.SendMessage("onLevelChanged", new[] { "Easy" });
		board.SendMessage("onModeChanged", new[] { "path" });
		// The failure is reported through the GuiManager message; the extra second lets late
		// callbacks run.
		Assert.True(Player.RunUntil(() => gui.message.TextKey.StartsWith("sync failed")));
		Player.RunSeconds(1);

		// The score still reached the local store though the upload failed, and neither board made
		// a row.
		Assert.Equal(120f, Prefs.Manager.LevelMax("Desert_path_Easy"));
		Assert.Equal(0, board.transform.Find("Camera/Anchor/Panel/window/playersView/Anchor/players").childCount);
		Assert.Equal(0, profileBoard.dataRowParent.transform.childCount);
		Assert.Empty(Player.Exceptions);
	}
}
