/*
 * Asks for confirmation before going to the main menu; a yes pushes EventTriggerAppEngine info and
 * has the Manager pop its last command.
 */
using UnityEngine;

public class MainMenuButton : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}

	void OnPress (bool isPressed) 
	{
		if(isPressed)
		{
			GuiManager guiManager = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			// The dialog is given this object and the handler names OnQuitYes and OnQuitNo, so the
			// answers come back here by name.
			guiManager.ShowMessageTwoButtons(gameObject, "Go Main Menu", "Yes", "No", "OnQuitYes", "OnQuitNo", string.Empty);

			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("main menu pressed");
			}
		}
	}

	private void OnQuitYes()
	{
		EventTriggerAppEngine.PushInfo();

		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		manager.DoPopLastCommand();
	}
	
	private void OnQuitNo()
	{
	}
	
	
}
