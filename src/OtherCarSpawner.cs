/*
 * Spawns one AI opponent car at this spawner's transform, outside networked play. Start takes the
 * last entry of the "OpponentList" preference and writes the list back without it. In career mode
 * it pairs that entry with an opponent from the eventsList asset. It then loads and instantiates
 * the model and reconfigures it: driver seat, AI tuning, checkpoints, race registration, plates,
 * info board, flag, customisation and mobile quality cuts. Each spawner removes one entry, so
 * spawners that run Start in turn consume the list from its end.
 */
using UnityEngine;

public class OtherCarSpawner : MonoBehaviour 
{

	public enum	LineType {
		Left,
		Center,
		Right
	};
	
	public LineType		spawnAtLine = LineType.Left;
	/// <summary>
	/// When true, no driver prefab goes into the seat; after customisation, the item containing
	/// "racer" is set to racerPrefabName instead.
	/// </summary>
	public bool			createRacerFromGarage	= false;
	
	public GameObject	model;
	public bool autoCreattion = false;	
	/// <summary>
	/// Becomes true once a car is instantiated; a spawner that starts with it true spawns nothing.
	/// </summary>
	public bool hasCar = false;
	
	public int	 		id				= 0;
	
	public GameObject	car;
	/// <summary>
	/// Resources path of the spawned model, later passed to CustomizeCar as owner.
	/// </summary>
	string				modelName = "";

	/// <summary>
	/// Resources path of the driver prefab. Its lowercase text also decides the "ropes" child:
	/// shown for "jockey", hidden for "robot".
	/// </summary>
	public string racerPrefabName = "Racer";
	
	/// <summary>
	/// Gates both the low-quality PrepareRacer cut and the Android/iPhone component trimming at the
	/// end of Start.
	/// </summary>
	public bool optimizeAICarsOnMobile = true;
	
	public bool sparkFlag=true;
	/// <summary>
	/// Copied into the AI traits' anticipation value.
	/// </summary>
	public int anticipationLevel = 1;
	
	void Awake () {
		enabled = true;
	}
	
