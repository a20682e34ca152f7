/*
 * Spawns the player's car and connects it to the race systems. The model comes from defaultCar,
 * else the "car_body_model" preference, else the first carsList entry, and is loaded with
 * Resources.Load. Networked sessions create it with Network.Instantiate and only set its flag.
 * Offline play also marks it as the main player, fills its info board, seats a racer and toggles
 * ropes. Both paths then add missing helpers, register the car with MAIN, racingSystem, racingHUD
 * and the mini map, and finish with customisation, speedometer and plates.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectedCar2 : MonoBehaviour {
	public GameObject car;
	
	public string defaultCar = string.Empty;
	
	public bool createRacerFromGarage = false;
	public string racerPrefabName = "Racer";
		
	
	public void Start() {

		// Start is public and can be called directly; this check makes a disabled instance do
		// nothing.
		if (!enabled)
			return;
		
		string selectedCar = string.Empty;
		if(defaultCar != string.Empty){
			selectedCar = defaultCar;
		}
		else{
			selectedCar = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
		}
		// When both sources give an empty name, the first car in the carsList resource is used.
		if (selectedCar == string.Empty) {
			CarListData data = Resources.Load("carsList", typeof(CarListData)) as CarListData;
			selectedCar = data.cars[0].model;
		}
		
		GameObject model = (GameObject)Resources.Load(selectedCar);
		// A name with no matching resource logs an error and keeps any existing car.
		if(model == null){
			
			Debug.LogError("model : " + selectedCar + " not found ");
			return;
		}
		
		if (car != null)
			Destroy(car);
		
		// This object's own transform is used when no spawn points exist.
		Transform spawnTransform = transform;
		
		//multiplayer car instantiation
		GameObject spawnPoints = GameObject.Find("spawnPoints");
		NetworkLobby networkLobby = (NetworkLobby) FindObjectOfType(typeof(NetworkLobby));
		
		// pick a spawn point only if spawnPoints has child transforms
		if (spawnPoints != null && spawnPoints.transform.childCount > 0)
		{
			if (Network.isServer || Network.isClient)
			{
				// The network player id is parsed as the child index, so player "1" spawns at the
				// second child. There must be at least as many spawn points as players.
				spawnTransform = spawnPoints.transform.GetChild(int.Parse(Network.player.ToString()));
			}
			else 
			{
				spawnTransform = spawnPoints.transform.GetChild(0);
			}
		}
		
		//multiplayer Check
		if (Network.isServer || Network.isClient)
		{
			// The networked path skips the main-player, info board, racer and rope setup done
			// offline.
			car = (GameObject)Network.Instantiate(model, spawnTransform.position, spawnTransform.rotation, 0);
			
			GameObject driveRacer = utiles.findChildByName(car, "RacerFlagDrive");
			Transform racerFlagDriveTransform = null;
			if(driveRacer)
				racerFlagDriveTransform = driveRacer.transform;
			if (racerFlagDriveTransform != null){
				string texture = PlayerPrefsWrapper.GetString("driver_flag_texture", "flag_uae");
				racerFlagDriveTransform.gameObject.SendMessage("setFlagTextureTo", texture, SendMessageOptions.DontRequireReceiver);
			}
		}
		else {
			car = (GameObject)Instantiate(model, spawnTransform.position, spawnTransform.rotation);
			
			// mark the car as the main player
			PlayerInformation carInformer = car.GetComponent<PlayerInformation>();
			if(carInformer != null)
			{
				carInformer.Type = PlayerInformation.PlayerType.MainPlayerType;
			}
			
			
			Transform infoBoardTransform = car.transform.FindChild("InfoBoard");
			if(infoBoardTransform != null)
			{
				string carName = string.Empty;
				// The car name sent is always empty; the driver name comes from the "playerName"
				// preference.
				infoBoardTransform.gameObject.SendMessage("SetCarName", carName, SendMessageOptions.DontRequireReceiver);
				infoBoardTransform.gameObject.SendMessage("SetDriverName", PlayerPrefsWrapper.GetString("playerName"), SendMessageOptions.DontRequireReceiver);
			}	

			GameObject driveRacer = utiles.findChildByName(car, "RacerFlagDrive");
			Transform racerFlagDriveTransform = null;
			if(driveRacer)
				racerFlagDriveTransform = driveRacer.transform;
			if (racerFlagDriveTransform != null){
				string texture = PlayerPrefsWrapper.GetString("driver_flag_texture", "flag_uae");
				racerFlagDriveTransform.gameObject.SendMessage("setFlagTextureTo", texture, SendMessageOptions.DontRequireReceiver);
			}
			
			//racer childs
				GameObject racerSeatPostion = utiles.findChildByName(car, "RacerSeatPosition");
				Transform racerSeatPositionTransform = null;
				if(racerSeatPostion != null)
					racerSeatPositionTransform = racerSeatPostion.transform;
				// A racer is created here only when a RacerSeatPosition child exists and
				// createRacerFromGarage is off. Otherwise the garage racer is set later, during
				// customisation.
				if (racerSeatPositionTransform == null || createRacerFromGarage)
				{ 
				}
				else 
				{
					GameObject instantiatedObj = null;
					GameObject racerPrefab = (GameObject)Resources.Load(racerPrefabName);
					if (racerPrefab != null && racerSeatPositionTransform != null)
					{
						instantiatedObj = (GameObject)Instantiate(racerPrefab, racerPrefab.transform.position, racerPrefab.transform.rotation);
						instantiatedObj.transform.parent = racerSeatPositionTransform.transform;
						// The prefab's world position and rotation are reused as local offsets
						// under the seat.
						instantiatedObj.transform.localPosition = racerPrefab.transform.position;
						instantiatedObj.transform.localRotation = racerPrefab.transform.rotation;
						instantiatedObj.transform.localScale = racerPrefab.transform.localScale;
						PrepareRacer racer = instantiatedObj.GetComponent<PrepareRacer>();
						if (racer != null)
						{
							racer.vehicleType = "Buggy";
						}
					}
				}
			
			GameObject ropes = utiles.findChildByName(car, "ropes");
			// Ropes follow the racer prefab name, ignoring case. A name containing "jockey" shows
			// them, one containing "robot" hides them, and any other name leaves them as they are.
			if (racerPrefabName.ToLower().Contains("jockey"))
			{						
				if (ropes != null){
					ropes.SetActive(true);
				}
			}
			else if (racerPrefabName.ToLower().Contains("robot"))
			{
				if (ropes != null){
					ropes.SetActive(false);
				}
			}
		}
		// inform Spawner that it has a car
		OtherCarSpawner spawner = spawnTransform.gameObject.GetComponent<OtherCarSpawner>();
		// A spawner is found only when the chosen spawn transform carries an OtherCarSpawner; its
		// sparkFlag is copied to the checkpoint checker.
		if(spawner != null)
		{
			spawner.hasCar = true;
		}
		// car checkpoint checker
		CheckPointChecker check = car.GetComponent<CheckPointChecker>();
		// These helpers reuse a component the prefab already has and otherwise add one, so the
		// prefab's own settings are kept.
		if(check == null)
			check = car.AddComponent<CheckPointChecker>();
		
		if(spawner)
			check.sparkOnCollision = spawner.sparkFlag;
		
		
		// set spawn Point of this car
		MySpawnPointIs mySpawn = car.GetComponent<MySpawnPointIs>();
		// car to return to spawn
		if(mySpawn == null)
			mySpawn = car.AddComponent<MySpawnPointIs>();
		mySpawn.spawn = spawnTransform.gameObject;
		
		
		//define this car and check parent
		GameObject carParent = GameObject.Find("cars");
		
		// A scene object named "cars" is required; the car is placed under it.
		car.transform.parent = carParent.transform;
		
		UIPanel up = car.GetComponent<UIPanel>();
			
		if (up)
			Destroy(up);
		
		Transform tran = car.transform.FindChild("Label");
		if (tran != null) 
		{
			tran.gameObject.SetActiveRecursively(false);
		}
		
		GameObject main = GameObject.Find("MAIN");
		if (main)
		{
			// player car
			CarMain mainScript = main.GetComponent<CarMain>();
			
			if (mainScript)
			{
				mainScript.Cars[0] = car.GetComponent<CarControl>();
				mainScript.SelectCar(car.GetComponent<CarControl>());
			}
			
			// gui input
			RelayGUIInput relay = main.GetComponent<RelayGUIInput>();
			
			if (relay)
			{
				relay.CarObject = car;
			}
		}
		
		GameObject racingSystem = GameObject.Find("racingSystem");
		if (racingSystem)
		{
			RacingSystem system = racingSystem.GetComponent<RacingSystem>();
			
			if (system)
			{
				system.CarObject = car;
			}
		}
		
		GameObject miniMapCamera = GameObject.Find("miniMap/Camera");
		//  miniMap camera
		if (miniMapCamera)
		{
			MiniMap miniMap = miniMapCamera.GetComponent<MiniMap>();
			
			if (miniMap)
			{
				miniMap.target = car;
			}
		}
		OutOfRoadChecking outOfRoad = car.GetComponent<OutOfRoadChecking>();
		if(outOfRoad == null)
			outOfRoad = car.AddComponent<OutOfRoadChecking>();
		
		outOfRoad.forwardOnOutTo = new GameObject[1];
	    // Out-of-road events go to racingSystem and collisions go to racingHUD, each through a
	    // single-element array.
	    outOfRoad.forwardOnOutTo[0] = GameObject.Find("racingSystem");
		
		
		
		ForwardOnCollision forwardOnCollision = car.GetComponent<ForwardOnCollision>();
		if(forwardOnCollision == null)
			forwardOnCollision = car.AddComponent<ForwardOnCollision>();
		
		forwardOnCollision.to = new GameObject[1];
		forwardOnCollision.to[0] = GameObject.Find("racingHUD");
		
		
		// add car speed n fines
		CarSpeedFines speedFines = car.GetComponent<CarSpeedFines>();
		if(speedFines == null)
			car.AddComponent<CarSpeedFines>();
		
		
		//change layer
		Transform cone = car.transform.FindChild("cone");
		if (cone != null) 
		{
			cone.gameObject.layer = LayerMask.NameToLayer("miniMap");
			if(Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log(" car " + car.name + " cone is changed to layer " + LayerMask.NameToLayer("miniMap"));
		}
		
		
		// car to not respawn when idle
		PreventCarSpawnWhenIdle prevent = car.GetComponent<PreventCarSpawnWhenIdle>();
		if(prevent == null)
			car.AddComponent<PreventCarSpawnWhenIdle>();
		
		
		GameObject racingHUD = GameObject.Find("racingHUD");
		//  HUD
		if (racingHUD)
		{
			RacingHUD hud = racingHUD.GetComponent<RacingHUD>();
			if (hud)
			{
				hud.Car = car;
			}
		}
		//get Positions
		GameObject racingLine = GameObject.Find("RacingLine");
		if(racingLine){
			RacingLine line = racingLine.GetComponent<RacingLine>();
			if(line){
		        // Node positions are copied in order into CarMain.resetPositions, so three nodes
		        // give a three-element array. A MAIN object with CarMain is required whenever
		        // RacingLine exists.
		        List<RacingLineNode>  pl =  line.nodes;
				List<Vector3> posList = new List<Vector3>();
				foreach(RacingLineNode lp in pl){
					posList.Add(lp.position);
				}
			CarMain carMain = GameObject.Find("MAIN").GetComponent<CarMain>();
			carMain.resetPositions = posList.ToArray();
			}
		}
		
		AI4EdyVehiclePhysics tempAI = car.GetComponent<AI4EdyVehiclePhysics>();
		
		if(tempAI){
			// The AI's input is switched off for the player car, but its respawn rules stay on.
			// The car respawns after being stuck 2 seconds, when out of limits, or when driving
			// the wrong way. Collision avoidance is disabled.
			tempAI.applyInput = false;
			tempAI.proRacingAI.commonParameters.respawn.respawnOnStuck = true;
			tempAI.proRacingAI.commonParameters.respawn.respawnOutOfLimits = true;
			tempAI.proRacingAI.commonParameters.respawn.respawnOnWrongWay = true;
			tempAI.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2f;
			tempAI.proRacingAI.aiParameters.collisionAvoidance.enabled = false;
		}
		
		
		//oil
		Transform oilPrefab = car.transform.FindChild("NOS");
		if(oilPrefab)
		{
			oilPrefab.gameObject.SetActiveRecursively(false);
		}
		
		NearestRacingLineCalculation nrl = car.GetComponent<NearestRacingLineCalculation>();
		if(nrl == null)
		{
			nrl = car.AddComponent<NearestRacingLineCalculation>();
		}
		
		
		
		//customisation
		CustomizeCar customized = car.GetComponent<CustomizeCar>();
		if(customized == null)
		{
			customized = car.AddComponent<CustomizeCar>();
		}
		// Customisation, and the garage racer with it, is skipped in multiplayer.
		if(!NetworkLobby.IsMultiplayer())
		{
		customized.DoCustomize();
		
		//must be after customization because racer will always replaced
		if(createRacerFromGarage)
		{
		customized.SetItemWhichContains("racer", racerPrefabName);
		}
		
		}
		AttachSpeedo attachSpeedo = car.GetComponent<AttachSpeedo>();
		if(attachSpeedo == null)
			attachSpeedo =  car.AddComponent<AttachSpeedo>();
		
		KeepCarAroundMainPlayer keepCarAroundMainPlayer = car.GetComponent<KeepCarAroundMainPlayer>();
		// KeepCarAroundMainPlayer is removed from the player car; SpawnCamelCar adds it to AI cars
		// instead.
		if(keepCarAroundMainPlayer != null)
			Destroy(keepCarAroundMainPlayer);
		
		AttachPlate[] plateObjects = car.transform.GetComponentsInChildren<AttachPlate>();
		// Every AttachPlate in the car's hierarchy, the root included, loads its plate now.
		foreach(AttachPlate plateObject in plateObjects)
			plateObject.LoadPlateNow();
	}

}
