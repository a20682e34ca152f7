/*
 * Shows one named game mode and activates its GameObject, storing the mode name under the pref
 * key. On enable, every mode object is deactivated. The stored name is then matched, with
 * "modePref" as the fallback when no value is stored, and if nothing matches the first mode is
 * selected and saved. As with the player count, a coroutine waits for a network role and a server
 * forwards the function message once. Clicks cycle the modes on a server only. SelectMode picks a
 * mode by name without that check and without forwarding.
 */
using UnityEngine;
using System.Collections;

public class multiplayer_changeModeButton : MonoBehaviour 
{
	[System.Serializable]
	public class Mode
	{
		public string 		name;
		public GameObject 	activate;
	}
	
	public Mode[] modes;
	public UILabel label;
	public string pref;
	public GameObject forward;
	public string function;
	
	/// <summary>
	/// Tracks which mode object to deactivate on the next change. OnEnable sets it only for a mode
	/// that has an activate object.
	/// </summary>
	private Mode lastSelected;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void OnEnable()
	{
		//disable all
		foreach(Mode mode in modes)
		{
			if(mode.activate)
			{
				mode.activate.SetActiveRecursively(false);
			}
		}
		
		if(modes.Length > 0)
		{
			bool found = false;
			
			string selected = PlayerPrefsWrapper.GetString(pref, "modePref");
			
			foreach(Mode mode in modes)
			{
				if(mode.name == selected)
				{
					found = true;
					if(mode.activate)
					{
						mode.activate.SetActiveRecursively(true);
						lastSelected = mode;
					}
					break;
				}
			}
			
			if(found == true)
			{
				// A mode found by name sets only the label here; nothing is written back to the
				// preference.
				label.text = selected;
			}
			else
			{
				label.text = modes[0].name;
				if(modes[0].activate)
				{
					modes[0].activate.SetActiveRecursively(true);
					lastSelected = modes[0];
				}
				PlayerPrefsWrapper.SetString(pref, modes[0].name);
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
		// only server can change modes
		if(!Network.isServer)
		{
			return;
		}
		
		for(int i = 0; i < modes.Length; i++)
		{
			// The current mode is found by matching the label text, then the previous object is
			// switched off before the next one is switched on. For example, with modes A, B and C,
			// a label of "C" moves to A.
			if(modes[i].name == label.text)
			{
				int next = i + 1;
				if(next >= modes.Length)
				{
					next = 0;
				}
				
				if(lastSelected != null && lastSelected.activate != null)
				{
					lastSelected.activate.SetActiveRecursively(false);
				}
				
				label.text = modes[next].name;
				if(modes[next].activate)
				{
					modes[next].activate.SetActiveRecursively(true);
				}
				
				lastSelected = modes[next];
				PlayerPrefsWrapper.SetString(pref, modes[next].name);
				
				break;
			}
		}
		
		if(forward)
		{
			forward.SendMessage(function);
		}
	}
	
	public void SelectMode(string name)
	{
		for(int i = 0; i < modes.Length; i++)
		{
			// An unknown name leaves everything unchanged.
			if(modes[i].name == name)
			{
				if(lastSelected != null && lastSelected.activate != null)
				{
					lastSelected.activate.SetActiveRecursively(false);
				}
				
				label.text = name;
				if(modes[i].activate)
				{
					modes[i].activate.SetActiveRecursively(true);
				}
				
				lastSelected = modes[i];
				PlayerPrefsWrapper.SetString(pref, modes[i].name);
				
				break;
			}
		}
	}
}
