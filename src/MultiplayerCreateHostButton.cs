/*
 * Checks that the master server answers before opening the multiplayer quick race menu. A press
 * shows a loading overlay and starts a timed check that requests a host list. The check ends at
 * the first master server event after the press, at a connection failure, or after a 15 second
 * timeout. Every exit path hides the overlay with the same text it was shown with, because
 * HideLoading matches entries by exact text.
 */
using UnityEngine;
using System.Collections;

public class MultiplayerCreateHostButton : MonoBehaviour
{
	private Manager m;
	private GuiManager gui;
	private bool pressed = false;
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	void OnPress(bool isPressed)
	{
		if(isPressed)
		{
			pressed = true;
			
			m = FindObjectOfType(typeof(Manager)) as Manager;
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			
			StartCoroutine("checking");
		}
	}
	
	/// <summary>
	/// Waits 1 second, requests the list, then falls through to NoResponse after 15 more seconds
	/// unless it is stopped first. It is started by name so that the string form of StopCoroutine
	/// can end it.
	/// </summary>
	private IEnumerator checking()
	{
		m.ShowLoading("Testing MasterServer",true,false,false);
		yield return new WaitForSeconds(1f);
		MasterServer.RequestHostList("testingMasterServer");
		yield return new WaitForSeconds(15f);
		NoResponse();
	}
	
	/// <summary>
	/// Sends DeActivate to this object one second after a failed check.
	/// </summary>
	private IEnumerator deactivate()
	{
		yield return new WaitForSeconds(1f);
		base.gameObject.SendMessage("DeActivate");
	}
	
	private void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		// Events that arrive with no press pending are ignored; clearing the flag means only the
		// first event after a press is handled.
		if(!pressed) return;
		
		pressed = false;
		
		StopCoroutine("checking");
		
		if(msEvent == MasterServerEvent.HostListReceived)
		{
			PlayerPrefsWrapper.SetString("selected_gameMode","multiplayer");
			LoadMenuCommand.Load("multiplayer_quick_race_menu");
		}
		else
		{
			gui.ShowMessage("OnMasterServerEvent : "+msEvent.ToString(),4f,Color.red);
			StartCoroutine("deactivate");
		}
		
		m.HideLoading("Testing MasterServer");
	}
	
	private void OnFailedToConnectToMasterServer(NetworkConnectionError info)
	{
		StopCoroutine("checking");
		StartCoroutine("deactivate");
		if(gui)
			gui.ShowMessage("failed to connect masterserver",4f,Color.red);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("OnFailedToConnectToMasterServer");
		
		if(m)
			m.HideLoading("Testing MasterServer");
	}
	
	private void NoResponse()
	{
		StartCoroutine("deactivate");
		gui.ShowMessage("No Response",4f,Color.red);
		
		if(Manager.Instance != null && !Manager.Instance.Release)
			Debug.Log("NoResponse");
		
		m.HideLoading("Testing MasterServer");
	}
	
	/// <summary>
	/// Removes the overlay entry if the button is destroyed while the check is still running.
	/// </summary>
	void OnDestroy()
	{
		if(Manager.Instance)
		{
			Manager.Instance.HideLoading("Testing MasterServer");
		}
	}
}
