/*
 * Drives the dialog PlayMaker actions outside an FSM. StoryScenes.Enter runs an action's entry on
 * the Guard object, and OnGUI below runs one frame's GUI pass. Results are read from the action's
 * Fsm variables, from the Guard's DialogSystemComponents and from the event logs of both objects'
 * FSMs. The dialogs come from the Guard template, with the Player object as responder. The last
 * tests cover MessageBoxOK, ShowBubble, IntAdd, LoadLevelNum and iTweenMoveToPath in the same way.
 */
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

// Dialogs: a character gets its dialogs from Resources/Templates through the DialogSystem PlayMaker actions, which
// choose, show, hide and answer them; the host runs each action as its state would and reads what came out.
public class DialogTests : HostTest
{
	/// <summary>
	/// The constructor makes these fresh for each test, and both carry a PlayMakerFSM so events
	/// sent to them land in its EventLog.
	/// </summary>
	GameObject guard, player;

	public DialogTests()
	{
		Player.Build(() =>
		{
			StoryScenes.Manager();
			guard = new GameObject("Guard");
			guard.AddComponent<PlayMakerFSM>();
			player = new GameObject("Player");
			player.AddComponent<PlayMakerFSM>();
		});
	}


	/// <summary>
	/// Runs AddDialogsFromTemplate on the guard and returns the last DialogSystemComponent, which
	/// is the one this call added, since each call adds another (two calls give two groups below).
	/// </summary>
	DialogSystemComponent AddTemplate(string name)
	{
		var add = StoryScenes.Enter(guard, new AddDialogsFromTemplate { gameObject = StoryScenes.Owner(), templateName = new FsmString { Value = name }, setToName = new FsmString() });
		Assert.True(add.Finished);
		return guard.GetComponents<DialogSystemComponent>().Last();
	}

	/// <summary>
	/// Each output variable is a fresh Fsm value, so the test reads only what the action wrote, and
	/// id picks which of the guard's dialog systems is shown.
	/// </summary>
	ShowDialogs Show(int id = 0)
	{
		return StoryScenes.Enter(guard, new ShowDialogs
		{
			Skin = GUI.skin, gameObject = StoryScenes.Owner(), responder = StoryScenes.Use(player), dialogSystemId = new FsmInt { Value = id },
			KeepVisibleAtDialog = new FsmBool(), AddClose = new FsmBool(), chosedCaption = new FsmString(), chosedResponse = new FsmString(),
			chosedCaptionAudio = new FsmObject(), chosedResponseAudio = new FsmObject(), chosedCaptionAnimation = new FsmString(),
			chosedResponseAnimation = new FsmString(), chosedCaptionPeriod = new FsmFloat(), chosedResponsePeriod = new FsmFloat(), chosedDialog = new FsmString(),
		});
	}

	// One frame's GUI pass of the action, with the host's click on a control's text first.
	static void OnGUI(FsmStateAction action, string click = null)
	{
		// Stepping first starts the new frame, and the click is then queued so the GUI pass that
		// follows sees it.
		Player.Step();
		if (click != null) Input.ClickGUI(click);
		action.OnGUI();
	}