	void Start () 
	{
		if(!enabled || hasCar) {
			return;
		}
		
		// if spawner is in slot 0, don't instantiate, it's the image of the player's car
		Transform spawnerSlot0 = this.transform.parent.GetChild(0);
		// Compares by reference, so the spawner must have a parent; the first child of that parent
		// never spawns.
		if(spawnerSlot0 == this.transform) {
			return;
		}
		
		// PlayerPrefs.GetInt returns 0 when the key is absent, which falls into the lowest tiers
		// below.
		int quality = PlayerPrefs.GetInt( "DeviceCPUQuality" );
		
		string		oppListStr 	= PlayerPrefsWrapper.GetString("OpponentList", "");
		string		achieveName = PlayerPrefsWrapper.GetString("EventID", "Event 0");
		// Lowercased so the "career", "quickrace" and "practice" checks below are
		// case-insensitive.
		string		achieveMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace").ToLower ();
		string 		difficulyLevel = PlayerPrefsWrapper.GetString("difficulty").ToLower();
		
		
		GameInfoData gameInfo 		= (GameInfoData) Resources.Load("eventsList", typeof(GameInfoData));
		GameInfo[] gameList   				= gameInfo.gameList;
		
		// Used as is outside career mode; the opponent's text fields are blanked below.
		GameInfo achieveGame 			= new GameInfo();
		Opponent currentOpponent 			= new Opponent();
		
		string opponentModel = "";
		string upgrade = "";
		// An empty queue means nothing to spawn, so parsing never sees an empty list.
		if(oppListStr == string.Empty) { 
			return;
		}
		
		string[]	oppList 	= oppListStr.Split(';');
		// Splits the last entry: "a;b;CarX-upgrade-2" gives model "CarX" and upgrade "2". An entry
		// without "-upgrade-" has no str[1], and indexing it throws.
		string[] str = oppList[oppList.Length-1].Split(new string[]{"-upgrade-"},System.StringSplitOptions.None);

		opponentModel =  str[0];
		upgrade = str[1];
		
		
		currentOpponent.name 			= string.Empty;
		currentOpponent.image			= string.Empty;
		currentOpponent.flag 			= string.Empty;
		currentOpponent.plateCode  		= string.Empty;
		currentOpponent.plateNumber 	= string.Empty;
		
		if(achieveMode == "career")
		{
			// Matches gameID to EventID case-insensitively; with no match, achieveGame stays the
			// default instance.
			foreach(GameInfo item in gameList) {
				if(item.gameID.ToLower() == achieveName.ToLower()) {
					achieveGame = new GameInfo(item);
					break;
				}
			}
			
			// Counts from the front of the event's opponents as the queue shrinks. With 5
			// opponents and 5 entries left the index is 0; with 2 left it is 3.
			int oppIndex = achieveGame.oppList.Count-oppList.Length;
			currentOpponent = new Opponent(achieveGame.oppList[oppIndex]);
			if(currentOpponent.name.ToLower() == "fierce" && Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("TODO: Fierce should always get one of the best cars.");
		}
		
		
		// Model and upgrade always come from the queue entry, replacing any values copied from the
		// event data. int.Parse throws if the upgrade text is not a number.
		currentOpponent.model = opponentModel;
		currentOpponent.upgrade = int.Parse(upgrade);
		
		
		
		// Rebuilds the list without its last entry, so the next spawner takes the entry before it.
		// With one entry left, an empty string is saved and later spawners return early.
		string tmp = "";
		for(int i=0; i<oppList.Length-1; i++) {
			if(i == 0)
				tmp = oppList[i];
			else
				tmp = tmp + ";" + oppList[i];
		}
		PlayerPrefsWrapper.SetString("OpponentList", tmp);
		
		// In a client or server session nothing is spawned and hasCar stays false.
		if(Network.isClient || Network.isServer) {
			
		} else {
			modelName 	= currentOpponent.model;
			// Replaces any inspector-assigned model with the one loaded by name.
			model 		= (GameObject) Resources.Load(modelName);
				
			car = (GameObject) Instantiate(model);
			
            PlayerInformation info = car.GetComponent<PlayerInformation>();
            if(info != null)
            {
                info.Type = PlayerInformation.PlayerType.AIPlayerType;
            }

			hasCar = true;
			// The model must have a "cone" child, because it is dereferenced without a check. Its
			// first material is tinted red.
			GameObject cone = car.transform.FindChild("cone").gameObject;

			MeshRenderer rendererCone = cone.GetComponent<MeshRenderer>();
			rendererCone.materials[0].color = Color.red;

			GameObject cars = GameObject.Find("cars");
			// Reparents under a scene object named "cars" when one exists, and removes the car's
			// UIPanel only in that case.
			if( cars != null ) 
			{
				car.transform.parent = cars.transform;
				
				UIPanel panel = car.GetComponent<UIPanel>();
				if(panel)
					Destroy(panel);
			}
			
			
			// World pose is copied from the spawner after reparenting.
			car.transform.position 		= transform.position;
			car.transform.rotation 		= transform.rotation;

			Transform miniMapCone = car.transform.FindChild("cone");
			if((miniMapCone != null)){
				// Moves the cone onto the "miniMap" layer.
				miniMapCone.gameObject.layer = LayerMask.NameToLayer("miniMap");
			}
			
			GameObject racer 	= utiles.findChildByName(car, "RacerSeatPosition" );
			Transform seat 		= null;
			if( racer != null ) 
			{
				seat 				= racer.transform;
			}
			
			
			// A driver is built only when the model has a "RacerSeatPosition" child and
			// createRacerFromGarage is off.
			if( seat == null || createRacerFromGarage)
			{
				// nothing
			}
			else
			{	
			
				
				GameObject racerprefab 	= null;
				racerprefab 			= (GameObject) Resources.Load(racerPrefabName);
				
				
				GameObject newracerprefab 	= null;
				if(racerprefab != null && seat != null)
				{
					newracerprefab 	= (GameObject) Instantiate(racerprefab, racerprefab.transform.position, racerprefab.transform.rotation);
				
					// The prefab's own world position and rotation, plus its local scale, are
					// reused as offsets relative to the seat.
					newracerprefab.transform.parent 			= seat.transform;
					newracerprefab.transform.localPosition 	= racerprefab.transform.position;
					newracerprefab.transform.localRotation 	= racerprefab.transform.rotation;
					newracerprefab.transform.localScale 		= racerprefab.transform.localScale;
				
					PrepareRacer prepare = newracerprefab.GetComponent<PrepareRacer>();
					if(prepare != null) 
					{
						prepare.vehicleType = "Buggy";
					
#region this will reduce the processing on mobile. should turn prepareRacer off after initaializationg				
						// At quality below 50, PrepareRacer is switched off right after spawning.
						if(optimizeAICarsOnMobile && quality < 50) {
							prepare.enabled = false;
						}
#endregion	
					}
				}
			}
			GameObject ropes = utiles.findChildByName(car, "ropes" );
			if(racerPrefabName.ToLower().Contains("jockey"))
			{
				
				if(ropes!=null) ropes.SetActive(true);
			}
			else if(racerPrefabName.ToLower().Contains("robot"))
			{
				if(ropes!=null) ropes.SetActive(false);
			}
				
			
			Transform tmpLabel = car.transform.FindChild("Label");
			if( tmpLabel != null ) 
			{
				UILabel label = tmpLabel.gameObject.GetComponent<UILabel>();
				
				// Assumes the "Label" child carries a UILabel.
				label.text = "AI";
				
			}
			
			AI4EdyVehiclePhysics carAi = car.GetComponent<AI4EdyVehiclePhysics>();
			if(carAi)
			{
				// Respawn after 2 s stuck and collision avoidance off. Integer Random.Range
				// excludes 100, so steering sensibility lands between 0.50 and 0.99.
				carAi.proRacingAI.commonParameters.respawn.timeStuckTillRespawn 	= 2.0f;
				
				carAi.proRacingAI.aiParameters.collisionAvoidance.enabled 	= false;
				carAi.proRacingAI.aiParameters.traits.steeringSensibility 	= 0.01f * (Random.Range(50, 100));
				carAi.proRacingAI.aiParameters.traits.anticipation			= anticipationLevel;
			}
			
			CheckPointChecker checkPointChecker 	= car.GetComponent<CheckPointChecker>();
			if(checkPointChecker == null)
			{
				// Added when the model lacks one, so every spawned car has a CheckPointChecker
				// carrying sparkFlag.
				checkPointChecker 	= car.AddComponent<CheckPointChecker>();
			}
			checkPointChecker.sparkOnCollision = sparkFlag;
			
			//Connect to racing System
			RacingSystem system 	= FindObjectOfType(typeof (RacingSystem) ) as RacingSystem;
			// Registered as an AI car only when the scene has a RacingSystem.
			if( system != null )
			{
				system.aiCars.Add(car);
			}
			
			MySpawnPointIs mine = car.GetComponent<MySpawnPointIs>();
			if(mine == null)
				mine = car.AddComponent<MySpawnPointIs>();
			
			// Records this spawner on the car.
			mine.spawn = gameObject;
			
			Transform fire = car.transform.FindChild("fire");
			if( fire ) 
			{
				// Removes the "fire" child and the CarSound_p component from the AI car.
				DestroyObject(fire.gameObject);
			}
			
			CarSound_p fireAudio 	= car.GetComponent<CarSound_p>();
			if(fireAudio) 
			{
				Destroy(fireAudio);
			}
			
			CarAntiRoll antiRol = car.GetComponent<CarAntiRoll>();
			if(antiRol == null)
				antiRol = car.AddComponent<CarAntiRoll>();
			
			// Limits anti-roll to ±30 on both X and Z.
			antiRol.minX = -30;
			antiRol.maxX = 30;
			antiRol.minZ = -30;
			antiRol.maxZ = 30;
			
			Transform NOS = car.transform.FindChild("NOS");
			if(NOS) 
			{
				// Deactivates the "NOS" child and all of its children.
				NOS.gameObject.SetActiveRecursively(false);
			}

			CarSound soundControl = car.GetComponent<CarSound>();
			if(soundControl) 
			{
				soundControl.BodyImpactAudio = null;
			}
			
			AttachSpeedo speedoControl = car.GetComponent<AttachSpeedo>();
			if(speedoControl != null)
			{
				// The speedometer component is removed from AI cars.
				Destroy(speedoControl);
			}
			
			TrackListData trackListData = (TrackListData) Resources.Load("tracksList", typeof(TrackListData));
			// Looks up track data by the loaded scene's name; it supplies plate type and flag
			// below.
			TrackData trackInfo = trackListData.GetDataOf(Application.loadedLevelName);
			
			
			PlateData plateData = null;
			
			AttachPlate[] plateAttachs = car.transform.GetComponentsInChildren<AttachPlate>();
			// The first AttachPlate creates the plate data and every later one copies it, so all
			// plates on a car match. With a track plate type, career mode uses the opponent's code
			// and number and other modes a random plate. Without one, career uses the opponent's
			// plate in the default style and other modes a random plate.
			for(int i=0; i<plateAttachs.Length; i++) 
			{
				if(i==0)
					plateData = null;
				
				AttachPlate plateAttach = plateAttachs[i];
				
				if(!string.IsNullOrEmpty(trackInfo.plateType)) 
				{
					// if the track has a plate type, assign it (for example an arabic track gets an arabic plate)
					if(plateAttach != null) 
					{
						if(i==0) {//for the first rander we should use existing codes and numbers
							if(achieveMode =="career")
							{
								// Code and number joined by a space, e.g. "A" and "123" give "A
								// 123".
								string plateStr = currentOpponent.plateCode+" "+currentOpponent.plateNumber;
								plateData = plateAttach.SetPlate(plateStr, trackInfo.plateType);		
							}
							else {
								plateData = plateAttach.SetRandomPlate(trackInfo.plateType);		
							}
						} else {//for other rendereres we should compy what we already rendered.
							plateAttach.setPlateData(plateData);
							plateAttach.checkifLoadingIsRequired();
							plateAttach.UpdatePlate();
						}
					}
				}
				else if(achieveMode =="career")
				{
					if(currentOpponent != null) {
						string plateStr = currentOpponent.plateCode+" "+currentOpponent.plateNumber;
						
						if(plateAttach != null) 
						{
							if(i==0) {//for the first rander we should use existing codes and numbers
							plateData = plateAttach.SetPlate(plateStr);
							
							} else {//for other rendereres we should compy what we already rendered.
								plateAttach.setPlateData(plateData);
								plateAttach.checkifLoadingIsRequired();
								plateAttach.UpdatePlate();
							}
						
						}
					} else {
						
						if(plateAttach != null) 
						{
							if(i==0) {
								plateData = plateAttach.SetRandomPlate();
							}
							else {
								plateAttach.setPlateData(plateData);	
								plateAttach.checkifLoadingIsRequired();
								plateAttach.UpdatePlate();
							}
						}
					}
					
				}
				else 
				{
					if(plateAttach != null) { 	
						if(i==0) {
							plateData = plateAttach.SetRandomPlate();
						}
						else {
							plateAttach.setPlateData(plateData);
							
							plateAttach.checkifLoadingIsRequired();
							plateAttach.UpdatePlate();
						}
			
					}
				}
			}
			
			//infoboard
			Transform infoBoard = car.transform.FindChild("InfoBoard");
			if(infoBoard != null && currentOpponent != null) {
				// Messages tolerate missing receivers, and the car name is always blanked.
				// Quickrace and practice get a random board; other modes get the opponent's driver
				// name. The image name is always sent, and it is empty outside career.
				infoBoard.gameObject.SendMessage("SetCarName", string.Empty, SendMessageOptions.DontRequireReceiver);
				if(achieveMode == "quickrace" || achieveMode =="practice")
				{
					infoBoard.gameObject.SendMessage("SetRandomBoard", SendMessageOptions.DontRequireReceiver);
				}
				else 
				{
					infoBoard.gameObject.SendMessage("SetDriverName", currentOpponent.name, SendMessageOptions.DontRequireReceiver);
				}
				infoBoard.gameObject.SendMessage("SetImageName", currentOpponent.image, SendMessageOptions.DontRequireReceiver);
				
			}
			
			
			GameObject flagDrive 	=  utiles.findChildByName(car, "RacerFlagDrive");  
			Transform flagObj 	= null;
			if(flagDrive )
			{
				flagObj = flagDrive.transform;
			}
				
			if( flagObj != null ) 
			{
				// The track's flag wins when set; otherwise the opponent's flag is used, which is
				// empty outside career.
				if(string.IsNullOrEmpty(trackInfo.flag)) {
					flagObj.gameObject.SendMessage("setFlagTextureTo", currentOpponent.flag, SendMessageOptions.DontRequireReceiver);
				} else {
					flagObj.gameObject.SendMessage("setFlagTextureTo", trackInfo.flag, SendMessageOptions.DontRequireReceiver);
				}
			}
			
			CustomizeCar customizeCar = car.GetComponent<CustomizeCar>();
			if(customizeCar == null) 
			{
				customizeCar = car.AddComponent<CustomizeCar>();
			}
			// The owner is the model's Resources path, and isAI is set true just below.
			customizeCar.owner 		= modelName;
			
			customizeCar.isAI		= true;
			
			KeepCarAroundMainPlayer fixPosition = car.GetComponent<KeepCarAroundMainPlayer>();
			// Adds KeepCarAroundMainPlayer, BlockPlayer and CarsAvoid when missing, so each
			// spawned car has all three.
			if(fixPosition == null) {
				fixPosition = car.AddComponent<KeepCarAroundMainPlayer>();
			}
			
			BlockPlayer blockPlayer = car.GetComponent<BlockPlayer>();
			if(blockPlayer == null)
			{
				blockPlayer = car.AddComponent<BlockPlayer>();
			}
			
			CarsAvoid carsAvoid = car.GetComponent<CarsAvoid>();
			if(carsAvoid == null) {
				carsAvoid = car.AddComponent<CarsAvoid>();
			}
			
			// The queued upgrade level is assigned before random customisation runs.
			customizeCar.upgrade = currentOpponent.upgrade;
			customizeCar.DoRandomCustomize();
			
			
			if(createRacerFromGarage) {
				// Runs after random customisation, selecting by name the item containing "racer".
				customizeCar.SetItemWhichContains("racer", racerPrefabName);
			}			
			
			
			// isAI was set true above, so every child of the seat, including a placed driver,
			// receives RandomizeMe.
			if(customizeCar.isAI)
			{
				if(seat != null) {
					foreach(Transform child in seat)
					{
						child.gameObject.SendMessage("RandomizeMe", SendMessageOptions.DontRequireReceiver);
					}
				}
	
			}
			
			if(optimizeAICarsOnMobile)
			{
				// Only on Android and iPhone. Quality 0–30 disables all AI visuals, 31–70
				// re-enables suspension visuals and raycasts, and 71–100 leaves visuals unchanged.
				// Sounds, cameras, speed fines, road checking and speedometer are disabled in
				// every tier.
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
				{
					// disable some components for the AI cars on mobile platforms
					
					CarVisuals visuals = car.GetComponent<CarVisuals>();
					if(visuals) 
					{
	#region very low
						if(quality>=0 && quality<=30) {//very low
							// everything is disabled by default
							visuals.DisableAllVisualForAI();
							
						}
	#endregion
						
	#region high / medium
						else if(quality>=31 && quality<=70) {//medium
							// enable suspension visuals
							visuals.disableSuspensionVisuals = false;
							visuals.disableRaycast = false;
						}
						else if(quality>=71 && quality<=100) {//high
							// nothing is needed, everything enabled by default
						}
	#endregion
					}
					
					// disable sounds
					CarSound sound = car.GetComponent<CarSound>();
					if(sound) 
					{
						sound.enabled = false;
					}
					
					CarSound_p soundX = car.GetComponent<CarSound_p>();
					if(soundX) 
					{
						soundX.enabled = false;
					}
					
					CarCameras cameras = car.GetComponent<CarCameras>();
					if(cameras) 
					{
						cameras.enabled = false;
					}
					
					CarSpeedFines speedFines = car.GetComponent<CarSpeedFines>();
					if(speedFines)
					{
						speedFines.enabled = false;
					}
					
					OutOfRoadChecking roadChecking = car.GetComponent<OutOfRoadChecking>();
					if(roadChecking) 
					{
						roadChecking.enabled = false;
					}
					
					AttachSpeedo speedo = car.GetComponent<AttachSpeedo>();
					if(speedo) {
						speedo.enabled = false;
					}
				}
			
			}
			
		}
		
	}
}
