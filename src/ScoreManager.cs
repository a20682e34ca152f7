/*
 * Collects finished levels and, once the player confirms a name, stores each one through
 * Prefs.Manager.PushScore. PushLevel adds to the list; Submit opens the name dialog, filled with
 * the last name used; DoSubmit hides it, saves the name, pushes and clears the list and, if the
 * checkbox is ticked while a Facebook session is valid, posts a screenshot. collapsed records
 * whether the dialog is hidden, so Submit and SubmitCancel act only when the state changes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[AddComponentMenu("ScoringSystem/Manager")]
public class ScoreManager : MonoBehaviour
{
	/// <summary>
	/// One finished level waiting in levels; DoSubmit does not send difficulty.
	/// </summary>
	public class Level
	{
		public readonly string Name;
		public readonly float Score;
		public readonly string difficulty;
		public readonly int laps;
		
		public Level( string name, string diff, float score, int lp )
		{
			Name = name;
			Score = score;
			difficulty = diff;
			laps = lp;
		}
	}


	public GameObject inputNameDlg;
	public UILabel inputName;
	public UICheckbox fbCheckbox;

	public string applicationKey;
	bool collapsed;

	// Use this for initialization
	void Start()
	{
		collapsed = true;

		// An empty applicationKey keeps the key that Prefs.Manager already holds.
		if ( applicationKey != string.Empty )
		{
			Prefs.Manager.ApplicationKey = applicationKey;
		}
		if ( inputNameDlg != null )
		{
			inputNameDlg.SetActiveRecursively( false );
		}
	}

	// Update is called once per frame
	void Update()
	{
	}

	void Destroy()
	{
	}

	byte[] bytes;

	public void Submit()
	{
		if ( collapsed )
		{
			collapsed = false;

			if ( inputNameDlg != null )
			{
				inputNameDlg.SetActiveRecursively( true );
			}
			
			if ( inputName != null )
			{
				inputName.text = PlayerPrefsWrapper.GetString("LastSubmitName");
			}

			if ( fbCheckbox != null )
			{
				fbCheckbox.gameObject.SetActiveRecursively( false );
			}

			// The checkbox ends up visible only while a Facebook session is valid.
			if ( fbCheckbox != null )
			{
				fbCheckbox.gameObject.SetActiveRecursively( FacebookAndroid.isSessionValid() );
			}
		}
	}
	
	public void SubmitCancel()
	{
		if ( !collapsed )
		{
			collapsed = true;
			
			if ( inputNameDlg != null )
			{
				inputNameDlg.SetActiveRecursively( false );
			}
		}
	}
	
	public void DoSubmit()
	{
		collapsed = true;

		if ( inputNameDlg != null )
		{
			inputNameDlg.SetActiveRecursively( false );
		}
		
		string name = string.Empty;
		if ( inputName != null )
		{
			name = inputName.text;
		}
		
		PlayerPrefsWrapper.SetString("LastSubmitName", name);
		
		foreach ( Level lvl in levels )
		{
			Prefs.Manager.PushScore( name, lvl.Name, lvl.Score, lvl.laps );
		}

		// Clearing keeps a later DoSubmit from sending the same levels again.
		levels.Clear();
		
		if ( fbCheckbox != null && FacebookAndroid.isSessionValid () && fbCheckbox.isChecked == true )
		{
			StartCoroutine( CaptureAndPost() );
		}
	}

	IEnumerator CaptureAndPost()
	{
		yield return new WaitForEndOfFrame();

		// ReadPixels here captures the frame rendered once the dialog is hidden; the JPEG is
		// posted to Facebook.
		Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
		JPGEncoder jPGEncoder = new JPGEncoder( screen, 75 );
		jPGEncoder.doEncoding();
		bytes = jPGEncoder.GetBytes();
		Destroy(screen);
		Facebook.instance.postImage(bytes, "Play Example Studio Games", completionHandler);
	}

	void completionHandler(string error, object result)
	{
		if (error != null) {
			if (Manager.Instance != null && Manager.Instance.Release == false) Debug.Log(error);
		} else {
            ResultLogger.logObject(result);
		}
	}

	List<Level> levels = new List<Level>();
	
	public void PushLevel( Level lvl )
	{
		levels.Add( lvl );
	}

	public void NewLevel( string level )
	{
		// Stores the level name in Prefs, then asks FacebookUIManager, if one exists, to refresh
		// the friend scores.
		Prefs.Manager.Level = level;
		FacebookUIManager fbm = ( FacebookUIManager )FindObjectOfType( typeof( FacebookUIManager ) );
		if ( fbm != null )
		{
			fbm.newLevel();
		}
	}
}