	[Fact]
	public void TemplateDialogsAreShownAndAClickedOneIsSaidInEnglishAndArabic()
	{
		DialogSystemComponent dialogs = AddTemplate("Guard");
		Assert.Equal("Guard", dialogs.DialogsGroupName);
		Assert.Equal(new[] { "Greet", "Ask", "Bye" }, dialogs.Dialogs.Select(d => d.Name));
		Assert.All(dialogs.Dialogs, d => Assert.Same(dialogs.DialogsGroup, d.DialogsGroup));

		// With Bye disabled before the state starts, only Greet and Ask are drawn.
		StoryScenes.Enter(guard, new EnableDialog { gameObject = StoryScenes.Owner(), dialogSystemId = new FsmInt(), dialogName = new FsmString { Value = "Bye" }, enable = false });
		ShowDialogs show = Show();
		OnGUI(show);
		Assert.Equal(new[] { "Good evening, officer.", "Which way to the track?" }, GUI.Texts);
		StoryScenes.Enter(guard, new EnableDialog { gameObject = StoryScenes.Owner(), dialogSystemId = new FsmInt(), dialogName = new FsmString { Value = "Bye" }, enable = true });
		OnGUI(show);                                                              // shown since the state began
		Assert.Equal(3, GUI.Texts.Count);

		// Clicking Ask fills every chosed output from that dialog and sends two events to the
		// player's FSM.
		OnGUI(show, "Which way to the track?");
		Assert.Equal("Which way to the track?", show.chosedCaption.Value);
		Assert.Equal("Straight on, then left at the gate.", show.chosedResponse.Value);
		Assert.Equal("ask_en", show.chosedCaptionAnimation.Value);
		Assert.Equal("answer_en", show.chosedResponseAnimation.Value);
		Assert.Equal(2f, show.chosedCaptionPeriod.Value);
		Assert.Equal("Ask", show.chosedDialog.Value);
		Assert.Equal(new[] { "Start Dialog", "Start Dialog 1" }, player.GetComponent<PlayMakerFSM>().Fsm.EventLog);

		// Switching language needs a new ShowDialogs. The click uses the Arabic caption text, and
		// the response and animation come back in their Arabic forms.
		Language.SwitchLanguage(LanguageCode.AR);
		show = Show();
		OnGUI(show, "مساء الخير يا حضرة الضابط.");
		Assert.Equal("الرخصة والأوراق من فضلك.", show.chosedResponse.Value);
		Assert.Equal("ask_ar", show.chosedCaptionAnimation.Value);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void HideDialogHidesByNameAndEnableDialogShowsItAgain()
	{
		DialogSystemComponent dialogs = AddTemplate("Guard");
		var hide = StoryScenes.Enter(guard, new HideDialog { gameObject = StoryScenes.Owner(), dialogSystemId = new FsmInt(), dialogName = new FsmString { Value = "Greet" } });
		Assert.False(dialogs.DialogsGroup.GetDialog("Greet").isVisible);
		Assert.True(dialogs.DialogsGroup.GetDialog("Ask").isVisible);
		Assert.True(hide.Finished);

		// An id past the object's dialog systems changes nothing.
		StoryScenes.Enter(guard, new EnableDialog { gameObject = StoryScenes.Owner(), dialogSystemId = new FsmInt { Value = 1 }, dialogName = new FsmString { Value = "Greet" }, enable = true });
		// The guard has one dialog system, id 0, so id 1 left Greet hidden, while the default id 0
		// below shows it.
		Assert.False(dialogs.DialogsGroup.GetDialog("Greet").isVisible);
		Assert.True(StoryScenes.Enter(guard, new EnableDialog { gameObject = StoryScenes.Owner(), dialogSystemId = new FsmInt(), dialogName = new FsmString { Value = "Greet" }, enable = true }).Finished);
		Assert.True(dialogs.DialogsGroup.GetDialog("Greet").isVisible);
	}

	[Fact]
	public void SeveralGroupsOnOneObjectAreChosenEnabledAndGivenTheirResponder()
	{
		DialogSystemComponent first = AddTemplate("Guard");
		DialogSystemComponent second = AddTemplate("Guard");
		// Renaming the second copy lets SetDialogsParameter below target it alone.
		second.DialogsGroupName = "Guard at night";

		// deactivateOthers leaves exactly one group enabled, chosen at random, so the asserts
		// branch on which one it was.
		var random = StoryScenes.Enter(guard, new EnableRandomDialogs { gameObject = StoryScenes.Owner(), deactivateOthers = true, storeChoosedDialogsName = new FsmString() });
		Assert.Single(new[] { first, second }, c => c.enabled);
		DialogSystemComponent chosen = first.enabled ? first : second;
		Assert.Equal(chosen.DialogsGroupName, random.storeChoosedDialogsName.Value);

		var firstEnabled = StoryScenes.Enter(guard, new GetFirstEnabledDialogs { gameObject = StoryScenes.Owner(), storeChoosedDialogsName = new FsmInt() });
		Assert.Equal(chosen == first ? 0 : 1, firstEnabled.storeChoosedDialogsName.Value);
		StoryScenes.Enter(guard, new EnableDialogues { gameObject = new FsmGameObject { Value = guard }, enable = false });
		firstEnabled = StoryScenes.Enter(guard, new GetFirstEnabledDialogs { gameObject = StoryScenes.Owner(), storeChoosedDialogsName = new FsmInt() });
		// The expected index is worked out from what is still enabled, and is -1 when no group is.
		Assert.Equal(first.enabled ? 0 : second.enabled ? 1 : -1, firstEnabled.storeChoosedDialogsName.Value);

		// Only the group named gets the responder; with onlyNullResponse a response already set stays.
		StoryScenes.Enter(guard, new SetDialogsParameter
		{
			gameObject = StoryScenes.Owner(), dialogsName = new FsmString { Value = "Guard at night" }, response = new FsmGameObject { Value = player },
			onlyNullResponse = true, responder = new FsmGameObject { Value = player }, onlyNullResponder = false,
		});
		// The responder is set on every dialog of the named group, while the other group's
		// responders stay null.
		Assert.All(second.Dialogs, d => Assert.Same(player, d.responder));
		Assert.All(first.Dialogs, d => Assert.Null(d.responder));
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void AMissingTemplateAddsNothingAndLeavesTheStateRunning()
	{
		var add = StoryScenes.Enter(guard, new AddDialogsFromTemplate { gameObject = StoryScenes.Owner(), templateName = new FsmString { Value = "Nobody" }, setToName = new FsmString() });
		// A missing template never finishes the action and adds no component.
		Assert.False(add.Finished);
		Assert.Null(guard.GetComponent<DialogSystemComponent>());

		// ShowDialogs on an object without dialogs ends at once, showing nothing.
		ShowDialogs show = Show();
		Assert.True(show.Finished);
	}

	[Fact]
	public void MessageBoxAnswerSendsItsIdAndBubbleShowsItsText()
	{
		var box = StoryScenes.Enter(guard, new MessageBoxOK
		{
			skin = GUI.skin, questionId = new FsmString { Value = "guard_ask" },
			responseIds = new[] { new FsmString { Value = "guard_bye" }, new FsmString { Value = "guard_greet" } },
		});
		Assert.False(box.Finished);
		// The texts are drawn question first, then the responses in the order given, and clicking
		// one sends its id as an event to the guard's FSM.
		OnGUI(box, "Good evening, officer.");
		Assert.Equal(new[] { "Which way to the track?", "Goodbye.", "Good evening, officer." }, GUI.Texts);
		Assert.Equal(new[] { "guard_greet" }, guard.GetComponent<PlayMakerFSM>().Fsm.EventLog);

		// Without a skin the box can't be drawn: it ends at once.
		Assert.True(StoryScenes.Enter(guard, new MessageBoxOK { questionId = new FsmString { Value = "guard_ask" }, responseIds = new FsmString[0] }).Finished);

		// A camera tagged MainCamera, which Camera.main finds, is made before the bubble is
		// entered.
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var bubble = StoryScenes.Enter(guard, new ShowBubble { chatNode = StoryScenes.Owner(), Skin = GUI.skin, text = new FsmString { Value = "Papers!" } });
		OnGUI(bubble);
		Assert.Equal(new[] { "Papers!" }, GUI.Texts);
		// The bubble keeps running after it draws.
		Assert.False(bubble.Finished);
	}

	[Fact]
	public void CounterAddsAndLevelNumberIsAskedForKeepingTheFsm()
	{
		var count = new FsmInt { Value = 2 };
		Assert.True(StoryScenes.Enter(guard, new IntAdd { intVariable = count, add = new FsmInt { Value = 3 } }).Finished);
		var everyFrame = StoryScenes.Enter(guard, new IntAdd { intVariable = count, add = new FsmInt { Value = 1 }, everyFrame = true });
		everyFrame.OnUpdate();
		// 2 + 3 = 5, the everyFrame entry adds 1 to make 6, and OnUpdate adds 1 more to make 7,
		// while an everyFrame action stays unfinished.
		Assert.Equal(7, count.Value);
		Assert.False(everyFrame.Finished);

		Player.RegisterScene(3, "track_day", () => new GameObject("Track"));
		// dontDestroyOnLoad keeps the guard through the load, while the player object is gone
		// afterwards.
		StoryScenes.Enter(guard, new LoadLevelNum { levelIndex = new FsmInt { Value = 3 }, loadedEvent = new FsmEvent("loaded"), dontDestroyOnLoad = true });
		Player.RunFrames(1);
		Assert.Equal(new[] { "track_day" }, Player.LoadedLevels);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal("loaded", guard.GetComponent<PlayMakerFSM>().Fsm.EventLog.Last());
		Assert.NotNull(GameObject.Find("Guard"));
		Assert.Null(GameObject.Find("Player"));
	}

	[Fact]
	public void MoveToPathFollowsTheSpawnersThatHoldACarInIdOrder()
	{
		GameObject grid = null;
		Player.Build(() =>
		{
			grid = new GameObject("Grid");
			// The ids are out of order in the hierarchy, and spawner 1 has no car, so the path
			// runs 0, 20, 30 along x and ends at spawner 3.
			foreach (var (id, x, car) in new[] { (2, 20f, true), (0, 0f, true), (1, 10f, false), (3, 30f, true) })
			{
				var s = new GameObject("Spawner" + id).AddComponent<OtherCarSpawner>();
				s.transform.parent = grid.transform;
				s.transform.position = new Vector3(x, 0, 0);
				s.id = id; s.hasCar = car;
			}
		});
		var move = new iTweenMoveToPath();
		// Reset gives the action its defaults before the fields are set.
		move.Reset();
		move.gameObject = StoryScenes.Use(player);
		move.rootPathObject = StoryScenes.Use(grid);
		move.finishEvent = new FsmEvent("arrived");
		move.time = 1f;
		StoryScenes.Enter(player, move);
		// 1.5 s leaves time past the 1 s move for the finish event.
		Player.RunSeconds(1.5f);

		Assert.Equal(new Vector3(30f, 0.5f, 0f), player.transform.position);
		Assert.Contains("arrived", player.GetComponent<PlayMakerFSM>().Fsm.EventLog);
		Assert.True(move.Finished);
	}
}
