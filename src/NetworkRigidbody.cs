/*
 * Keeps a networked car in step between its owner and the other peers. When the owner's instance
 * is created, it sends buffered RPCs that set the car up on every peer: parenting, AI and sound
 * changes, owner, name, number plate, racer model and info board. Each network tick the owner
 * writes its pose, velocities and driving inputs. Receivers replay the inputs into CarControl and
 * push the pose into a 20-slot history. Update then plays the pose back on remote copies slightly
 * in the past, either interpolating between buffered states or briefly extrapolating from the
 * newest one. Pause and resume RPCs freeze every copy in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class NetworkRigidbody : MonoBehaviour 
{
	public bool sendVel = true;	
	
    public string name;
	/// <summary>
	/// Snapshot of the driving inputs last read from the stream, which Update reapplies to
	/// CarControl every frame on non-owners.
	/// </summary>
	internal struct CarInput
	{
		public float 		motorInput;						
		public float 		steerInput;						
		public int 			gearInput;			
		public float 		brakeInput;	
		public float		handbrakeInput;	
		public bool 		flagOut;
	}
	
	CarInput lastCarInput = new CarInput();
	
	// Are we sparking if we hit stuff?
	public bool sparkFlag = true;

    private int oneTimeDone = 0;
	
    public NetworkPlayer owner;
    public string playerId;

	public string racerPrefabName = "Racer";

    public CarControl carControl = null;

	/// <summary>
	/// Shared counter that gives each instance an increasing myId in Awake; myId is used only in
	/// the start log message.
	/// </summary>
	static int id = 0;
	int myId;
	private int m_TimestampCount;

    void Start()
    {
		if(Manager.Instance != null)
		if(!Manager.Instance.Release)
		Debug.Log("start is called for " + myId);

        // Outside a client or server session the component disables itself, so Update does no
        // playback offline.
        if (!Network.isClient && !Network.isServer)
        {
            enabled = false;
        }

		ai = GetComponent<AI4EdyVehiclePhysics>();
    }

    void Awake()
    {
		myId = id;
		id++;
		oneTimeDone=0;

		// These components are cached here so the RPCs and serialization below can use them; ai is
		// cached later, in Start.
		carControl = GetComponent<CarControl>();

        plate = gameObject.GetComponentInChildren<AttachPlate>();
    }

    void OnNetworkInstantiate(NetworkMessageInfo info)
    {
        // Only the owner's instance broadcasts the setup. AllBuffered also runs each RPC on the
        // sender and replays it to peers that join later, so every copy, including the owner's
        // own, goes through the same initialization.
        if (networkView.isMine)
        {
            networkView.RPC("receiveInit", RPCMode.AllBuffered);

            owner = Network.player;
            networkView.RPC("receiveOwner", RPCMode.AllBuffered, Network.player);
			
			name 	= PlayerPrefsWrapper.GetString("playerName");
			networkView.RPC("receiveName", RPCMode.AllBuffered, name);

            if (plate != null)
            {
                plate.LoadPlateNow();
                plateData = plate.getPlateData();

                if (plateData != null)
                {

                    // The plate is sent as three space-separated parts that receiveNumberPlate
                    // splits back by index, so code, number and model must each be free of spaces.
                    string data = plateData.code + " " + plateData.number + " " + plateData.model;
                    networkView.RPC("receiveNumberPlate", RPCMode.AllBuffered, data);
                }
            }

            // This local shadows the field, so the RPC carries an empty string; receiveRacer
            // ignores its argument and loads its own racerPrefabName field instead.
            string racerPrefabName = "";

            networkView.RPC("receiveRacer", RPCMode.AllBuffered, racerPrefabName);

            Transform p = transform.FindChild("InfoBoard");

            if (p != null)
            {
                // The owner fills its own info board directly, then sends the same three values so
                // other peers fill theirs.
                string selectedCar = PlayerPrefsWrapper.GetString("car_body_model", string.Empty);
				string playerName = PlayerPrefsWrapper.GetString("playerName");
                string playerImage = PlayerPrefsWrapper.GetString("playerImage", string.Empty);

                p.gameObject.SendMessage("SetCarName", selectedCar, SendMessageOptions.DontRequireReceiver);
                p.gameObject.SendMessage("SetDriverName", playerName, SendMessageOptions.DontRequireReceiver);
                p.gameObject.SendMessage("SetImageName", playerImage, SendMessageOptions.DontRequireReceiver);

                networkView.RPC("receiveBoardInfo", RPCMode.AllBuffered, selectedCar, playerName, playerImage);
            }

            GameObject flagObj = utiles.findChildByName(gameObject, "RacerFlagDrive");

            Transform racerFlag = null;

            if (flagObj)
            {
                racerFlag = flagObj.transform;
            }

            if (racerFlag != null)
            {
                string flagText = PlayerPrefsWrapper.GetString("driver_flag_texture");

                racerFlag.gameObject.SendMessage("setFlagTextureTo", flagText, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

	[RPC]
    void receiveInit()
    {
		// Moves the car under the scene object named "cars".
		GameObject carsObj = GameObject.Find("cars");
		transform.parent = carsObj.transform;

        UIPanel panel = GetComponent<UIPanel>();

        if (panel)
        {
            Destroy(panel);
        }
		
		Transform t = transform.FindChild("cone");
		
		if(t != null)
		{
			t.gameObject.layer = LayerMask.NameToLayer("miniMap");
			// The cone is given a new material of its own before it is tinted red and put on the
			// miniMap layer, so the tint is not applied to a material other renderers hold.
			t.renderer.material = new Material(t.renderer.material);
			t.renderer.material.color = Color.red;
		}
		
		RacingSystem	rs = (RacingSystem)FindObjectOfType(typeof(RacingSystem));
		
		if(rs != null)
		{	
			// Registers the car in RacingSystem.aiCars when a RacingSystem exists.
			rs.aiCars.Add(gameObject);
		}
		
		AI4EdyVehiclePhysics an = gameObject.GetComponent<AI4EdyVehiclePhysics>();
		
		if(an)
		{
			// The AI component stays on the car but stops applying its own input, respawning and
			// avoiding collisions, which leaves driving to the synced inputs.
			an.applyInput = false;
			an.proRacingAI.commonParameters.respawn.respawnOnStuck = false;
			an.proRacingAI.commonParameters.respawn.respawnOutOfLimits = false;
			an.proRacingAI.commonParameters.respawn.respawnOnWrongWay = false;
			an.proRacingAI.commonParameters.respawn.timeStuckTillRespawn = 2f;
			an.proRacingAI.aiParameters.collisionAvoidance.enabled = false;
		}
		
		CheckPointChecker cc = gameObject.GetComponent<CheckPointChecker>();
		
		if(cc == null)
		{
			// Adds a CheckPointChecker when one is absent and copies sparkFlag into its collision
			// spark setting.
			cc = gameObject.AddComponent<CheckPointChecker>();
		}
		
		cc.sparkOnCollision = sparkFlag;
		
		Transform fire = gameObject.transform.FindChild("fire");
		
		if(fire)
		{
			// Removes the fire effect and the CarSound_p component, and deactivates the NOS child,
			// on every copy.
			Destroy(fire.gameObject);
		}
		
		CarSound_p	sps = gameObject.GetComponent<CarSound_p>();
		
		if(sps)
		{
			Destroy(sps);
		}

		Transform nos = transform.FindChild("NOS");

		if (nos)
		{
			nos.gameObject.SetActiveRecursively(false);
		}
    }

    [RPC]
    void receiveOwner(NetworkPlayer owner)
    {
        this.owner = owner;
    }
	
	[RPC]
	void receiveName(string name)
	{
	    this.name = name;	
	}
	
	[RPC]	
	void receiveNumberPlate(string data)
	{
		// Expects the three space-separated parts built in OnNetworkInstantiate; fewer parts make
		// the index reads throw.
		string[] p = data.Split(' ');
		plateData.code = p[0];
		plateData.number = p[1];
		plateData.model = p[2];
		
		plate.setPlateData(plateData);
		plate.checkifLoadingIsRequired();
		plate.UpdatePlate();
	}
	
	[RPC]
	void receiveRacer(string data)
	{
        GameObject seatObj = utiles.findChildByName(gameObject, "RacerSeatPosition");

        Transform racerPos = null;

        if (seatObj != null)
        {
            racerPos = seatObj.transform;
        }
				
		if(racerPos == null)
		{
			Debug.LogError("Racer seat position not found.");
		}
		else
		{
			GameObject instanceObj = null;
			// Loads the racer prefab from Resources by the racerPrefabName field (default
			// "Racer"). It is instantiated at the prefab's own pose, then parented under the seat,
			// and its PrepareRacer is set to "Buggy".
			GameObject obj = (GameObject)Resources.Load(racerPrefabName);
			
			if(obj != null)
			{
				if(racerPos != null)
				{
					instanceObj = (GameObject)Instantiate(obj, obj.transform.position, obj.transform.rotation);
				}
			}		
			
			if(instanceObj != null)
			{
				instanceObj.transform.parent = racerPos.transform;
				
				PrepareRacer pr = instanceObj.GetComponent<PrepareRacer>();
				
				if(pr != null)
				{
					pr.vehicleType = "Buggy";
				}
			}
		}

        GameObject ropeObj = utiles.findChildByName(gameObject, "ropes");

        // Case-insensitive match on the prefab name: "jockey" shows the ropes, "robot" hides them,
        // and any other name leaves them as they were.
        if (racerPrefabName.ToLower().Contains("jockey"))
        {
            if (ropeObj != null)
            {
                ropeObj.SetActive(true);
            }
        }
        else if (racerPrefabName.ToLower().Contains("robot"))
        {
            if (ropeObj != null)
            {
                ropeObj.SetActive(false);
            }
        }
	}

    [RPC]
    void receiveBoardInfo(string selectedCar, string driverName, string playerImage)
    {
        Transform p = transform.FindChild("InfoBoard");

        if (p != null)
        {
            p.gameObject.SendMessage("SetCarName", selectedCar, SendMessageOptions.DontRequireReceiver);
            p.gameObject.SendMessage("SetDriverName", driverName, SendMessageOptions.DontRequireReceiver);
            p.gameObject.SendMessage("SetImageName", playerImage, SendMessageOptions.DontRequireReceiver);
        }
    }
	
	void OnPause()
	{		
		// Pausing broadcasts receivePause to all peers when networked. It then pauses every
		// currently playing AudioSource and remembers it, so OnResume restarts only those.
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("receivePause", RPCMode.AllBuffered);
		}
		
		allPlayedAudio.Clear();
		
		AudioSource[] objs = ((AudioSource[])FindObjectsOfType(typeof(AudioSource)));
		
		foreach(AudioSource s in objs )
		{
			if(s.isPlaying)
			{
				allPlayedAudio.Add(s);
				s.Pause();
			}
		}		
	}
	
	[RPC]
	void receivePause()
	{		
		// Records the local pose so Update can pin the car there each frame until receiveResume
		// clears freez.
		freez = true;
		freezPos = transform.localPosition;
		freezRot = transform.localRotation;
	}
	
	void OnResume()
	{
		if(Network.isClient || Network.isServer)
		{
			networkView.RPC("receiveResume", RPCMode.AllBuffered);
		}
		
		foreach(AudioSource s in allPlayedAudio)
		{
			// Sources destroyed while paused test false and are skipped.
			if(s)
				s.Play();
		}		
		
		allPlayedAudio.Clear();		
	}

	
	[RPC]
	void receiveResume()
	{
		freez = false;
	}

	//Delay is added for compensate laggy
	public double m_InterpolationBackTime = 0.2;
	/// <summary>
	/// Both playback values are recomputed from Network.sendRate in every Update on non-owners.
	/// </summary>
	public double m_ExtrapolationLimit = 0.5;
	AI4EdyVehiclePhysics	ai = null;

	bool	freez = false;
	Vector3 freezPos;
	Quaternion freezRot;
	
	//Owner's intevals
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        Vector3 syncPosition = Vector3.zero;
        Vector3 syncVelocity = Vector3.zero;
        Quaternion syncRotation = Quaternion.identity;
        Vector3 syncAngularVelocity = Vector3.zero;

        // Writer and reader must serialize the same values in the same order: position, velocity,
        // rotation, angular velocity, then motor, steer, gear, brake, handbrake and flagOut. A
        // mismatch shifts every later value.
        if (stream.isWriting)
        {
			syncPosition = transform.position;
			syncRotation = transform.rotation;
			
			syncVelocity = rigidbody.velocity;
			syncAngularVelocity = rigidbody.angularVelocity;
			
			stream.Serialize(ref syncPosition);
			stream.Serialize(ref syncVelocity);
			stream.Serialize(ref syncRotation);
			stream.Serialize(ref syncAngularVelocity);
			
			float motorInput 		= carControl.motorInput;						
			float steerInput 		= carControl.steerInput;						
			int gearInput 			= carControl.gearInput;			
			float brakeInput 		= carControl.brakeInput;
			float handBrakeInput 	= carControl.handbrakeInput;
			bool flagOut			= carControl.flagOut;
			
			stream.Serialize(ref motorInput);
			stream.Serialize(ref steerInput);
			stream.Serialize(ref gearInput);
			stream.Serialize(ref brakeInput);
			stream.Serialize(ref handBrakeInput);
            stream.Serialize(ref flagOut);            
        }
        else
        {
			//Client
			
			if(ai != null)
			{
				// Receiving updates switches off the AI's own input on this copy.
				ai.applyInput = false;
			}
			
			stream.Serialize(ref syncPosition);
			stream.Serialize(ref syncVelocity);
			stream.Serialize(ref syncRotation);
			stream.Serialize(ref syncAngularVelocity);
			
			// Inputs are read straight into CarControl and also copied into lastCarInput, which
			// Update reapplies each frame.
			stream.Serialize(ref carControl.motorInput);
			stream.Serialize(ref carControl.steerInput);
			stream.Serialize(ref carControl.gearInput);
			stream.Serialize(ref carControl.brakeInput);
			stream.Serialize(ref carControl.handbrakeInput);
			stream.Serialize(ref carControl.flagOut);
			
			lastCarInput.motorInput 		= carControl.motorInput;						
			lastCarInput.steerInput 		= carControl.steerInput;						
			lastCarInput.gearInput 			= carControl.gearInput;			
			lastCarInput.brakeInput 		= carControl.brakeInput;
			lastCarInput.handbrakeInput 	= carControl.handbrakeInput;
			lastCarInput.flagOut			= carControl.flagOut;
			
			// Shift buffer contents, oldest data erased, 18 becomes 19, ... , 0 becomes 1
            for (int i = m_BufferedState.Length - 1; i >= 1; i--)
            {
                m_BufferedState[i] = m_BufferedState[i - 1];
            }

            // Save currect received state as 0 in the buffer, safe to overwrite after shifting
            State state;
            // info.timestamp is the sender's network time for this update, on the same clock
            // Update compares against Network.time.
            state.timestamp = info.timestamp;
            state.pos = syncPosition;
            state.velocity = syncVelocity;
            state.rot = syncRotation;
            state.angularVelocity = syncAngularVelocity;
            m_BufferedState[0] = state;

            // Increment state count but never exceed buffer size
            lastReceiveTime = Network.time;
            // m_TimestampCount grows by one per update until it reaches 20 and marks how many
            // slots hold received data.
            m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);

            // Check integrity, lowest numbered state in the buffer is newest and so on
            for (int i = 0; i < m_TimestampCount - 1; i++)
            {
                // An older slot with a newer timestamp than the slot before it is only logged,
                // outside Release builds; the buffer is not reordered.
                if (m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp)
                {
									if(Manager.Instance != null)
									if(!Manager.Instance.Release)
                    Debug.Log("State inconsistent");
                }
				
            }			
        }
    }

    /// <summary>
    /// One received snapshot: sender time, world position, velocity, rotation and angular velocity.
    /// </summary>
    internal struct State
    {
        internal double timestamp;
        internal Vector3 pos;
        internal Vector3 velocity;
        internal Quaternion rot;
        internal Vector3 angularVelocity;
    }
	
	private AttachPlate plate;
	private PlateData plateData = new PlateData();
	
	// We store twenty states with "playback" information
    private State[] m_BufferedState = new State[20];	
	private double lastReceiveTime = 0;
	private List<AudioSource>	allPlayedAudio = new List<AudioSource>();
	
	void Update()
	{		
		// While frozen, every copy, the owner's included, is held at the pose saved by
		// receivePause, and nothing else in Update runs.
		if(freez)
		{
			transform.localPosition = 	freezPos;
			transform.localRotation = 	freezRot;
			return;
		}
		
        // The owner drives its own physics; only remote copies are played back.
        if (networkView.isMine)
        {
            return;
        }
		
		carControl.motorInput 			= lastCarInput.motorInput;						
		carControl.steerInput 			= lastCarInput.steerInput;						
		carControl.gearInput 			= lastCarInput.gearInput;			
		carControl.brakeInput 			= lastCarInput.brakeInput;
		carControl.handbrakeInput 		= lastCarInput.handbrakeInput;
		carControl.flagOut				= lastCarInput.flagOut;
		
		// The playback delay follows the send rate. Above 10 updates per second it is fixed at 0.1
		// s; otherwise it is one send interval, so a send rate of 5 gives 0.2 s. The extrapolation
		// limit stays 0.5 s either way.
		if(Network.sendRate > 10)
		{
			m_InterpolationBackTime = 0.1f;
			m_ExtrapolationLimit = 0.5;
		}
		else
		{
			m_InterpolationBackTime = 1.0f/Network.sendRate;
			m_ExtrapolationLimit = 0.5;
		}
		
		// Compute render time
        double currentTime = Network.time - m_InterpolationBackTime;
 
        // If the newest state is newer than the render time, the buffer can bracket it and
        // interpolation is used. Otherwise every state is older and the code extrapolates from the
        // newest.
        if (m_BufferedState[0].timestamp > currentTime)
        {
            // Walks from newest to oldest and stops at the first state at or before the render
            // time, falling back to the oldest filled slot.
            for (int i = 0; i < m_TimestampCount; i++)
            {
                // Find the state which matches the current time
                if (m_BufferedState[i].timestamp <= currentTime || i == m_TimestampCount - 1)
                {
                    // The state one slot newer (<100ms) than the best playback state
                    State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
                    // The best playback state (closest to 100 ms old (default time))
                    State lhs = m_BufferedState[i];
					
                    // Use the time between the two slots to determine if interpolation is necessary
                    double length = rhs.timestamp - lhs.timestamp;
                    // Example: lhs at 9.85 s, rhs at 9.95 s and render time 9.90 s give length 0.1
                    // and t = 0.5. With only one state buffered, i is 0, rhs and lhs are the same
                    // state, and t stays 0. Lerp and Slerp clamp t to 0..1, so an oldest slot
                    // still newer than the render time yields its own pose.
                    float t = 0.0F;
                    if (length > 0.0001)
					{
						//cannot devided to 0
                        t = (float)((currentTime - lhs.timestamp) / length);
					}

                    // As the time difference gets closer to 100 ms t gets closer to 1 in 
                    // which case rhs is only used
                    // Example:
                    // Time is 10.000, currentTime is 9.900 it will lerp lhs to rhs ( t = 0.9)
                    // Time is 10.050, currentTime is 9.950 it will lerp by (t= 0.5)
                        transform.localPosition = Vector3.Lerp(lhs.pos, rhs.pos, t);
                        transform.localRotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
                    
                    return;
                }
            }
        }
        else
        {
            // Use extrapolation
            State latest = m_BufferedState[0];
 
            // extrapolationLength is the number of seconds past the newest state; at 0.5 s or more
            // the car is left where it is.
            float extrapolationLength = (float)(currentTime - latest.timestamp);
            // Don't extrapolation for more than 500 ms, you would need to do that carefully
            if (extrapolationLength < m_ExtrapolationLimit)
            {
                // Angular velocity is in radians per second, so elapsed time times its magnitude
                // gives the turned angle, converted to degrees for AngleAxis about the velocity's
                // own axis. For example, 2 rad/s for 0.1 s turns about 11.5 degrees.
                float axisLength = extrapolationLength * latest.angularVelocity.magnitude * Mathf.Rad2Deg;
                Quaternion angularRotation = Quaternion.AngleAxis(axisLength, latest.angularVelocity);

				// With sendVel off, extrapolation changes nothing. With it on, the rigidbody's
				// velocities are also set to the received ones.
				if(sendVel)
				{
	                transform.position = latest.pos + latest.velocity * extrapolationLength;
	                transform.rotation = angularRotation * latest.rot;
	                rigidbody.velocity = latest.velocity;
	                rigidbody.angularVelocity = latest.angularVelocity;				
				}
            }
        }
	}
}
