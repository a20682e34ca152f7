/*
 * Shows one of allImages at a time and advances on each NextImage call. Start moves imageIndex
 * from its initial -1 to 0, so the first image appears.
 */
using UnityEngine;

public class CycleImages : MonoBehaviour 
{
	public int	        imageIndex = -1;
	public GameObject[]	allImages;
	public bool			loopImages = false;
	public UIImageButton 	cycleButton;
	public string		levelToLoad;
	
	
	public PlayMakerFSM	targetFSM;
	public string		eventName;
	
	private void Start()
	{
		NextImage();
	}
	
	public void NextImage()
	{
		if(imageIndex < allImages.Length-1)
		{
            imageIndex++;
        }
        else
        {
			// Past the last image without looping, the button is hidden, the FSM's levelToLoad
			// string is set and eventName is sent. With looping, or with no targetFSM, the index
			// wraps to 0 instead.
			if(loopImages == false && targetFSM != null)
			{
				cycleButton.gameObject.SetActiveRecursively(false);
				HutongGames.PlayMaker.FsmString v = targetFSM.FsmVariables.GetFsmString("levelToLoad");
				v.Value = levelToLoad;
				targetFSM.SendEvent(eventName);
				return;
			}
			else
				imageIndex = 0;
        }
		
		
		enableImages(false);
		allImages[imageIndex].SetActiveRecursively(true);
		if(loopImages == false && imageIndex == allImages.Length-1)
		{
			UILabel l =	cycleButton.transform.GetComponentInChildren<UILabel>();
			if(l)
				l.text = "continue";
		}
	}
	
	private void enableImages(bool flag)
	{
		foreach(GameObject g in allImages)
		{
			g.SetActiveRecursively(flag);
		}
	}
}
