/*
 * Runs the pause menu by hiding in-game GUI elements and later restoring their earlier active
 * states. Pausing saves every leaf object under restoreObjects with its active flag, deactivates
 * them, and tells the object named MAIN to disable its buttons. Unpausing restores the saved
 * flags, closes the settings and leaderboard menus and asks MAIN to refresh control settings.
 * ShowGUI and HideGUI run the same restore and save halves without touching the pause flag, and
 * Escape simulates a pause or resume click.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour
{
	public GameObject pauseMenuObject;
	public GameObject settingMenuObject;
	public GameObject leaderboardMenuObject;
	
	public GameObject pauseButton;
	public GameObject cameraButton;
	public GameObject fbButton;
	
	public GameObject resumeButton;
	
	public GameObject[] restoreObjects;
	
	/// <summary>
	/// Maps each leaf object to the active flag it had at the last save; rebuilt on each save and
	/// empty until the first one.
	/// </summary>
	System.Collections.Generic.Dictionary<GameObject, bool> restoreObjectList;
	
	public bool pauseGame;

	void Awake ()
	{
		if( Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if( fbButton != null )
				fbButton.SetActiveRecursively( true );
		}
		else
		{
			if( fbButton != null )
				fbButton.SetActiveRecursively( false );
		}
		restoreObjectList = new System.Collections.Generic.Dictionary<GameObject,bool>();
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}

	void ShowHidePauseMenu ()
	{
		pauseGame = !pauseGame;
		
		if( pauseGame )
		{
			saveInGameGUI();
			GameObject.Find( "MAIN" ).SendMessage( "EnableAllButtons", false, SendMessageOptions.DontRequireReceiver );
		}
		else
		{
			restoreInGameGUI();
			
			if( settingMenuObject )
				settingMenuObject.SetActiveRecursively( false );
			if( leaderboardMenuObject )
				leaderboardMenuObject.SetActiveRecursively( false );
			
			GameObject.Find( "MAIN" ).SendMessage( "UpdateControlSettings", SendMessageOptions.DontRequireReceiver );
		}
		
		if( pauseButton ) pauseButton.active = !pauseGame;
		if( cameraButton ) cameraButton.active = !pauseGame;
		if( fbButton ) fbButton.active = !pauseGame;
	}
	
	public void ShowHideSettingMenu ()
	{
		
	}
	
	void saveInGameGUI ()
	{
		restoreObjectList = new System.Collections.Generic.Dictionary<GameObject,bool>();
		foreach( GameObject obj in restoreObjects )
			Traverse( obj );
		
		foreach( System.Collections.Generic.KeyValuePair<GameObject, bool> pair in restoreObjectList )
			pair.Key.active = false;
	}
	
	void restoreInGameGUI ()
	{
		// Restores the flags from the most recent save; before any save the dictionary is empty
		// and nothing changes.
		foreach( System.Collections.Generic.KeyValuePair<GameObject, bool> pair in restoreObjectList )
			pair.Key.active = pair.Value;
	}
	
	void Traverse( GameObject obj )
	{
		// Only childless objects are recorded, and each must be reachable once, because
		// Dictionary.Add throws on a duplicate key.
		if( obj.transform.childCount > 0 )
		{
			foreach( Transform child in obj.transform )
			{
				Traverse( child.gameObject );
			}
		}
		else
			restoreObjectList.Add( obj, obj.active );
	}
	
	public void OnFacebookButton ()
	{
		GameObject g = GameObject.Find( "FacebookUIManager" );
		if( g != null )
			g.SendMessage( "PostScore", SendMessageOptions.DontRequireReceiver );
	}
	
	public void ShowGUI ()
	{
		restoreInGameGUI();
		if( settingMenuObject )
			settingMenuObject.SetActiveRecursively( false );
		if( leaderboardMenuObject )
			leaderboardMenuObject.SetActiveRecursively( false );
		
		GameObject.Find( "MAIN" ).SendMessage( "UpdateControlSettings", SendMessageOptions.DontRequireReceiver );
	}
	
	public void HideGUI ()
	{
		saveInGameGUI();
	}
	
	void Update ()
	{
		if( Input.GetKeyDown( KeyCode.Escape ) )
		{
			// Clicks the pause button when not paused; otherwise, or when there is no pause
			// button, clicks the resume button.
			if( !pauseGame && pauseButton != null )
				pauseButton.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
			else
				resumeButton.SendMessage( "OnClick", SendMessageOptions.DontRequireReceiver );
		}
	}
}
