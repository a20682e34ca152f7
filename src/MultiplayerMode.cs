/*
 * Starts races for networked and offline play by setting a countdown flag and its start time.
 * Offline, Start sets them straight away; in a network session PreStartMultiplayerMode sends a
 * buffered RPC carrying the lap count, so every peer, including ones that connect later, applies
 * the laps and starts its own countdown. Restarting goes through another RPC that reloads the
 * scene on each connected peer, and game over shows a rank panel filled from the lobby's ranking.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class MultiplayerMode : MonoBehaviour {

	public Transform spawnPosition;
	public GameObject playerCar;
	public string defaultCar = "LandCruiser";
	public string current_body_model;

	public GameObject targetFSMObject;
	private float lastTime;
	private float startTime;
	public int countDownVar = 3;
	public UILabel gameOverLabel;
	public UILabel totalTimeLabel;
	private float totalTime;
	public UIImageButton startMultButton;
	public UIAnchor rankObject;
	public UIImageButton restartButton;

	public bool isGameOver = false;
	public NetworkLobby netLobby = null;

	public GameObject[] CountDownSprites;
	public bool startCountDown = false;

	private void OnEnable() {
	}

	/// <summary>
	/// Replaces any existing car with the prefab named in prefs. In a network session the spawn
	/// child is the player's number modulo the child count, e.g. player 3 with two spawn points
	/// uses child 1; offline it is child 0, and with no spawn children this object's own transform
	/// is used.
	/// </summary>
	private void InitCar() {
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
		if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("current_body_model: " + current_body_model);
		
		GameObject carPrefab = (GameObject)Resources.Load(current_body_model);
		if(playerCar != null) {
			Destroy(playerCar);
		}
		
		Transform spawnTransform = transform;
		if((spawnPosition != null) && (spawnPosition.transform.childCount > 0)) {
			if(Network.isServer || Network.isClient) {
				spawnTransform = spawnPosition.transform.GetChild(int.Parse(Network.player.ToString()) % spawnPosition.transform.childCount);
			}
			else {
				spawnTransform = spawnPosition.transform.GetChild(0);
			}
		}
		
		if(Network.isServer || Network.isClient) {
			// Network.Instantiate creates the car on every peer in group 0, not just locally.
			playerCar = (GameObject)Network.Instantiate(carPrefab, spawnTransform.position, spawnTransform.rotation, 0);
		}
		else {
			playerCar = (GameObject)Instantiate(carPrefab, spawnTransform.position, spawnTransform.rotation);
		}
	}

	private void Start () {
		if(!enabled) return;
		if(Network.isServer) {
		}

		netLobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;

		if(!Network.isServer && !Network.isClient) {
			StartSinglePlayerMode();
		}
	}

	public void StartMode() {
	}

	public void PreStartMultiplayerMode() {
		if(!enabled) return;

		if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("Calling StartGame from " + name);
		startMultButton.gameObject.SetActiveRecursively(false);

		// AllBuffered also runs the RPC on this peer and replays it to peers that join later; laps
		// default to 1.
		networkView.RPC("StartMultiplayerMode", RPCMode.AllBuffered, PlayerPrefsWrapper.GetInt("LapNumber", 1));
	}
	
	[RPC]
	public void StartMultiplayerMode(int laps) {
		// Ignored outside a network session; offline races start through StartSinglePlayerMode.
		if(Network.isClient || Network.isServer) {
			GameObject racingsystemObject = GameObject.Find("racingSystem");
			if(racingsystemObject) {
				RacingSystem racingSystem = racingsystemObject.GetComponent<RacingSystem>();
				if(racingSystem) {
					racingSystem.LapNumber = laps;
				}
			}

			startCountDown = true;
			lastTime = Time.time;
		}
	}

	/// <summary>
	/// Restarts the countdown at 3 and resets the scene's RacingSystem, which must exist; the car's
	/// respawn-on-stuck is then turned off, and a null car only logs an error.
	/// </summary>
	public void resetLevel() {
		startCountDown = true;
		lastTime = Time.time;
		countDownVar = 3;
		RacingSystem system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
		system.Reset();
		system.enabled = true;

		if(system.carObject ==  null ) {
			Debug.LogError("MultiplayerMode : system.carObject is null ");
			return;
		}
		system.carObject.GetComponent<AI4EdyVehiclePhysics>().proRacingAI.commonParameters.respawn.respawnOnStuck = false;		
	}

	public void sendRestartGameRPC() {
		// RPCMode.All is not buffered, so only peers connected now reload.
		networkView.RPC("ResetMultiLevel", RPCMode.All);
	}

	public void StartSinglePlayerMode() {
		startCountDown = true;
		lastTime = Time.time;
	}

	public void updateRankLabel() {
		List<NetworkLobby.PlayerInfo> playerList = netLobby.GetRanking();

		UILabel rankLabel = rankObject.transform.FindChild("Panel/rank").GetComponent<UILabel>();
		if(rankLabel == null && Manager.Instance != null && !Manager.Instance.Release) Debug.Log("rankLabel is null.");
		string rank = string.Empty;
		UILabel nameLabel = rankObject.transform.FindChild("Panel/name").GetComponent<UILabel>();
		if(nameLabel == null && Manager.Instance != null && !Manager.Instance.Release) Debug.Log("nameLabel is null.");
		string names = string.Empty;
		UILabel countLabel = rankObject.transform.FindChild("Panel/count").GetComponent<UILabel>();
		if(countLabel == null && Manager.Instance != null && !Manager.Instance.Release) Debug.Log("countLabel is null.");
		string counts = string.Empty;

		// Walks the ranking from its last entry to its first, so the last entry is ranked 1: for
		// [A, B, C] the columns read 1 C, 2 B, 3 A. Each line starts with a newline, so every
		// column opens with a blank line.
		for(int i = 0; i < playerList.Count; i++) {
			int index = playerList.Count - i - 1;
			NetworkLobby.PlayerInfo info = playerList[index];
			rank += "\n" + (i+1);
			names += "\n" + info.username;
			counts += "\n";
		}

		rankLabel.text = rank;
		nameLabel.text = names;
		countLabel.text = counts;
	}

	public void ShowGameOver() {
		rankObject.gameObject.SetActiveRecursively(true);
	}

	[RPC]
	public void ResetMultiLevel() {
		// Time scale is global and outlives the scene load, so it is restored to normal first.
		Time.timeScale=1.0f;
		Application.LoadLevel(Application.loadedLevelName);
	}
}
