/*
 * Builds the level-selection list and starts the selected level. Awake clears the stored scene and
 * selection keys and removes the Manager's commands after the current scene. Start derives each
 * level's index, number, best score and lock state from PlayerPrefs, picks the furthest reachable
 * level as the start, fills the cash and XP labels for it and calls MakeTable to create one button
 * per level. Start then selects that level, scrolls the view camera to it and refreshes the
 * licence. SetLevel records the choice that LoadScene later opens.
 */
using UnityEngine;


public class DriveAcademySetup : MonoBehaviour 
{
	
	/// <summary>
	/// ActivateTrack matches these by name and DisableAllTracks sends Deactivate to them; they are
	/// separate from the per-level buttons that MakeTable creates.
	/// </summary>
	public GameObject[] trackButtons;
	
	
	public GameLevels levels;
	
	public UILabelDynamic gameTypeLabel;
	public UILabelDynamic oppLabel;
	public UILabelDynamic lapsLabel;
	public UILabelDynamic rewardLabel;
	
	
	
	private int selectedLevel = 0;
	
	/// <summary>
	/// x is the view camera's local y for the first level and y is its local y for the last; Start
	/// interpolates between them by the start index.
	/// </summary>
	public  Vector2 maxMinYPos = new Vector2(-0.864136f, -2.520616f);
	
	void Awake ()
	{
		PlayerPrefsWrapper.DeleteKey ("PreScene");
		PlayerPrefsWrapper.DeleteKey ("PostScene");
		PlayerPrefsWrapper.DeleteKey ("selected_track");
		PlayerPrefsWrapper.DeleteKey ("selected_gameType");
		Manager manager =(Manager) FindObjectOfType (typeof (Manager));
        if (manager) 
		{	
			manager.RemoveAllCommandsAfterScene (Application.loadedLevelName);	
		}
    }
	
	void Start () 
	{
		
		int lastMoney = 0;
        bool canOpenLevel = true;
        int levelNumber = 1;
		
		int startIndex = 0;
		
		int licenseInvalid = PlayerPrefsWrapper.GetInt (RaceResults.LicenseInvalidKey, 0);
		
		foreach(GameLevels.Level level in levels.levels)
		{
			level.levelIndex = levelNumber-1; //index
			if (level.levelNum == null || level.levelNum == string.Empty)
			{
				level.levelNum = levelNumber.ToString ();
			}
			
			level.maxScore = PlayerPrefsWrapper.GetInt (levels.appKey+"_LevelScore_Max_"+level.levelIndex, 0);
			// With a valid licence (key value 0), a level is locked once an earlier level missed
			// its first star. Otherwise only the last level is locked, where levelNumber equals
			// Length.
			level.locked = licenseInvalid == 0? !canOpenLevel : levelNumber>levels.levels.Length-1;
			
			
			// The first level whose best score is below firstStar stays open and becomes
			// startIndex, and every level after it is locked. Example: scores 120, 80 and 0 with
			// firstStar 100 leave levels 0 and 1 open, lock level 2 and give startIndex 1.
			if (canOpenLevel == true)
				{
					canOpenLevel = level.maxScore >= level.firstStar;
					startIndex = level.levelIndex;
				}
			
			
			levelNumber ++;
		}
		
		// Linear position between maxMinYPos.x and maxMinYPos.y. Example: with 5 levels and
		// startIndex 2 the fraction is 0.5, giving y ≈ -1.69238.
		float startPos = maxMinYPos.x + 1 * (startIndex*1.0f/((levels.levels.Length-1)*1.0f))*(maxMinYPos.y-maxMinYPos.x);
		
		GameObject moneyLabelObj = GameObject.Find ("moneyLabel");
		GameObject xpLabelObj = GameObject.Find ("xpLabel");
		Vector2 moneyXp = Vector2.zero;
		// The x component fills the money label and y fills the XP label, each truncated to int.
		moneyXp = driveAcademyInterface.GetLevelBPandCash (levels.appKey,startIndex);
		moneyLabelObj.GetComponent<UILabel>().text = ((int)moneyXp.x).ToString ();
		xpLabelObj.GetComponent<UILabel>().text = ((int)moneyXp.y).ToString ();
		
		MakeTable();
		// Child startIndex is that level's button when this transform has no other children before
		// them, because MakeTable appends one button per level in order.
		transform.GetChild (startIndex).gameObject.SendMessage("Activate",SendMessageOptions.DontRequireReceiver);
		SetLevel(startIndex);
		Transform viewCam = utiles.findChildByName<Transform>(transform.parent,"View Camera");
		
		Vector3 viewCamPos = viewCam.localPosition;
		viewCamPos.y = startPos;
		viewCam.localPosition = viewCamPos;
		RaceResults.RefreshLicence();
	}
	
