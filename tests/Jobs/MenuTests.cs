/*
 * Drives the menu scenes through the Manager's back stack. Pressing a menu button pushes a command
 * and raises the stack count, and Back, Escape or a popup answer pops it. Player.LoadedLevels
 * records every scene load in order, and Overlay is expected to be false once a transition
 * settles. The file also covers the quit and main-menu popups, timed notices, popups that call
 * back their sender, radio tabs, buttons that send parameters, and smaller menu helpers built in
 * empty scenes.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuScenes;

// Menus and the back stack: Manager (made from Resources "manager" by the first command) runs the commands the
// menu buttons carry; Back and Escape undo them.
public class MenuTests : HostTest
{
	[Fact]
	public void MenuButtonsLoadTheirScenesAndBackUndoesThem()
	{
		Register();
		Load(Main);
		StartUpSync();
		// The instance is captured once so that the later Same check can show that scene loads
		// keep the same Manager.
		Manager manager = Manager.Instance;
		Assert.NotNull(manager);
		Assert.False(Overlay);

		Press("menu/careerButton");
		Assert.Equal(Career, Application.loadedLevelName);
		Assert.Equal(1, manager.GetStackCommandsCount());
		Assert.False(Overlay);

		Press("career/back");
		Assert.Equal(Main, Application.loadedLevelName);
		Assert.Equal(0, manager.GetStackCommandsCount());
		Assert.False(Overlay);

		// The options scene is later listed in LoadedLevels, but loadedLevelName stays Main, so it
		// opens over the main menu without replacing it.
		Press("menu/optionsButton");
		Assert.NotNull(GameObject.Find("options"));
		Assert.Equal(Main, Application.loadedLevelName);
		Assert.Equal(1, manager.GetStackCommandsCount());

		// Escape closes the options scene and pops its command, the same way the career scene's
		// back button did.
		Escape();
		Assert.Null(GameObject.Find("options"));
		Assert.Equal(0, manager.GetStackCommandsCount());
		Assert.False(Overlay);
		// Options is the last load, so closing it loads nothing.
		Assert.Equal(new[] { Main, Career, Main, Options }, Player.LoadedLevels);
		Assert.Same(manager, Manager.Instance);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LevelCommandAndBackAtTheBottomReturnToTheFirstScene()
	{
		Register();
		Load(Career);
		StartUpSync();
		Manager manager = Manager.Instance;

		Press("career/race");
		Assert.Equal(Race, Application.loadedLevelName);
		Assert.Equal(1, manager.GetStackCommandsCount());
		// The Manager's AudioListener is off while the race scene is loaded and is switched back
		// on after returning.
		Assert.False(manager.GetComponent<AudioListener>().enabled);

		Press("race/back");
		Assert.Equal(Career, Application.loadedLevelName);
		Assert.True(manager.GetComponent<AudioListener>().enabled);
		Assert.False(Overlay);

		// Empty stack away from the first scene: Back goes to firstScene.
		Press("career/back");
		// Back on an empty stack goes to Main, which here is the scene registered as the first
		// scene, not the scene the test started in.
		Assert.Equal(Main, Application.loadedLevelName);
		Assert.Equal(0, manager.GetStackCommandsCount());

		// Harmless mistake: a menu command for the scene already shown loads nothing and drops the overlay.
		LoadMenuCommand.Load(Main);
		Player.RunFrames(3);
		// No second Main appears after the career and race loads.
		Assert.Equal(new[] { Career, Race, Career, Main }, Player.LoadedLevels);
		Assert.False(Overlay);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void QuitPopupShowsItsTextsAndYesQuits()
	{
		Register();
		Load(Main);
		StartUpSync();

		// The main menu's back button opens the quit popup as a stacked command, with a message
		// and two labelled buttons.
		Press("menu/backButton");
		Assert.Equal("Quit the game?", Text("messageTowButtons/Message"));
		Assert.Equal("Yes", Text("messageTowButtons/Button1"));
		Assert.Equal("No", Text("messageTowButtons/Button2"));
		// The two-button popup keeps its Extra child hidden.
		Assert.False(GameObject.Find("messageTowButtons").transform.Find("Extra").gameObject.activeSelf);
		Assert.Equal(1, Manager.Instance.GetStackCommandsCount());

		// No closes the popup, pops its command and requests no quit.
		Press("messageTowButtons/Button2");
		Assert.Null(GameObject.Find("messageTowButtons"));
		Assert.False(Player.QuitRequested);
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());

		Press("menu/backButton");
		// A fresh press opens the popup again, so Yes acts on a newly stacked command.
		Press("messageTowButtons/Button1");
		Assert.True(Player.QuitRequested);
		Assert.False(Overlay);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void MainMenuButtonAsksThenGoesBack()
	{
		Register();
		Load(Career);
		StartUpSync();
		Press("career/race");

		Press("race/mainMenu");
		Assert.Equal("Back to the main menu?", Text("messageTowButtons/Message"));
		Press("messageTowButtons/Button1");
		// After Yes, two frames let the load finish. The target is Career, the scene before the
		// race, not the main menu itself.
		Player.RunFrames(2);
		Assert.Equal(Career, Application.loadedLevelName);
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// Records which callback the popups invoked and, for OnName, the text that was passed in.
	/// </summary>
	class Asker : MonoBehaviour
	{
		public string got;
		void OnOk() { got = "OnOk"; }
		void OnName(string name) { got = "OnName " + name; }
	}

	[Fact]
	public void NoticeHidesAfterItsTimeAndPopupsAnswerTheirSender()
	{
		Register();
		Load(Main);
		GuiManager gui = Find<GuiManager>();
		// The camera four parents above the notice label must be enabled together with the label
		// and disabled with it.
		Camera noticeCamera = gui.message.transform.parent.parent.parent.camera;
		// Awak never runs, but FixedUpdate hides a notice shown with no time left on its first step.
		Assert.False(gui.message.enabled);
		StartUpSync();

		gui.ShowMessage("Options", 1f, Color.white);
		Player.Step();
		Assert.True(gui.message.enabled && noticeCamera.enabled);
		Assert.Equal("Options", gui.message.GetComponent<UILabel>().text);
		// Waiting 1.1 seconds passes the notice's one second.
		Player.RunSeconds(1.1f);
		Assert.False(gui.message.enabled || noticeCamera.enabled);

		Asker asker = null;
		Player.Build(() => asker = new GameObject("asker").AddComponent<Asker>());
		// The second argument is a key, and the check reads the text it displays. The last
		// argument names the method sent back to the asker when OK is pressed.
		gui.ShowOk_Cancel(asker.gameObject, "Application Quit", "OnOk");
		Player.RunFrames(3);
		Assert.Equal("Quit the game?", Text("ok_cancel_message/Message"));
		Press("ok_cancel_message/OkButton");
		Assert.Equal("OnOk", asker.got);
		Assert.Null(GameObject.Find("ok_cancel_message"));

		// The last argument seeds the input field. The field is edited before Button1, and the
		// asker receives the edited text.
		gui.ShowMessageInputTwoButtons(asker.gameObject, "Options", "Yes", "No", "OnName", "", "Saqr");
		Player.RunFrames(3);
		UILabelDynamic input = GameObject.Find("messageInputTwoButtons/InputField").GetComponent<UILabelDynamic>();
		Assert.Equal("Saqr", input.TextKey);
		input.TextKey = "Falcon";
		Press("messageInputTwoButtons/Button1");
		Assert.Equal("OnName Falcon", asker.got);
		Assert.Null(GameObject.Find("messageInputTwoButtons"));
		// Popups opened directly from the GuiManager leave the stack empty.
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void RadioButtonsAndParamButtonsSendTheirMessages()
	{
		UIRadioButton tab1 = null, tab2 = null;
		GameObject page1 = null, page2 = null, box = null, target = null;
		Player.Build(() =>
		{
			page1 = new GameObject("page1");
			page2 = new GameObject("page2");
			// The two tabs mirror each other: each shows its own page and hides the other.
			tab1 = Tab("tab1", page1, page2);
			tab2 = Tab("tab2", page2, page1);
			box = new GameObject("box");
			// The check box starts unchecked, so a checked state can only come from the bool
			// button.
			box.AddComponent<UICheckboxDynamic>().startsChecked = false;
			target = new GameObject("target");
			target.AddComponent<EnableComponent>();
			// The radio button starts disabled, so EnableComponent must switch it on by its type
			// name.
			target.AddComponent<UIRadioButton>().enabled = false;
			var bool_ = new GameObject("boolButton").AddComponent<ButtonMessageParam>();
			bool_.target = box; bool_.functionName = "updateCheckbox"; bool_.parameter = true;
			var string_ = new GameObject("stringButton").AddComponent<UIButtonMessageParam>();
			string_.target = target; string_.functionName = "enableComponent"; string_.parameter = "UIRadioButton";
		});
		// Two frames let the radio buttons register in their group before the presses.
		Player.RunFrames(2);

		Press("tab1");
		Assert.True(tab1.isActive && page1.activeSelf && !page2.activeSelf);
		Press("tab2");
		// Activating the second tab deactivates the first because both share group 1.
		Assert.True(tab2.isActive && !tab1.isActive && page2.activeSelf && !page1.activeSelf);
		// The Background child's sprite shows activeColor when its tab is active and orginalColor
		// when it is not.
		Assert.Equal(Color.red, tab2.transform.Find("Background").GetComponent<UISlicedSprite>().color);
		Assert.Equal(Color.blue, tab1.transform.Find("Background").GetComponent<UISlicedSprite>().color);

		Press("boolButton");
		Assert.True(box.GetComponent<UICheckboxDynamic>().isChecked);
		Press("stringButton");
		Assert.True(target.GetComponent<UIRadioButton>().enabled);
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// Builds a tab in group 1 with a Background sprite for the colour checks.
	/// </summary>
	static UIRadioButton Tab(string name, GameObject show, GameObject hide)
	{
		var tab = new GameObject(name);
		Child(tab, "Background", typeof(UISlicedSprite));
		UIRadioButton radio = tab.AddComponent<UIRadioButton>();
		radio.myGroup = 1;
		radio.activeColor = Color.red;
		radio.orginalColor = Color.blue;
		radio.onActivateEnable = new[] { show };
		radio.onActivateDisable = new[] { hide };
		return radio;
	}

	[Fact]
	public void MenuHelpersShowHideAndStoreWhatTheButtonsSay()
	{
		CycleButtons cycle = null;
		GameObject more = null, shown = null, input = null;
		UILabel kept = null;
		Player.Build(() =>
		{
			var menu = new GameObject("menu");
			cycle = menu.AddComponent<CycleButtons>();
			cycle.buttons = new[] { Child(menu, "play"), Child(menu, "exit") };
			cycle.buttons[1].AddComponent<ExitGame>();
			more = Child(menu, "more");
			Child(more, "icon");
			more.AddComponent<ButtonVisibility>();
			shown = Child(menu, "extras");
			EnableObjects hide = Child(menu, "hide").AddComponent<EnableObjects>();
			hide.objects = new[] { shown };
			UILabelDynamic name = Label(Child(menu, "name").AddComponent<UILabelDynamic>(), UILabelDynamic.Type.None);
			name.TextKey = "Saqr";
			UIButtonSetPlayerPrefFromLabel store = Child(menu, "store").AddComponent<UIButtonSetPlayerPrefFromLabel>();
			store.key = "playerName"; store.label = name;
			kept = Child(menu, "kept").AddComponent<UILabel>();
			LabelPlayerPref lp = kept.gameObject.AddComponent<LabelPlayerPref>();
			lp.key = "nick"; lp.defaultValue = "none";
			GameObject wrapper = Child(menu, "wrapper/inner");
			// This component removes the wrapper and leaves inner under menu, which the two Find
			// checks confirm.
			wrapper.transform.parent.gameObject.AddComponent<DetachChildrenAndDestroy>();
			UIButton go = Child(menu, "go").AddComponent<UIButton>();
			ControllButtonByInput watch = Child(menu, "watch").AddComponent<ControllButtonByInput>();
			watch.button = go; watch.input = Child(menu, "input").AddComponent<UIInput>();
			input = watch.input.gameObject;
		});
		// After two frames, the hidden extras, the hidden icon, the default label text and the
		// hidden go button are all start-up effects.
		Player.RunFrames(2);
		Assert.False(shown.activeSelf);
		Assert.False(more.transform.Find("icon").gameObject.activeSelf);
		Assert.NotNull(GameObject.Find("menu/inner"));
		Assert.Null(GameObject.Find("menu/wrapper"));
		Assert.Equal("none", kept.text);
		// GameObject.Find skips inactive objects, so null here means go is hidden. Later checks
		// reach it through transform.Find.
		Assert.Null(GameObject.Find("menu/go"));

		more.SendMessage("OnMouseDown");
		Assert.True(more.transform.Find("icon").gameObject.activeSelf);
		input.GetComponent<UIInput>().text = "a";
		// One step lets the watcher see non-empty input and show the button.
		Player.Step();
		Assert.True(GameObject.Find("menu").transform.Find("go").gameObject.activeSelf);

		Press("menu/store");
		Assert.Equal("Saqr", PlayerPrefsWrapper.GetString("playerName"));
		kept.text = "Falcon";
		// LabelPlayerPref writes the label's new text to its key on the next step.
		Player.Step();
		Assert.Equal("Falcon", PlayerPrefsWrapper.GetString("nick"));

		// Next moves to the exit button. Its ExitGame component requests a quit once that button
		// is active.
		cycle.Next();
		Assert.True(cycle.buttons[1].activeSelf && !cycle.buttons[0].activeSelf);
		Assert.True(Player.QuitRequested);
		Assert.Empty(Player.Exceptions);
	}
}
