/*
 * Shows a group of objects when the main button is clicked and hides them again after showDuration
 * seconds, turning the button's collider off while they are visible.
 */
using UnityEngine;

public class ShowHideObjects : MonoBehaviour
{
	float lastTime;
	bool mouseWasDown = false;
	
	public float showDuration = 5.0f;
	
	public GameObject mainButtonCollider;
	
	public GameObject[] allObjects;
	
	public bool enableOnStart;
	
	// Use this for initialization
	void Start ()
	{
		foreach( GameObject go in allObjects )
			go.SetActiveRecursively( enableOnStart );
		
		if( enableOnStart )
			OnMouseDown();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( mouseWasDown )
		{
			// Real time keeps the timeout running even when the time scale is zero; with
			// showDuration 5 and a click at 10.0, they hide on the first frame after 15.0.
			float currentTime = Time.realtimeSinceStartup;
			float elapsedTime = currentTime - lastTime;
			
			if( elapsedTime > showDuration )
			{
				foreach( GameObject go in allObjects )
					go.SetActiveRecursively( false );
				
				mouseWasDown = false;
				
				mainButtonCollider.SetActiveRecursively( true );
				
				lastTime = Time.realtimeSinceStartup;
			}
		}
	}
	
	public void OnMouseDown ()
	{
		lastTime = Time.realtimeSinceStartup;
		
		mainButtonCollider.SetActiveRecursively( false );
		
		mouseWasDown = true;
		foreach( GameObject go in allObjects )
			go.SetActiveRecursively( true );
	}
}
