/*
 * Tests local profile slots, account requests and profile sync against an in-process GameServer
 * that records every request and holds accounts and profile files. The constructor starts the
 * server, registers the profile scenes and writes the server's address into all three profiles'
 * prefs; Dispose stops it. OpenMenu and Answered are the waits the tests rely on: both block until
 * SDNet is no longer busy, and OpenMenu also waits for a new /version request. Restart stands in
 * for a new process over the same data folder, so scenes are registered again after it;
 * SecondDevice also moves persistentDataPath to a fresh folder and points its profiles at the
 * server. ServerValue reads a value back from the profile file the server stores.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Profiles on this device (ProfileGui, ProfileButton, ProfileInfo, SetUsername, PRMGR's SQLite slots, PlayerPrefsWrapper),
// the account (LogInButton, RegisterButton, RequestPasswordButton through ProfileManager, PRMGR and SDNet) and the profile
// sync with the game's server (ProfileManager.DoProfileSync, SyncProfileButton, the conflict popup), against GameServer.
public class ProfileTests : HostTest
{
	/// <summary>
	/// xUnit creates a class instance per test, so each test gets its own server, accounts and
	/// request log.
	/// </summary>
	readonly GameServer server = new GameServer();
	readonly string url;

	public ProfileTests()
	{
		// Start yields the address that PointAtServer writes into every profile.
		url = server.Start();
		ProfileScenes.Register();
		PointAtServer();
	}

	public override void Dispose()
	{
		// The server is stopped before the base teardown runs.
		server.Stop();
		base.Dispose();
	}

	// The config data writes the server address into each profile's prefs (ConfigManager.DoConfig); here the test does.
	void PointAtServer()
	{
		// Slot keys run Profile1 to Profile3, and each gets the same address.
		foreach (string p in new[] { "Profile1", "Profile2", "Profile3" }) PlayerPrefsWrapper.SetStringToProfile(p, "ServerUrl", url);
		PlayerPrefsWrapper.Save();
	}

	// Loads the menu and lets its start (the version check and the start-up sync) answer.
	void OpenMenu()
	{
		// The count taken before loading lets the wait below require a new /version request; after
		// a Restart in the same test the count is already 1, so it waits for 2.
		int versions = server.Received.Count(r => r.Path == "/version");
		Load(ProfileScenes.Menu);
		Player.RunSeconds(0.2f);
		// SDNet being idle alone is also true before the start has sent anything, hence the second
		// condition.
		Assert.True(Player.RunUntil(() => !SDNet.Instance.IsBussy && server.Received.Count(r => r.Path == "/version") > versions));
		// Two more frames let the menu apply what the answer changed.
		Player.RunFrames(2);
	}




	/// <summary>
	/// Slot numbers are 1-based, while PRMGR indices are 0-based: slot 2 is index 1 in
	/// IsProfileEmpty(1). Single fails on a missing or duplicated key.
	/// </summary>
	static ProfileButton Slot(int i) { return UnityEngine.Object.FindObjectsOfType<ProfileButton>().Single(b => b.key == "Profile" + i); }

	/// <summary>
	/// Some buttons react to OnPress(true) and others to OnClick, so both helpers exist.
	/// </summary>
	static void Press(string name) { GameObject.Find(name).SendMessage("OnPress", true); }
	static void Click(string name) { GameObject.Find(name).SendMessage("OnClick"); }

	[Fact]
	public void ProfilesAreKeptApartLoadedNamedDeletedAndOutliveARestart()
	{
		OpenMenu();
		Slot(2).SendMessage("OnPress", true);
		Assert.True(GameObject.Find("ProfileInfo").transform.Find("content").gameObject.activeSelf);
		Click("load");
		Player.RunSeconds(0.3f);
		Assert.Equal("Profile2", PlayerPrefsWrapper.GetCurrentProfile());

		// Money goes to the current profile, Profile2, and must not show up in Profile1.
		PlayerPrefsWrapper.SetInt("Money", 500);
		Slot(2).SendMessage("OnPress", true);
		var name = GameObject.Find("name").GetComponent<UIInputDynamic>();
		name.text = "Sam";
		name.SendMessage("OnSubmit");
		Assert.Equal(0, PlayerPrefsWrapper.GetIntFromProfile("Profile1", "Money"));
		Assert.Equal("500", GameObject.Find("money").GetComponent<UILabelDynamic>().TextKey);

		// Scenes are registered again after Restart, as the constructor does.
		Restart();
		ProfileScenes.Register();
		OpenMenu();
		Assert.Equal("Profile2", PlayerPrefsWrapper.GetCurrentProfile());
		Assert.Equal(500, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal("Sam", Slot(2).profileLabel.TextKey);
		Assert.False(PRMGR.Instance.IsProfileEmpty(1));

		Slot(2).SendMessage("OnPress", true);
		Click("delete");
		Player.RunFrames(3);
		ProfileScenes.PressPopup(0);
		Player.RunFrames(3);

		// Deleting the current profile falls back to Profile1, clears the deleted slot's prefs and
		// turns its label back into Create.
		Assert.Equal("Profile1", PlayerPrefsWrapper.GetCurrentProfile());
		Assert.Equal(0, PlayerPrefsWrapper.GetIntFromProfile("Profile2", "Money"));
		Assert.True(PRMGR.Instance.IsProfileEmpty(1));
		Assert.Equal("Create", Slot(2).profileLabel.TextKey);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void DeletingAnotherProfileKeepsTheCurrentOne()
	{
		OpenMenu();
		// Loading 2 then 3 leaves Profile3 current when slot 2 is deleted.
		foreach (int slot in new[] { 2, 3 })
		{
			Slot(slot).SendMessage("OnPress", true);
			Click("load");
			Player.RunSeconds(0.3f);
		}
		Slot(2).SendMessage("OnPress", true);
		Click("delete");
		Player.RunFrames(3);
		ProfileScenes.PressPopup(0);
		Player.RunFrames(3);
		Assert.True(PRMGR.Instance.IsProfileEmpty(1));
		Assert.Equal("Profile3", PlayerPrefsWrapper.GetCurrentProfile());
		Assert.Empty(Player.Exceptions);
	}

	static void Type(string path, string text) { ProfileScenes.Type(path, text); }

	// The login menu, opened as the profile panel's "log in" does (GuiManager.ShowLogIn, a LoadMenuCommand).
	static void OpenLogin()
	{
		Find<GuiManager>().ShowLogIn();
		Player.RunFrames(3);
		Assert.Equal("log_in_menu", Application.loadedLevelName);
	}

	/// <summary>
	/// Waits for SDNet to be idle, then five frames for the notice or scene change that follows the
	/// answer.
	/// </summary>
	void Answered() { Assert.True(Player.RunUntil(() => !SDNet.Instance.IsBussy)); Player.RunFrames(5); }

	[Fact]
	public void RegisterLogInAndNewPasswordReachTheServerAndAWrongPasswordOrEmptyFieldLogsNothingIn()
	{
		OpenMenu();
		Assert.Contains(server.Received, r => r.Path == "/version");
		OpenLogin();

		// No password is typed yet, so the server refuses and no account is stored.
		Type("RegisterButton/name", "Sam"); Type("RegisterButton/email", "sam@example.com");
		Press("RegisterButton");
		Answered();
		Assert.Equal("error in register \nlogin and password are required", ProfileScenes.Notice);
		Assert.Empty(server.Accounts);

		Type("RegisterButton/password", "secret");
		Press("RegisterButton");
		Answered();
		Assert.Equal("secret", server.Accounts["sam@example.com"].Password);
		Assert.Equal("Register succeed", ProfileScenes.Notice);
		Assert.Equal(ProfileScenes.Menu, Application.loadedLevelName);

		OpenLogin();
		Type("RequestPasswordButton/email", "sam@example.com");
		// The request-password button reacts to OnClick, unlike register and log-in, which use
		// OnPress.
		Click("RequestPasswordButton");
		Answered();
		Assert.Equal("request password succeed", ProfileScenes.Notice);
		string password = server.Accounts["sam@example.com"].Password;
		// Requesting a password replaces the stored one, so logging in with the old one below
		// fails.
		Assert.NotEqual("secret", password);

		OpenLogin();
		Type("LogInButton/name", "sam@example.com"); Type("LogInButton/password", "secret");
		Press("LogInButton");
		Answered();
		Assert.Equal("error in login \nwrong login or password", ProfileScenes.Notice);
		Assert.False(PRMGR.Instance.IsProfileLogged(0));

		Type("LogInButton/password", password);
		Press("LogInButton");
		Answered();
		Assert.True(PRMGR.Instance.IsProfileLogged(0));
		Assert.Equal("sam@example.com", PRMGR.Instance.GetProfileLoginStatus(0));
		// Logging in also writes the login into Profile1's playerName.
		Assert.Equal("sam@example.com", PlayerPrefsWrapper.GetStringFromProfile("Profile1", "playerName"));
		Assert.Equal(ProfileScenes.Menu, Application.loadedLevelName);

		// Logging in from slot 3's panel (its "log in" asks ProfileManager) logs slot 3 in, not the current slot.
		server.Accounts["ann@example.com"] = new GameServer.Account { Login = "ann@example.com", Password = "pw" };
		Slot(3).SendMessage("OnPress", true);
		// CheckForLogIn with slot 3's panel open makes the log-in apply to index 2, while index 0
		// keeps its own login.
		Find<ProfileManager>().CheckForLogIn();
		Player.RunFrames(3);
		Type("LogInButton/name", "ann@example.com"); Type("LogInButton/password", "pw");
		Press("LogInButton");
		Answered();
		Assert.Equal("ann@example.com", PRMGR.Instance.GetProfileLoginStatus(2));
		Assert.Equal("sam@example.com", PRMGR.Instance.GetProfileLoginStatus(0));
		Assert.Equal("logged", GameObject.Find("loginState").GetComponent<UILabelDynamic>().TextKey);
		Assert.Empty(Player.Exceptions);
	}

	// Another device: a fresh data folder, a new process, the same server.
	void SecondDevice()
	{
		// A fresh folder under the test's data path stands for the second device's storage.
		Application.persistentDataPath = System.IO.Path.Combine(dataPath, "device2");
		System.IO.Directory.CreateDirectory(Application.persistentDataPath);
		// Restart follows the path change so the new process reads the empty folder.
		Restart();
		ProfileScenes.Register();
		// The new folder has no server address yet, so it is written again.
		PointAtServer();
		OpenMenu();
	}

	void LogIn(string login, string password)
	{
		OpenLogin();
		Type("LogInButton/name", login); Type("LogInButton/password", password);
		Press("LogInButton");
		Answered();
	}

	// The player opens slot 1's panel (unless it is open) and presses its sync button.
	void Sync()
	{
		// Slot buttons being found means the panel is not open yet, so slot 1 is pressed first.
		if (Find<ProfileButton>() != null) Slot(1).SendMessage("OnPress", true);
		Press("syncButton");
		Answered();
	}

	// Reads a prefs value from the SQLite file the server holds for the profile.
	int ServerValue(string uuid, string key)
	{
		string file = System.IO.Path.Combine(dataPath, "server.sqlite");
		// The server's stored bytes are written to a file because SQLiteDatabase opens a path.
		System.IO.File.WriteAllBytes(file, server.Profiles[uuid].Data);
		var db = new Community.CsharpSqlite.SQLiteDatabase(file);
		var reader = db.ExecuteQuery("SELECT prefs FROM info;");
		reader.ReadNextRow();
		var prefs = new DataChunk("server", DataChunk.SaveType.SaveMemory);
		prefs.Set((string)reader["prefs"]);
		reader.Cleanup();
		db.CloseDatabase();
		// The reader and database are closed before returning; -1 is the result when the key is
		// missing from the prefs.
		return prefs.GetInt(key, -1);
	}

	[Fact]
	public void ASyncedProfileIsDownloadedOnASecondDeviceThroughTheConflictPopup()
	{
		server.Accounts["ann@example.com"] = new GameServer.Account { Login = "ann@example.com", Password = "pw" };
		OpenMenu();
		LogIn("ann@example.com", "pw");
		string uuid = PRMGR.Instance.GetProfileUUID(0);
		PlayerPrefsWrapper.SetInt("Money", 700); PlayerPrefsWrapper.SetInt("TotalXP", 1200); PlayerPrefsWrapper.SetInt("Star", 5);
		// This score of 305 is what the first device reads back at the end of the test.
		PRMGR.Instance.PushProfileScore(0, "A", 305);
		Sync();
		Assert.Equal("sync succeed", Find<SyncProfileButton>().error.TextKey);
		Assert.Equal(700, ServerValue(uuid, "Money"));

		SecondDevice();
		// A local Money that differs from the server's 700 makes this sync show the conflict
		// popup.
		PlayerPrefsWrapper.SetInt("Money", 10);
		LogIn("ann@example.com", "pw");
		Assert.Equal(uuid, PRMGR.Instance.GetProfileUUID(0));
		Sync();
		Assert.True(Player.RunUntil(() => GameObject.Find("messageTowButtons") != null));
		Assert.Contains("server money : 700", GameObject.Find("messageTowButtons/Extra").GetComponent<message_button_element>().Text);
		// The popup's second button takes the server copy: Money, TotalXP and Star come back, and
		// the local profile_0.sqlite matches the server's MD5.
		ProfileScenes.PressPopup(1);
		Answered();

		Assert.Equal(700, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(1200, PlayerPrefsWrapper.GetInt("TotalXP"));
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("Star"));
		Assert.Equal(server.Profiles[uuid].Md5, SDUtil.Md5Sum(System.IO.File.ReadAllBytes(Application.persistentDataPath + "/profile_0.sqlite")));
		Assert.Empty(Player.Exceptions);

		// Progress made on the second device comes back to the first at its next menu start, without a popup, with the score.
		PlayerPrefsWrapper.SetInt("Money", 900);
		Sync();
		Assert.Equal(900, ServerValue(uuid, "Money"));
		// Pointing back at the first folder before Restart stands for returning to the first
		// device.
		Application.persistentDataPath = dataPath;
		Restart();
		ProfileScenes.Register();
		OpenMenu();
		Assert.Equal(900, PlayerPrefsWrapper.GetInt("Money"));
		Assert.Equal(305f, PRMGR.Instance.GetProfileScore(0));
		Assert.Null(GameObject.Find("messageTowButtons"));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void SyncWhileLoggedOutAsksForTheLoginAndSyncsTheAccountAfterIt()
	{
		server.Accounts["ann@example.com"] = new GameServer.Account { Login = "ann@example.com", Password = "pw" };
		OpenMenu();
		string uuid = PRMGR.Instance.GetProfileUUID(0);
		Sync();
		Assert.Equal("log_in_menu", Application.loadedLevelName);

		Type("LogInButton/name", "ann@example.com"); Type("LogInButton/password", "pw");
		Press("LogInButton");
		Answered();
		// Two waits: the first for the log-in answer, the second for the sync it starts, which
		// sends register, view and update.
		Answered();

		Assert.True(PRMGR.Instance.IsProfileLogged(0));
		Assert.Equal("ann@example.com", server.Profiles[uuid].Login);
		Assert.Equal(new[] { "register", "view", "update" }, server.Received.Select(r => r.Path).SkipWhile(p => !p.EndsWith("/register")).Select(p => p.Substring(p.LastIndexOf('/') + 1)));
		Assert.Equal("ann@example.com", server.Profiles[uuid].Name);
		Assert.Equal(ProfileScenes.Menu, Application.loadedLevelName);
		Assert.Equal("sync succeed", Find<SyncProfileButton>().error.TextKey);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void TheConflictPopupUploadsTheLocalCopyWithItsScoreAndALostServerFailsTheSyncAndUnlocksThePrefs()
	{
		server.Accounts["ann@example.com"] = new GameServer.Account { Login = "ann@example.com", Password = "pw" };
		OpenMenu();
		LogIn("ann@example.com", "pw");
		string uuid = PRMGR.Instance.GetProfileUUID(0);
		Sync();
		// A different MD5 on the server makes the next sync treat the server copy as changed and
		// show the popup.
		server.Profiles[uuid].Md5 = "changed on another device";

		PlayerPrefsWrapper.SetInt("Money", 300);
		// Pushes of 3 and 5 for A and 4 for B give a server score of 4.5, which is not their plain
		// mean of 4; index 2's score of 9 is read back as 0 after the upload.
		PRMGR.Instance.PushProfileScore(0, "A", 3); PRMGR.Instance.PushProfileScore(0, "A", 5); PRMGR.Instance.PushProfileScore(0, "B", 4);
		PRMGR.Instance.PushProfileScore(2, "A", 9);
		Sync();
		Assert.True(Player.RunUntil(() => GameObject.Find("messageTowButtons") != null));
		// The popup's first button keeps and uploads the local copy.
		ProfileScenes.PressPopup(0);
		Answered();

		Assert.Equal(300, ServerValue(uuid, "Money"));
		Assert.Equal(4.5, server.Profiles[uuid].Score);
		Assert.Equal(0f, PRMGR.Instance.GetProfileScore(2));
		Assert.False(PlayerPrefsWrapper.Lock);

		// With the server stopped, the sync fails with a "sync failed" notice and the prefs lock
		// is still released.
		server.Stop();
		Sync();
		Assert.StartsWith("sync failed", ProfileScenes.Notice);
		Assert.False(PlayerPrefsWrapper.Lock);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AProfileDumpValidatesAndReplacesAnotherWhileMalformedDataIsRefused()
	{
		PlayerPrefsWrapper.SetIntToProfile("Profile2", "Money", 42);
		PlayerPrefsWrapper.SetFloatToProfile("Profile2", "SFXVolume", 0.25f);
		PlayerPrefsWrapper.SetStringToProfile("Profile2", "playerName", "Sam");
		PlayerPrefsWrapper.SetStringToProfile("Profile2", "bad-key-name", "x");
		PlayerPrefsWrapper.SetIntToProfile("Profile3", "Star", 9);
		PlayerPrefsWrapper.SetIconToProfile("Profile2", "avatar", new Texture2D(2, 2));
		// The dump is taken after all writes, including the avatar texture, which comes back as a
		// string starting with its size "2,2,".
		string dump = PlayerPrefsWrapper.Dump("Profile2");

		Assert.True(PlayerPrefsWrapper.Validate("Profile3", dump));
		// Set replaces the whole profile, so Profile3's own Star key is gone afterwards.
		PlayerPrefsWrapper.Set("Profile3", dump);
		Assert.Equal(42, PlayerPrefsWrapper.GetIntFromProfile("Profile3", "Money"));
		Assert.Equal(0.25f, PlayerPrefsWrapper.GetFloatFromProfile("Profile3", "SFXVolume"));
		Assert.Equal("Sam", PlayerPrefsWrapper.GetStringFromProfile("Profile3", "playerName"));
		Assert.StartsWith("2,2,", PlayerPrefsWrapper.GetStringFromProfile("Profile3", "avatar"));
		Assert.False(PlayerPrefsWrapper.HasKeyInProfile("Profile3", "Star"));
		Assert.DoesNotContain("bad-key-name", dump);

		// A malformed dump and empty data are both refused; the empty case sets LastError, and Set
		// with it leaves Money at 42.
		Assert.False(PlayerPrefsWrapper.Validate("Profile3", "Money.type.2"));
		Assert.False(PlayerPrefsWrapper.Validate("Profile3", ""));
		Assert.Equal("data is empty", PlayerPrefsWrapper.LastError);
		PlayerPrefsWrapper.Set("Profile3", "");
		Assert.Equal(42, PlayerPrefsWrapper.GetIntFromProfile("Profile3", "Money"));

		PlayerPrefsWrapper.SelectProfile("Profile1");
		// While Lock is set, SetInt still writes, yet DeleteAll on Profile1 leaves Money at 5 once
		// the lock is cleared.
		PlayerPrefsWrapper.Lock = true;
		PlayerPrefsWrapper.SetInt("Money", 5);
		PlayerPrefsWrapper.DeleteAll("Profile1");
		PlayerPrefsWrapper.Lock = false;
		Assert.Equal(5, PlayerPrefsWrapper.GetInt("Money"));
	}
}
