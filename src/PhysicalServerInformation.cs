/*
 * Server entry in a lobby list. Clicking it pings its master server. If the ping completes, it
 * copies its master server, facilitator and send-rate settings into the NetworkLobby and shows the
 * join button.
 */
using UnityEngine;
using System.Collections;
public class PhysicalServerInformation : MonoBehaviour 
{
	public string masterServerIP = string.Empty;
	public int    masterServerPort = 0;
	
	public string facilatorIP = string.Empty;
	public int    facilatorPort = 0;	

	public int 		sentRate = 30;
	
	public UIGridSelected grid 	= null;
	
	private NetworkLobby lobby;
	
	public GameObject	joinButton;
	
	public string Namelabel = "Server";
	
  void Start()
  {
    lobby = (NetworkLobby) FindObjectOfType(typeof(NetworkLobby));		
  }
  public void Init()
  {
    // Init expects a child named "hostLabel" carrying a UILabelDynamic and uses Namelabel as its
    // text key.
    UILabelDynamic la = transform.FindChild("hostLabel").GetComponent<UILabelDynamic>();
    la.TextKey = Namelabel;
  }
	
	IEnumerator testAndChange()
	{
		if(grid != null)
		{
	        grid.ForceSelected(gameObject);
		}
		
		Manager	m = (Manager) FindObjectOfType(typeof(Manager));
		
		if(m)
		{
			m.ShowLoading("ping master server", false, false, false);
		}
		
		Ping tester=new Ping(masterServerIP);
		float oldTime = Time.realtimeSinceStartup;

		// Polls once per second and gives up once more than 10 seconds of real time have passed,
		// so a failing ping can take about 11 seconds.
		while (!tester.isDone)
		{
			float newTime = Time.realtimeSinceStartup;
			
			if((newTime - oldTime) > 10)
			{
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
		}
		
		if(m)
		{
			m.HideLoading("ping master server");	
		}
			
		float newTime2 = Time.realtimeSinceStartup;			
		
		// On failure the coroutine ends with the join button still hidden.
		if(!tester.isDone)
		{
			GuiManager	gui = (GuiManager) FindObjectOfType(typeof(GuiManager));
			
			if(gui)
			{
				gui.ShowMessage("ping failed", 2.0f , Color.red);
			}
			
			yield break;
		}
		
		if(lobby)
		{
			lobby.MasterServerIP 	= masterServerIP;
			lobby.MasterServerPort 	= masterServerPort;
			lobby.FacilitatorIP 	= facilatorIP;
			lobby.FacilitatorPort 	= facilatorPort;
			lobby.SendRate			= sentRate;
		}
		else 
		{
			GuiManager	gui = (GuiManager) FindObjectOfType(typeof(GuiManager));
			
			if(gui)
			{
				gui.ShowMessage("no lobby", 2.0f , Color.red);
			}
		}		
		
		joinButton.SetActiveRecursively(true);	
	}
	
	void OnClick()
	{
		joinButton.SetActiveRecursively(false);		
		// Stopping by name first means repeated clicks restart the test instead of running several
		// at once.
		this.StopCoroutine("testAndChange");
		this.StartCoroutine("testAndChange");
	}
	
	void OnSelectItem()
	{	
	}

	void OnUnSelectItem()
	{
	}
	
	void OnDestroy()
	{	
		Manager.Instance.HideLoading("ping master server");
	}	
}
