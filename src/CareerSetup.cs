/*
 * Builds the career event menu and stores the chosen event's settings for the race scenes. Start
 * collects the track buttons under trackParent, loads the GameInfo list from the "eventsList"
 * resource and overlays saved progress from EconomyManager and PlayerPrefsWrapper. It then creates
 * one CareerButton per event, each locked or showing its rating, and selects and scrolls to the
 * first incomplete event. After that it grants achievements and bonus XP and reports the
 * completion percentage. SetLevel writes an event's settings to PlayerPrefsWrapper and fills the
 * detail labels; it is called for the auto-selected event and from each button's Activate.
 * LoadScene reads those keys back to open a pre-race scene or the track.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class CareerSetup : MonoBehaviour 
{
	
	public Transform trackParent;
	public List<GameObject> trackButtons;
	
	public GameInfo[] gameList;
	
	public UILabelDynamic gameTypeLabel;
	public UILabelDynamic oppLabel;
	public UILabelDynamic lapsLabel;
	
	public UILabelDynamic xpLabel;
	public UILabelDynamic moneyLabel;
	public UILabelDynamic starLabel;

	public string dialogScene = string.Empty;

	/// <summary>
	/// Deletes the scene, dialog and selection keys left from an earlier visit, so LoadScene only
	/// sees values written during this one. It also asks Manager to drop commands queued after this
	/// scene.
	/// </summary>
	private void Awake()
	{
        FlurryAndroid.logEvent("Career");

		PlayerPrefsWrapper.DeleteKey("PreScene");
		PlayerPrefsWrapper.DeleteKey("PostScene");
		PlayerPrefsWrapper.DeleteKey("LostScene");
		PlayerPrefsWrapper.DeleteKey("DialogID");
		
		PlayerPrefsWrapper.DeleteKey("selected_track");
		
		PlayerPrefsWrapper.DeleteKey("selected_gameType");
		
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		if(manager){ manager.RemoveAllCommandsAfterScene(Application.loadedLevelName);}
	}
	
	private void updateEventDataFromPrefs(){
		
		// Economy results are copied only when the returned record's key is not "nil". A stored
		// status of 1 marks the event completed; any other value leaves isCompleted as loaded from
		// the asset. Rating defaults to 0 when nothing is saved.
		for(int i=0; i< gameList.Length ; i++){
			GameInfo info = gameList[i];
			EconomyDataBase.EconomyData data = EconomyManager.Instance.GetDataForKey(info.gameID);
			if(data.key != "nil"){
				info.earnedStar = data.star;
				info.money = data.money;
				info.earnedXP = data.xp;
			}
			
			
			int careerGameStatus = PlayerPrefsWrapper.GetInt(info.gameID + "_Status", 0);
			if(careerGameStatus == 1){
				info.isCompleted = true;
			}

			info.rating = PlayerPrefsWrapper.GetInt(info.gameID + "_Rating", 0);
		}
		
		
		
		
	}
	
	
	/// <summary>
	/// Each check that passes asks AchievementsManager to complete an achievement. A positive
	/// return value is added to the saved "TotalXP".
	/// </summary>
	private void checkAchievement(){
		
		
		bool match = false;
		// Needs at least one event, since gameList[0] is read. This first check covers only events
		// on the same track as the first event, and it passes only if every one of them is
		// completed.
		int currentTrack = gameList[0].trackIndex;
		
		for(int i=0; i< gameList.Length ; i++){
		
			
			
			if(gameList[i].trackIndex == currentTrack){
				
				
				if(gameList[i].isCompleted){
					match = true;
				}
				else{
					match = false;
					break;
				}
				
				
			}
			
			
		}
		
		if(match){
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A2");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
	
		
		// A3 requires every event to be completed; the scan stops at the first incomplete one.
		match = false;
		for(int i=0; i< gameList.Length ; i++){
		
			if(gameList[i].isCompleted){
				match = true;
				
			}
			else{
				
				match = false;
				break;
			}
			
			
			
		}
		
		
		if(match){
			
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A3");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
		
		// Collects the distinct track indices in order of first appearance.
		List<int> tracks = new List<int>();
		for(int i=0; i< gameList.Length ; i++){
			if(!tracks.Contains(gameList[i].trackIndex)){
				tracks.Add(gameList[i].trackIndex);
			}
		}
		
		
		
		match = false;
		for(int i=0; i< tracks.Count ; i++){
		
			
			
			for(int j=0; j< gameList.Length ; j++){
		
				if(gameList[j].trackIndex == tracks[i]){
					if(gameList[j].isCompleted){
						match = true;
						
					}
					else{
						
						match = false;
						break;
					}
					
					
				}
			
			}
			
			
		}
		
		
		if(match){
			
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A4");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
		
		
		
		
		// A10 and A11 are both attempted only when every event has a rating of exactly 3.
		match = false;
		for(int i=0; i< gameList.Length ; i++){
		
			if(gameList[i].rating == 3){
				match = true;
				
			}
			else{
				
				match = false;
				break;
			}
			
			
			
		}
		
		
		if(match){
			
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A10");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
			
			bonusXP = AchievementsManager.Instance.AchievementCompleted("A11");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
		// A21 is attempted if at least one championship event is completed.
		match = false;
		for(int i=0; i< gameList.Length ; i++){
		
			if(gameList[i].isChampionship && gameList[i].isCompleted){
				match = true;
				break;
			}
		}
		
		if(match){
			
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A21");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
			
		}
		
		
		// Same condition as A21, used here for A22.
		match = false;
		for(int i=0; i< gameList.Length ; i++){
		
			if(gameList[i].isChampionship && gameList[i].isCompleted){
				match = true;
				break;
			}
		}
		
		if(match){
			
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A22");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
			
		}
		
		// Saved money is compared with two thresholds; with 2500, both A50 and A51 are attempted.
		int money = PlayerPrefsWrapper.GetInt("Money",0);
		if(money >= 500){
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A50");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
		if(money >= 2000){
			int bonusXP = AchievementsManager.Instance.AchievementCompleted("A51");
			
			if(bonusXP > 0){
			
				int totalXP = PlayerPrefsWrapper.GetInt("TotalXP",0);
				int newTotalXP = bonusXP + totalXP;
				PlayerPrefsWrapper.SetInt("TotalXP",newTotalXP);
				
			}
		}
		
		// Runs after every award above, so the count it reports includes any achievements
		// completed in this call.
		StatisticsManager.Instance.UpdateStatistic("S4",AchievementsManager.Instance.AchievementCompletedCount());
		
	}
	
	
	/// <summary>
	/// Reports completed events as a whole percentage. For example, 3 of 12 gives 0.25, which
	/// becomes 25, and 1 of 3 gives 33.33, which the int cast truncates to 33.
	/// </summary>
	private void checkStatistics(){
		
		int completedCount = 0;
			for(int i=0; i< gameList.Length ; i++){
			GameInfo info = gameList[i];
			if(info.isCompleted){
				completedCount ++;
			}
		}
		
		int total = gameList.Length;
		
		float comppletedPercentage =  (float)completedCount/(float) total;
		
		float percent = comppletedPercentage * 100.0f;
		
		StatisticsManager.Instance.UpdateStatistic("S10",(int)percent);
		
	}
	
	
	/// <summary>
	/// Order matters: progress must be loaded before MakeTable decides locks, and MakeTable sets
	/// each GameInfo.button that scrollToNextEvent uses.
	/// </summary>
	void Start () 
	{
		trackButtons = new List<GameObject>();
		
		foreach (Transform child in trackParent)
		{
			trackButtons.Add(child.gameObject);
		}
		
	
		// The event list comes from a GameInfoData asset named "eventsList" in Resources; the
		// saved progress is then written onto these GameInfo entries.
		GameInfoData asset = (GameInfoData)Resources.Load("eventsList", typeof(GameInfoData));
		gameList = asset.gameList;
		
		updateEventDataFromPrefs();
		
		MakeTable();

		scrollToNextEvent();
		
		checkAchievement();
		
		checkStatistics();

        // The career level logged here is the saved "Star" value, the same value MakeTable uses to
        // unlock events.
        FlurryAndroid.logEvent("Career Level " + PlayerPrefsWrapper.GetInt("Star", 0).ToString());
        AppEngineUtility.logEvent("Career Level = " + PlayerPrefsWrapper.GetInt("Star", 0).ToString());
	}
	
	/// <summary>
	/// Picks the first event that is not completed. Sending "Activate" reaches
	/// CareerButtonRating.Activate, which also calls SetLevel with the same id. When every event is
	/// completed, nothing is selected or scrolled.
	/// </summary>
	private void scrollToNextEvent(){
		
		for(int i=0; i< gameList.Length ; i++){
			GameInfo info = gameList[i];
			
			if(!info.isCompleted){
				
				
				gameList[i].button.gameObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
				SetLevel(i);
				StartCoroutine(DoScrollToEvent(info.button));
				
				break;
			
			}
		}
		
		
	}
	
	/// <summary>
	/// Creates and configures one button per event, then lets UITable lay them out. The saved
	/// "Star" count serves as the player's XP here.
	/// </summary>
	private void MakeTable(){
		
		int playerXP = PlayerPrefsWrapper.GetInt("Star");
		
		
		// The drag camera is the "View Camera" child of this object's parent; every button is
		// wired to it so dragging a button scrolls the list.
		UIDraggableCamera drag = base.transform.parent.transform.FindChild("View Camera").GetComponent<UIDraggableCamera>();
		drag.dragEffect = UIDragObject.DragEffect.MomentumAndSpring;
		
		
		for(int i=0; i< gameList.Length ; i++){
			GameInfo info = gameList[i];
			GameObject prefab = (GameObject)Resources.Load("CareerButton");
			GameObject button = (GameObject)GameObject.Instantiate(prefab);
			
			// The prefab's local scale is read before reparenting and written back afterwards, so
			// the button keeps its prefab size. Position is zeroed because UITable.Reposition
			// places it later.
			Vector3 currScale = button.transform.localScale;
			button.transform.parent = this.transform;
			button.transform.localScale = currScale;
			button.transform.localPosition = Vector3.zero;
			
			info.button = button;
			
			UIPanel clickbuttonPanel = button.GetComponent<UIPanel>();
			if(clickbuttonPanel){
				Destroy(clickbuttonPanel);
			}
			
			UIDragCamera trackdragButton = button.GetComponent<UIDragCamera>();
			trackdragButton.draggableCamera = drag;
			
			UIRadioButton trackButton = button.GetComponent<UIRadioButton>();
			
			// eventId is the index in gameList, which SetLevel uses to find this event again.
			CareerButtonRating rating = button.GetComponent<CareerButtonRating>();
			rating.eventId = i;
			
			UILabelDynamic difficultyLabel = button.transform.FindChild("label").GetComponent<UILabelDynamic>();
			
			UITextureDynamic trackImage = button.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
			UITextureDynamic trackImage2 = button.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
			
			
			string trackicon = string.Empty;
			string trackicond = string.Empty;
			
			// Matching ignores case; a game type other than these three leaves both file names
			// empty.
			if(info.gameType.ToLower() == "lap"){
				trackicon = "LapModeIcon";
				trackicond = "LapModeIcon_d";
			}
			else if(info.gameType.ToLower() == "checkpoint"){
				trackicon = "ChexkpointIconYellow";
				trackicond = "ChexkpointIcon";
			}
			else if(info.gameType.ToLower() == "elimination"){
				trackicon = "ELiminationIcon";
				trackicond = "ELiminationIcon_d";
			}
			
			trackImage.enabled = false;
			trackImage.File = trackicon;
			trackImage.enabled = true;
			
			trackImage2.enabled = false;
			trackImage2.File = trackicond;
			trackImage2.enabled = true;
			
			difficultyLabel.TextKey = info.difficulty;


			int prevTrackIndex = 0;
			if(i > 0)
			{
				prevTrackIndex = i-1;
			}
			
			GameInfo prevTrack =  gameList[prevTrackIndex];
			
			
			
			// The first event is always open. Any later event opens only if playerXP >= xp - 1 and
			// the previous event is completed. For example, an event with xp 5 opens at 4 Stars,
			// but stays locked at 3, or whenever the previous event is not completed.
			if(i == 0){
				button.SendMessage("SetRequiredStart", 1, SendMessageOptions.DontRequireReceiver);
				button.SendMessage("SetRating", info.rating, SendMessageOptions.DontRequireReceiver);
			}
			else if((playerXP >= info.xp - 1) && prevTrack.isCompleted){
				button.SendMessage("SetRequiredStart", info.xp, SendMessageOptions.DontRequireReceiver);
				button.SendMessage("SetRating", info.rating, SendMessageOptions.DontRequireReceiver);
			}
			else{
				button.SendMessage("Lock", info.xp, SendMessageOptions.DontRequireReceiver);
			}
			// Applied after locking or rating, so a championship event shows the champion layout
			// in either case, and its difficulty label is disabled.
			if(info.isChampionship){
				button.SendMessage("enableChampionButton", SendMessageOptions.DontRequireReceiver);
				if(difficultyLabel != null){
					difficultyLabel.enabled = false;
				}
				
				
			}
			
		}
		
		
		
		UITable table = this.GetComponent<UITable>();
		table.Reposition();
	}
	
	/// <summary>
	/// Locks a button by disabling its radio input, clearing its stars, showing the "locked" text
	/// key with type None and swapping to the dark track image.
	/// </summary>
	private void lockButton(GameObject button){
				
				
				UIRadioButton trackButton = button.GetComponent<UIRadioButton>();
				trackButton.enabled = false;
				
				button.SendMessage("SetRating", 0, SendMessageOptions.DontRequireReceiver);
				
			
			UILabelDynamic difficultyLabel = button.transform.FindChild("label").GetComponent<UILabelDynamic>();
			difficultyLabel.type = UILabelDynamic.Type.None;
			difficultyLabel.TextKey = "locked";
			
			
			UITextureDynamic trackImage = button.transform.FindChild("trackImage").GetComponent<UITextureDynamic>();
			trackImage.gameObject.SetActiveRecursively(false);
			
			UITextureDynamic trackImage2 = button.transform.FindChild("trackImage_d").GetComponent<UITextureDynamic>();
			trackImage2.gameObject.SetActiveRecursively(true);

			
			
		
	}
	
	
	private void ActivateTrack(int trackIndex){
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("trackIndex: " + trackIndex);
		}
		
		
		// Every track button whose LevelInformation.trackIndex matches is activated, not just the
		// first one.
		foreach(GameObject track in trackButtons){
			
			LevelInformation trackInfo = track.GetComponent<LevelInformation>(); 
			
			
			if(trackInfo.trackIndex == trackIndex){
				
				track.gameObject.SendMessage("Activate", SendMessageOptions.DontRequireReceiver);
				
			}
			
			
			
		}
		
	
		
		
		
	}
	
	private void DisableAllTracks(){
		
		// SetLevel calls this before ActivateTrack, so only the tracks matching the chosen event
		// stay active.
		foreach(GameObject track in trackButtons){
			
			track.gameObject.SendMessage("DeActivate", SendMessageOptions.DontRequireReceiver);
			
		}
	}

	/// <summary>
	/// id is an index into gameList, as set in eventId. The keys written here are read back by
	/// LoadScene and the race scenes; the AI player count comes from the size of oppList.
	/// </summary>
	public void SetLevel(int id)
	{
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("button");
		}
		
		GameInfo info = gameList[id];
		
		
		DisableAllTracks();
		
		ActivateTrack(info.trackIndex);
		
		
		
		PlayerPrefsWrapper.SetString("selected_gameType", info.gameType);
		PlayerPrefsWrapper.SetString("difficulty", info.difficulty);
		PlayerPrefsWrapper.SetInt("LapNumber", info.laps);
		PlayerPrefsWrapper.SetInt("gameAIPlayers", info.oppList.Count);
		
		
		PlayerPrefsWrapper.SetString("PreScene", info.preScene);
		PlayerPrefsWrapper.SetString("PostScene", info.postScene);
		PlayerPrefsWrapper.SetString("LostScene", info.lostScene);
		
		PlayerPrefsWrapper.SetInt("RequiredPosition", info.requiredPosition) ;
		
		
		PlayerPrefsWrapper.SetString("EventID", info.gameID);
		
		gameTypeLabel.TextKey = info.gameType.ToString();
		oppLabel.TextKey = info.oppList.Count.ToString();
		lapsLabel.TextKey = info.laps.ToString();
		
		
		xpLabel.TextKey = info.earnedXP.ToString();
		moneyLabel.TextKey = info.money.ToString();
		starLabel.TextKey = info.earnedStar.ToString();

	}

	/// <summary>
	/// When no track is stored, event 0 is selected first so that the scene keys are filled. A
	/// non-empty PreScene opens that menu scene; otherwise the stored track is loaded as a level.
	/// </summary>
	public void LoadScene()
	{
		string selected_track = PlayerPrefsWrapper.GetString("selected_track",string.Empty);
		if(selected_track == string.Empty){
			SetLevel(0);
		}
		string preScene = PlayerPrefsWrapper.GetString("PreScene");
		string postScene = PlayerPrefsWrapper.GetString("PostScene");
		selected_track = PlayerPrefsWrapper.GetString("selected_track",string.Empty);


		if(preScene.Length > 0){

			LoadMenuCommand command = base.gameObject.GetComponent<LoadMenuCommand>();
			if(command == null){
					command = base.gameObject.AddComponent<LoadMenuCommand>();
			}

			command.Start();
			
			command.menuScene = preScene;
			
			// If a dialog scene is set and the pre-scene name contains "dialog", the pre-scene
			// name is saved under DialogID and dialogScene is loaded instead.
			if(dialogScene.Length > 0 && preScene.ToLower().Contains("dialog")){
				PlayerPrefsWrapper.SetString("DialogID",preScene);
				command.menuScene = dialogScene;
			}
			
			command.Do();

		}
		else{

			LoadLevelCommand command = base.gameObject.GetComponent<LoadLevelCommand>();
			if(command == null){
				command = base.gameObject.AddComponent<LoadLevelCommand>();
			}
			command.undoOnEscape = false;
			command.Start();
			
			// Only the second assignment remains, so the level loaded is selected_track.
			command.menuScene = preScene;
			command.menuScene = selected_track;
			command.Do();

		}

	}
	
	
	/// <summary>
	/// After half a second, the view camera springs to a fixed x and to the button's height in the
	/// list. The target y is the sum of the local y of the button's parent, the button and TopLeft,
	/// plus 0.05. For example, -1.0 + -0.4 + 0.2 gives a target of -1.15. A SpringPosition is added
	/// to the camera if it has none. The log lines run only when a Manager exists and is not in
	/// Release mode.
	/// </summary>
	IEnumerator DoScrollToEvent(GameObject button){
		
		yield return new WaitForSeconds(0.5f);
		
		Transform viewCameraTransform = base.transform.parent.transform.FindChild("View Camera");
		
		Camera viewCam = viewCameraTransform.gameObject.camera;
		
		SpringPosition sp = viewCameraTransform.GetComponent<SpringPosition>();
		if(sp == null)
		{
			sp = viewCameraTransform.gameObject.AddComponent<SpringPosition>();
		}
		
		
		Transform topLeftTransform = base.transform.parent.transform.FindChild("TopLeft");
		
		Vector3 tempVector = new Vector3(0f, 0f, 0f);
		
		tempVector.x = 3.127975f;
		
		float yValue = button.transform.parent.localPosition.y + button.transform.localPosition.y + topLeftTransform.localPosition.y;
		
		

		tempVector.y = yValue + 0.05f;
		
		sp.target = tempVector;
		
		sp.enabled = true;
		
		
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("topleft local position: " + topLeftTransform.localPosition);
		}
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("topleft position: " + topLeftTransform.position);
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("button parent local position: " + button.transform.parent.localPosition);
		}
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("button parent position: " + button.transform.parent.position);
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("button local position: " + button.transform.localPosition);
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("button position: " + button.transform.position);
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release){
			Debug.Log("final position: " + tempVector);
		}
		
	}
}
