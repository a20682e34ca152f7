/*
 * Exercises the game's social features in a simulated player against a local GameServer, which
 * records each request it receives, the logs and scores posted to it, and the links and game list
 * it serves. Each test builds only the objects it needs through SocialScenes and MenuScenes
 * helpers, advances time with Player.RunFrames, RunSeconds or RunUntil, and then asserts on the
 * server's records, PlayerPrefs, the URLs opened and the scene. Shout, analytics and crash
 * uploads, sharing, the more-games grid and its downloader, the share toggle and the logged-out
 * social panel each get their own tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Shout (Shout, ShoutPopup, ButtonMultiplayerShout), analytics and crash reports (AppEngineUtility, EventTriggerAppEngine,
// CrashReport), sharing, more games, review and support (Share, UtilityManager, DownloadMoreGames, ShareButtonToggle,
// FacebookUIManager) against the game's web server stand-in.
public class SocialTests : HostTest
{
	/// <summary>
	/// One server per test, started in the constructor and stopped in Dispose, so requests and logs
	/// never carry over between tests.
	/// </summary>
	readonly GameServer server;

	public SocialTests() { server = SocialScenes.Server(); }

	/// <summary>
	/// The server is stopped before the base Dispose runs.
	/// </summary>
	public override void Dispose() { server.Stop(); base.Dispose(); }

	/// <summary>
	/// Builds a popup wired with the label and TweenPosition it drives. With a start offset of
	/// (100,0,0) and a 0.1 s duration, a 0.5 s wait is enough for the tween to reach either end.
	/// </summary>
	static ShoutPopup Popup()
	{
		return SocialScenes.Object<ShoutPopup>("ShoutPopup", p =>
		{
			p.label = MenuScenes.Child(p.gameObject, "label", typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
			TweenPosition tween = p.gameObject.AddComponent<TweenPosition>();
			tween.from = new Vector3(100, 0, 0);
			tween.duration = 0.1f;
		});
	}

	[Fact]
	public void AShoutPostedByAnotherPlayerComesBackInThePopup()
	{
		// The shout is posted under the first name, so the popup later sees a shout from another
		// player.
		PlayerPrefsWrapper.SetString("playerName", "Ali");
		SocialScenes.Object<Shout>("Shout");
		// The shout request must reach the server before the name is switched.
		Assert.True(Player.RunUntil(() => server.Received.Any(r => r.Path == "/shout")));

		PlayerPrefsWrapper.SetString("playerName", "Sara");
		ShoutPopup popup = Popup();
		TweenPosition tween = popup.GetComponent<TweenPosition>();
		// The popup's poll returns the stored shout and its label shows the sender's name.
		Assert.True(Player.RunUntil(() => popup.label.TextKey == "Ali"));
		Player.RunSeconds(0.5f);
		// A tweenFactor of 0 with the popup at the tween's start offset is the shown state
		// asserted here; 1 is the hidden state asserted further down.
		Assert.Equal(0f, tween.tweenFactor);
		Assert.Equal(new Vector3(100, 0, 0), popup.transform.localPosition);

		// The player's own shout hides the popup again at the next poll, 15 s later.
		PlayerPrefsWrapper.SetString("playerName", "Ali");
		Player.RunSeconds(15.5f);
		Assert.True(Player.RunUntil(() => tween.tweenFactor == 1f));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnlyTheHostShoutsAndAStaleShoutIsNotShown()
	{
		// Until the network is initialised as a server, this process is not the host.
		ButtonMultiplayerShout button = SocialScenes.Object<ButtonMultiplayerShout>("Shout");
		Network.InitializeServer(4, 25000, false);
		Player.RunSeconds(0.2f);
		// Once this process hosts a session, the button is enabled.
		Assert.True(button.enabled);
		button.SendMessage("OnPress", true);
		Player.RunSeconds(1.2f);
		Assert.True(Player.RunUntil(() => server.Received.Any(r => r.Path == "/shout")));
		// No playerName is set in this test, so the posted name is "User name".
		Assert.Equal("User name", server.Received.Single().Fields["name"]);

		// With ShoutSeconds at zero the popup's poll, which is the second request, must leave the
		// label empty and the tween at its end.
		server.ShoutSeconds = 0;
		ShoutPopup popup = Popup();
		Assert.True(Player.RunUntil(() => server.Received.Length == 2));
		Player.RunSeconds(0.5f);
		Assert.Equal("", popup.label.TextKey);
		Assert.Equal(1f, popup.GetComponent<TweenPosition>().tweenFactor);
	}

	[Fact]
	public void ARaceEndUploadsTheStatsFieldByFieldAndTheLogQueueOnceItIsLong()
	{
		// Registers an empty scene named Desert and loads it, so the scene name that begins the
		// "level" field is known.
		Player.RegisterScene("Desert", () => { });
		Application.LoadLevel("Desert");
		Player.RunFrames(1);
		foreach (var (key, value) in new[] { ("playerName", "Ali"), ("selected_gameMode", "path"), ("selected_gameType", "race"), ("difficulty", "Easy"),
			("RacePosition", "2"), ("car_body_model", "car1"), ("ControlType", "Joystick"), ("played_completely", "true") })
			PlayerPrefsWrapper.SetString(key, value);
		PlayerPrefsWrapper.SetInt("Money", 1500);
		PlayerPrefsWrapper.SetInt("speedFinesCount", 3);
		// Logging the same event twice stores it once, as the next assert checks.
		AppEngineUtility.logEvent("Profile-LeaderBoard");
		AppEngineUtility.logEvent("Profile-LeaderBoard");
		Assert.Equal("Profile-LeaderBoard", PlayerPrefsWrapper.GetString("AppEngineLogs"));

		// Play time is measured over this wait: 125.7 s is 2 minutes and 5.7 seconds, and it is
		// reported as "2min 5secs".
		Player.RunSeconds(125.7f);
		EventTriggerAppEngine.PushInfo();
		// Waits for both the upload and the eventTrigger object to go, so the upload is complete
		// before the fields are read.
		Assert.True(Player.RunUntil(() => server.Logs.ContainsKey("gamestats") && GameObject.Find("eventTrigger") == null));
		Dictionary<string, string> stats = server.Logs["gamestats"].Single();
		Assert.Equal("Ali", stats["player"]);
		// The level field joins the loaded scene with the stored game mode and game type: Desert,
		// path and race give "Desert_path_race".
		Assert.Equal("Desert_path_race", stats["level"]);
		Assert.Equal("2min 5secs", stats["play_time"]);
		Assert.Equal(("true", "2", "1500", "3", "Joystick"), (stats["played_completely"], stats["position"], stats["cash"], stats["speed_fines"], stats["controller"]));
		// The car is sent under its readable name from the carsList resource, not under its model
		// key car1.
		Assert.Equal(new CarListData[] { Resources.Load("carsList", typeof(CarListData)) as CarListData }.Single().getCarReadableName("car1"), stats["car"]);
		// After the upload, played_completely is reset to "false" so the next race starts
		// uncompleted.
		Assert.Equal("false", PlayerPrefsWrapper.GetString("played_completely"));
		Assert.False(server.Logs.ContainsKey("gamelogs"));

		// Under 255 characters the queue waits for a later race; then it goes and is emptied.
		for (int i = 0; i < 30; i++) AppEngineUtility.logEvent("Event-" + i);
		// The queue is captured before the push so the uploaded field can be compared with it
		// exactly.
		string queued = PlayerPrefsWrapper.GetString("AppEngineLogs");
		EventTriggerAppEngine.PushInfo();
		Assert.True(Player.RunUntil(() => server.Logs.ContainsKey("gamelogs")));
		Assert.Equal(queued, server.Logs["gamelogs"].Single()["AppEngineLogs"]);
		// The stored queue is cleared only after it has been sent.
		Assert.True(Player.RunUntil(() => PlayerPrefsWrapper.GetString("AppEngineLogs") == ""));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AnErrorIsReportedOnceAndKeptAcrossARestart()
	{
		SocialScenes.Object<CrashReport>("CrashReport");
		// Gives CrashReport time to start before any error is logged.
		Player.RunSeconds(0.2f);
		// Two identical errors and one plain log: only one report is expected, and the plain log
		// produces none.
		for (int i = 0; i < 2; i++) Debug.LogError("lost the track");
		Debug.Log("only a note");
		// Posted, and once the server has answered, stored as sent.
		Assert.True(Player.RunUntil(() => PlayerPrefs.GetString("crash_list").EndsWith("-seperator-True")));

		Dictionary<string, string> report = server.Logs["crashlogs"].Single();
		// The report carries the log type, the message and a count of "0", and its stack trace
		// names the test method that logged it.
		Assert.Equal(("Error", "lost the track", "0"), (report["type"], report["condition"], report["count"]));
		Assert.Contains("AnErrorIsReportedOnce", report["stacktrace"]);
		Assert.Contains("lost the track", PlayerPrefs.GetString("crash_list"));

		// A new process loads the stored list: the entry already sent is not posted again.
		Restart();
		SocialScenes.Object<CrashReport>("CrashReport");
		Player.RunSeconds(1f);
		// Still a single report, because the stored entry is already marked as sent.
		Assert.Single(server.Logs["crashlogs"]);
	}

	/// <summary>
	/// Builds the menu GUI and registers the profile scenes before creating Share, which needs them
	/// in place.
	/// </summary>
	static Share ShareMenu()
	{
		MenuScenes.Gui();
		ProfileScenes.Register();
		return SocialScenes.Object<Share>("Share");
	}

	[Fact]
	public void ShareOpensALinkFromTheServerAndSendsNoCrashReport()
	{
		// Only the like and follow links are configured; video has none.
		server.Links["facebook/like"] = new List<string> { "http://127.0.0.1/like" };
		server.Links["tweet/follow"] = new List<string> { "http://127.0.0.1/follow" };
		SocialScenes.Object<CrashReport>("CrashReport");
		Share share = ShareMenu();
		Player.RunSeconds(1.5f);

		share.SendMessage("DoVideo");
		share.SendMessage("DoLike");
		share.SendMessage("DoFollow");
		// All three buttons query /links, but only the two configured links open a URL.
		Assert.True(Player.RunUntil(() => Player.OpenedUrls.Count == 2 && server.Received.Count(r => r.Path.StartsWith("/links")) == 3));
		Player.RunSeconds(0.5f);

		// Sorted, because the two links may open in either order.
		Assert.Equal(new[] { "http://127.0.0.1/follow", "http://127.0.0.1/like" }, Player.OpenedUrls.OrderBy(u => u));
		// CrashReport is present, so no crashlogs entry means none of these calls logged an error.
		Assert.False(server.Logs.ContainsKey("crashlogs"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void SmsFallsBackToTheEmailDialogWhoseCancelClosesQuietly()
	{
		PlayerPrefsWrapper.SetString("emailTitle", "Race with me");
		SocialScenes.Object<CrashReport>("CrashReport");
		Share share = ShareMenu();
		Player.RunFrames(2);

		// Switching the platform to Android takes the SMS path, which shows a two-button popup.
		Application.platform = RuntimePlatform.Android;   // no SIM ready (state 0): the same dialog
		share.SendMessage("ComposeSMS");
		Player.RunFrames(3);
		// The first popup button cancels, and the popup object is destroyed.
		ProfileScenes.PressPopup(0);
		Player.RunFrames(3);
		Assert.Null(GameObject.Find("messageTowButtons"));
		Application.platform = RuntimePlatform.WindowsPlayer;

		share.SendMessage("ComposeSMS");
		Player.RunFrames(3);
		// An object named Email is created before the popup's second button is pressed.
		new GameObject("Email");
		ProfileScenes.PressPopup(1);
		share.SendMessage("AskForReview");
		share.SendMessage("ComposeSupportEmail");
		Player.RunSeconds(1f);

		// One URL each, in call order: the email invite, the review page and the support email.
		Assert.Equal(3, Player.OpenedUrls.Count);
		Assert.StartsWith("mailto:?subject=Race with me&body=Race your dream car", Player.OpenedUrls[0]);
		Assert.EndsWith("%0Ahttp://127.0.0.1:8765", Player.OpenedUrls[0]);             // the config's site, review link and support address
		Assert.Equal("http://127.0.0.1:8765/review", Player.OpenedUrls[1]);
		Assert.Equal("mailto: support@studio.example?subject=I have a problem&body=", Player.OpenedUrls[2]);
		Assert.False(server.Logs.ContainsKey("crashlogs"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void OnAndroidTheInviteIsComposedFromTheLanguageTexts()
	{
		var logged = new List<string>();
		Application.RegisterLogCallback((text, stack, type) => logged.Add(text));
		Application.platform = RuntimePlatform.Android;
		Language.SwitchLanguage(LanguageCode.AR);
		// The finally block switches the language back to English even if composing throws, so
		// later tests are not left in Arabic.
		try { UtilityManager.ComposeEmail(); }
		finally { Language.SwitchLanguage(LanguageCode.EN); }

		// The composed subject is read from the captured log output rather than from an opened
		// URL.
		Assert.Contains(logged, l => l.Contains("subject '" + "سابقني" + "'"));
		// Shaped text, mixed with a Latin and digit run, comes back as it was written.
		string shown = null;
		// Round trip: getUnfixed must undo fixArabicSymbols exactly, including the Latin and digit
		// parts.
		CharSetControl.fixArabicSymbols("سابقني Race 2024", ref shown);
		Assert.Equal("سابقني Race 2024", CharSetControl.getUnfixed(shown));
	}

	/// <summary>
	/// Builds the About screen with a row prefab whose child names match the ones the rows are read
	/// by, and with Panel/Table as the parent the rows go under.
	/// </summary>
	static UtilityManager About()
	{
		GameObject row = Player.Prefab(() =>
		{
			var go = new GameObject("gameRow", typeof(UIDragCamera));
			MenuScenes.Child(go, "image", typeof(UITexture)).GetComponent<UITexture>().material = new Material(Shader.Find("Unlit/Transparent Colored"));
			MenuScenes.Child(go, "Label - Title", typeof(UILabel));
			MenuScenes.Child(go, "Label - Value", typeof(UILabel));
			MenuScenes.Child(go, "Install", typeof(UIButtonMessageParam));
			return go;
		});
		return SocialScenes.Object<UtilityManager>("About", u =>
		{
			u.ErrorLabel = MenuScenes.Child(u.gameObject, "ErrorLabel");
			u.CommingSoonLabel = MenuScenes.Child(u.gameObject, "CommingSoonLabel");
			MenuScenes.Child(u.gameObject, "Panel/View Camera", typeof(Camera), typeof(UIDraggableCamera));
			u.parentOffset = MenuScenes.Child(u.gameObject, "Panel/Table", typeof(UITable));
			u.gameGUIPrefab = row;
		});
	}

	[Fact]
	public void MoreGamesFillTheGridFromTheServerAndThenFromTheCache()
	{
		var icon = new Texture2D(2, 2);
		server.Games.Add(new GameServer.MoreGame { id = 1, eng_title = "Racing", link = "http://127.0.0.1/self" });
		server.Games.Add(new GameServer.MoreGame { id = 2, eng_title = "Drift", eng_description = "Slide", link = "http://127.0.0.1/drift", Icon = icon.EncodeToPNG() });
		// Game 3 is marked unreleased and game 1 links to "self"; neither should produce a row.
		server.Games.Add(new GameServer.MoreGame { id = 3, eng_title = "Soon", is_released = "0" });
		server.Games.Add(new GameServer.MoreGame { id = 4, eng_title = "Boats", eng_description = "Sail", link = "http://127.0.0.1/boats" });
		UtilityManager about = About();
		Transform table = about.parentOffset.transform;
		// The list and icon requests are counted so the icon is on disk before the cache is
		// checked.
		Assert.True(Player.RunUntil(() => table.childCount == 2 && server.Received.Length == 3));
		Player.RunFrames(2);

		string[] titles = table.Cast<Transform>().Select(t => t.Find("Label - Title").GetComponent<UILabel>().text).ToArray();
		Assert.Equal(new[] { "Drift", "Boats" }, titles);
		Assert.False(about.CommingSoonLabel.activeSelf);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "Drift.png")));
		// The cached width comes from the 2x2 icon, giving 2.
		Assert.Equal(2, PlayerPrefs.GetInt("Drift_w"));
		// Rows are named for lookup; clicking the second row, Boats, opens its link.
		about.SendMessage("OnGameClicked", table.GetChild(1).name);
		Assert.Equal("http://127.0.0.1/boats", Player.OpenedUrls.Single());

		// The next visit builds the same rows from the cache, without the server.
		server.Stop();
		// Stopping the server and resetting the player means this visit can use only PlayerPrefs
		// and the saved icon files.
		Player.Reset();
		about = About();
		Player.RunFrames(2);
		Assert.Equal(new[] { "Drift", "Boats" }, about.parentOffset.transform.Cast<Transform>().Select(t => t.Find("Label - Title").GetComponent<UILabel>().text));
		// Row 1 of the cached build is Drift, and its icon texture is loaded from the saved PNG.
		Assert.NotNull(about.parentOffset.transform.Find("1/image").GetComponent<UITexture>().material.mainTexture);
		Assert.False(about.ErrorLabel.activeSelf);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void WithTheServerDownTheErrorLabelShowsAndTheDownloaderGoes()
	{
		server.Stop();
		UtilityManager about = About();
		DownloadMoreGames downloader = SocialScenes.Object<DownloadMoreGames>("DownloadMoreGames");
		// The downloader destroys itself even when the fetch fails.
		Assert.True(Player.RunUntil(() => about.ErrorLabel.activeSelf && downloader == null));
		Assert.Equal(0, about.parentOffset.transform.childCount);
		// A failed fetch leaves no cached list behind.
		Assert.False(PlayerPrefs.HasKey("more_games_data"));
	}

	[Fact]
	public void AListThatIsNotJsonIsNotCachedSoTheNextVisitFetchesItAgain()
	{
		// A local folder laid out like the server, serving HTML in place of the game list.
		string portal = System.IO.Path.Combine(dataPath, "portal");   // a sign-in page answering in the server's place
		System.IO.Directory.CreateDirectory(System.IO.Path.Combine(portal, "more_games"));
		System.IO.File.WriteAllText(System.IO.Path.Combine(portal, "more_games", "getmoregames"), "<html>Sign in</html>");
		string serverUrl = PlayerPrefsWrapper.GetString("MoreGamesUrl");
		PlayerPrefsWrapper.SetString("MoreGamesUrl", new System.Uri(portal).AbsoluteUri);
		About();
		// One exception per failed parse, first from the About screen and then from the
		// downloader; neither caches the reply.
		Assert.True(Player.RunUntil(() => Player.Exceptions.Count == 1));
		Assert.False(PlayerPrefs.HasKey("more_games_data"));
		SocialScenes.Object<DownloadMoreGames>("DownloadMoreGames");
		Assert.True(Player.RunUntil(() => Player.Exceptions.Count == 2));
		Assert.False(PlayerPrefs.HasKey("more_games_data"));

		server.Games.Add(new GameServer.MoreGame { id = 4, eng_title = "Boats" });
		// With the real URL restored and nothing cached, the next visit fetches the list and
		// builds one row.
		PlayerPrefsWrapper.SetString("MoreGamesUrl", serverUrl);
		Player.Reset();
		UtilityManager about = About();
		Assert.True(Player.RunUntil(() => about.parentOffset.transform.childCount == 1));
	}

	[Fact]
	public void TheDownloaderCachesTheListAndIconsThenGoes()
	{
		server.Games.Add(new GameServer.MoreGame { id = 2, eng_title = "Drift", Icon = new Texture2D(4, 2).EncodeToPNG() });
		// A title with a path prefix must not write an icon file outside dataPath.
		server.Games.Add(new GameServer.MoreGame { id = 5, eng_title = "../Escape", Icon = new Texture2D(4, 2).EncodeToPNG() });
		DownloadMoreGames downloader = SocialScenes.Object<DownloadMoreGames>("DownloadMoreGames");
		Assert.True(Player.RunUntil(() => downloader == null));

		Assert.Contains("Drift", PlayerPrefs.GetString("more_games_data"));
		// 4 is the width of the 4x2 icon.
		Assert.Equal(4, PlayerPrefs.GetInt("Drift_w"));
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "Drift.png")));
		Assert.False(System.IO.File.Exists(System.IO.Path.Combine(dataPath, "..", "Escape.png")));
	}

	[Fact]
	public void TheShareButtonTogglesTheTellAFriendPanel()
	{
		GameObject panel = null;
		// The panel is built through Player.Build, and the test asserts it is inactive after one
		// frame.
		Player.Build(() => panel = new GameObject("TellAFriend"));
		ShareButtonToggle button = SocialScenes.Object<ShareButtonToggle>("ShareButton", b =>
		{
			MenuScenes.Child(b.gameObject, "icon", typeof(UITextureDynamic));
			MenuScenes.Child(b.gameObject, "icon_d", typeof(UITextureDynamic));
		});
		Player.RunFrames(1);
		Assert.False(panel.activeSelf);

		// Each click flips the panel and the icon's enabled state in opposite directions.
		button.SendMessage("OnClick");
		Assert.True(panel.activeSelf);
		Assert.False(button.transform.Find("icon").GetComponent<UITextureDynamic>().enabled);
		button.SendMessage("OnClick");
		Assert.False(panel.activeSelf);
		Assert.True(button.transform.Find("icon").GetComponent<UITextureDynamic>().enabled);
	}

	[Fact]
	public void NotLoggedInTheSocialButtonsOfferLoginAndScoresGoWithoutAFacebookId()
	{
		FacebookUIManager fb = SocialScenes.Object<FacebookUIManager>("FacebookUIManager", f =>
		{
			f.fbIcon = MenuScenes.Child(f.gameObject, "fbIcon", typeof(UITexture)).GetComponent<UITexture>();
			f.twIcon = MenuScenes.Child(f.gameObject, "twIcon", typeof(UITexture)).GetComponent<UITexture>();
			f.fbBtnLabel = MenuScenes.Child(f.gameObject, "fbLabel", typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
			f.twBtnLabel = MenuScenes.Child(f.gameObject, "twLabel", typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
			f.msgInput = MenuScenes.Child(f.gameObject, "msgInput", typeof(UIInput)).GetComponent<UIInput>();
			f.fbGrid = MenuScenes.Child(f.gameObject, "grid", typeof(UIGrid)).GetComponent<UIGrid>();
			f.sbmDlg = MenuScenes.Child(f.gameObject, "submit");
		});
		Player.RunFrames(3);
		// Without a session, LoginToFB leaves the logged-out state in place: both buttons read
		// Login, the icon is hidden, there is no user id and the grid has no friends.
		fb.SendMessage("LoginToFB");
		Player.RunFrames(2);

		Assert.Equal(("Login", "Login"), (fb.fbBtnLabel.TextKey, fb.twBtnLabel.TextKey));
		Assert.False(fb.fbIcon.enabled);
		Assert.Null(fb.UserID);
		Assert.Equal(0, fb.fbGrid.transform.childCount);

		SocialScenes.Object<ScoreManager>("ScoreManager").NewLevel("Desert_path_Easy");
		// A score pushed while logged out reaches the server with an empty FbId.
		Prefs.Manager.PushScore("Ali", "Desert_path_Easy", 80f, 1);
		Assert.True(Player.RunUntil(() => server.Scores.Count == 1));
		Assert.Equal("", server.Scores[0].FbId);
		Assert.Empty(Player.Exceptions);
	}
}
