/*
 * Drives the menu helper components inside scenes that the test host runs. Each test builds its
 * objects with Player.Build and advances time with Step, RunFrames or RunSeconds. It presses
 * buttons by their scene path, then checks object activity, labels, player prefs and the Manager's
 * command stack. The first test starts from the registered Main scene after its start-up sync,
 * while the others build their menus from empty scenes. Three of the four tests end by requiring
 * Player.Exceptions to be empty, so an error raised during any frame fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static MenuScenes;

// The menus' helpers as the menu scenes join them: the commands the buttons carry (ActivateCommand, ShowMessageCommand,
// SendMessageCommand, their clones under CommandsRoot), a level grid with its paging dots and "next"/"choose" buttons,
// inputs and labels kept in the prefs, and the objects shown or hidden by presses.
public class MenuHelpersTests : HostTest
{
	/// <summary>
	/// Receives OnClosed through SendMessage. It appends rather than assigns, so the later equality
	/// check also proves that the message arrived exactly once.
	/// </summary>
	class Asker : MonoBehaviour
	{
		public string got;
		void OnClosed(string data) { got += data; }
	}

	[Fact]
	public void PanelCommandsStackAndUndoAndMessageCommandsStayOffTheStack()
	{
		// Registering, loading Main and finishing the start-up sync come before the build, so the
		// menu objects that the build looks up by name, such as "menu" and "menu/optionsButton",
		// already exist.
		Register();
		Load(Main);
		StartUpSync();
		GameObject panel = null;
		Asker asker = null;
		Player.Build(() =>
		{
			panel = new GameObject("panel");
			// Both children start inactive. The check after the press expects activating the panel
			// to switch these children on as well, not only the panel.
			Child(panel, "info").SetActive(false);
			Child(panel, "close").SetActive(false);
			var open = Child(GameObject.Find("menu"), "panelButton").AddComponent<ActivateCommand>();
			// The second entry names its target with objectName instead of a reference. The later
			// checks show the menu's careerButton switched off while "menu" itself can still be
			// found.
			open.activateList = new System.Collections.Generic.List<ActivateCommand.Activate> {
				new ActivateCommand.Activate { obj = panel, activate = true },
				new ActivateCommand.Activate { objectName = "menu", activate = false } };
			var notice = new GameObject("notice").AddComponent<ShowMessageCommand>();
			// OnStart makes the notice show without any press. A stack count of 0 after the first
			// step shows that message commands are never pushed onto the back stack.
			notice.trigger = Command.TriggerType.OnStart;
			notice.message = "Options"; notice.time = 1f; notice.color = Color.green;
			asker = new GameObject("asker").AddComponent<Asker>();
			var closed = new GameObject("closed").AddComponent<SendMessageCommand>();
			closed.ObjectName = "asker"; closed.Function = "OnClosed"; closed.data = "closed";
			var lost = new GameObject("lost").AddComponent<SendMessageCommand>();
			lost.ObjectName = "nobody"; lost.Function = "OnClosed";      // harmless mistake: no such object, nothing is sent
			// The undo list runs when the options menu is closed. The unreachable send comes
			// first, so the valid send behind it must still run.
			GameObject.Find("menu/optionsButton").GetComponent<LoadMenuCommand>().onUnDoneCommands.AddRange(new Command[] { lost, closed });
		});
		// One step is enough for the OnStart command to run and the notice label to be filled.
		Player.Step();
		GuiManager gui = Find<GuiManager>();
		Assert.Equal("Options", gui.message.GetComponent<UILabel>().text);
		Assert.True(gui.message.enabled);
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());

		Press("menu/panelButton");
		Assert.True(panel.transform.Find("info").gameObject.activeSelf && panel.transform.Find("close").gameObject.activeSelf);
		Assert.False(GameObject.Find("menu").transform.Find("careerButton").gameObject.activeSelf);
		Assert.NotNull(panel.GetComponent<ActivateCommandReceiver>());
		Assert.Equal(1, Manager.Instance.GetStackCommandsCount());
		Assert.True(gui.message.enabled);                         // its clone did not show itself again, for no time
		// One second matches the notice's time of 1, after which the label is expected to be
		// disabled.
		Player.RunSeconds(1f);
		Assert.False(gui.message.enabled);

		// Escape pops the single stacked command. It undoes both list entries at once and brings
		// the count back to 0.
		Escape();
		Assert.False(panel.transform.Find("info").gameObject.activeSelf);
		Assert.True(GameObject.Find("menu").transform.Find("careerButton").gameObject.activeSelf);
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());

		// The options menu, closed by Back, sends its undo commands' message to the object that asked.
		Press("menu/optionsButton");
		Press("menu/backButton");
		Assert.Null(GameObject.Find("options"));
		Assert.Equal("closed", asker.got);
		Assert.Equal(0, Manager.Instance.GetStackCommandsCount());

		// One clone a command done (the message, the panel and the two sends), under the root kept across a scene load.
		Transform root = GameObject.Find("commandsRoot").transform;
		Assert.Equal(4, root.childCount);
		Press("menu/careerButton");
		Assert.Equal(Career, Application.loadedLevelName);
		// Same, not only NotNull, proves that the root object survived the scene load instead of
		// being rebuilt.
		Assert.Same(root, GameObject.Find("commandsRoot").transform);
		Assert.Empty(Player.Exceptions);
	}

	[Fact]
	public void LevelGridPagesItsItemsAndTheButtonsMoveAndChooseTheSelected()
	{
		UIGridSelected grid = null;
		UIGridPaging paging = null;
		Player.Build(() =>
		{
			var menu = new GameObject("levels");
			GameObject items = Child(menu, "panel/grid", typeof(UIGrid));
			// Three levels, with only the last one locked. This gives two unlocked items followed
			// by one locked item for the paging dots.
			for (int i = 0; i < 3; i++) Child(items, "level" + i).AddComponent<LevelInformation>().isLocked = i == 2;
			grid = items.AddComponent<UIGridSelected>();
			// An empty array is set in place of null, so selection has nothing to forward to.
			grid.forwardOnSelect = new GameObject[0];
			paging = Child(menu, "paging").AddComponent<UIGridPaging>();
			paging.target = grid;
			paging.offset = new Vector2(20, 0);
			paging.page_icon = Dot("dot"); paging.page_selected = Dot("on");
			paging.page_icon_locked = Dot("lock"); paging.page_selected_locked = Dot("lockOn");
			var next = Child(menu, "next").AddComponent<scrollerNextButton>();
			next.type = scrollerNextButton.NextType.Right; next.grid = grid;
			var choose = Child(menu, "choose").AddComponent<UIButtonSendMessageToGridSelected>();
			choose.grid = grid; choose.function = "Activate";
		});
		// Two frames let the paging build its dots from the grid.
		Player.RunFrames(2);
		// Each item gets a pair of dots, a plain one and a selected one, and the locked item uses
		// the lock prefabs. With three items this gives six children.
		Assert.Equal(new[] { "dot", "on", "dot", "on", "lock", "lockOn" }, Dots(paging).Select(d => d.name.Replace("(Clone)", "")));
		// The value -30 is minus half of three items times the x offset of 20, which fits a dot
		// row centred on its parent.
		Assert.Equal(-30f, paging.transform.localPosition.x);
		// Only one dot of each pair is enabled. The first item's selected dot shows because it
		// starts selected, and the locked item shows its plain lock dot.
		Assert.Equal(new[] { false, true, true, false, true, false }, Dots(paging).Select(d => d.GetComponent<UITextureDynamic>().enabled));

		Press("levels/next");
		Assert.Equal("level1", grid.Selected.name);
		Assert.Equal(new[] { true, false, false, true, true, false }, Dots(paging).Select(d => d.GetComponent<UITextureDynamic>().enabled));
		// Choose sends "Activate" to the selected item's LevelInformation, which has only isLocked
		// set and yields these stored values.
		Press("levels/choose");
		Assert.Equal("Desert", PlayerPrefsWrapper.GetString("selected_track"));
		Assert.Equal(4, PlayerPrefsWrapper.GetInt("multiplayerMaxPlayers"));

		// Harmless mistake: the locked level chosen stores nothing.
		PlayerPrefsWrapper.DeleteKey("selected_track");
		Press("levels/next");
		Assert.Equal("level2", grid.Selected.name);
		// Index 5 is the locked item's selected dot, which turns on once that item is selected.
		Assert.True(Dots(paging)[5].GetComponent<UITextureDynamic>().enabled);
		Press("levels/choose");
		Assert.False(PlayerPrefsWrapper.HasKey("selected_track"));
		Assert.Empty(Player.Exceptions);
	}

	/// <summary>
	/// Builds a prefab for the paging dots. Its clones get "(Clone)" in their names, which the name
	/// check strips.
	/// </summary>
	static GameObject Dot(string name) { return Player.Prefab(() => new GameObject(name, typeof(UITexture), typeof(UITextureDynamic))); }

	/// <summary>
	/// Enumerating a Transform yields its direct children in order, so the array follows the order
	/// in which the paging created the dots.
	/// </summary>
	static GameObject[] Dots(UIGridPaging paging) { return paging.transform.Cast<Transform>().Select(t => t.gameObject).ToArray(); }

	[Fact]
	public void InputsAndLabelsShowTheSavedNameAndTheInputKeepsItAtQuit()
	{
		// The pref is written before the build, so each component reads it when it starts.
		PlayerPrefsWrapper.SetString("playerName", "Saqr");
		UIInputSaved input = null;
		UILabel shown = null, other = null;
		Player.Build(() =>
		{
			var menu = new GameObject("menu");
			input = Child(menu, "nameInput").AddComponent<UIInputSaved>();
			input.playerPrefsField = "playerName";
			Child(input.gameObject, "Label").AddComponent<UILabel>().text = "Your name";
			shown = Child(menu, "name").AddComponent<UILabel>();
			shown.gameObject.AddComponent<SetLabelFromPlayerPref>().key = "playerName";
			other = Child(menu, "team").AddComponent<UILabel>();
			other.text = "No team";
			// The existing comment covers this line.
			other.gameObject.AddComponent<SetLabelFromPlayerPref>().key = "team";   // nothing saved: the label keeps its text
		});
		Player.RunFrames(2);
		Assert.Equal("Saqr", input.text);
		Assert.Equal("Saqr", input.label.text);
		Assert.Equal("Saqr", shown.text);
		Assert.Equal("No team", other.text);

		// The field is cleared first so that Type enters the new name into an empty input.
		input.text = "";
		input.Type("Falcon");
		Application.Quit();
		// Quitting and then restarting checks that the input saved its text at quit, and that the
		// value outlives the restart.
		Restart();
		Assert.Equal("Falcon", PlayerPrefsWrapper.GetString("playerName"));
	}

	/// <summary>
	/// Receives OnHeadLight with the check box's value. It sits on a child of the receiver, so it
	/// is reached only because includeChildren is true.
	/// </summary>
	class Lamp : MonoBehaviour
	{
		public bool on;
		void OnHeadLight(bool value) { on = value; }
	}

	[Fact]
	public void PressesShowAndHideObjectsAndTheHeadLightBoxThinsTheFog()
	{
		GameObject options = null, sound = null, soon = null, soonAlone = null;
		UIImageCheckBox headLight = null;
		GameObject lights = null;
		Lamp lamp = null;
		// Fog starts at 0, so the 0.02 checked later can only come from localFog.
		RenderSettings.fogDensity = 0f;
		Player.Build(() =>
		{
			var menu = new GameObject("menu");
			options = Child(menu, "options");
			sound = Child(menu, "sound");
			var show = menu.AddComponent<ShowHideObjects>();
			show.showDuration = 1f; show.mainButtonCollider = options; show.allObjects = new[] { sound };
			// The car list has a second child besides its coming-soon label, while the track list
			// has none. The checks expect only the car list's label to be disabled.
			soon = Child(menu, "carList/comingSoon", typeof(UILabelDynamic));
			Child(menu, "carList/car1");
			soonAlone = Child(menu, "trackList/comingSoon", typeof(UILabelDynamic));
			soon.AddComponent<fixCommingSoon>(); soonAlone.AddComponent<fixCommingSoon>();

			var gui = new GameObject("academyGUI");
			gui.AddComponent<driveAcademyInterface>().enabled = false;   // only found by localFog; its labels are the academy's
			headLight = Child(gui, "Head Light").AddComponent<UIImageCheckBox>();
			Child(headLight.gameObject, "Background", typeof(UISprite));
			headLight.onSprite = "light_on"; headLight.offSprite = "light_off";
			lights = new GameObject("car");
			lamp = Child(lights, "frontLights").AddComponent<Lamp>();
			headLight.reciever = lights; headLight.functionName = "OnHeadLight"; headLight.includeChildren = true;
			new GameObject("level").AddComponent<localFog>().fogDensity = 0.02f;
		});
		Player.RunFrames(2);
		Assert.False(sound.activeSelf);
		Assert.False(soon.GetComponent<UILabelDynamic>().enabled);
		Assert.True(soonAlone.GetComponent<UILabelDynamic>().enabled);

		// The press shows the listed objects and hides the main button for showDuration. Waiting
		// 1.1 seconds passes that one second, after which both switch back.
		GameObject.Find("menu").SendMessage("OnMouseDown");
		Assert.True(sound.activeSelf);
		Assert.False(options.activeSelf);
		Player.RunSeconds(1.1f);
		Assert.False(sound.activeSelf);
		Assert.True(options.activeSelf);

		Assert.Equal(0.02f, RenderSettings.fogDensity);
		Press("academyGUI/Head Light");
		Assert.True(headLight.checkedValue);
		Assert.Equal("light_on", headLight.target.spriteName);
		Assert.True(lamp.on);
		Player.RunSeconds(1f);
		// Within a second of the light turning on, the density falls from 0.02 to 0.015, compared
		// to four decimal places.
		Assert.Equal(0.015f, RenderSettings.fogDensity, 4);
		Press("academyGUI/Head Light");
		Assert.Equal("light_off", headLight.target.spriteName);
		Assert.False(lamp.on);
		Assert.Empty(Player.Exceptions);
	}
}
