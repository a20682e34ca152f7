/*
 * Runs a multiplayer lobby on Unity's legacy networking as a single object kept across scene
 * loads. Behaviour is driven by a string-named coroutine state machine: NextState finds and starts
 * coroutines such as InitState, CreateHostState, JointHostState and DoStartGame by reflection. The
 * host registers with the master server and clients poll it for hosts. Connected players are
 * tracked in playerList, and settings, readiness and level loading are shared through buffered
 * RPCs so late joiners replay them. Shared game values live in two static profiles, and master
 * server addresses are read from a text file in StreamingAssets one second after Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using U = UnityEngine;
using System.Reflection;
using System.Text;

public class NetworkLobby : U.MonoBehaviour
{
    public enum NetworkSystem
    {
        Unity,
        Photon
    }

    /// <summary>
    /// Start sets this flag only when exactly one lobby exists; a later lobby without the flag
    /// destroys itself, so the flagged one survives scene loads.
    /// </summary>
    private bool dontDestroy = false;

    public NetworkSystem networkSystem = NetworkSystem.Unity;
	
	/// <summary>
	/// Applied to Network.sendRate when hosting and when the pref file is not usable, and
	/// overwritten by the changeSendRate RPC.
	/// </summary>
	public float netSendRate = 30f;

    private string masterServerIP = string.Empty;

    private int masterServerPort = 0;

    private int facilitatorPort = 0;

    private string facilitatorIP = string.Empty;

    /// <summary>
    /// Backing value for SendRate, which readPref sets from the fifth line of the pref file.
    /// </summary>
    private int sendRate = 30;

    public string serverName = string.Empty;

    /// <summary>
    /// When true, JointHostState hides hosts whose advertised comment starts with a true flag, and
    /// the host re-advertises itself as started once the race loads.
    /// </summary>
    public bool stopLobbyWhenServerStart = true;

    /// <summary>
    /// this is a comment
    /// </summary>
    public string comment = "this is patrol racing game open";

    /// <summary>
    /// Name of the current state coroutine; NextState uses it to stop the old coroutine and to find
    /// its "_OnExit" method.
    /// </summary>
    public string state = string.Empty;

    public string[] forwardOnDisconnect;

    private string playerName = string.Empty;

    public string gameType = "sollaNor_Racing";

    private int maxPlayers = 32;

    private int lapes = 1;

    private string levelToLoad = "track1";

    private string mode = string.Empty;

    private string difficulty = string.Empty;

    public bool serverStarted = false;

    /// <summary>
    /// Set true by LoadLevel and reset to false by InitState.
    /// </summary>
    public bool isLoading = false;

    // list of players
    [Serializable]
    public class PlayerInfo
    {
        public string username;
        public U.NetworkPlayer player;
        public int score;
        public U.GameObject playerObject;
        public bool readyToStart = false;
        public bool levelIsLoaded = false;
        public bool disconnected = false;
        public bool isServer = false;

        public string state = string.Empty;
        /// <summary>
        /// A null sentinel. playerLeft writes it into a departed player's slot instead of removing
        /// the slot, and every loop over playerList skips it.
        /// </summary>
        public static PlayerInfo Null = null;
    }
    public List<PlayerInfo> playerList = null;

    public List<U.HostData> hostList = null;    

    public U.HostData currentHost = null;

    /// <summary>
    /// DoStartGame sends this value plus one as the level prefix, so with the initial 0 the prefix
    /// is 1.
    /// </summary>
    private int lastLevelPrefix = 0;

    /// <summary>
    /// Chosen at random by CreateHostState for each server start attempt.
    /// </summary>
    public int port = 0;

    public string disconnectedLevel = "mainMenu";

    // need a time out
    public int clientTimer = -1;
    /// <summary>
    /// Holds the server's Network.time received with the LoadLevel RPC; -1 means no race has
    /// started, and InitState resets it to that value.
    /// </summary>
    public float timeAtServerStart = -1;

    private int width = 500, height = 180;

    private string inputField = "";

    private U.Vector2 scrollPosition = U.Vector2.zero;
    /// <summary>
    /// Chat window rectangle spanning the screen width at the bottom edge: with a 1080-pixel
    /// screen, y = 1080 - 180 + 5 = 905.
    /// </summary>
    private U.Rect window;

    private bool oldShowChat = false;
    private bool showChat = false;

    /// <summary>
    /// Recorded by HitEnter when the chat field loses focus.
    /// </summary>
    private float lastUnfocusTime = 0;

    public class ChatEntry
    {
        public string name;
        public string text;
    }

    /// <summary>
    /// Chat history shown by GlobalChatWindow; ApplyGlobalChatText keeps it at no more than eight
    /// entries.
    /// </summary>
    public List<ChatEntry> globalChatEntries;

    private GuiManager gui;

    #region "main"

    /// <summary>
    /// First lobby to wake; the static profile setter and GetServer reach the network view and
    /// player list through it.
    /// </summary>
    private static NetworkLobby instance = null;
    /// <summary>
    /// Creates the player, host and chat lists, so any RPC that touches them needs Awake to have
    /// run. The host list capacity of 10 is only an initial size.
    /// </summary>
    void Awake()
    {
      if (instance == null) instance = this;

      playerList = new List<PlayerInfo>();
      hostList = new List<U.HostData>(10);

        window = new U.Rect(
            0,
            U.Screen.height - height + 5,
            U.Screen.width,
            height);
        globalChatEntries = new List<ChatEntry>();
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("lobby awake ");
        showChat = false;
    }

    /// <summary>
    /// Resets lobby flags, waits half a second, then on the Unity system disconnects and
    /// unregisters from the master server before clearing both lists. A missing saved player name
    /// switches to EnterYourNameState; otherwise the endless wait keeps this coroutine alive until
    /// NextState stops it by name.
    /// </summary>
    IEnumerator InitState()
    {
        serverStarted = false;

        isLoading = false;
        timeAtServerStart = -1f;
        showChat = false;

        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("InitState");
        yield return new U.WaitForSeconds(0.5f);
        if (networkSystem == NetworkSystem.Unity)
        {
            U.Network.Disconnect();
            U.MasterServer.UnregisterHost();
        }

        hostList.Clear();
        playerList.Clear();

        playerName = PlayerPrefsWrapper.GetString("playerName", "none");

        if (playerName == "none")
        {
            // NextState runs InitState_OnExit and stops this coroutine by its name before starting
            // the name entry state.
            NextState("EnterYourNameState");
        }
        while (true) yield return new U.WaitForSeconds(5);
    }

    /// <summary>
    /// Keeps one persistent lobby. With exactly one lobby in the scene, that lobby is flagged and
    /// kept. When a scene that has its own lobby loads later, that lobby's Start sees two, destroys
    /// the unflagged one (itself) and returns early. Only the survivor goes on to set up
    /// networking, start InitState and schedule reading the pref file.
    /// </summary>
    void Start()
    {
        NetworkLobby[] _lobbies = (NetworkLobby[])FindObjectsOfType(typeof(NetworkLobby));
        if (_lobbies.Length == 1) _lobbies[0].dontDestroy = true;
        else
        {
            for (int i = 0; i < _lobbies.Length; i++)
            {
                if (!_lobbies[i].dontDestroy)
                {
                    Destroy(_lobbies[i].gameObject);
                }
            }
        }
        if (!dontDestroy)
        {
            return;
        }
        DontDestroyOnLoad(this);
        // RPCs from this view go in group 0.
        networkView.group = 0;
        // Keeps networking running while the application is unfocused.
        U.Application.runInBackground = true;
        NextState("InitState");
        // Delayed by one second through doReadPref, because Invoke cannot start a coroutine
        // directly.
        Invoke("doReadPref", 1f);

        // Used by CreateHostState for error messages; it is null when the scene has no GuiManager.
        gui = (GuiManager)FindObjectOfType(typeof(GuiManager));
    }

    /// <summary>
    /// Clears host and player data, waits 0.1 s, then drops the connection and master server
    /// registration.
    /// </summary>
    IEnumerator EndState()
    {
        hostList.Clear();
        currentHost = null;
        playerList.Clear();
        yield return new U.WaitForSeconds(0.1f);
        serverStarted = false;
        // disconnect.
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("EndState");
        U.Network.Disconnect();
        U.MasterServer.UnregisterHost();
    }

    /// <summary>
    /// offlineProfile holds values set while this peer is not the server. onlineProfile is the
    /// shared copy that every getter reads and that the server seeds from offlineProfile in
    /// OnServerInitializedProfile.
    /// </summary>
    private static Profile offlineProfile = new Profile("offlineProfile", Profile.ProfileType.SaveMemory);
    private static Profile onlineProfile = new Profile("serverProfile", Profile.ProfileType.SaveMemory);

    /// <summary>
    /// On the server, writes the shared profile and, only when the write changed it, sends a
    /// buffered RPC so clients and later joiners apply the same value. Elsewhere the value goes to
    /// offlineProfile, which GetInt does not read, so it shows through GetInt only after this peer
    /// hosts and the offline data is copied over.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        if (U.Network.isServer)
        {
            onlineProfile.SetInt(key, value);
            if (onlineProfile.ProfileChanged)
            {
                instance.networkView.RPC("SetIntRPC", U.RPCMode.AllBuffered, key, value);
            }
        }
        else
        {
            offlineProfile.SetInt(key, value);
        }
    }

    [U.RPC]
    private void SetIntRPC(string key, int value)
    {
        onlineProfile.SetInt(key, value);
    }

    public static int GetInt(string key, int defaultValue)
    {
        return onlineProfile.GetInt(key, defaultValue);
    }

    public static void SetDefaultInt(string key, int value)
    {
        onlineProfile.SetDefaultInt(key, value);
    }

    public static int GetInt(string key)
    {
        return onlineProfile.GetInt(key);
    }

    /// <summary>
    /// This setter and the string, delete and set setters below write only the local onlineProfile
    /// and send no RPC; only SetInt and the server start broadcast profile data.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        onlineProfile.SetFloat(key, value);
    }

    public static float GetFloat(string key)
    {
        return onlineProfile.GetFloat(key);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        return onlineProfile.GetFloat(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        onlineProfile.SetString(key, value);
    }

    public static string GetString(string key)
    {
        return onlineProfile.GetString(key);
    }

    public static string GetString(string key, string defaultValue)
    {
        return onlineProfile.GetString(key, defaultValue);
    }

    public static bool HasKey(string key)
    {
        return onlineProfile.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        onlineProfile.DeleteKey(key);
    }

    public static void DeleteAll()
    {
        onlineProfile.DeleteAll();
    }

    public static void Save()
    {
        onlineProfile.Save();
    }

    public static string Dump()
    {
        return onlineProfile.Dump();
    }

    public static bool Validate(string data)
    {
        return onlineProfile.Validate(data);
    }

    public static void Set(string data)
    {
        onlineProfile.Set(data);
    }

    /// <summary>
    /// Replaces the local shared profile with the server's dump; the buffered send lets clients
    /// that join later receive it too.
    /// </summary>
    [U.RPC]
    private void SetDataRPC(string data)
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log(U.Network.isServer);
        onlineProfile.Set(data);
    }

    public static void Merge(string data)
    {
        onlineProfile.Merge(data);
    }

    /// <summary>
    /// Called first from OnServerInitialized. It copies the host's offline values into the shared
    /// profile and then broadcasts them, so host and clients start from the same data. If no
    /// instance was recorded in Awake, it searches the scene for a lobby before sending.
    /// </summary>
    private void OnServerInitializedProfile()
    {
        string data = offlineProfile.Dump();
        onlineProfile.Set(data);
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(NetworkLobby)) as NetworkLobby;
        }
        instance.networkView.RPC("SetDataRPC", U.RPCMode.AllBuffered, data);
    }

    private void OnDisconnectedFromServerProfile()
    {
    }

    /// <summary>
    /// This setter and the next four also push the value into Unity's MasterServer or Network
    /// settings, so assigning them in readPref reconfigures networking.
    /// </summary>
    public string MasterServerIP
    {
        get { return masterServerIP; }
        set
        {
            masterServerIP = value;
            U.MasterServer.ipAddress = value;
        }
    }

    public int MasterServerPort
    {
        get { return masterServerPort; }
        set
        {
            masterServerPort = value;
            U.MasterServer.port = value;
        }
    }

    public string FacilitatorIP
    {
        get { return facilitatorIP; }
        set
        {
            facilitatorIP = value;
            U.Network.natFacilitatorIP = value;
        }
    }

    public int FacilitatorPort
    {
        get { return facilitatorPort; }
        set
        {
            facilitatorPort = value;
            U.Network.natFacilitatorPort = value;
        }
    }

    public int SendRate
    {
        get { return sendRate; }
        set
        {
            sendRate = value;
            U.Network.sendRate = value;
        }
    }

    /// <summary>
    /// The host takes one slot, so remote connections are one fewer: 32 players gives
    /// maxConnections 31. The value is also broadcast buffered to update clients' UI.
    /// </summary>
    public int MaxPlayers
    {
        get { return maxPlayers; }
        set
        {
            maxPlayers = value;
            U.Network.maxConnections = value - 1;
            networkView.RPC("SetMaxPlayers", U.RPCMode.AllBuffered, maxPlayers);
        }
    }

    public int Lapes
    {
        get { return lapes; }
        set
        {
            lapes = value;
            networkView.RPC("SetLapes", U.RPCMode.AllBuffered, lapes);
        }
    }

    /// <summary>
    /// Only the server broadcasts a new level. The Lapes, Mode and Difficulty setters send their
    /// RPC whatever this peer's role.
    /// </summary>
    public string LevelToLoad
    {
        get { return levelToLoad; }
        set
        {
            levelToLoad = value;
            if (U.Network.isServer)
            {
                networkView.RPC("SetLevelInfo", U.RPCMode.AllBuffered, levelToLoad);
            }
        }
    }

    public string Mode
    {
        get { return mode; }
        set
        {
            mode = value;
            networkView.RPC("SetLevelMode", U.RPCMode.AllBuffered, mode);
        }
    }

    public string Difficulty
    {
        get { return difficulty; }
        set
        {
            difficulty = value;
            networkView.RPC("SetDifficulty", U.RPCMode.AllBuffered, difficulty);
        }
    }

    /// <summary>
    /// Copies the non-null entries and sorts them by ascending score, so scores 5, 2, 9 come out as
    /// 2, 5, 9.
    /// </summary>
    public List<PlayerInfo> GetRanking()
    {
        List<PlayerInfo> newList = new List<PlayerInfo>();
        foreach (PlayerInfo player in playerList)
        {
            if (player == PlayerInfo.Null) continue;
            newList.Add(player);
        }
        newList.Sort(delegate(PlayerInfo x, PlayerInfo y)
        {
            return x.score.CompareTo(y.score);
        });
        return newList;
    }

    public PlayerInfo GetPlayerInfo(U.NetworkPlayer player)
    {
        foreach (PlayerInfo info in playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.player == player) return info;
        }
        return null;
    }

    public string GetPlayerName(U.NetworkPlayer player)
    {
        foreach (PlayerInfo info in playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.player == player) return info.username;
        }
        return "not found";
    }

    /// <summary>
    /// Matches by text: the player's string form must equal the number's string form, so 3 matches
    /// a player whose ToString is "3".
    /// </summary>
    public string GetPlayerName(int player)
    {
        foreach (PlayerInfo info in playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.player.ToString() == player.ToString()) return info.username;
        }
        return "not found";
    }

    /// <summary>
    /// Returns the first entry flagged isServer, or null when none is listed; it needs the static
    /// instance to be set.
    /// </summary>
    public static PlayerInfo GetServer()
    {
        foreach (PlayerInfo info in instance.playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.isServer) return info;
        }
        return null;
    }

    public static bool IsMultiplayer()
    {
        return U.Network.isClient || U.Network.isServer;
    }
    /// <summary>
    /// Sets the score on every matching entry, then asks the object named "MAIN" to refresh its
    /// rank label, so a GameObject with that name must exist in the scene.
    /// </summary>
    [U.RPC]
    void updateScore(U.NetworkPlayer player, int score)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (playerList[i].player == player)
            {
                playerList[i].score = score;
            }
        }
        U.GameObject.Find("MAIN").SendMessage("updateRankLabel", U.SendMessageOptions.DontRequireReceiver);
    }

    public int GetPlayerScore(U.NetworkPlayer player)
    {
        foreach (PlayerInfo info in playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.player == player) return info.score;
        }
        return -1;
    }

    public int GetPlayerScore(int player)
    {
        foreach (PlayerInfo info in playerList)
        {
            if (info == PlayerInfo.Null) continue;
            if (info.player.ToString() == player.ToString()) return info.score;
        }
        return -1;
    }

    /// <summary>
    /// Returns the list index. Departed players leave null slots rather than being removed, so the
    /// indexes of remaining players do not shift.
    /// </summary>
    public int GetPlayerId(U.NetworkPlayer player)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (playerList[i].player == player)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Switches states by name through reflection. It calls "&lt;old&gt;_OnExit" if a private
    /// instance method has that name, stops the old coroutine by name, stores the new name and
    /// starts a private instance method of that name as a coroutine. Example: from InitState,
    /// NextState("CreateHostState") logs through InitState_OnExit, stops InitState and starts
    /// hosting. Asking for the current state logs a warning but still restarts it. A name with no
    /// matching method leaves state set to it with nothing running.
    /// </summary>
    public void NextState(string stateName)
    {
        if (state == stateName)
        {
            U.Debug.LogWarning("Object " + gameObject.name + " is already in " + state + " state ");
        }

        string onExitStateName = state + "_OnExit";
        MethodInfo onExitElem = GetType().GetMethod(onExitStateName, BindingFlags.Instance | BindingFlags.NonPublic);
        if (onExitElem != null)
        {
            onExitElem.Invoke(this, null);
        }
        StopCoroutine(state);

        state = stateName;

        MethodInfo elem = GetType().GetMethod(state, BindingFlags.Instance | BindingFlags.NonPublic);
        if (elem != null)
        {
            // Starting by string is what allows the StopCoroutine(state) call above to stop it on
            // the next switch.
            StartCoroutine(state);
        }
        else
        {
            U.Debug.LogWarning("state " + state + " for object " + gameObject.name + " is not found ");
        }
    }

    /// <summary>
    /// Found by NextState from the "_OnExit" suffix when leaving InitState.
    /// </summary>
    private void InitState_OnExit()
    {
        // the name is in form state_OnExit()
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("InitState_onExit");
    }

    /// <summary>
    /// Does nothing and finishes at once; the state ends through DoEnterYourName or a later
    /// NextState.
    /// </summary>
    private IEnumerator EnterYourNameState()
    {
        yield return null;
    }

    /// <summary>
    /// Text starting with "type here" is ignored and the state stays the same. Any other text is
    /// saved as the player name and InitState restarts, which then finds a name and stays idle.
    /// </summary>
    private IEnumerator DoEnterYourName(string text)
    {
        if (text.StartsWith("type here"))
        {
            yield return null;
        }
        else
        {
            playerName = text;
            PlayerPrefsWrapper.SetString("playerName", text);
            PlayerPrefsWrapper.Save();
            NextState("InitState");
        }
        yield return null;
    }

    /// <summary>
    /// Deleting the saved name makes InitState read "none" and move to name entry.
    /// </summary>
    private IEnumerator DoChangeYourName()
    {
        PlayerPrefsWrapper.DeleteKey("playerName");
        NextState("InitState");
        yield return null;
    }

    /// <summary>
    /// Writes the field rather than the LevelToLoad property, so no RPC is sent.
    /// </summary>
    private void OnTrackSelectionChange(string track)
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("OnTrackSelectionChange " + track);
        levelToLoad = track;
    }

    /// <summary>
    /// Applies the server's rate locally and posts a confirmation line to this peer's chat only.
    /// </summary>
    [U.RPC]
    void changeSendRate(float sendRate)
    {
        netSendRate = sendRate;
        U.Network.sendRate = sendRate;
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("send rate changed to : " + sendRate);
        ApplyGlobalChatText(playerName, "your send rate is seted to " + sendRate);
    }

    /// <summary>
    /// Flips sendVel on every NetworkRigidbody found; the chat reports the last one's new value, or
    /// false when none exist.
    /// </summary>
    [U.RPC]
    void changeSendingVel()
    {
        bool setResult = false;
        NetworkRigidbody[] networkRigidbodies = (NetworkRigidbody[])FindObjectsOfType(typeof(NetworkRigidbody));
        foreach (NetworkRigidbody n in networkRigidbodies)
        {
            n.sendVel = !n.sendVel;
            setResult = n.sendVel;
        }
        ApplyGlobalChatText(playerName, "sending vel set to  " + setResult.ToString());
    }

    /// <summary>
    /// Drops the first ten characters and parses the rest, so "abcdefghij20" gives 20. Input
    /// shorter than ten characters or a non-numeric remainder throws. Only the server broadcasts
    /// the rate.
    /// </summary>
    private void OnSendRateChanged(string sendrate)
    {
        string val = sendrate.Substring(10);
        if (U.Network.isServer)
        {
            networkView.RPC("changeSendRate", U.RPCMode.AllBuffered, float.Parse(val));
        }
    }

    /// <summary>
    /// On the Unity system, tries up to ten random ports, enables NAT when the machine lacks a
    /// public address, and registers the host with a comment made of four space-separated fields.
    /// For any system it then re-registers every two seconds so the comment follows the current
    /// settings.
    /// </summary>
    private IEnumerator CreateHostState()
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("CreateHostState: Enter");

        if (networkSystem == NetworkSystem.Unity)
        {
            U.Network.InitializeSecurity();
            bool useNat = !U.Network.HavePublicAddress();
            int tries = 0;
            U.NetworkConnectionError theError = U.NetworkConnectionError.ConnectionFailed;
            while (theError != U.NetworkConnectionError.NoError)
            {
                // Random.Range with int bounds excludes the upper bound, so ports fall in 11111 to
                // 99998.
                port = U.Random.Range(11111, 99999);
                theError = U.Network.InitializeServer(maxPlayers - 1, port, useNat);
                if (theError != U.NetworkConnectionError.NoError)
                {
                    tries++;
                    // After the tenth failure the error is shown and the coroutine ends, while
                    // state still reads CreateHostState.
                    if (tries >= 10)
                    {
                        gui.ShowMessage(theError.ToString(), 3, U.Color.red);
                        U.Debug.LogError(theError);
                        yield break;
                    }
                }
            }

            // register server name and start checking for clients

            U.Network.sendRate = netSendRate;

            // With no server name set, uses the saved player name, or "server" plus a number from
            // 0 to 99 if none is saved.
            if (serverName == string.Empty)
            {
                string defaultServerName = "server" + U.Random.Range(0, 100);
                serverName = PlayerPrefsWrapper.GetString("playerName", defaultServerName);
            }

            // Format read back by JointHostState: started flag, level, mode, difficulty. With
            // defaults it is "False track1" followed by two empty fields.
            string comment = serverStarted + " " + levelToLoad + " " + mode + " " + difficulty;

            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("update host state : comment is " + comment);

            try
            {
                U.MasterServer.RegisterHost(gameType, serverName, comment);
                if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("Register Host");
            }
            catch (Exception e)
            {
                gui.ShowMessage(e.Message, 3, U.Color.red);
            }
        }

        int i = 0;
        while (true)
        {
            yield return new U.WaitForSeconds(2);
            string comment = serverStarted + " " + levelToLoad + " " + mode + " " + difficulty;

            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("update host state : comment is " + comment);

            U.MasterServer.RegisterHost(gameType, serverName, comment);

            i++;
        }
    }

    private IEnumerator DoHostState()
    { 
        yield return null; 
    }

    /// <summary>
    /// Requests the host list, waits a second, then while no host is returned clears the list and
    /// re-requests every two seconds. Once hosts appear it rebuilds hostList and repeats about
    /// every two seconds.
    /// </summary>
    private IEnumerator JointHostState()
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("Join Host Enter");
        while (true)
        {
            U.MasterServer.ClearHostList();
            U.MasterServer.RequestHostList(gameType);

            yield return new U.WaitForSeconds(1);
            while (U.MasterServer.PollHostList().Length == 0)
            {
                hostList.Clear();
                U.MasterServer.ClearHostList();
                U.MasterServer.RequestHostList(gameType);
                if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("waiting to find host");
                yield return new U.WaitForSeconds(2);
            }
            U.HostData[] hostData = U.MasterServer.PollHostList();

            int i = 0;
            int y = 550;
            hostList.Clear();
            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("founded hosts comments------------------------------");
            while (i < hostData.Length)
            {
                if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("host comment is : " + hostData[i].comment);

                // The first field is the host's started flag. TryParse accepts "True" or "False"
                // in any case and yields false for anything else, so hosts with an unreadable flag
                // stay listed.
                string[] spectedTextForCommant = hostData[i].comment.Split(' ');
                bool hostStarted;
                bool.TryParse(spectedTextForCommant[0], out hostStarted);
                // Example: a comment starting "True" is skipped while stopLobbyWhenServerStart is
                // true, and one starting "False" is added.
                if (stopLobbyWhenServerStart && hostStarted)
                {
                    i++;
                }
                else
                {
                    hostList.Add(hostData[i]);
                    i++;
                }
            }

            yield return new U.WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Reads the host data carried by a HostInformation component on the chosen object; an object
    /// without one leaves currentHost unchanged.
    /// </summary>
    private void SetCurrentHost(U.GameObject obj)
    {
        HostInformation hostInfo = obj.GetComponent<HostInformation>();
        if (hostInfo != null)
        {
            currentHost = hostInfo.hostData;
        }
        else if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("host info is null ");
    }

    /// <summary>
    /// Clears the player list so that the server's buffered addPlayer RPCs rebuild it after
    /// connecting. It then idles until another state replaces it; with no host chosen it only logs
    /// a warning.
    /// </summary>
    private IEnumerator DoConnect()
    {
        playerList.Clear();
        if (currentHost != null)
        {
            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("connecting to " + currentHost.ip.ToString() + " port is " + currentHost.port);
            if (networkSystem == NetworkSystem.Unity)
            {
                U.Network.Connect(currentHost);
            }
            while (true)
            {
                yield return new U.WaitForSeconds(1);
                yield return new U.WaitForSeconds(2);
            }
        }
        else
        {
            U.Debug.LogWarning("current host is null");
            yield return null;
        }

    }

    /// <summary>
    /// Forwards the countdown value to a ServerCountStart in the scene, if one exists.
    /// </summary>
    [U.RPC]
    void ServerCountToStart(int count)
    {
        ServerCountStart serverCountStart = (ServerCountStart)U.Object.FindObjectOfType(typeof(ServerCountStart));
        if (serverCountStart != null)
        {
            serverCountStart.Count(count);
        }
    }

    /// <summary>
    /// Marks the caller ready everywhere with a buffered RPC. Only the server enters the loop. Each
    /// second it sends LoadLevel if all players are ready; otherwise it broadcasts a countdown from
    /// 15 down. When the counter reaches 0 (the sixteenth pass, about 15 seconds in), it sends
    /// LoadLevel anyway together with a final count of 0. Clients end after the ready call.
    /// </summary>
    private IEnumerator DoStartGame()
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("DoStartGame");
        networkView.RPC("playerIsReadyToStart", U.RPCMode.AllBuffered, U.Network.player);
        bool gameStarted = false;
        int serverCounter = 15;
        while (!gameStarted && U.Network.isServer)
        {
            if (!gameStarted)
            {
                if (allPlayersAreReadyToStart())
                {
                    gameStarted = true;
                    // Sends the prefix and the server's network time so every peer records the
                    // same start reference.
                    networkView.RPC("LoadLevel", U.RPCMode.AllBuffered, levelToLoad, lastLevelPrefix + 1, (float)U.Network.time);
                }
                else
                {
                    if (serverCounter <= 0)
                    {
                        gameStarted = true;
                        networkView.RPC("LoadLevel", U.RPCMode.AllBuffered, levelToLoad, lastLevelPrefix + 1, (float)U.Network.time);
                    }
                    networkView.RPC("ServerCountToStart", U.RPCMode.AllBuffered, serverCounter);
                    serverCounter--;
                }
            }
            // When the lobby stays open after start, the host advertises a true started flag on
            // every pass.
            if (!stopLobbyWhenServerStart)
            {
                string comment = "true" + " " + levelToLoad + " " + mode + " " + difficulty;

                if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("update host state : comment is " + comment);

                U.MasterServer.RegisterHost(gameType, serverName, comment);
            }
            yield return new U.WaitForSeconds(1);
        }
        // After the loop, re-advertises with the serverStarted value so that joining clients can
        // filter this host.
        if (U.Network.isServer && stopLobbyWhenServerStart)
        {
            string comment = serverStarted + " " + levelToLoad + " " + mode + " " + difficulty;

            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("update host state : comment is " + comment);

            U.MasterServer.RegisterHost(gameType, serverName, comment);
        }

        yield return null;
    }

    /// <summary>
    /// On clients, finds the grid named NetworkLevelSelection and force-selects the child whose
    /// LevelInformation name equals the level. It searches nodesParent's children, or the grid's
    /// own children when nodesParent is null. Each searched child needs a LevelInformation
    /// component.
    /// </summary>
    [U.RPC]
    private void SetLevelInfo(string levelName)
    {
        levelToLoad = levelName;
        if (U.Network.isClient)
        {
            UIGridSelected[] _gridsSelected = (UIGridSelected[])FindObjectsOfType(typeof(UIGridSelected));
            foreach (UIGridSelected _grid in _gridsSelected)
            {
                if (_grid.name == "NetworkLevelSelection")
                {
                    U.GameObject selectionBar = _grid.nodesParent;
                    if (selectionBar == null) selectionBar = _grid.gameObject;
                    for (int i = 0; i < selectionBar.transform.childCount; i++)
                    {
                        U.GameObject obj = selectionBar.transform.GetChild(i).gameObject;
                        LevelInformation info = obj.GetComponent<LevelInformation>();
                        if (levelName == info.name)
                        {
                            _grid.ForceSelected(obj);
                            break;
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stores the mode and, on clients, selects it on the mode button if one is in the scene.
    /// </summary>
    [U.RPC]
    private void SetLevelMode(string mode)
    {
        this.mode = mode;
        if (U.Network.isClient)
        {
            multiplayer_changeModeButton _buttonMode = (multiplayer_changeModeButton)FindObjectOfType(typeof(multiplayer_changeModeButton));
            if (_buttonMode)
                _buttonMode.SelectMode(mode);
        }
    }

    /// <summary>
    /// Stores the difficulty and, on clients, selects it on the difficulty button if one exists.
    /// </summary>
    [U.RPC]
    private void SetDifficulty(string difficulty)
    {
        this.difficulty = difficulty;
        if (U.Network.isClient)
        {
            multiplayer_changeDifficultyButton _buttonDifficulty = (multiplayer_changeDifficultyButton)FindObjectOfType(typeof(multiplayer_changeDifficultyButton));
            if (_buttonDifficulty)
                _buttonDifficulty.SelectDifficulty(difficulty);
        }
    }

    /// <summary>
    /// Receivers store the value and update a child named "Label" on the button; only the
    /// MaxPlayers setter changes Network.maxConnections.
    /// </summary>
    [U.RPC]
    private void SetMaxPlayers(int maxPlayers)
    {
        this.maxPlayers = maxPlayers;
        if (U.Network.isClient)
        {
            multiplayer_changeMaxPlayers _buttonMaxPlayers = (multiplayer_changeMaxPlayers)FindObjectOfType(typeof(multiplayer_changeMaxPlayers));
            if (_buttonMaxPlayers)
                _buttonMaxPlayers.transform.FindChild("Label").GetComponent<UILabel>().text = maxPlayers.ToString();
        }
    }


    /// <summary>
    /// Stores the lap count and, on clients, shows it on the lap button's "Label" child.
    /// </summary>
    [U.RPC]
    private void SetLapes(int lapes)
    {
        this.lapes = lapes;
        if (U.Network.isClient)
        {
            multiplayer_changeLap _buttonLap = (multiplayer_changeLap)FindObjectOfType(typeof(multiplayer_changeLap));
            if (_buttonLap)
                _buttonLap.transform.FindChild("Label").GetComponent<UILabel>().text = lapes.ToString();
        }
    }

    /// <summary>
    /// Sent to the server only, which reloads its currently loaded scene.
    /// </summary>
    public void RestartLevel()
    {
        networkView.RPC("RestartLevelRPC", U.RPCMode.Server);
    }

    [U.RPC]
    private void RestartLevelRPC()
    {
        U.Application.LoadLevel(U.Application.loadedLevel);
    }


    /// <summary>
    /// Buffered RPC run as a coroutine on each peer. The message queue is paused so RPCs arriving
    /// during the scene change wait until the new level's objects exist. The level prefix makes
    /// messages tagged for the old level be discarded. After two frames the queue resumes, and
    /// every GameObject is sent OnNetworkLoadedLevel.
    /// </summary>
    [U.RPC]
    IEnumerator LoadLevel(string level, int levelPrefix, float serverStartTime)
    {
        serverStarted = true;
        timeAtServerStart = serverStartTime;
        U.Network.isMessageQueueRunning = false;

        // The host advertises the started flag at once, so lobbies that filter started hosts drop
        // it.
        if (U.Network.isServer && stopLobbyWhenServerStart)
        {
            string comment = serverStarted + " " + levelToLoad + " " + mode + " " + difficulty;

            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("update host state : comment is " + comment);

            U.MasterServer.RegisterHost(gameType, serverName, comment);
        }
        isLoading = true;
        yield return new U.WaitForEndOfFrame();
        yield return new U.WaitForEndOfFrame();

        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("network player is " + U.Network.player.ToString());

        U.Network.SetLevelPrefix(levelPrefix);
        U.Application.LoadLevel(level);
        yield return null;
        yield return null;
        U.Network.isMessageQueueRunning = true;

        foreach (U.GameObject go in U.Object.FindObjectsOfType(typeof(U.GameObject)))
        {
            go.SendMessage("OnNetworkLoadedLevel", U.SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Order matters: the profile is synchronised first, then the host adds itself with isServer
    /// true and sends the server name and player limit, all buffered so later clients replay them.
    /// </summary>
    void OnServerInitialized()
    {
        OnServerInitializedProfile();

        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("OnServerInitialized");
        playerName = PlayerPrefsWrapper.GetString("playerName");
        networkView.RPC("addPlayer", U.RPCMode.AllBuffered, U.Network.player, playerName, true);
        networkView.RPC("setSettings", U.RPCMode.AllBuffered, serverName, maxPlayers);
    }

    /// <summary>
    /// A client lists itself on every peer with a buffered RPC, so players who join later also
    /// receive it.
    /// </summary>
    void OnConnectedToServer()
    {
        clientTimer = -1;
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("you are connected to the server");
        playerName = PlayerPrefsWrapper.GetString("playerName");

        networkView.RPC("addPlayer", U.RPCMode.AllBuffered, U.Network.player, playerName, false);
    }

    /// <summary>
    /// Hides loading dialogs and shows a message. If the network still reports a client or server
    /// role, it resets the level prefix. Then, inside the race level, it returns to
    /// disconnectedLevel; already in that menu, it restarts the state machine from InitState. Level
    /// names are compared case-insensitively, so "Track1" matches "track1".
    /// </summary>
    void OnDisconnectedFromServer(U.NetworkDisconnection info)
    {
        OnDisconnectedFromServerProfile();

        if (Manager.Instance)
        {
            if (!Manager.Instance.Release) U.Debug.Log("OnDisconnectedFromServer : " + info.ToString());
            Manager.Instance.HideLoading("Wait Other Players");
            Manager.Instance.HideLoading("Testing MasterServer");
        }

        GuiManager._ShowMessage("server left the game", 5, U.Color.red);
        
        if (U.Network.isClient || U.Network.isServer)
        {
            clientTimer = -1;
            // Resets the prefix so the next LoadLevel starts from a fresh prefix.
            U.Network.SetLevelPrefix(0); //must
            if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("you were disconnected from the server");

            if (U.Application.loadedLevelName.ToLower() == levelToLoad.ToLower())
            {
                U.Application.LoadLevel(disconnectedLevel);
            }
            else if (U.Application.loadedLevelName.ToLower() == disconnectedLevel.ToLower())
            {
                StopAllCoroutines();
                NextState("InitState");
            }
        }
        else if (Manager.Instance && !Manager.Instance.Release)
            U.Debug.Log("OnDisconnectedFromServer : is server , Therre is problem in connection");
    }
    #endregion

    /// <summary>
    /// Sends the state for the local Network.player, buffered to all peers.
    /// </summary>
    public void SetPlayerInfo(U.NetworkPlayer player, string state)
    {
        networkView.RPC("setPlayerInfo", U.RPCMode.AllBuffered, U.Network.player, state);
    }

    #region "rpc"
    [U.RPC]
    void setSettings(string serverName, int maxPlayers)
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("setSettings server name is :" + serverName + " max player is : " + maxPlayers);
        this.serverName = serverName;
        this.maxPlayers = maxPlayers;
    }

    /// <summary>
    /// Builds the entry and puts it in the first null slot left by a departed player, or appends
    /// it. Example: with [A, null, C], a new player D fills index 1.
    /// </summary>
    [U.RPC]
    void addPlayer(U.NetworkPlayer player, string username, bool isServer)
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("got addplayer " + username);
        PlayerInfo info = new PlayerInfo();
        info.player = player;
        info.username = username;
        info.isServer = isServer;
        info.levelIsLoaded = false;
        info.state = string.Empty;
        info.readyToStart = false;

        // find empty item
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null)
            {
                playerList[i] = info;
                // Returning here skips the "player is added" log, which is written only for
                // appended entries.
                return;
            }
        }
        playerList.Add(info);
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("player is added");
    }

    [U.RPC]
    void setPlayerName(U.NetworkPlayer player, string username)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (playerList[i].player == player)
            {
                playerList[i].username = username;
            }
        }
    }

    [U.RPC]
    void setPlayerInfo(U.NetworkPlayer player, string state)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;

            if (playerList[i].player == player)
            {
                playerList[i].state = state;
            }
        }
    }

    /// <summary>
    /// Server-side callback; tells every peer, buffered, to drop the player.
    /// </summary>
    void OnPlayerDisconnected(U.NetworkPlayer player)
    {
        networkView.RPC("playerLeft", U.RPCMode.AllBuffered, player);
    }

    /// <summary>
    /// Nulls the player's slot instead of removing it so other indexes stay put, and removes the
    /// player's buffered RPCs. The server also destroys the objects that player owned on the
    /// network.
    /// </summary>
    [U.RPC]
    void playerLeft(U.NetworkPlayer player)
    {
        if (Manager.Instance && !Manager.Instance.Release)
        {
            U.Debug.Log("playerLeft " + playerName);
        }

        string leftName = string.Empty;
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null)
                continue;

            if (player == playerList[i].player)
            {
                leftName = playerList[i].username;

                playerList[i] = PlayerInfo.Null;
                if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log(leftName + " has left");
                break;
            }
        }
        U.Network.RemoveRPCs(player);
        if (U.Network.isServer)
        {
            U.Network.DestroyPlayerObjects(player);
        }
    }

    /// <summary>
    /// Null slots are skipped, so an empty or all-null list counts as ready.
    /// </summary>
    public bool allPlayersAreReadyToStart()
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (!playerList[i].readyToStart) return false;
        }
        return true;
    }

    /// <summary>
    /// As above: true when no listed player is still loading, including an empty list.
    /// </summary>
    public bool allPlayersLevelAreLoaded()
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (!playerList[i].levelIsLoaded) return false;
        }
        return true;
    }

    /// <summary>
    /// True as soon as any non-null slot is found.
    /// </summary>
    public bool hasPlayers
    {
        get
        {
            for (int i = 0; i < playerList.Count; i++)
            {
                if (playerList[i] == PlayerInfo.Null) continue;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Marks every entry for the player as ready; DoStartGame polls this through
    /// allPlayersAreReadyToStart.
    /// </summary>
    [U.RPC]
    void playerIsReadyToStart(U.NetworkPlayer player)
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("player is ready " + playerName);
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (player == playerList[i].player)
            {
                playerList[i].readyToStart = true;
            }
        }
    }

    public void LevelIsLoadedFor(U.NetworkPlayer player)
    {
        networkView.RPC("playerLevelIsLoaded", U.RPCMode.AllBuffered, player);
    }


    /// <summary>
    /// Set through LevelIsLoadedFor and OnLevelWasLoaded; allPlayersLevelAreLoaded reads it.
    /// </summary>
    [U.RPC]
    void playerLevelIsLoaded(U.NetworkPlayer player)
    {
    if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("player is ready " + playerName);
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (player == playerList[i].player)
            {
                playerList[i].levelIsLoaded = true;
            }
        }
    }

    /// <summary>
    /// False when the local player is not in the list yet.
    /// </summary>
    private bool AmIReady()
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            if (playerList[i] == PlayerInfo.Null) continue;
            if (U.Network.player == playerList[i].player)
            {
                return playerList[i].readyToStart;
            }
        }
        return false;
    }

    void OnFailedToConnectToMasterServer(U.NetworkConnectionError info)
    {
    if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("OnFailedToConnectToMasterServer");
    }

    /// <summary>
    /// Same recovery as a disconnect, but without checking the network role first.
    /// </summary>
    void OnFailedToConnect(U.NetworkConnectionError info)
    {
        if (Manager.Instance)
        {
            if (!Manager.Instance.Release) U.Debug.Log("Failed To Connect info: " + info);
            Manager.Instance.HideLoading("Wait Other Players");
            Manager.Instance.HideLoading("Testing MasterServer");
        }
        GuiManager._ShowMessage("server left the game", 5, U.Color.red);

        clientTimer = -1;
        U.Network.SetLevelPrefix(0); // must
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("you were disconnected from the server");

        if (U.Application.loadedLevelName.ToLower() == levelToLoad.ToLower())
        {
            U.Application.LoadLevel(disconnectedLevel);
        }
        else if (U.Application.loadedLevelName.ToLower() == disconnectedLevel.ToLower())
        {
            StopAllCoroutines();
            NextState("InitState");
        }
    }

    void OnPlayerCreated()
    {
        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("OnPlayerCreated");
    }

    /// <summary>
    /// Appends a line, drops the oldest entry past eight, and sets a very large scroll offset so
    /// the scroll view shows the newest line at the bottom.
    /// </summary>
    [U.RPC]
    void ApplyGlobalChatText(string name, string msg)
    {
        ChatEntry ce = new ChatEntry();
        ce.name = name;
        ce.text = msg;

        globalChatEntries.Add(ce);

        if (globalChatEntries.Count > 8)
        {
            globalChatEntries.RemoveAt(0);
        }
        scrollPosition.y = 1000000;
    }

    /// <summary>
    /// Applies locally and sends to other peers only when connections exist.
    /// </summary>
    void addGameChatMessage(string str)
    {
        ApplyGlobalChatText("", str);

        if (U.Network.connections.Length > 0)
        {
            networkView.RPC("ApplyGlobalChatText", U.RPCMode.Others, "", str);
        }
    }

    /// <summary>
    /// Draws the history and the input field. Pressing Enter with non-empty input sends the text
    /// through HitEnter before the field is drawn.
    /// </summary>
    void GlobalChatWindow(int id)
    {

        U.GUILayout.BeginVertical(); // Needed for spacing
        U.GUILayout.Space(10); // Spacing on top of window
        U.GUILayout.EndVertical();

        scrollPosition = U.GUILayout.BeginScrollView(scrollPosition);
        // Use a separate variable to iterate instead:
        foreach (ChatEntry entry in globalChatEntries)
        {
            U.GUILayout.BeginHorizontal();
            if (entry.name == "")
            {
                U.GUILayout.Label(entry.text);
            }
            else
            {
                U.GUILayout.Label(entry.name + ": " + entry.text);
            }
            U.GUILayout.EndHorizontal();
            U.GUILayout.Space(3);
        }
        U.GUILayout.EndScrollView();

        if ((U.Event.current.type == U.EventType.KeyDown) && (U.Event.current.character == '\n')) if (inputField.Length > 0) HitEnter(inputField);
        U.GUI.SetNextControlName("Chat input field");
        inputField = U.GUILayout.TextField(inputField);
    }

    /// <summary>
    /// Sends the message to the server's chat and clears and hides the input. On the server, text
    /// starting with "vel" toggles velocity sending for everyone. Text that parses as a number,
    /// such as "20", sets everyone's send rate to 20. Text like "hello" fails to parse and the
    /// exception is swallowed.
    /// </summary>
    void HitEnter(string msg)
    {

        // Remove newlines from the message
        msg = msg.Replace("\n", "");

        // Add the entry to our log
        networkView.RPC("ApplyGlobalChatText", U.RPCMode.Server, playerName, msg);

        // Clear the chat input field and hide it
        inputField = "";
        // Drops keyboard focus from the chat window so game input resumes.
        U.GUI.UnfocusWindow();
        lastUnfocusTime = U.Time.time;
        showChat = false;

        if (U.Network.isServer)
        {
            if (msg.StartsWith("vel"))
            {
                networkView.RPC("changeSendingVel", U.RPCMode.AllBuffered);
            }
            try
            {
                float newRate = float.Parse(msg);
                networkView.RPC("changeSendRate", U.RPCMode.AllBuffered, newRate);
            }
            catch (Exception)
            {
            }
        }
    }

    #endregion

    #region " other overload"
#region "refresh lobby"
    void OnPlayerConnected(U.NetworkPlayer player)
    {
    }
    #endregion

    #region " level loading "

    /// <summary>
    /// Only when the loaded scene is the race level (compared case-insensitively) does this peer
    /// announce, buffered, that its level is loaded.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (levelToLoad.ToLower() == U.Application.loadedLevelName.ToLower())
        {
            networkView.RPC("playerLevelIsLoaded", U.RPCMode.AllBuffered, U.Network.player);
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// Invoke calls a method by name but does not run an IEnumerator as a coroutine, so this
    /// wrapper starts readPref.
    /// </summary>
    void doReadPref()
    {
        StartCoroutine("readPref");
    }

    IEnumerator readPref()
    {
        string prefFile = "network_pref.txt";


        string url = @prefFile;
        if (prefFile.IndexOf("://") == -1)
        {
            string strStreamingAssetsPath = U.Application.streamingAssetsPath;
            // Falls back to the data folder's StreamingAssets when Unity reports an empty path.
            if (strStreamingAssetsPath == string.Empty)
            {
                strStreamingAssetsPath = U.Application.dataPath + "/StreamingAssets/";
            }
            url = System.IO.Path.Combine(strStreamingAssetsPath, prefFile);
        }
        if (! (U.Application.platform == U.RuntimePlatform.Android || U.Application.platform == U.RuntimePlatform.IPhonePlayer || url.Contains("://")))
        {
            url = "file://" + url;
        }
        float startTime = U.Time.realtimeSinceStartup;
        U.WWW www = new U.WWW(url);
        yield return www;

        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("network pref is : " + www.text);

        var lines = www.text.Split('\n');
        if (lines != null && lines.Length == 5)
        {
            string mastertest;
            mastertest = lines[0].Split(' ')[0];
            if (mastertest != string.Empty)
            {
                // Pings the master address in one-second steps for about ten seconds. The five
                // settings are applied only if the ping completes, so an unreachable address
                // leaves the networking settings untouched.
                U.Ping tester = new U.Ping(mastertest);
                float oldTime = U.Time.realtimeSinceStartup;
                while (!tester.isDone)
                {

                    float curTime = U.Time.realtimeSinceStartup;
                    if (curTime - oldTime > 10)
                    {
                        // leave
                        break;
                    }
                    yield return new U.WaitForSeconds(1);
                }
                if (tester.isDone)
                {
                    MasterServerIP = lines[0].Split(' ')[0];
                    // int.Parse throws on a non-numeric first token, which ends the coroutine
                    // before the remaining settings are applied.
                    MasterServerPort = int.Parse(lines[1].Split(' ')[0]);
                    FacilitatorIP = lines[2].Split(' ')[0];
                    FacilitatorPort = int.Parse(lines[3].Split(' ')[0]);
                    SendRate = int.Parse(lines[4].Split(' ')[0]);
                }
            }
            else
            {
                U.Debug.LogError("no ip specified in network pref");
            }
        }
        else
        {
            // set defult value ! 
            U.Network.sendRate = netSendRate;
        }

        if (Manager.Instance && !Manager.Instance.Release) U.Debug.Log("lobby Start ");
    }
}
