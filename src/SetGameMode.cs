/*
 * Sets up a race from stored prefs when the scene loads. Awake reads the chosen mode and race
 * type, builds the race settings either from the career event with the stored ID in the eventsList
 * asset or from individual prefs for quick race and multiplayer, then switches the mode components
 * on and off for the race type. Outside multiplayer, the lap, checkpoint and elimination setters
 * also generate AI opponents and save them to prefs as one semicolon-joined string. Start applies
 * career laps and queues pre-race commentary, and Count turns countdown values into commentary and
 * the race start.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetGameMode : MonoBehaviour {

	public enum GameMode {
		QuickRace = 0,
		Multiplayer,
		Career
	}
	
	public enum GameType {
		Lap = 0,
		Checkpoint,
		Elimination,
		Practice
	}

	public RacingSystem racingSystem;
	public CheckpointMode checkpointMode;
	public EliminationMode eliminationMode;
	public LapMode lapMode;
	public MultiplayerMode multiplayerMode;
	public PracticeMode practiceMode;
	public RelayGUIInput relayGUIScript;
	
	public UIImageButton startMultButton;

	GameInfo[] gameList;
	GameInfo currentGame;
	public GameMode currentGameMode;
	public GameType currentGameType;

	private CommentaryManager commentaryManager = null;
	
	void Awake() {
		// Restores normal speed in case the previous scene left time slowed or paused.
		Time.timeScale = 1.0f;

		string gameModeType = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower();
		string gameCategoryType = PlayerPrefsWrapper.GetString("selected_gameType", "lap").ToLower();
		GameInfoData gameInfo = (GameInfoData) Resources.Load("eventsList", typeof(GameInfoData));
		gameList = gameInfo.gameList;
		{
			// These overwrite any inspector references with components on this same object.
			checkpointMode = GetComponent<CheckpointMode>();
			relayGUIScript = GetComponent<RelayGUIInput>();
			multiplayerMode = GetComponent<MultiplayerMode>();
			lapMode = GetComponent<LapMode>();
			eliminationMode = GetComponent<EliminationMode>();
			practiceMode = GetComponent<PracticeMode>();
		}
		
		// An empty stored mode matches no branch below, so currentGame stays null and Awake
		// returns without choosing a mode.
		if(gameModeType == string.Empty) {
			Debug.LogError("selected_gameMode is not setted");
		}
		
		if(gameModeType == "career") {
			currentGameMode = GameMode.Career;
			
			// Matches the event ID case-insensitively, defaulting to "Event 0"; with no match
			// currentGame stays null and no mode is set up.
			string id = PlayerPrefsWrapper.GetString("EventID", "Event " + 0);
			foreach(GameInfo gi in gameList) {
				if(gi.gameID.ToLower() == id.ToLower()) {
					currentGame = gi;
					break;
				}
			}
		}
		else if(gameModeType == "quickrace") {
			currentGameMode = GameMode.QuickRace;
			currentGame = new GameInfo();
			
			currentGame.difficulty = PlayerPrefsWrapper.GetString("difficulty", "easy");
			currentGame.time = PlayerPrefsWrapper.GetInt("time", 60);
			currentGame.startTime = PlayerPrefsWrapper.GetInt("startTime", 60);
			currentGame.eliminationTime = PlayerPrefsWrapper.GetInt("eliminationTime", 60);
			currentGame.laps = PlayerPrefsWrapper.GetInt("LapNumber", 1);
			currentGame.gameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
		}
		else if(gameModeType == "multiplayer" ) {
			currentGameMode = GameMode.Multiplayer;
			setMultiplayerMode();
			currentGame = new GameInfo();
			
			currentGame.difficulty = PlayerPrefsWrapper.GetString("difficulty", "easy");
			currentGame.time = PlayerPrefsWrapper.GetInt("time", 60);
			currentGame.startTime = PlayerPrefsWrapper.GetInt("startTime", 60);
			currentGame.eliminationTime = PlayerPrefsWrapper.GetInt("eliminationTime", 60);
			currentGame.laps = PlayerPrefsWrapper.GetInt("LapNumber", 1);
			currentGame.gameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
		}
		
		if(currentGame == null) {
			return;
		}
		
		// A game type other than the four listed leaves currentGameType at its existing value, and
		// switchTo still runs with it.
		if(currentGame.gameType.ToLower() == "lap") {
			currentGameType = GameType.Lap;
		}
		else if(currentGame.gameType.ToLower() == "checkpoint") {
			currentGameType = GameType.Checkpoint;
			checkpointMode.DefaultTime = currentGame.time;
			checkpointMode.startTime = currentGame.startTime;
		}
		else if(currentGame.gameType.ToLower() == "elimination") {
			currentGameType = GameType.Elimination;
			// racingSystem may be unset here unless assigned in the inspector, so it is looked
			// up now rather than waiting for Start.
			if(racingSystem == null) {
				racingSystem = GameObject.Find("racingSystem").GetComponent<RacingSystem>();
			}
			racingSystem.eliminationTime = currentGame.eliminationTime;
		}
		else if(currentGame.gameType.ToLower() == "practice") {
			currentGameType = GameType.Practice;
		}
		
		switchTo(currentGameType);
	}

	// Ensure the timescale is reset
	void OnDestroy() {
		Time.timeScale = 1.0f;
	}
	
	void Start () {
		// Found by name when not assigned, as Awake may already have done for elimination races.
		if(racingSystem == null) {
			racingSystem = GameObject.Find("racingSystem").GetComponent<RacingSystem>();
		}
		
		// Lap count is pushed here only for offline career races; multiplayer sets it through
		// MultiplayerMode's RPC.
		if(!Network.isServer && !Network.isClient && currentGame != null && currentGameMode == GameMode.Career) {
			racingSystem.LapNumber = currentGame.laps;
		}

		GameObject go = GameObject.Find("CommentaryManager");
		if(go != null) {
			commentaryManager = go.GetComponent<CommentaryManager>();
			commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.BeforeRace);
		}
	}

	public void switchTo(GameType gm) {

		switch(gm) {
			
		case GameType.Lap:
			setLapMode();
			break;

		case GameType.Checkpoint:
			setCheckpointMode();
			break;

		case GameType.Elimination:
			setEliminationMode();
			break;

		case GameType.Practice:
			setPracticeMode();
			break;
		}
	}

	public void setPracticeMode() {
		eliminationMode.enabled = false;
		checkpointMode.enabled = false;
		multiplayerMode.enabled = false;
		lapMode.enabled = false;
		
		if(practiceMode != null) practiceMode.enabled = false;
	}

	/// <summary>
	/// Each setter disables the other mode components before enabling its own; in quick race and
	/// career it also builds the opponent list.
	/// </summary>
	public void setLapMode() {
		eliminationMode.enabled = false;
		checkpointMode.enabled = false;
		multiplayerMode.enabled = false;
		lapMode.enabled = true;

		if(currentGameMode != GameMode.Multiplayer) {
			SpawnAICars();
		}
	}

	public void setCheckpointMode() {
		eliminationMode.enabled = false;
		multiplayerMode.enabled = false;
		lapMode.enabled = false;
		checkpointMode.enabled = true;

		if(currentGameMode != GameMode.Multiplayer) {
			SpawnAICars();
		}
	}

	public void setMultiplayerMode() {
		eliminationMode.enabled = false;
		checkpointMode.enabled = false;
		lapMode.enabled = false;
		multiplayerMode.enabled = true;
	}

	public void setEliminationMode() {
		checkpointMode.enabled = false;
		multiplayerMode.enabled = false;
		lapMode.enabled = false;
		eliminationMode.enabled = true;

		if(currentGameMode != GameMode.Multiplayer) {
			SpawnAICars();
		}
	}
	
	/// <summary>
	/// Receives countdown values: 3 queues race-start commentary, 0 queues the after-start line and
	/// starts the race, and other values do nothing.
	/// </summary>
	void Count(int c) {
		if(c == 0) {
			if(commentaryManager != null) {
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.AfterStartingRace);
			}
			StartGame();
		}
		else if(c == 3) {
			if(commentaryManager != null) {
				commentaryManager.AddRandomEventOfType(AudioEvent.AudioEventType.StartingRace);
			}
		}
	}

	public void ShowFinalLap(float time) {
	}
		
	/// <summary>
	/// Starts the active mode's component, then hands controls to the player and hides the
	/// multiplayer start button if one is set.
	/// </summary>
	public void StartGame() {
		switch(currentGameType) {
			
		case GameType.Lap:
			lapMode.StartMode();
			break;

		case GameType.Checkpoint:
			checkpointMode.StartMode();
			break;

		case GameType.Elimination:
			eliminationMode.StartMode();
			break;

		case GameType.Practice:
			practiceMode.StartMode();
			break;
		}

		relayGUIScript.enableControls = true;

		if(startMultButton != null) {
			startMultButton.gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Picks AI opponents around the player's car in carsList order and writes them to the
	/// OpponentList pref. Quick race asks for gameAIPlayers opponents (default 1) and career for
	/// the event's opponent count; any other mode gets none.
	/// </summary>
	private void SpawnAICars() {
		int totalCount = 0;
		if(currentGameMode == GameMode.QuickRace)
			totalCount = PlayerPrefsWrapper.GetInt("gameAIPlayers", 1);
		else if(currentGameMode == GameMode.Career)
			totalCount = currentGame.oppList.Count;

		CarListData car_list = (CarListData)Resources.Load("carsList", typeof(CarListData));
		// On a missing car list or physics items the method returns without writing, leaving any
		// earlier OpponentList pref in place.
		if(car_list == null || car_list.cars == null || car_list.cars.Length == 0) {
			Debug.LogError("CarList is wrong");
			return;
		}
		
		// The player's car is matched case-insensitively; an unknown model falls back to index 0.
		string playerCarObject = PlayerPrefsWrapper.GetString("car_body_model", car_list.cars[0].model);
		int selectedCarIndex = 0;
		for(int i = 0; i < car_list.cars.Length; i++) {
			CarData car = car_list.cars[i];
			if(car.model.ToLower() == playerCarObject.ToLower()) {
				selectedCarIndex = i;
				break;
			}
		}
		
		// Upgrade level is the position of the first selected physics item, or 0 when none is
		// selected.
		int selectedUpgradeOption = -1;
		Item[] items = Item.GetItems(playerCarObject, "physics");
		if(items == null) {
			Debug.LogError("physics items is null for car : " + playerCarObject);
			return;
		}
		for(int i = 0; i < items.Length; i++) {
			Item it = items[i];
			if(it.IsSelected() == true) {
				selectedUpgradeOption = i;
				break;
			}
		}
		if(selectedUpgradeOption == -1) selectedUpgradeOption = 0;
		
		// Neighbouring indices are clamped to the list: a player at 0 gives ahead 0, and a player
		// at the last index gives behind equal to it.
		int aheadIndex = 0;
		if(selectedCarIndex > 0) {
			aheadIndex = selectedCarIndex - 1;
		}
		
		int behideIndex = car_list.cars.Length - 1;
		if(selectedCarIndex < car_list.cars.Length - 1) {
			behideIndex = selectedCarIndex + 1;
		}

		List<string> AIOppList = new List<string>();
		int seedCarIndex = selectedCarIndex;
		int seedUpgradeOption = selectedUpgradeOption;
		int previousCarIndex = selectedCarIndex;
		
		// Each opponent's car depends on the previous one, starting from the player's. Easy
		// alternates ahead and player cars, hard alternates behind and player cars, medium steps
		// inward from an edge neighbour or picks randomly from ahead up to but not including
		// behind; any other difficulty keeps the player's car. Example on easy with the player at
		// index 3 and 3 opponents: cars 2, 3, 2.
		for(int i = 0; i < totalCount; i ++) {
			
			string randomCarModel = car_list.cars[seedCarIndex].model;
			
			if(currentGame.difficulty.ToLower() == "easy") {
				if(previousCarIndex == aheadIndex) {
					seedCarIndex = selectedCarIndex;
				}
				else if(previousCarIndex == selectedCarIndex) {
					seedCarIndex = aheadIndex;
				}
			}
			else if(currentGame.difficulty.ToLower() == "medium") {
				if(previousCarIndex == aheadIndex) {
					seedCarIndex = aheadIndex + 1;
				}
				else if(previousCarIndex == behideIndex) {
					seedCarIndex = behideIndex - 1;
				}
				else if(previousCarIndex == selectedCarIndex) {
					seedCarIndex = Random.Range(aheadIndex, behideIndex);
				}
			}
			else if(currentGame.difficulty.ToLower() == "hard") {
				if(previousCarIndex == selectedCarIndex) {
					seedCarIndex = behideIndex;
				}
				else if(previousCarIndex == behideIndex) {
					seedCarIndex = selectedCarIndex;
				}
			}
			
			// Cars before the player's get one upgrade level more unless the player is already at
			// 2 or above, cars after it one less unless the player is at 0; when that cap blocks
			// the change, the previous opponent's level is kept. With player level 1 at index 3,
			// car 2 becomes "-upgrade-2" and car 4 "-upgrade-0".
			if(seedCarIndex < selectedCarIndex) {
				if(selectedUpgradeOption < 2)
					seedUpgradeOption = selectedUpgradeOption + 1;
			}
			else if(seedCarIndex > selectedCarIndex) {
				if(selectedUpgradeOption > 0)
					seedUpgradeOption = selectedUpgradeOption - 1;
			}
			else {
				seedUpgradeOption = selectedUpgradeOption;
			}
			
			randomCarModel = car_list.cars[seedCarIndex].model + "-upgrade-" + seedUpgradeOption.ToString();
			
			AIOppList.Add(randomCarModel);
			
			previousCarIndex = seedCarIndex;
		}
		
		// Sorting groups identical entries; joined with semicolons the result looks like
		// "A-upgrade-1;B-upgrade-0".
		AIOppList.Sort(delegate(string car1, string car2) {
			return car1.CompareTo(car2);
		});

		if(currentGameMode != GameMode.Multiplayer) {
			string opponentList = "";
			for(int i = 0; i < AIOppList.Count; i ++) {
				if(i == 0) {
					opponentList = AIOppList[i];
				}
				else {
					opponentList += ";" + AIOppList[i];
				}
			}
			
			PlayerPrefsWrapper.SetString("OpponentList", opponentList);
		}
	}
}
