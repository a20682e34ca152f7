/*
 * Lap-count selector: the label cycles through the lapes values and the choice is saved as an int
 * under pref. Once networked, the server sends the function message to forward after enabling and
 * after each click.
 */
using UnityEngine;
using System.Collections;
public class multiplayer_changeLap : MonoBehaviour 
{

	public int[] 	lapes;
	private UILabel 	label ;	
	public string 	pref;
		
	public GameObject forward;
	
	public string function;

	void Start () 
	{
		
		if(label == null)
		{
			label = GetComponentInChildren(typeof(UILabel)) as UILabel;
		}
		

	}
	
	void OnEnable()
    {
		if(label == null)
		{
			label = GetComponentInChildren(typeof(UILabel)) as UILabel;
		}
		
		if( lapes.Length > 0)
		{					
			bool found = false;
			
				// If the value read is not among lapes, the first entry is shown and saved
				// instead.
				int playerPrefsInt = PlayerPrefsWrapper.GetInt(pref, 1);
			
			foreach(int i in lapes)
			{
				if(i == playerPrefsInt)
				{
					found = true;
					break;
				}
			}
			
			if(found)
			{
				label.text = ""+playerPrefsInt;
			}
			else
			{
				label.text = ""+lapes[0];

                PlayerPrefsWrapper.SetInt(pref, lapes[0]);
			}
		}

		this.StartCoroutine(init());
	}

	IEnumerator init()
	{
		while(!Network.isClient && !Network.isServer)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		if(forward)
		if(Network.isServer)
		{
			forward.SendMessage(function);
		}
	}
	
	void OnClick()
	{
		if(!Network.isServer)
		{
			return;
		}

		for(int i = 0; i < lapes.Length; i++)
		{
			int l = lapes[i];
			
			// Matches by the label's text, so the label must hold exactly a value's ToString form;
			// with no match only the forward message is sent.
			if(l.ToString() == label.text)
			{
				int j = i+1;
				
				if(j >= lapes.Length)
				{
					j = 0;
				}
				
				label.text = lapes[j].ToString();

                PlayerPrefsWrapper.SetInt(pref, lapes[j]);
				break;
			}
		}
		
		if(forward)
		{
			forward.SendMessage(function);
		}
	}

}
