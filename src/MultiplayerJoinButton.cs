/*
 * Pressing the button shows a loading indicator, waits a second, then asks the master server for a
 * host list. The checking coroutine and the master-server callbacks then race to finish. A
 * received host list stores multiplayer as the selected game mode and loads the hosts menu. Any
 * other event, a failed connection or fifteen silent seconds shows a red message and deactivates
 * the button a second later, and the finishing paths hide the loading entry.
 */
using System.Collections;
using UnityEngine;

public class MultiplayerJoinButton : MonoBehaviour
{
	private Manager m;
	private GuiManager gui;
	/// <summary>
	/// Set on press and cleared by the first master-server event afterwards, so events arriving
	/// while no check is running are ignored.
	/// </summary>
	bool pressed = false;
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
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
	IEnumerator checking()
	{
		m.ShowLoading("Testing MasterServer",true,false,false);
		yield return new WaitForSeconds(1f);
		MasterServer.RequestHostList("testingMasterServer");
		// If no master-server event or connection failure stops this coroutine within fifteen
		// seconds, the check counts as unanswered.
		yield return new WaitForSeconds(15f);
		NoResponse();
	}
	IEnumerator deactivate()
    {   
        yield return new WaitForSeconds(1f);
		gameObject.SendMessage("DeActivate");
	}
	void OnMasterServerEvent(MasterServerEvent msEvent)
	{	
		if(pressed == false)
			return;
		pressed = false;
		// Stopping the coroutine keeps NoResponse from firing after an answer has already arrived.
		StopCoroutine("checking");
        
		if(msEvent == MasterServerEvent.HostListReceived)
		{
			PlayerPrefsWrapper.SetString("selected_gameMode","multiplayer");
			LoadMenuCommand.Load("multiplayer_hosts");
		}
		else
		{
			gui.ShowMessage("OnMasterServerEvent : "+msEvent.ToString(),4f,Color.red);
			StartCoroutine("deactivate");
		}
		m.HideLoading("Testing MasterServer");
	}
	
	void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {   
        StopCoroutine("checking");
        StartCoroutine("deactivate");
		
		if(gui)
			gui.ShowMessage("failed to connect masterserver",4f,Color.red);
		if(Manager.Instance != null&&!Manager.Instance.Release)
			Debug.Log("OnFailedToConnectToMasterServer");
        if(m)
			m.HideLoading("Testing MasterServer");
    }
	void NoResponse()
	{
		StartCoroutine("deactivate");
		gui.ShowMessage("No Response",4f,Color.red);
		if(Manager.Instance != null&&!Manager.Instance.Release)
			Debug.Log("NoResponse");
		if(m)
			m.HideLoading("Testing MasterServer");
	}
	/// <summary>
	/// Hides the loading entry in case the object goes away while a check is still running.
	/// </summary>
	void OnDestroy()
	{
		if(Manager.Instance)
			Manager.Instance.HideLoading("Testing MasterServer");
	}
	
}
