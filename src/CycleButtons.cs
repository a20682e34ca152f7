using UnityEngine;

/// <summary>
/// Shows exactly one button at a time, stepping forward or back without wrapping.
/// </summary>
public class CycleButtons : MonoBehaviour
{
	
	public GameObject[] buttons;
	
	int currentButton;
	
	
	// Use this for initialization
	void Awake () 
	{
		// Initialize variable
		currentButton = 0;
	}
	
	public void Next()
	{

		// Checks if the current button is not the end of the array
		if(currentButton < buttons.Length - 1)
		{
			currentButton+=1;
		}
		else
		{
			currentButton = buttons.Length-1;
		}
		
		//We activate the button's underlying game object and all its children
		buttons[currentButton].SetActiveRecursively(true);
		
		//for activation messages
		buttons[currentButton].SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		
		
		//We go to loop all the buttons
		foreach(GameObject b in buttons)
		{
			//When we found a button that is NOT the current working button, we disable it
			if(buttons[currentButton] != b)
			{
				//b for a button, deactivate it
				b.SetActiveRecursively(false);
			}
		}
		
	}
	
	public void Back()
	{
		
		//it doesn't look to the future, it looks to the past
		if(currentButton > 0)
		{
			currentButton-=1;
		}
		else
		{
			currentButton = 0;
		}
		
		//We activate the button's underlying game object and all its children
		buttons[currentButton].SetActiveRecursively(true);
		
		//for activation messages
		buttons[currentButton].SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
		
		//We go to loop all the buttons
		foreach(GameObject b in buttons)
		{
			//When we found a button that is NOT the current working button, we disable it
			if(buttons[currentButton] != b)
			{
				//b for a button, deactivate it
				b.SetActiveRecursively(false);
			}
		}
		
	}
}
