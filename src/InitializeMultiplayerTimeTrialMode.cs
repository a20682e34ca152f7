/*
 * Runs a networked, timed cone-collecting round. Start spawns the player's car locally or over the
 * network, hooks the car up to the controller and cameras, and calls ResetTimer to restore the
 * labels and the countdown. Every peer counts seconds in Update, but only the server broadcasts
 * the remaining time through updateTimer, and it sends showMultiGameOver when the time reaches
 * zero. Each collected cone raises a coneHit RPC. The server answers by replacing the cone and
 * sending lookAtCurrentCone to every peer, while scores go through the lobby's buffered
 * updateScore. At game over the winner is the last entry of the lobby ranking, and ResetMultiLevel
 * reloads the scene on every peer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using HutongGames.PlayMaker;

public class InitializeMultiplayerTimeTrialMode : MonoBehaviour {
	public Transform spawnPosition;
	public LookAtTarget[] laserLookAtTarget;
	public GameObject playerCar;
	public string current_body_model;

	public string defaultCar = "LandCruiser";
	
	public LookAtTheTarget smLookAt;
	public GameObject targetFSMObject;

	public GameObject[] conePrefab;
	public GameObject nextCone;
	/// <summary>
	/// Index into conePrefab picked by name in ResetTimer. If no prefab matches, it keeps its
	/// earlier value, which starts at 0.
	/// </summary>
	private int currentConeIndex;
	public Transform coneSpawnPoint;
	public float coneSpawnRadius = 50.0f;
	
	public CamSmoothLookAtFromPos camLookAt;
	
	/// <summary>
	/// Time.time of the last one-second tick, while startTime marks when the round began and feeds
	/// totalTime.
	/// </summary>
	private float lastTime = 0;
	private float startTime = 0;
	public int DefaultTime = 1000;
	/// <summary>
	/// Whole seconds remaining. Update lowers it locally, and on clients updateTimer overwrites it
	/// with the server's value.
	/// </summary>
	private int timeLeft = 1000;
	public UILabel timeLeftLabel;
	
	public UILabel countLabel;
	private int count = 0;
	
	public UILabel highScoreLabel;
	
	public UILabel gameOverLabel;
	public UILabel totalTimeLabel;
	private float totalTime;
	
	public GameObject gameOverWindow;
	
	public UILabel difficultyLabel;
	public UIImageButton continueButton;
	public UIImageButton startMultButton;
	public UIAnchor rankObject;
	public UIImageButton restartButton;
	
	public bool isGameOver = false;
	
	public NetworkLobby netLobby;
	
	void OnEnable() {
		
	}
	
	/// <summary>
	/// Reads the car name from prefs, falling back to defaultCar, and loads that prefab from
	/// Resources. It replaces any previous car, then spawns the new one at a child of
	/// spawnPosition, or at this object when there are no children.
	/// </summary>
	private void InitCar() {
		//spawn car
		current_body_model = PlayerPrefsWrapper.GetString("car_body_model", defaultCar);
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("current_body_model: " + current_body_model);
		}
		
		GameObject playerCarObj = (GameObject) Resources.Load(current_body_model);
		
		if(playerCar != null) {
			Destroy(playerCar);
		}
		
		Transform randomSpawn = transform;
		if(spawnPosition != null && spawnPosition.transform.childCount > 0) {
			if(Network.isServer || Network.isClient) {
				// The network player id picks the spawn child. For example, player 3 with two
				// children gets child 3 % 2 = 1.
				randomSpawn = spawnPosition.transform.GetChild(int.Parse(Network.player.ToString()) % spawnPosition.transform.childCount);
			} else {
				randomSpawn = spawnPosition.transform.GetChild(0);
			}
		}
		
		if(Network.isServer || Network.isClient) {
			// Network.Instantiate in group 0 creates the car on every connected peer. The local
			// branch creates it only here.
			playerCar = Network.Instantiate( playerCarObj, randomSpawn.position, randomSpawn.rotation, 0 ) as GameObject;
		} else {
			playerCar = Instantiate( playerCarObj, randomSpawn.position, randomSpawn.rotation ) as GameObject;
		}	
	}
	
	/// <summary>
	/// Points the look-at script at the car, hands the car to the CameraFlyBy FSM through its
	/// storePlayerCar variable, and fires StartFlyBy. If the FSM is missing, only the look-at
	/// target is set.
	/// </summary>
	private void InitCameraFlyBy() {
		// carlife fly by
		string eventName = "StartFlyBy";
				
		smLookAt.target = playerCar.transform;
		
		PlayMakerFSM sc = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		
		if(sc == null)
			return;
		
		FsmGameObject carPlayerRef = sc.FsmVariables.GetFsmGameObject("storePlayerCar");
		carPlayerRef.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("sending event fly");
		}
		
		sc.Fsm.Event(eventName);
	}
	
	// Use this for initialization
	void Start () {
		// A disabled component skips all setup.
		if(!enabled) {
			return;
		}
		
		netLobby = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
		
		InitCar ();
		
		CarMain carMain = (CarMain) GetComponent("CarMain");
		CarControl carControl = playerCar.GetComponent<CarControl>();
		// The spawned car's CarControl goes into slot 0 of CarMain. That slot is disabled and then
		// selected, in that order.
		carMain.Cars[0] = carControl;
		carMain.DisableCar(carMain.Cars[0]);
		carMain.SelectCar(carMain.Cars[0]);
		
		RelayGUIInput rgIn = GetComponent<RelayGUIInput>();
		rgIn.callStart();
		
		foreach(LookAtTarget obj in laserLookAtTarget) {
			obj.target = playerCar.transform;
		}
		
		//score
		string highScoreKey = Application.loadedLevelName + "_Score";
		
		int highScore = PlayerPrefsWrapper.GetInt(highScoreKey, 0);
		highScoreLabel.text = "Highest Score: " + highScore;
		rankObject.gameObject.SetActiveRecursively(true);

		// Replaces the inspector value with the look-at script on the object named MainCamera.
		smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		
		if(smLookAt != null) {
			smLookAt.target = playerCar.transform;
			smLookAt.enabled = true;
		}
		
		ResetTimer();
	}
	
	/// <summary>
	/// Puts the round back to its starting state with every in-game label hidden, except the cone
	/// count. Only the server reads the gameTime pref, so clients keep DefaultTime until
	/// updateTimer gives them the server's value.
	/// </summary>
	public void ResetTimer() {
		if(Network.isServer) {
			DefaultTime = PlayerPrefsWrapper.GetInt("gameTime", 1000);
		}
		
		timeLeft = DefaultTime; 
		lastTime = startTime = Time.time;
		
		if(gameOverWindow != null) {
			gameOverWindow.SetActiveRecursively(false);
		}
		
		//highscore
		int prefHighScore = PlayerPrefsWrapper.GetInt(Application.loadedLevelName + "_Score", 0);
		highScoreLabel.text = "Highest Score: " + prefHighScore;
		highScoreLabel.gameObject.SetActiveRecursively(false);
		
		// timer label
		int minute = timeLeft / (60);
		int second = timeLeft % 60;
		// timeLeft is an integer, so this part is 0. For example, 1000 shows as "16:40:0".
		int millisecond = (timeLeft * 100) % 100;
		timeLeftLabel.text = "Time Left: "+minute+":"+second+":"+millisecond;
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		string diffString = "Multi";
		// Finds the prefab named "ConeMulti" and stops at the first match.
		for(int i = 0; i < conePrefab.Length; i++) {
			//spawn current cone prefab
			if(conePrefab[i].name == "Cone" + diffString) {
				currentConeIndex = i;
				
				if(Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("current diff: " + "Cone" + diffString);
				}
				
				break;
			}
		}
		
		difficultyLabel.text = "Difficulty: " + diffString;
		difficultyLabel.gameObject.SetActiveRecursively(false);
		
		//cone spheres
		countLabel.gameObject.SetActiveRecursively(true);
		
		// totalTime is zeroed here, so the label reads "0:0:0".
		totalTime = 0;
		
		// time for time labe
		minute = (int) totalTime / (60);
		second = (int)totalTime % 60;
		millisecond = (int)(totalTime * 100) % 100;
		totalTimeLabel.text = "Total time: "+minute+":"+second+":"+millisecond;
		totalTimeLabel.gameObject.SetActiveRecursively(false);

		gameOverLabel.text = "TIME UP!!!";
		gameOverLabel.gameObject.SetActiveRecursively(false);
		
		continueButton.gameObject.SetActiveRecursively(false);
		restartButton.gameObject.SetActiveRecursively(false);
		// Clearing this lets Update and coneCollected run again.
		isGameOver = false;
	}

	/// <summary>
	/// Looks only at direct children for one named StartMarker, toggles the first match, and
	/// returns it, or null if there is none.
	/// </summary>
	private GameObject setMarker(GameObject pathObject, bool flag) {
		GameObject newMarker = null;
		foreach (Transform t in pathObject.transform) {
			if(t.gameObject.name == "StartMarker") {
				newMarker = t.gameObject;
				break;
			}
		}
		
		if(newMarker != null) {
			newMarker.SetActiveRecursively(flag);
		}
		return newMarker;
	}
	
	/// <summary>
	/// Ignored after game over. In a network session it asks every peer, this one included, to run
	/// coneHit so the server swaps the cone, and it buffers this player's new count so late joiners
	/// get it.
	/// </summary>
	public void coneCollected(float coneValue) {
		if(isGameOver) {
			return;
		}
		
		count ++;
		
		// update label
		countLabel.text = "Cones Collected: " + count;
		
		if(Network.isClient || Network.isServer) {
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("coneHit send cone collected");
			}
			networkView.RPC("coneHit", RPCMode.All, string.Empty);
			netLobby.networkView.RPC("updateScore", RPCMode.AllBuffered, Network.player, count);
		}
	}
	
	/// <summary>
	/// Tells each car with a NetworkRigidbody to refresh its score label, then rebuilds the rank
	/// panel.
	/// </summary>
	public void UpdateLeaderboard() {
		
		NetworkRigidbody[] objs = (NetworkRigidbody[]) FindObjectsOfType(typeof(NetworkRigidbody));
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("total cars found: " + objs.Length);
		}
		for (int i = 0; i < objs.Length; i++) {
			GameObject obj = objs[i].gameObject;
			obj.SendMessage("UpdateScoreLabel", SendMessageOptions.DontRequireReceiver);
		}
		
		updateRankLabel();
	}

	/// <summary>
	/// Fills three labels under rankObject, found by child path, one line per player.
	/// </summary>
	private void updateRankLabel() {
		List<NetworkLobby.PlayerInfo> list = netLobby.GetRanking();
		
		UILabel rankLabel = rankObject.transform.FindChild("Panel/rank").GetComponent<UILabel>();
		if(rankLabel == null && Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("rankLabel is null.");
		}
		string rankText = string.Empty;
		
		UILabel nameLabel = rankObject.transform.FindChild("Panel/name").GetComponent<UILabel>();
		if(nameLabel == null && Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("nameLabel is null.");
		}
		string nameText = string.Empty;
		
		UILabel countLabel = rankObject.transform.FindChild("Panel/count").GetComponent<UILabel>();
		if(countLabel == null && Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("countLabel is null.");
		}
		string countText = string.Empty;

		// The list is read from its end, so the last ranking entry gets rank 1. For example, [A,
		// B, C] lists C, B, A. Each entry is prefixed with a newline, so every column starts with
		// an empty line.
		for (int i = 0; i < list.Count; i++) {
			int index = list.Count - i - 1;
			NetworkLobby.PlayerInfo p = list[index];
		
			rankText += "\n" + (i+1);
			nameText += "\n" + p.username;
			countText += "\n" + p.score;
		}
		
		rankLabel.text = rankText;
		nameLabel.text = nameText;
		countLabel.text = countText;
	}
	
	/// <summary>
	/// Hides the start button, stops the camera look-at, and sends the camera stop and the current
	/// timer as buffered RPCs, so players who join later also receive them.
	/// </summary>
	public void PreStartMultiplayerMode() {
		if(!enabled) {
			return;
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log ("Calling StartGame from " + name);
		}

		startMultButton.gameObject.SetActiveRecursively(false);
		
		// off SM_lookat
		LookAtTheTarget smLookAt = GameObject.Find("MainCamera").GetComponent<LookAtTheTarget>();
		if(smLookAt != null) {
			smLookAt.enabled = false;
		}
		
		networkView.RPC("fixCameraAndStart", RPCMode.AllBuffered);

		networkView.RPC("updateTimer", RPCMode.AllBuffered, timeLeft);
	}
	
	/// <summary>
	/// Sends the same coneHit and score RPCs as coneCollected, so the server spawns the first cone
	/// and the count of 0 is published, then shows the timer and count labels.
	/// </summary>
	public void StartMultiplayerMode() {
		if(Network.isClient || Network.isServer) {
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("coneHit send cone collected");
			}
			networkView.RPC("coneHit", RPCMode.All, string.Empty);
			netLobby.networkView.RPC("updateScore", RPCMode.AllBuffered, Network.player, count);
			
			timeLeftLabel.gameObject.SetActiveRecursively(true);
			countLabel.gameObject.SetActiveRecursively(true);
		}
	}
	
	/// <summary>
	/// Every peer, this one included, reloads the level.
	/// </summary>
	public void sendRestartGameRPC() {
		networkView.RPC("ResetMultiLevel", RPCMode.All);
	}
	
	/// <summary>
	/// Runs on each peer against that peer's own car, feeding the CameraFlyBy FSM as
	/// InitCameraFlyBy does, but fires StopFlyBy.
	/// </summary>
	[RPC]
	private void fixCameraAndStart() {
		// carlife fly by
		string eventName = "StopFlyBy";
				
		smLookAt.target = playerCar.transform;
		
		PlayMakerFSM sc = ActionHelpers.GetGameObjectFsm(targetFSMObject, "CameraFlyBy");
		
		if(sc == null)
			return;
		
		FsmGameObject carPlayerRef = sc.FsmVariables.GetFsmGameObject("storePlayerCar");
		carPlayerRef.Value = playerCar;
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("sending event fly");
		}
		
		sc.Fsm.Event(eventName);
	}
	
	/// <summary>
	/// Clients only log. The server removes the old cone's buffered RPCs before destroying it, so
	/// late joiners do not recreate it, then spawns a replacement and names it to every peer.
	/// </summary>
	[RPC]
	private void coneHit(string coneName) {
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("coneHit");
		}
		
		//only server needs to handle this.
		if(Network.isServer) {
			if(nextCone != null) {
				Network.RemoveRPCs(nextCone.networkView.viewID);
				Network.Destroy(nextCone);
			}
			
			// spawn new cone
			spawnCone();
			
			if(Manager.Instance != null && !Manager.Instance.Release) {
				Debug.Log("Cone hit. Creating new cone. : " + coneName + " actual cone found: " + nextCone.name);
			}
	
			networkView.RPC("lookAtCurrentCone", RPCMode.All, nextCone.name);
		}
	}
	
	/// <summary>
	/// A coroutine RPC that waits 0.1 s first. A client then takes the first pickableObject it
	/// finds as nextCone, while the server keeps its own reference. Both aim the path-look camera
	/// from their car to that cone.
	/// </summary>
	[RPC]
	private IEnumerator lookAtCurrentCone(string cn) {
		yield return new WaitForSeconds(0.1f);
		//only client needs to handle this
		if(Network.isClient) {
			//store nextCone reference in client;
			pickableObject pObj = (pickableObject) FindObjectOfType(typeof(pickableObject));
			if(pObj != null) {
				nextCone = pObj.gameObject;
			}
			if(Manager.Instance != null && !Manager.Instance.Release) {					
				Debug.Log("I am client:" + nextCone.name);
			}
		}
		
		camLookAt.pos = playerCar.transform;
		camLookAt.target = nextCone.transform;
		GameObject.Find("Main Camera").SendMessage("SwitchToPathLook", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Offsets the spawn point on x and z independently. With the default radius of 50, a cone
	/// lands anywhere in a 100 by 100 square centered on coneSpawnPoint.
	/// </summary>
	public void spawnCone() {
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("spawnCone");
		}
		//add radius to spawning position
		Vector3 spawnPos = coneSpawnPoint.position;
		spawnPos.x += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		spawnPos.z += Random.Range(-coneSpawnRadius, coneSpawnRadius);
		
		if(Network.isServer || Network.isClient) {
			nextCone = Network.Instantiate(conePrefab[currentConeIndex], spawnPos, Quaternion.Euler(-90, 0, 0), 0) as GameObject;
		} else {
			nextCone = Instantiate(conePrefab[currentConeIndex], spawnPos, Quaternion.Euler(-90, 0, 0)) as GameObject;
		}
	}
		
	// Update is called once per frame
	void Update () {
		// After game over the timer freezes.
		if(isGameOver) {
			return;
		}
		
		float currentTime = Time.time;
		float delta = currentTime - lastTime;
		totalTime = Time.time - startTime;
		
		// Resetting lastTime to the current time drops any time past one second, so each tick
		// lasts at least one second.
		if(delta >= 1) {
			--timeLeft;
			
			// fire timer
			lastTime = Time.time;
			
			// Only the server broadcasts. At zero it sends game over instead of a timer update.
			if(Network.isServer) {
				if(timeLeft <= 0) {
					networkView.RPC("showMultiGameOver", RPCMode.All);	
				} else {
					networkView.RPC("updateTimer", RPCMode.All, timeLeft);
				}
			}
		}
	}
	
	[RPC]
	private void updateTimer(int tLeft) {
		timeLeft = tLeft;
		// timer label
		int minute = tLeft / 60;
		int second = tLeft % 60;
		int millisecond = (tLeft * 100) % 100;
		timeLeftLabel.text = "Time Left: "+minute+":"+second+":"+millisecond;
	}
	
	/// <summary>
	/// The winner is the last ranking entry, matched to the car whose NetworkRigidbody owner is
	/// that player. Peers whose own car did not win lose their controls, and the orbit camera turns
	/// to the winner's car, which gets setFlagOut.
	/// </summary>
	private void switchToWinnerCam() {
		List<NetworkLobby.PlayerInfo> list = netLobby.GetRanking();
		NetworkRigidbody[] objs = FindObjectsOfType(typeof(NetworkRigidbody)) as NetworkRigidbody[];
		GameObject winnerCar = null;
		
		for (int i = 0; i < objs.Length; i++) {
			if(objs[i].owner == list[list.Count - 1].player) {
				if(Manager.Instance != null && !Manager.Instance.Release) {
					Debug.Log("Winner found.");
				}
				winnerCar = objs[i].gameObject;
				break;
			}
		}
		
		if(winnerCar != playerCar) {
			RelayGUIInput controlsScript = FindObjectOfType(typeof(RelayGUIInput)) as RelayGUIInput;
			controlsScript.enableControls = false;
		}
		
		CamMouseOrbit mouseOrbitScript = (CamMouseOrbit) FindObjectOfType(typeof(CamMouseOrbit));
		mouseOrbitScript.target = winnerCar.transform;
			
		GameObject.Find("Main Camera").SendMessage("SwitchToMouseOrbit", SendMessageOptions.DontRequireReceiver);
		winnerCar.SendMessage("setFlagOut", true, SendMessageOptions.DontRequireReceiver);
	}
	
	[RPC]
	private void showMultiGameOver() {
		isGameOver = true;
		switchToWinnerCam();
		Time.timeScale = 0.25f;
		
		if(gameOverWindow != null) {
			gameOverWindow.SetActiveRecursively(true);
		}
		
		timeLeftLabel.gameObject.SetActiveRecursively(false);
		
		List<NetworkLobby.PlayerInfo> list = netLobby.GetRanking();
		gameOverLabel.text = list[list.Count-1].username + " WINS!!!";
		gameOverLabel.gameObject.SetActiveRecursively(true);
				
		if(Network.isServer) {
			restartButton.gameObject.SetActiveRecursively(true);
			if(nextCone != null) {
				Network.RemoveRPCs(nextCone.networkView.viewID);
				Network.Destroy(nextCone);
			}
		}
		
		if(Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("Game Over!");
		}
	}
	
	/// <summary>
	/// Calls Destroy on each pickableObject component, which removes that component and leaves its
	/// GameObject in place.
	/// </summary>
	private void destroyAllCones() {
		Object[] objs = FindObjectsOfType(typeof(pickableObject));
		for (int i = 0; i < objs.Length; i++) {
			Destroy (objs[i]);
		}
	}
	
	[RPC]
	public void ResetMultiLevel() {
		// Time.timeScale is global and survives a scene load, so the 0.25 set at game over is
		// undone before reloading.
		Time.timeScale = 1;
		Application.LoadLevel(Application.loadedLevelName);
	}
}
