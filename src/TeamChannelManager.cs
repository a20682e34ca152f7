/*
 * Shows and hides channel objects, which are children of table matched by GameObject name.
 * ShowChannel activates the matching child and its direct children, sets Attention on its
 * TeamChannel and plays the scaffold tween forward. HideChannel deactivates them, children first.
 * Both ask the table's UITable to reposition, even when no child matched.
 */
using System;
using UnityEngine;

[AddComponentMenu("Team Channel/Manager")]
public class TeamChannelManager : MonoBehaviour 
{
	public GameObject table ;
	public GameObject scaffold ;
	public new Camera camera ;
	public static readonly string[] Channels = new string[]{"Channel2", "Channel3", "Channel4"};
	
	TeamChannelDragCamera drag ;
	public TeamChannelDragCamera Drag {
		get {
			return drag;
		}
		set {
			drag = value;
		}
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
	}
	
	void RundomAction ()
	{
		// With int arguments, Random.Range excludes the upper bound, so Range(0,2) returns 0 or 1
		// and this is an even choice between showing and hiding a random entry of Channels.
		if(UnityEngine.Random.Range(0,2) > 0)
		{
			ShowChannel(Channels[UnityEngine.Random.Range(0, Channels.Length)], (UnityEngine.Random.Range(0 ,2) > 0));
		}
		else
		{
			HideChannel(Channels[UnityEngine.Random.Range(0, Channels.Length)]);
		}
	}
	
	public void ShowChannel ( string channel , bool loop)
	{ 
		if(table == null) return ;
		for(int i = 0; i < table.transform.childCount; i++)		
		{
			Transform compTransform = table.transform.GetChild(i) ;
			if(compTransform.gameObject.name == channel)
			{
				compTransform.gameObject.active = true ;
				// Only direct children are switched here, not deeper descendants.
				for(int j = 0 ; j < compTransform.childCount ; j ++)
				{
					compTransform.GetChild(j).active = true ;
				}
				TeamChannel tc = compTransform.gameObject.GetComponent<TeamChannel>() ;
				if(tc != null) tc.Attention = true;
				// Only the first child with a matching name is changed.
				break;
			}
		}
		UITable t =   table.GetComponent<UITable>() ;
		if(t != null) t.repositionNow = true ;
		
		if(scaffold != null) {
			scaffold.GetComponent<UIButtonTween>().Play(true);
 		}
	}
	
	public void HideChannel ( string channel )
	{ 
		if(table == null) return ;
		for(int i = 0; i < table.transform.childCount; i++)		
		{
			Transform compTransform = table.transform.GetChild(i) ;
			if(compTransform.gameObject.name == channel)
			{
				for(int j = 0 ; j < compTransform.childCount ; j ++)
				{
					compTransform.GetChild(j).active = false ;
				}
				compTransform.gameObject.active = false ;
				break;
			}
		}
		UITable t =   table.GetComponent<UITable>() ;
		if(t != null) t.repositionNow = true ;
	}
	
	
	
}
