/*
 * Keeps a paged grid of joinable hosts in step with the NetworkLobby's host list. On start it
 * waits a second and moves the lobby to its join-host state. While enabled, DoFill polls every two
 * seconds and rebuilds the grid only when hostsAreChanged reports a difference. Hosts whose
 * comment marks them started are skipped, and after a rebuild the entry with the previously
 * selected name is selected again.
 */
using System;
using System.Collections;
using UnityEngine;

public class NetworkHostsFiller : MonoBehaviour
{

    public GameObject hostIcon;
    public Vector3 scale = Vector3.one;
    public UIGridPaging paging;
    public UIGridSelected grid;
    public UIDraggableCamera viewCamera;
    public Transform rootForBounds;
    public Vector2 cellSize;

	GuiManager gui;
	
    
    /// <summary>
    /// Runs once: after a one-second delay it moves an existing lobby to its join-host state, and
    /// does nothing if no lobby exists yet.
    /// </summary>
    IEnumerator Start()
    {
        NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        if(lobby)
        {
            yield return new WaitForSeconds(1f);
            lobby.NextState("JointHostState");
        }   
    }
	/// <summary>
	/// Each enable restarts polling from an empty grid, and disabling stops it by name.
	/// </summary>
	void OnEnable()
	{
        if(Manager.Instance != null&&!Manager.Instance.Release)
		    Debug.Log("OnEnable NetworkHostsFiller");
        StartCoroutine("DoFill");
	}
	void OnDisable()
	{
        if(Manager.Instance != null&&!Manager.Instance.Release)
		    Debug.Log("OnDisable NetworkHostsFiller");
        StopCoroutine("DoFill");
	}
	/// <summary>
	/// Reports a change when the child count differs from the host count, or when a child's host
	/// has been missing too long. A missing host first only raises MissCount, and finding it resets
	/// the count. Starting from 0, misses one to ten raise the count to 10, and the eleventh
	/// consecutive miss resets it and returns true.
	/// </summary>
	bool hostsAreChanged(NetworkLobby lobby)
	{
		if(lobby.hostList.Count != transform.GetChildCount())
		{
			return true;
		}
		
		foreach (Transform child in transform) 
		{
			HostInformation hic = child.GetComponent<HostInformation>();
			
			bool found = false;
			
			foreach (HostData hData in lobby.hostList) 
			{
				 if(hData == hic.hostData)
				 {
					found = true;
					break;
				 }
			}
			
			if(found == false && hic.MissCount < 10)
			{
				found = true;
				hic.MissCount ++;
			}
			else hic.MissCount = 0;
			
			if(found == false)
			{
				return true;
			}
		}
		
		return false;
	}
	IEnumerator DoFill()
    {
		gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
		grid.Clear ();
        paging.SendMessage("BuildPages");
        NetworkLobby lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        // The lobby may appear after this object is enabled, so it is looked up again each second.
        while (lobby == null)
        {
            yield return new WaitForSeconds(1f);
            lobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        }
		UITable table = GetComponent<UITable>();
		
		while(true)
		{
            if(Manager.Instance != null&&!Manager.Instance.Release)
			    Debug.Log("DoFill NetworkHostsFiller");
			
			int recordsCount = 0;
			if(gui == null)
			{
				gui = FindObjectOfType(typeof(GuiManager)) as GuiManager;
			}
		    gui.ShowMessage("Waiting Servers", 4f, Color.white); 
		    // While no hosts are known, the grid is kept empty and the waiting message is
		    // refreshed every second.
		    while(lobby.hostList == null||lobby.hostList.Count == 0)
	        {   
				grid.Clear ();
	        	paging.SendMessage("BuildPages");
		        gui.ShowMessage("Waiting Servers", 2f, Color.white); 
		        yield return new WaitForSeconds(1);
	        }
            // An unchanged list leaves the current entries and selection alone and checks again in
            // two seconds.
            if(!hostsAreChanged(lobby))
            {
                yield return new WaitForSeconds(2f);
                continue;
            }
            grid.Clear();
		    paging.SendMessage("BuildPages");
		    gui.HideMessage();
			
	        
		    int i = 0;
		    foreach (HostData hData in lobby.hostList)
		    {
				// The comment is read as space-separated words: started flag, level, mode and
				// difficulty. Comments with fewer than four words are listed without this check.
				string[] comment = hData.comment.Split(' ');
				if(comment != null && comment.Length >= 4)
				{
					// A first word that is not true or false is read as not started.
					bool started;
					Boolean.TryParse(comment[0], out started);
					string level = comment[1];
					string mode = comment[2];
					string difficulty = comment[3];
					if(started == true)continue;		
				}
				
				recordsCount ++;
			    Vector3 pos = Vector3.zero;
			    
		    	Vector3 scale = hostIcon.transform.localScale;

                // Each entry is placed one cell further toward negative x, so the third listed
                // host sits at x = -2 * cellSize.x.
                pos.x -= (recordsCount-1) * cellSize.x;
			    
		    	GameObject host = (GameObject)Instantiate(hostIcon, pos, Quaternion.identity);
		    	HostInformation hinfo = host.GetComponent<HostInformation>();
                hinfo.grid = grid;
			    hinfo.hostData = hData;
				hinfo.SendMessage("Fix");
			    // The index counts only listed hosts, so host_0 is the first shown entry and also
			    // the fallback selection below.
			    host.name = "host_"+i;
			    host.transform.parent = transform;
				
				host.transform.localPosition = pos;
		    	host.transform.localScale = scale;
		    	
		    	UIDragCamera dc = host.GetComponent<UIDragCamera>();
		    	if(dc)
		    	{
        		    dc.draggableCamera = viewCamera;
		        	dc.draggableCamera.rootForBounds = rootForBounds;
		    	}
			    i++;
		    }
			
			string oldSelectedName = string.Empty;
			
			if(grid.Selected != null)
			{
				oldSelectedName = grid.Selected.name;
			}
			else
				oldSelectedName = "host_0";
			
			yield return new WaitForEndOfFrame();
			paging.SendMessage("BuildPages");
			
			GameObject oldSelected = null;
			
			if(oldSelectedName != string.Empty)
			{
				GameObject nodeParent =  grid.nodesParent;
				if(nodeParent == null)
				{
					nodeParent = grid.gameObject;
				}
				// Every other node gets OnUnSelectItem. If several nodes share the old name, the
				// last one becomes grid.Selected.
				foreach(Transform t in nodeParent.transform)
				{
					if(t.gameObject.name == oldSelectedName)
					{
						oldSelected = t.gameObject;
						grid.Selected = oldSelected;
					}
					else
					{
						t.gameObject.SendMessage("OnUnSelectItem");
					}
				}
			}
			
			// Receives null when no node carries the old name.
			grid.ForceSelected(oldSelected);
			yield return new WaitForSeconds(2f);
		}
    }
}