	private void MakeTable()
	{
		int starCounter = PlayerPrefsWrapper.GetInt("Star");
		
		foreach(GameLevels.Level level in levels.levels)
		{
			GameObject o = (GameObject) Resources.Load("DriveAcademyButton");
			GameObject btnGO = (GameObject)Instantiate(o);
			
			Vector3 scale = btnGO.transform.localScale;
			// Reparenting adjusts localScale to keep the world scale, so the prefab's own scale is
			// reassigned afterwards.
			btnGO.transform.parent = transform;
			btnGO.transform.localScale = scale;
			btnGO.transform.localPosition = Vector3.zero;
			
			
			UIPanel btnUIPanel = btnGO.GetComponent<UIPanel>();
            if (btnUIPanel) 
			{
				Destroy(btnUIPanel);
			}
			
			UIDragCamera uiDragCamera = btnGO.GetComponent<UIDragCamera>();
			
			// Dragging a button moves the sibling View Camera, so the list scrolls.
			UIDraggableCamera uiDragCam =transform.parent.transform.FindChild("View Camera").GetComponent<UIDraggableCamera>();
			
			uiDragCamera.draggableCamera=uiDragCam;	
			
			UIRadioButton button = btnGO.GetComponent<UIRadioButton>();
			btnGO.GetComponent<AcademyButtonRating>().eventId = level.levelIndex;
			
			UILabel label = btnGO.transform.FindChild("label").GetComponent<UILabel>();
			
			UITextureDynamic img = btnGO.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
			UITextureDynamic imgOFF = btnGO.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
			
			// Turning each texture off and on runs its OnDisable and then its OnEnable handler.
			img.enabled = false;
			img.enabled = true;
			
			imgOFF.enabled = false;
			imgOFF.enabled = true;
			
			label.text = (level.levelIndex+1).ToString();
			
			// Locked buttons get Lock. The others get the highest rating whose threshold the best
			// score reaches; for example, thresholds 100, 200 and 300 with a score of 250 give
			// Silver.
			if (level.locked)
			{
				//locked
				btnGO.SendMessage ("Lock",1,SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				//Stars
				if (level.maxScore >= level.thirdStart)
				{
					btnGO.SendMessage ("SetRating",AcademyButtonRating.RatingLevel.Gold,SendMessageOptions.DontRequireReceiver);
				}
				else if (level.maxScore >= level.secondStart)
				{
					btnGO.SendMessage ("SetRating",AcademyButtonRating.RatingLevel.Silver,SendMessageOptions.DontRequireReceiver);
				}
				else if (level.maxScore >= level.firstStar)
				{
					btnGO.SendMessage ("SetRating",AcademyButtonRating.RatingLevel.Classic,SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					btnGO.SendMessage ("SetRating",AcademyButtonRating.RatingLevel.none,SendMessageOptions.DontRequireReceiver);
				}
				
			}
			
		}
			
		UITable table = GetComponent<UITable>();
		// Lays out all the new buttons once every one has been parented.
		table.Reposition();

		
	}
	
	
	
	
	
	
	/// <summary>
	/// Disables the radio button, clears the rating, sets the label key to locked and swaps the
	/// track image for its trackImage_d variant.
	/// </summary>
	private void lockButton(GameObject button)
	{	
		UIRadioButton rButton = button.GetComponent<UIRadioButton>();
		rButton.enabled=false;
		
		button.SendMessage ("SetRating",AcademyButtonRating.RatingLevel.none,SendMessageOptions.DontRequireReceiver);
		
		UILabelDynamic label = button.transform.FindChild("label").GetComponent<UILabelDynamic>();
		label.type = UILabelDynamic.Type.None;
		label.TextKey = "locked";
		
		
		
		UITextureDynamic img = button.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();

		img.gameObject.SetActiveRecursively(false);
		
		UITextureDynamic imgOFF = button.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
		imgOFF.gameObject.SetActiveRecursively(true);
	
		
	}
	
	private void ActivateTrack(string trackName)
	{
		// Logs only when a Manager exists and is not in Release mode.
		if (Manager.Instance != null && !Manager.Instance.Release)
        {
			Debug.Log ("trackname: "+trackName);
		}
		foreach(GameObject button in trackButtons)
		{
			// Names compare case-insensitively, and every matching button receives Activate.
			if (button.name.ToLower() == trackName.ToLower())
			{
				button.SendMessage("Activate",SendMessageOptions.DontRequireReceiver);
				
			}
		}
		
	}
	
	
	
	
	
	
	private void DisableAllTracks()
	{
		foreach(GameObject button in trackButtons)
		{
			button.SendMessage("Deactivate",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	
	public void SetLevel(int id)
	{
		selectedLevel = id;
		if (Manager.Instance != null && !Manager.Instance.Release)
        {
			Debug.Log ("button");
		}

	}

	
	public void LoadScene()
	{
		if (Manager.Instance != null && !Manager.Instance.Release)
        {
			Debug.Log (" Selected Level : "+selectedLevel);
		}
		levelDAManager.hideGameMenu ();
		// If gotoLevel leaves no current level manager, the DrivingAcademy menu loads instead.
		levelDAManager.gotoLevel(selectedLevel);
		
		if (levelDAManager.currentLevelMan==null)
		{
			LoadMenuCommand.Load ("DrivingAcademy");
		}  
		
	}
}
