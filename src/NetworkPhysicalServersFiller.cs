/*
 * Finds numbered physical game servers by resolving host names in turn and lists them once
 * resolution has failed more than four times. DoFill, started a second after each enable, issues
 * one asynchronous DNS lookup every tenth of a second. The callback, which runs on a thread-pool
 * thread, adds each resolved server to physicalServers or counts a failure. After a two-second
 * grace period the fill hides the loading indicator and either shows a no-server message or builds
 * icons sorted by number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

public class NetworkPhysicalServersFiller : MonoBehaviour
{
	public GameObject physicalServerIcon;
    public Vector3 scale = Vector3.one;
    public UIGridPaging paging;
    public UIGridSelected grid;
    public UIDraggableCamera viewCamera;
    public Transform rootForBounds;
    public Vector2 cellSize;
	
	GuiManager gui;
	
	private class PhysicalServerCreate
	{
		public int id;
		public string ip;
	}
	/// <summary>
	/// Filled by the DNS callback under a lock and emptied at the start of each fill.
	/// </summary>
	List<PhysicalServerCreate> physicalServers = new List<PhysicalServerCreate>();
	Vector3 pos = Vector3.zero;
	/// <summary>
	/// Failed lookups so far; the fill ends once this exceeds four, that is after the fifth
	/// failure.
	/// </summary>
	int failCount = 0;
	
	IEnumerator Start () 
	{
		grid.Clear ();
        paging.SendMessage("BuildPages");
		yield return null;
	}
	void OnEnable()
	{
        if(Manager.Instance != null&&!Manager.Instance.Release)
		    Debug.Log("OnEnable NetworkPhysicalServersFiller");
		// Delays the fill by a second; the coroutine is started by name so OnDisable can stop it
		// by name.
		Invoke("doFill",1f);
	}
	void OnDisable()
	{
        if(Manager.Instance != null&&!Manager.Instance.Release)
		    Debug.Log("OnDisable NetworkPhysicalServersFiller");
		StopCoroutine("DoFill");
	}
	void doFill()
	{
		StartCoroutine("DoFill");
	}
	public GameObject joinButton;
	IEnumerator DoFill()
	{
		physicalServers.Clear();
		failCount = 0;
		pos = Vector3.zero;
		gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		grid.Clear ();
        paging.SendMessage("BuildPages");
        NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        while (lobby == null)
        {
            yield return new WaitForSeconds(1f);
            lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        }
		UITable table = GetComponent<UITable>();
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		if(m)
			m.ShowLoading("Request Physical Servers",true,false,false);
		
		if(gui == null)
		{
			gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		}
		gui.ShowMessage("Waiting PHYSICAL Servers", 4f, Color.white); 
		grid.Clear ();
		paging.SendMessage("BuildPages");
                
		int p = 0;
		while(true)
		{
			// Lookups start at number 1; the pass with p = 0 only advances the counter.
			if(p == 0)
			{
			}
			else
			{
				string physicalHostName  = "srv"+p+".gameservers.example"; 
				// p is passed as the async state so the callback can tag its result with the
				// server number.
				Dns.BeginGetHostAddresses(physicalHostName, GetHostAddressesCallback,p);
			}
			p++;
			yield return new WaitForSeconds(0.1f);
			if(failCount>4)
			{
				// The extra wait gives lookups still in flight time to add their servers before
				// the list is used.
				yield return new WaitForSeconds(2f);
				if(m)
					m.HideLoading("Request Physical Servers");
				if(physicalServers.Count == 0)
				{	
					gui.ShowMessage("No Physical Server Avaliable", 20f, Color.red);
				}   
				else CreateServers();
				yield break;
			}
		}
	}
	void CreateServers()
	{
		if(physicalServers.Count == 0)
		{
			return;
		}   
		
		physicalServers.Sort((PhysicalServerCreate a, PhysicalServerCreate b) => {
 			return a.id.CompareTo(b.id);
 		});
 		
 		// Starts half the total width to the left and steps one cell right before positioning each
 		// icon. With four servers and a cell width of 100, pos.x starts at -200 and the icons sit
 		// at -100, 0, 100 and 200.
 		pos.x -= cellSize.x*physicalServers.Count*0.5f;
		
		for(int i =0; i<physicalServers.Count;i++)
		{
			PhysicalServerCreate p = physicalServers[i];
			GameObject host = (GameObject)Instantiate(physicalServerIcon, pos, Quaternion.identity);
		    PhysicalServerInformation hinfo = host.GetComponent<PhysicalServerInformation>();
            hinfo.grid = grid;
		    hinfo.Namelabel = "Server "+p.id;
			hinfo.masterServerIP = p.ip;
			// The one resolved address serves as both the master server and the facilitator
			// address.
			hinfo.facilatorIP = p.ip;
			hinfo.joinButton = joinButton;
			hinfo.Init();
			Vector3 scale = physicalServerIcon.transform.localScale;

            pos.x += cellSize.x;
		    
			host.name = "server_"+p.id;
		    host.transform.parent = transform;
			
			host.transform.localPosition = pos;
		    host.transform.localScale = scale;
		    
		    UIDragCamera dc = host.GetComponent<UIDragCamera>();
		    if(dc)
		    {
		        dc.draggableCamera = viewCamera;
		        dc.draggableCamera.rootForBounds = rootForBounds;
		    }
		}
	}
	void GetHostAddressesCallback(IAsyncResult result)
    {
		try {
 			IPAddress[] addresses = Dns.EndGetHostAddresses(result);
 			// Only the first address is kept. An empty result throws here and, like an unresolved
 			// name, counts as a failure.
 			IPAddress ipAddress = addresses[0];
			PhysicalServerCreate p = new PhysicalServerCreate();
			p.id = (int)result.AsyncState;
			p.ip = ipAddress.ToString();
			
			lock(physicalServers)
			{
				physicalServers.Add(p);
			}
		} catch (Exception) {
			failCount = failCount + 1;
		}
	}
	void OnDestroy()
	{
		Manager.Instance.HideLoading("Request Physical Servers");
	}
}
