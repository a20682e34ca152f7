using System;
using UnityEngine;

// The host's part for the menus: the menu scenes with their buttons (the command components the buttons carry) and the
// additive popup scenes the popups load. The persistent manager, with the GUI root (GuiManager and its notice label), is
// not built here: the first command's Awake makes it from Resources "manager", as the game does.
public static class MenuScenes
{
	public const string Main = "main_menu", Career = "career_menu", Options = "options_menu", Race = "Desert";

	public static void Register()
	{
		Player.RegisterScene(0, Main, () =>
		{
			var menu = new GameObject("menu");
			Child(menu, "careerButton").AddComponent<LoadMenuCommand>().menuScene = Career;
			LoadMenuCommand options = Child(menu, "optionsButton").AddComponent<LoadMenuCommand>();
			options.menuScene = Options;
			options.loadAdditive = true;
			options.additiveDestroy = new[] { "options" };
			Child(menu, "backButton").AddComponent<PopLastCommand>();
		});
		Player.RegisterScene(1, Career, () =>
		{
			var menu = new GameObject("career");
			Child(menu, "back").AddComponent<PopLastCommand>();
			Child(menu, "race").AddComponent<LoadLevelCommand>().menuScene = Race;
		});
		Player.RegisterScene(2, Options, () => Child(new GameObject("options"), "panel"));
		Player.RegisterScene(3, Race, () =>
		{
			var race = new GameObject("race", typeof(AudioListener));
			Child(race, "back").AddComponent<PopLastCommand>();
			Child(race, "mainMenu").AddComponent<MainMenuButton>();
		});
		Popups();
	}

	/// <summary>The additive popup scenes: a root named as the scene holding the elements the popup commands bind.</summary>
	public static void Popups()
	{
		foreach (string scene in new[] { "messageTowButtons", "messageInputTwoButtons" })
		{
			string name = scene;
			Player.RegisterScene(name, () =>
			{
				var root = new GameObject(name);
				foreach (message_button_element.ElementType type in Enum.GetValues(typeof(message_button_element.ElementType)))
					Label(Child(root, type.ToString(), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>()).gameObject.AddComponent<message_button_element>().type = type;
			});
		}
		Player.RegisterScene("ok_cancel_message", () =>
		{
			var root = new GameObject("ok_cancel_message");
			foreach (ok_cancel_message_element.ElementType type in Enum.GetValues(typeof(ok_cancel_message_element.ElementType)))
				Label(Child(root, type.ToString(), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>()).gameObject.AddComponent<ok_cancel_message_element>().type = type;
		});
	}

	/// <summary>The persistent manager from the "manager" prefab, as a menu scene holds it, and its GUI root's GuiManager.</summary>
	public static GuiManager Gui()
	{
		return ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("manager"))).GetComponentInChildren<GuiManager>();
	}

	/// <summary>Gives a label the font entry its Set needs (the theme's "Arial" for any language).</summary>
	public static UILabelDynamic Label(UILabelDynamic label, UILabelDynamic.Type type = UILabelDynamic.Type.Localization)
	{
		label.type = type;
		label.language = LanguageCode.Auto;
		label.fonts = new[] { new UILabelDynamic.FontsAtlas { language = LanguageCode.Auto, font = "Arial" } };
		return label;
	}

	public static GameObject Child(GameObject parent, string path, params Type[] components)
	{
		GameObject at = parent;
		foreach (string name in path.Split('/'))
		{
			Transform t = at.transform.Find(name);
			if (t == null) { t = new GameObject(name).transform; t.parent = at.transform; }
			at = t.gameObject;
		}
		foreach (Type c in components) at.AddComponent(c);
		return at;
	}

	/// <summary>Presses a button as NGUI would (OnPress(true), OnPress(false), OnClick) and runs frames.</summary>
	public static void Press(string path, int frames = 3)
	{
		GameObject button = GameObject.Find(path);
		if (button == null) throw new InvalidOperationException("no button " + path);
		button.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Player.RunFrames(frames);
	}

	public static void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Player.Step();
		Input.SetKey(KeyCode.Escape, false);
		Player.RunFrames(3);
	}

	public static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

	/// <summary>Runs frames until the manager's start-up profile sync (its ProfileManager's, 0.1 s after it starts) is answered.</summary>
	public static void StartUpSync()
	{
		Player.RunSeconds(0.2f);
		Time.timeScale = 0f;                             // the scene's timers wait while the answer is on its way
		Player.RunUntil(() => !SDNet.Instance.IsBussy);
		Time.timeScale = 1f;
		Player.Step();
	}

	/// <summary>The loading overlay is up while its camera draws.</summary>
	public static bool Overlay { get { return Manager.Instance.loading.transform.Find("Camera1").GetComponent<Camera>().enabled; } }
}
