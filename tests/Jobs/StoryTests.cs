/*
 * Plays the story scenes between races, built by StoryScenes, and checks what the player sees and
 * which scene loads next. Dialog scenes are driven by OnClick on the panel or root object. The
 * FSM's event log records "Show Dialog" and "Hide Dialog", and Player.LoadedLevels records the
 * next scene: the selected track or the career menu. The comic test does the fly-by FSM's part by
 * stepping CheckForBubble and StoryManager.Advance itself. The last test fakes the physics raycast
 * and the mouse button to turn two characters toward each other.
 */
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

// Story between races: the career's dialog scene (DialogsManager over dialogInfoList, by "DialogID"), a story scene of
// its own (DialogManager over its child nodes), the comic fly-through (StoryManager, StoryInfo, CheckForBubble) and
// ChatOnClick turning two characters to talk.
public class StoryTests : HostTest
{

	/// <summary>
	/// Looks the label up by name each time, so the text read is the one shown after the latest
	/// click.
	/// </summary>
	static string Text(string label) { return GameObject.Find(label).GetComponent<UILabel>().text; }

	/// <summary>
	/// The FSM's live event list: a reference taken once keeps growing as events are sent, which
	/// the later asserts read.
	/// </summary>
	static List<string> Events(GameObject go) { return go.GetComponent<PlayMakerFSM>().Fsm.EventLog; }

