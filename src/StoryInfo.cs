using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings for one comic panel that StoryManager flies the camera to, together with the panel's
/// speech bubbles.
/// </summary>
public class StoryInfo : MonoBehaviour {

	public string name;
	
	public float waitTime = 2.0f;
	public float reachTime = 1.0f;
	public float waitBetweenBubbles = 2.0f;
	
	public bool autoScroll;	//No action req from player
	public bool changeScene;	//scene changed when flyby ends
	
	public float requireZoom = 1.0f; //Max Zoom in this place
	public float zoomTime = 1.0f;	//zoom time
	
	public AudioClip audioClip; //audiclip to play if needed
	
	public GameObject[] bubbles;	//All bubble IDs
	private List<Vector3> origBubbleScale;
	public int bubbleIndex = 0;	//index for bubbles to display

	void Start () {
		
		// Always true after Start, whatever the Inspector value was.
		autoScroll = true;
		
		if (name == string.Empty)
		{
			name = gameObject.name;
		}
		
		origBubbleScale = new List<Vector3>();
		
		foreach(GameObject go in bubbles)
		{
			origBubbleScale.Add(go.transform.localScale);
		}
	}
	
	/// <summary>
	/// Hidden means scale 1, while ShowAllBubbles uses scale 100.
	/// </summary>
	public void HideAllBubbles()
	{
		foreach(GameObject go in bubbles)
		{
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}
	}
	
	public void ShowAllBubbles()
	{
		foreach(GameObject go in bubbles)
		{
			go.transform.localScale = new Vector3(100f, 100f, 100f);
		}
	}
}
