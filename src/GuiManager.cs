/*
 * Shows modal dialogs and a timed on-screen notice. The static helpers forward to the instance
 * stored in Start. Each dialog method adds a fresh command component to this GameObject, copies
 * its arguments into it and calls Show. ShowMessage fills the message label, turns on the camera
 * three parents above it and sets a timer. FixedUpdate counts that timer down, and then
 * HideMessage turns both off again. ShowLogIn swaps in new login callbacks on the ProfileManager
 * and runs a load of the log_in_menu scene.
 */
using UnityEngine;

// gui root, for gui message

#region GuiManager
public class GuiManager : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so the static helpers need a GuiManager whose Start has already run; with
	/// several instances the last one to start wins.
	/// </summary>
	static GuiManager instance;
	public UILabelDynamic message;

	/// <summary>
	/// Seconds left for the notice. FixedUpdate subtracts fixedDeltaTime each step, so a time of 2
	/// with a 0.02 step lasts about 100 steps, and hiding happens on the first step that sees zero
	/// or less.
	/// </summary>
	float messageTime;
	void Awak()
	{
		message.enabled = false;
	}

	// Use this for initialization
	void Start()
	{
		instance = this;
	}

	void FixedUpdate()
	{
		if (message.enabled)
		{
			if (messageTime <= 0)
			{
				HideMessage();
			}
			else
			{
				messageTime -= Time.fixedDeltaTime;
			}
		}
	}

	public static void _ShowOk_Cancel(GameObject sender, string message, string okCommand)
	{
		instance.ShowOk_Cancel(sender, message, okCommand);
	}

	public void ShowOk_Cancel(GameObject sender, string message, string okCommand)
	{
		// A new component is added on every call, so a dialog opened twice leaves two components
		// on this object.
		ShowOk_Cancel_MessageCommand com = gameObject.AddComponent<ShowOk_Cancel_MessageCommand>();
		com.type = ShowOk_Cancel_MessageCommand.MessageType.FromPlayerPref;
		com.message = message;
		com.okCommand = okCommand;
		com.sender = sender;
		com.Show();
	}

	public void ShowMessageTwoButtons(GameObject sender, string message, string button1Text, string button2Text, string button1Command, string button2Command, string extraInfo = "")
	{
		ShowMessageTwoButtonsCommand com = gameObject.AddComponent<ShowMessageTwoButtonsCommand>();
		com.addToStack = true;
		com.message = message;
		com.button1Txt = button1Text;
		com.button2Txt = button2Text;
		com.button1Command = button1Command;
		com.button2Command = button2Command;
		com.sender = sender;
		com.data = extraInfo;
		com.Show();
	}

	public void ShowMessageInputTwoButtons(GameObject sender, string message, string button1Text, string button2Text, string button1Command, string button2Command, string inputText, string extraInfo = "")
	{
		ShowMessageInputTwoButtonsCommand com = gameObject.AddComponent<ShowMessageInputTwoButtonsCommand>();
		com.addToStack = true;
		com.message = message;
		com.button1Txt = button1Text;
		com.button2Txt = button2Text;
		com.button1Command = button1Command;
		com.button2Command = button2Command;
		com.sender = sender;
		com.inputText = inputText;
		com.data = extraInfo;
		com.Show();
	}

	public void ShowOKMessage(GameObject sender, string message, string buttonText, string buttonCommand, string extraInfo)
	{
		ShowOKMessageCommand com = gameObject.AddComponent<ShowOKMessageCommand>();
		com.addToStack = true;
		com.message = message;
		com.buttonTxt = buttonText;
		com.buttonCommand = buttonCommand;
		com.sender = sender;
		com.data = extraInfo;
		com.Show();
	}

	public void ShowLogIn()
	{
		LoadMenuCommand.Load("log_in_menu");
	}

	public void ShowLogIn(Command onSucceed, Command onFailed)
	{
		ProfileManager profile = (ProfileManager)FindObjectOfType(typeof(ProfileManager));

		CommandsRoot commandsRoot = (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
		// The clone is parented under a CommandsRoot, and one is created when the scene has none.
		if (commandsRoot == null)
		{
			GameObject go = new GameObject();
			go.name = "commandsRoot";
			commandsRoot = go.AddComponent<CommandsRoot>();
		}

		// push on stack commands
		GameObject commadnClone = new GameObject();
		commadnClone.name = "commandClone";
		commadnClone.transform.parent = commandsRoot.transform;
		LoadMenuCommand comLoad = commadnClone.AddComponent<LoadMenuCommand>();

		// Clearing first leaves only this call's two callbacks registered.
		profile.OnLogInSucceedCommand.Clear();
		profile.OnLogInFailedCommand.Clear();
		profile.OnLogInSucceedCommand.Add(onSucceed);
		profile.OnLogInFailedCommand.Add(onFailed);

		// Start is called by hand because Unity would only run it later, before the object's first
		// frame update.
		comLoad.Start();
		comLoad.menuScene = "log_in_menu";
		comLoad.Do();
	}

	public static void _ShowMessage(string messageText, float time, Color color = new Color())
	{
		instance.ShowMessage(messageText, time, color);
	}

	/// <summary>
	/// A default Color is all zeros, alpha included, so callers that leave out color get a white
	/// notice instead.
	/// </summary>
	public void ShowMessage(string messageText, float time, Color color = new Color())
	{
		message.language = LanguageCode.EN;
		// The camera three levels above the label is enabled only while a notice shows;
		// HideMessage disables it again.
		message.transform.parent.parent.parent.camera.enabled = true;
		messageTime = time;
		message.color = color == new Color() ? Color.white : color;
		message.enabled = true;
		message.TextKey = messageText;
	}

	public void HideMessage()
	{
		message.transform.parent.parent.parent.camera.enabled = false;
		message.enabled = false;
	}

	void showProfileConflict()
	{
	}


	public static void ShowProfileConflict(GameObject sender, string message, string button1Text, string button2Text, string button1Command, string button2Command, string extraInfo = "")
	{
	}
}
#endregion