	[Fact]
	public void PreRaceDialogPlaysItsLinesInOrderThenLoadsTheSelectedTrack()
	{
		// As CareerSetup.LoadScene leaves it for event 0, whose preScene is "Dialog1".
		PlayerPrefsWrapper.SetString("DialogID", "Dialog1");
		PlayerPrefsWrapper.SetString("selected_track", "track1");
		StoryScenes.RegisterDialogScene();
		Player.RegisterScene("track1", () => new GameObject("Track"));
		// Load and then 0.2 s of frames let the scene show its first line.
		Load("dialog");
		Player.RunSeconds(0.2f);

		GameObject panel = GameObject.Find("Dialog Panel");
		List<string> events = Events(panel);
		Assert.Equal(new[] { "Show Dialog" }, events);
		// The FSM's panel variable points back at the panel itself.
		Assert.Same(panel, panel.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("panel").Value);
		Assert.Equal("Coach", Text("Label (name)"));
		Assert.Equal("Saqr, today's race decides your place in the league.", Text("Label (dialog)"));

		// Each click advances one line; the second line also swaps the character image.
		panel.SendMessage("OnClick");
		Assert.Equal("Saqr", Text("Label (name)"));
		Assert.Equal("I am ready, coach. Let's go!", Text("Label (dialog)"));
		Assert.Equal("story/saqr", GameObject.Find("Sprite (char)").GetComponent<UITextureDynamic>().File);

		// A click on the last line hides the dialog, and within two frames the selected track
		// loads.
		panel.SendMessage("OnClick");
		Player.RunFrames(2);
		Assert.Equal("Hide Dialog", events.Last());
		Assert.Equal(new[] { "dialog", "track1" }, Player.LoadedLevels);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LostRaceDialogIsShownInArabicAndGoesBackToTheCareerMenu()
	{
		// As RaceResults leaves it when the player finishes out of the places (event 0's lostScene).
		PlayerPrefsWrapper.SetString("DialogID", "DialogLost1");
		// The language pref picks which translation of the line is shown.
		PlayerPrefsWrapper.SetString("CurrentLanguage", "Arabic");
		StoryScenes.RegisterDialogScene();
		Player.RegisterScene("career_menu", () => new GameObject("Career"));
		Load("dialog");
		Player.RunSeconds(0.2f);

		Assert.Equal("ليس هذه المرة. تدرب وحاول مجدداً.", Text("Label (dialog)"));
		GameObject.Find("Dialog Panel").SendMessage("OnClick");
		Player.RunFrames(2);
		// A lost-race dialog ends in the career menu instead of a track.
		Assert.Equal("career_menu", Player.LoadedLevels.Last());
		Assert.Empty(Player.Exceptions);
	}

	// DialogManager writes "DialogID" = "0" before reading it: meant, not a fault. Its nodes are its own children named
	// "0", "1"... (names it parses as numbers), while the DialogID the career writes ("Dialog1") names an entry of
	// dialogInfoList for the shared dialog scene; without the reset no child would match and the first line would fail.
	[Fact]
	public void StorySceneStartsAtItsFirstNodeWhateverDialogIdTheCareerLeftAndEndsInTheCareerMenu()
	{
		// Set on purpose, to show that the career's value does not change where the story starts.
		PlayerPrefsWrapper.SetString("DialogID", "Dialog1");
		// Three nodes named 0, 1 and 2; a node's third argument names the next node, and the node
		// without one ends the story.
		StoryScenes.RegisterStoryDialogScene("story_intro",
			StoryScenes.Node("Coach", "story_pre1_a", "1"),
			StoryScenes.Node("Saqr", "story_pre1_b", "2"),
			StoryScenes.Node("Coach", "story_post1"));
		Player.RegisterScene("career_menu", () => new GameObject("Career"));
		Load("story_intro");
		Player.RunSeconds(0.2f);

		GameObject root = GameObject.Find("Dialogs");
		List<string> events = Events(root);
		var shown = new List<string> { Text("Label (dialog)") };
		root.SendMessage("OnClick");
		shown.Add(Text("Label (dialog)"));
		// After the first click, DialogID holds the current node's name.
		Assert.Equal("1", PlayerPrefsWrapper.GetString("DialogID"));
		root.SendMessage("OnClick");
		shown.Add(Text("Label (dialog)"));
		Assert.Equal(new[] { "Saqr, today's race decides your place in the league.", "I am ready, coach. Let's go!", "Well driven! The next event is open." }, shown);
		// Moving between nodes sends no FSM event; only the end sends "Hide Dialog".
		Assert.Equal(new[] { "Show Dialog" }, events);

		root.SendMessage("OnClick");
		Player.RunFrames(2);
		Assert.Equal(new[] { "Show Dialog", "Hide Dialog" }, events);
		Assert.Equal("career_menu", Player.LoadedLevels.Last());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void ANodeWithANextSceneEndsTheStoryThere()
	{
		StoryScenes.RegisterStoryDialogScene("story_intro",
			StoryScenes.Node("Coach", "story_pre1_a", "1", "Race"),
			StoryScenes.Node("Saqr", "story_pre1_b"));
		PlayerPrefsWrapper.SetString("selected_track", "track1");
		Player.RegisterScene("track1", () => new GameObject("Track"));
		Load("story_intro");
		Player.RunSeconds(0.2f);

		GameObject.Find("Dialogs").SendMessage("OnClick");
		Player.RunFrames(2);
		Assert.Equal("track1", Player.LoadedLevels.Last());
	}

	[Fact]
	public void ComicFliesThroughThePanelsInOrderHandingOutTheirBubblesThenLoadsTheTrack()
	{
		var events = new List<string>();
		// The FSM events of the scene are recorded in events.
		StoryScenes.RegisterComicScene("story_comic", events, 2, 1);
		PlayerPrefsWrapper.SetString("selected_track", "track1");
		Player.RegisterScene("track1", () => new GameObject("Track"));
		Load("story_comic");
		StoryManager story = Find<StoryManager>();
		// Race as the scene after the end resolves to the selected track, as in the dialog scenes.
		story.loadSceneAfterEnd = "Race";
		Player.RunSeconds(0.2f);

		FsmVariables vars = story.cameraFlyFsm.FsmVariables;
		var bubbles = new List<string>();
		for (int panel = 0; panel < 2; panel++)
		{
			Assert.Equal("NextCar", events.Last());
			Assert.Equal(panel.ToString(), vars.GetFsmGameObject("Position").Value.name);
			Assert.Equal(3f, vars.GetFsmFloat("requireZoom").Value);
			// The FSM, once there, asks for the panel's bubbles one by one, then moves on.
			var check = new CheckForBubble { bubbleFound = new FsmEvent("bubbleFound"), bubbleNotFound = new FsmEvent("bubbleNotFound") };
			// Each CheckForBubble entry sends bubbleFound with the next bubble in currentBubble,
			// or bubbleNotFound once the panel has none left; a null from Enter also ends the
			// loop.
			while (StoryScenes.Enter(story.gameObject, check) != null && events.Last() == "bubbleFound")
			{
				bubbles.Add(vars.GetFsmGameObject("currentBubble").Value.name);
				Assert.Equal(1.5f, vars.GetFsmFloat("bubbleWaitTime").Value);
			}
			// Advance moves the camera to the next panel; after the last one it sends StopFlyby.
			story.Advance();
		}
		Assert.Equal(new[] { "bubble00", "bubble01", "bubble10" }, bubbles);
		Assert.Equal("StopFlyby", events.Last());
		Player.RunFrames(2);
		Assert.Equal("track1", Player.LoadedLevels.Last());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AClickWhileTheCameraStillZoomsIsIgnoredAndAfterItShowsThePanelsBubbles()
	{
		StoryScenes.RegisterComicScene("story_comic", new List<string>(), 2);
		Load("story_comic");
		StoryManager story = Find<StoryManager>();
		Player.RunSeconds(0.2f);
		GameObject bubble = GameObject.Find("bubble00");

		// While fsmZoomIn is true a click changes nothing. Once it is false, a click scales the
		// bubble to 100 and the comic stays on panel 0.
		story.fsmZoomIn.Value = true;
		story.SendMessage("OnClick");
		Assert.Equal(Vector3.one, bubble.transform.localScale);

		story.fsmZoomIn.Value = false;
		story.SendMessage("OnClick");
		Assert.Equal(new Vector3(100f, 100f, 100f), bubble.transform.localScale);
		Assert.Equal(0, story.comicIndex);
	}

	[Fact]
	public void ClickingACharacterWithDialogsTurnsBothToFaceEachOther()
	{
		GameObject driver = null, guard = null, tree = null;
		Player.Build(() =>
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			driver = new GameObject("Driver");
			ChatOnClick chat = driver.AddComponent<ChatOnClick>();
			chat.rayLength = 50f; chat.AimSpeed = 10f;
			guard = new GameObject("Guard", typeof(BoxCollider), typeof(DialogSystemComponent));
			guard.transform.position = new Vector3(10f, 0f, 0f);
			tree = new GameObject("Tree", typeof(BoxCollider));
			tree.transform.position = new Vector3(0f, 0f, 10f);
		});

		// A click on something without dialogs turns nobody.
		Physics.HostRaycast = (from, dir, max) => tree.GetComponent<Collider>();
		Input.SetMouseButton(0, true);
		Player.RunFrames(30);
		Input.SetMouseButton(0, false);
		Assert.Equal(Quaternion.identity, driver.transform.rotation);

		Physics.HostRaycast = (from, dir, max) => guard.GetComponent<Collider>();
		Player.Step();
		Input.SetMouseButton(0, true);
		Player.RunFrames(60);
		// After 60 frames at AimSpeed 10, both face each other within 5 degrees: the driver toward
		// +x, the guard back toward -x.
		Assert.True(Vector3.Angle(driver.transform.forward, Vector3.right) < 5f);
		Assert.True(Vector3.Angle(guard.transform.forward, Vector3.left) < 5f);
		Assert.Empty(Player.Exceptions);
	}
}
