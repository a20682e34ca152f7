using System;
using UnityEngine;

// The host's part for the profile screens: the profile menu (the persistent "manager" from Resources with ProfileManager
// and the GUI root; ProfileGui over three ProfileButtons and the ProfileInfo panel with its load, delete and sync
// buttons), the login menu (the log in, register and forgot-password buttons) and MenuScenes' popup scenes. Names and
// children are the ones the scripts look up.
public static class ProfileScenes
{
	public const string Menu = "profile_menu";

	/// <summary>Registers the profile menu, the login menu (the account forms) and the popup scenes.</summary>
	public static void Register()
	{
		Player.RegisterScene(Menu, () => { MenuScenes.Gui(); ProfileList(); });
		Player.RegisterScene("log_in_menu", AccountButtons);
		MenuScenes.Popups();
	}

	/// <summary>ProfileGui over three slot buttons (Profile1..3) and the ProfileInfo panel it opens.</summary>
	static void ProfileList()
	{
		var info = new GameObject("ProfileInfo");
		GameObject content = Child(info, "content");
		ProfileInfo pi = info.AddComponent<ProfileInfo>();
		pi.moneyLabel = Child(content, "money", typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
		pi.xpLabel = Child(content, "stars", typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
		pi.loginState = Child(content, "loginState", typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
		pi.input = Child(content, "login");
		GameObject name = Child(content, "name", typeof(UIInputDynamic));
		pi.profileName = name.AddComponent<SetUsername>();
		pi.profileName.key = "playerName";
		Child(content, "load").AddComponent<UIButtonMessage>().functionName = "Load";
		Child(content, "delete").AddComponent<UIButtonMessage>().functionName = "ShowDeleteMessage";
		GameObject sync = Child(content, "syncButton");
		sync.AddComponent<SyncProfileButton>().error = Child(sync, "error", typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();

		var list = new GameObject("ProfileGui");
		list.AddComponent<ProfileGui>().messageGui = info;
		for (int i = 1; i <= 3; i++)
		{
			GameObject b = Child(list, "profile" + i);
			Child(b, "icon", typeof(UITextureDynamic));
			Child(b, "icon_d", typeof(UITextureDynamic));
			Child(b, "label", typeof(UILabelDynamic));
			Child(b, "labelLastPlayed", typeof(UILabelDynamic));
			Child(b, "labeldate", typeof(UILabelDynamic));
			b.AddComponent<ProfileButton>().key = "Profile" + i;
		}
		foreach (UIButtonMessage m in info.GetComponentsInChildren<UIButtonMessage>(true)) m.target = list;
	}

	/// <summary>The login, register and forgot-password forms' buttons with the labels of their input boxes.</summary>
	static void AccountButtons()
	{
		var login = new GameObject("LogInButton");
		LogInButton lb = login.AddComponent<LogInButton>();
		lb.name = Input(login, "name"); lb.password = Input(login, "password"); lb.error = Label(login, "error");
		var register = new GameObject("RegisterButton");
		RegisterButton rb = register.AddComponent<RegisterButton>();
		rb.name = Input(register, "name"); rb.password = Input(register, "password"); rb.email = Input(register, "email"); rb.error = Label(register, "error");
		var forgot = new GameObject("RequestPasswordButton");
		forgot.AddComponent<RequestPasswordButton>().email = Input(forgot, "email");
	}

	/// <summary>An input box (UIInputDynamic) and its label, a UILabel with its UILabelDynamic.</summary>
	static UILabelDynamic Input(GameObject parent, string name)
	{
		return Child(Child(parent, name, typeof(UIInputDynamic)), "label", typeof(UILabel), typeof(UILabelDynamic)).GetComponent<UILabelDynamic>();
	}

	/// <summary>A player erases the input box at the path and types the text.</summary>
	public static void Type(string path, string text)
	{
		UIInput input = GameObject.Find(path).GetComponent<UIInputDynamic>();
		input.Type(new string('\b', input.text.Length) + text);
	}

	/// <summary>The text GuiManager's notice shows.</summary>
	public static string Notice { get { return UnityEngine.Object.FindObjectOfType<GuiManager>().message.TextKey; } }

	static UILabelDynamic Label(GameObject parent, string name) { return Child(parent, name, typeof(UILabelDynamic)).GetComponent<UILabelDynamic>(); }

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>Presses the first button of the popup scene that is up (ok / button1 = index 0, cancel / button2 = index 1), as a player would.</summary>
	public static void PressPopup(int button)
	{
		foreach (var e in UnityEngine.Object.FindObjectsOfType<message_button_element>())
			if ((int)e.type == button + 1) { e.SendMessage("OnPress", true); return; }
		foreach (var e in UnityEngine.Object.FindObjectsOfType<ok_cancel_message_element>())
			if ((int)e.type == button + 1) { e.SendMessage("OnPress", true); return; }
		throw new InvalidOperationException("no popup is up");
	}
}
