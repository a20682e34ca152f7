/*
 * Cycles a max-player count through the players list on a label and stores it under the pref key.
 * On enable, the stored value, 4 by default, is shown if it is in the list; otherwise the first
 * entry is shown and saved. A coroutine polls every 0.1 s until the peer is a client or server. On
 * a server it then sends the function message to forward once. Only the server can cycle the
 * value, and each click also forwards the message.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeMaxPlayers : MonoBehaviour
{
	public int[] players;
	private UILabel label;
	public string pref;
	public GameObject forward;
	public string function;

	// Use this for initialization
	void Start ()
	{
		if(label == null)
		{
			// The label is also looked up in OnEnable, because OnEnable runs before Start.
			label = GetComponentInChildren<UILabel>();
		}
	}
	
	void OnEnable()
	{
		if(label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}	
		
		if(players.Length > 0)
		{
			bool found = false;
			
			int selected = PlayerPrefsWrapper.GetInt(pref, 4);
			
			foreach(int count in players)
			{
				if(count == selected)
				{
					found = true;
					break;
				}
			}
			
			if(found == true)
			{
				label.text = selected.ToString();
			}
			else
			{
				label.text = players[0].ToString();
				PlayerPrefsWrapper.SetInt(pref, players[0]);
			}
		}
		
		StartCoroutine(init());
	}
	
	IEnumerator init()
	{
		//wait for network functions check;
		while(!Network.isClient && !Network.isServer)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		//do this once -> my multiplayer key config
		if(forward && Network.isServer)
		{
			forward.SendMessage(function);
		}
	}
	
	void OnClick()
	{
		// only server can change the player count
		if(!Network.isServer)
		{
			return;
		}
		
		for(int i = 0; i < players.Length; i++)
		{
			// The current position is found by matching the label text. With players {2, 4, 8}, a
			// label of "8" advances to 2. If no entry matches, nothing changes, but the message is
			// still forwarded.
			if(players[i].ToString() == label.text)
			{
				int next = i + 1;
				if(next >= players.Length)
				{
					next = 0;
				}
				
				label.text = players[next].ToString();
				PlayerPrefsWrapper.SetInt(pref, players[next]);
				
				break;
			}
		}
		
		if(forward)
		{
			forward.SendMessage(function);
		}
	}
}
