/*
 * Handles login, registration and syncing of one profile slot, profileViewIndex (0–2), with the
 * PRMGR store. Start reads the current slot and calls DoProfileSync 0.1 seconds later.
 * DoProfileSync dumps the local prefs, stops on an oversized or "wrong data" dump, locks
 * PlayerPrefsWrapper and calls ProfilesSync, whose callbacks finish the flow. OnConflict keeps the
 * user's choice and starts a coroutine that downloads the server's SQLite copy, shows its Money,
 * TotalXP, Star and LastPlayed values, and lets the user upload or download. Login and register
 * results go to forwardTo by SendMessage and to the command lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Community.CsharpSqlite;


public class ProfileManager : MonoBehaviour
{

    /// <summary>
    /// Receives OnLogInSucceed and OnError by SendMessage; callers such as RegisterButton set it
    /// before they start a request.
    /// </summary>
    public GameObject forwardTo;

    private Manager m;
    private GuiManager gui;

    public List<Command> OnLogInSucceedCommand = new List<Command>();
    public List<Command> OnLogInFailedCommand = new List<Command>();

    public List<Command> OnSyncSucceedCommand = new List<Command>();
    public List<Command> OnSyncFaildCommand = new List<Command>();

    /// <summary>
    /// The conflict choice from PRMGR is kept here so the Upload and Download dialog buttons can
    /// act on it. It is reset at the start of every sync.
    /// </summary>
    private PRMGR.Profile.UserChoice lastUserChoice;

    private int profileViewIndex;

    /// <summary>
    /// Invalid values are logged and dropped, and the old index is kept.
    /// </summary>
    public int ProfileViewIndex
    {
        get { return profileViewIndex; }
        set
        {
            if (indexIsValid(value))
            {
                profileViewIndex = value;
            }
        }
    }

    void Awake()
    {
        // These are cached here and used by most callbacks. The sync success callback and the
        // conflict handlers instead read a Manager component from this same GameObject.
        m = FindObjectOfType(typeof (Manager)) as Manager;
        gui = FindObjectOfType(typeof (GuiManager)) as GuiManager;
    }
    void Start()
    {
        // Assigned directly, which bypasses the 0..2 check; DoProfileSync validates the index
        // before using it.
        profileViewIndex = PlayerPrefsWrapper.GetCurrentProfileIndex();
        // Emptied before the delayed first sync, so nothing queued in it runs on that sync.
        OnSyncSucceedCommand.Clear();
        Invoke("DoProfileSync", 0.1f);
    }

    public void CheckForLogIn()
    {
        // check if profile is empty (for old players or transform from old versions)

        if (PRMGR.Instance.IsProfileEmpty(profileViewIndex))
        {
            // A slot with no server-side profile is created from the global playerName and seeded
            // with the local prefs dump.
            var playerName = PlayerPrefsWrapper.GetString("playerName");
            PRMGR.Instance.CreateProfile(profileViewIndex, playerName);
            PRMGR.Instance.SetProfilePrefs(profileViewIndex, PlayerPrefsWrapper.Dump(profileViewIndex));
        }

        if (PRMGR.Instance.IsProfileLogged(profileViewIndex))
        {
            var name = PRMGR.Instance.GetProfileName(profileViewIndex);
            if (forwardTo)
            {
                // forward message to calling objet
                forwardTo.SendMessage("OnLogInSucceed", name);
            }

            // When the slot is already logged in, these commands run at once here. Otherwise the
            // login dialog is shown and the commands run later from OnLogInSucceed.
            foreach (Command c in OnLogInSucceedCommand)
            {
                c.Do();
            }
        }
        else
        {
            GuiManager gm = (FindObjectOfType(typeof (GuiManager)) as GuiManager);
            if (gm)
            {
                gm.ShowLogIn();
            }
        }
    }

    public void CheckForLogInAndSync()
    {
        // Each call appends another SyncProfileCommand. Nothing here removes it, so it stays in
        // the list for later successful logins.
        OnLogInSucceedCommand.Add(new SyncProfileCommand());
        CheckForLogIn();
    }

    private bool indexIsValid(int index)
    {
        // Valid slots are 0, 1 and 2; a value such as 3 or -1 logs an error and returns false.
        if (index < 0 || index > 2)
        {
            Debug.LogError("index is not valid : " + index);
            return false;
        }
        return true;
    }

    public void DoLogIn(string name, string password)
    {
        if (!indexIsValid(profileViewIndex))
        {
            return;
        }

        // Both OnLogInSucceed and OnLogInFailed hide the "LogIn" loading key.
        m.ShowLoading("LogIn",true,false,false);
        PRMGR.Instance.LoginProfile(profileViewIndex,name,password,OnLogInSucceed,OnLogInFailed);
    }

    void OnLogInSucceed(string res)
    {
        // res is split as "name,uuid": for "player1,42", name is "player1" and uuid is "42". Only
        // the name is stored.
        var temps = res.Split(',');
        var name = temps[0];
        var uuid = temps[1];
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("OnLogInSucceed : " + name + " id is " + uuid);

        var profile = PlayerPrefsWrapper.GetProfile(ProfileViewIndex);
        // The name returned by the server overwrites playerName in the viewed slot's prefs, and
        // the prefs are saved at once.
        PlayerPrefsWrapper.SetStringToProfile(profile, "playerName", name);

        PlayerPrefsWrapper.Save();

        if (m)
        {
            m.HideLoading("LogIn");
            m.DoPopLastCommand();
        }

        // Unlike in CheckForLogIn, success here is not forwarded to forwardTo; only the command
        // list runs.
        foreach (Command c in OnLogInSucceedCommand)
        {
            c.Do();
        }
    }

    void OnLogInFailed(string result)
    {
        if (forwardTo)
        {
            // When RegisterButton has set forwardTo, its OnError shows this text.
            forwardTo.SendMessage("OnError", result);
        }

        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("OnLogInFailed : " + result);
        m.HideLoading("LogIn");
    }

    public void DoRegister(string name, string password, string email)
    {
        m.ShowLoading("Register", true,false,false);
        // SDNet.Register takes email, password and name in that order, the reverse of this
        // method's parameters. The result arrives in OnRegister.
        StartCoroutine(SDNet.Instance.Register(OnRegister, email, password, name));
    }

    /// <summary>
    /// Any return code other than OK counts as a failure, and result carries the text that is shown
    /// to the user.
    /// </summary>
    public void OnRegister(SDNet.ReturnCode code, string result, byte[] bytes)
    {
        if (code == SDNet.ReturnCode.OK)
        {
            OnRegisterSucceed();
        }
        else
        {
            OnRegisterFailed(result);
        }
    }

    void OnRegisterSucceed()
    {
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("OnRegisterSucceed : ");

        // The success message, the hiding of the loading key and the pop all depend on m having
        // been found in Awake.
        if (m)
        {
            gui.ShowMessage("Register succeed",3,Color.green);
            m.HideLoading("Register");
            m.DoPopLastCommand();
        }
    }

    void OnRegisterFailed(string result)
    {
        if (forwardTo)
        {
            forwardTo.SendMessage("OnError", result);
        }

        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("OnRegisterFailed : " + result);
        m.HideLoading("Register");
    }

    public void DoProfileSync()
    {
        
        if (!indexIsValid(profileViewIndex))
        {
            return;
        }
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("--------DoProfileSync--------");


        // A new sync starts with no pending conflict choice.
        lastUserChoice = null;

        m.ShowLoading("Sync Profile", true, false, false);
        
        // Unlike CheckForLogIn, this does not seed the prefs here; SetProfilePrefs below does that
        // with the same dump.
        if (PRMGR.Instance.IsProfileEmpty(profileViewIndex))
        {
            string playerName = PlayerPrefsWrapper.GetString("playerName");
            PRMGR.Instance.CreateProfile(profileViewIndex,playerName);
        }
        
        string local = PlayerPrefsWrapper.Dump(profileViewIndex);
        // ASCII encodes each character as one byte, so the size equals the dump length. The limit
        // is 0.8 × 1024 × 1024 ≈ 838,861 bytes. For example, a 900,000-character dump is about
        // 878.9 kb, or 0.86 mb, and fails.
        byte[] data = System.Text.Encoding.ASCII.GetBytes(local);
        float kb = data.Length/1024f;
        float mb = kb/1024f;
        if (mb>0.8f)
        {
            Debug.LogError("data size is too big size is : " + kb + " kb");
            OnSyncFailed("data size is too big size is : " + kb + " kb");
            return;
        }
        // check for validation

        if (PlayerPrefsWrapper.LastError == "wrong data")
        {
            m.HideLoading("Sync Profile");
            gui.ShowMessage("stop syncing because\nlocal data is wrong\nthis happen because you have old version\nyour data will be deleted soon" + PlayerPrefsWrapper.LastError, 20,
                Color.red);
            // LastError is read after Dump. On "wrong data" the parameterless DeleteAll is used,
            // unlike the per-key call in ProfileGui._delete, and the sync stops before anything is
            // locked.
            PlayerPrefsWrapper.DeleteAll();
            PlayerPrefsWrapper.Save();
            UILabelDynamic.Refresh();
            return;
        }
        // The lock stays from here until OnSyncSucceed or OnSyncFailed clears it. OnConflict
        // leaves it set while the user chooses.
        PlayerPrefsWrapper.Lock = true;
        // Stores the same dump that was size-checked above in the PRMGR slot before the sync
        // starts.
        PRMGR.Instance.SetProfilePrefs(profileViewIndex,local);
         
        if (PRMGR.Instance.IsProfileLogged(profileViewIndex))
        {
            // sync with server for logged player
            PRMGR.Instance.ProfilesSync(profileViewIndex,OnSyncSucceed,OnSyncFailed,OnConflict);

        }
        else
        {
            PRMGR.Instance.ProfilesSync(profileViewIndex, OnSyncSucceed, OnSyncFailed,OnConflict);
        }
        
    }



    void OnSyncSucceed(string res)
    {
        if (Manager.Instance!=null && !Manager.Instance.Release)
            Debug.Log("OnSyncSucceed : replace local data");

        var a = GetComponent<Manager>();
        // All three loading keys are hidden, because success can follow a plain sync or a conflict
        // upload or download.
        a.HideLoading("Sync Profile");
        a.HideLoading("Upload Profile");
        a.HideLoading("Download Profile");
        var profile = PlayerPrefsWrapper.GetProfile(profileViewIndex);
        var server = PRMGR.Instance.GetProfilePrefs(profileViewIndex);
        // An empty server string skips Validate and is passed to Set. A non-empty string that
        // fails Validate leaves the local prefs untouched.
        if (server != string.Empty && !PlayerPrefsWrapper.Validate(profile,server))
        {
            gui.ShowMessage("validation failed",5,Color.red);
        }
        else
        {
            PlayerPrefsWrapper.Set(profile,server);  
            gui.ShowMessage("sync succeed", 2, Color.green);
        }



        if (PRMGR.Instance.IsProfileLogged(profileViewIndex))
        {
            // For logged-in slots, the server profile name is written to playerName after the
            // server prefs are applied, so it replaces any downloaded value.
            var name = PRMGR.Instance.GetProfileName(profileViewIndex);
            PlayerPrefsWrapper.SetStringToProfile(profile, "playerName", name);
            PlayerPrefsWrapper.Save();
        }

        UILabelDynamic.Refresh();
        foreach (Command c in OnSyncSucceedCommand)
        {
            // Each command gets the data "sync succeed" before Do; a SendMessageCommand passes
            // that data on as its message argument.
            c.data = "sync succeed";
            c.Do();
        }
        PlayerPrefsWrapper.Lock = false;
       

    }
    void OnSyncFailed(string res)
    {
        // Also reached from the size limit, conflict download errors and exceptions, so it hides
        // every loading key that any of those paths may show.
        gui.ShowMessage("sync failed \n " +  res,3,Color.red);
        m.HideLoading("Upload Profile");
        m.HideLoading("Download Profile");
        m.HideLoading("Sync Profile");

        Debug.LogError("sync failed \n " + res);

        foreach (Command c in OnSyncFaildCommand)
        {
            c.data = "sync failed";
            c.Do();
        }
        // Released even when the failure came before the lock was taken.
        PlayerPrefsWrapper.Lock = false;
        
    }
    IEnumerator onConflictRequestServerInfo()
    {
        var m = GetComponent<Manager>();
        m.HideLoading("Sync Profile");
        // Swaps the sync loading key for a request key, which is hidden once the download returns.
        m.ShowLoading("Request Server Data", true, false, false);

        string uuid = PRMGR.Instance.GetProfileUUID(ProfileViewIndex);
        string ServerUrl = PlayerPrefsWrapper.GetString("ServerUrl");
        // Example: uuid "42" requests ServerUrl followed by "/profiles/42/download".
        var request = new WWW(ServerUrl + "/profiles/" + uuid + "/download");
        // C# forbids yield return inside a try that has a catch, so the download finishes before
        // the try block.
        yield return request;
        m.HideLoading("Request Server Data");
        if (request.error != null)
        {
            GuiManager._ShowMessage("error in requesting on conflict \n" + request.error,10,Color.red);
            Debug.LogError("error in requesting on conflict\n " + request.error);
            if (Manager.Instance!=null && !Manager.Instance.Release)
                Debug.Log("url is : " + ServerUrl + "/profiles/" + uuid + "/downlaod");
            OnSyncFailed(request.error);
            yield break;
        }
        SQLiteDatabase db=null;
        try
        {

            var tempFilename = Application.persistentDataPath + "/temp.sqlite";
            // Any earlier temp file is removed first; File.Delete does not throw when the file is
            // absent.
            System.IO.File.Delete(tempFilename);
            using (var stream = new System.IO.FileStream(tempFilename,System.IO.FileMode.Create,System.IO.FileAccess.ReadWrite))
            {
                stream.Write(request.bytes,0,request.bytes.Length);
            }


            db = new SQLiteDatabase();
            
            db.OpenDatabase(tempFilename);
            // Reads the prefs column of the first row of table info. If there is no row, the
            // server database counts as bad.
            var res = db.ExecuteQuery("SELECT prefs FROM info LIMIT 1;");
            if (res.ReadNextRow())
            {
                string data = (string) res["prefs"];
                var temp = new DataChunk("temp",DataChunk.SaveType.SaveMemory);
                temp.Set(data);
                // Missing keys return -1, which is turned into 0 below for display; a stored -1
                // also shows as 0.
                int serverMoney = temp.GetInt("Money", -1);
                int serverXp = temp.GetInt("TotalXP", -1);
                int serverStar = temp.GetInt("Star", -1);
                string lastPlayed = temp.GetString("LastPlayed", string.Empty);
                if (Manager.Instance!=null && !Manager.Instance.Release)
                    Debug.Log("server money is : " + serverMoney + " - server xp is : " + serverXp + " - server star is : " + serverStar + " last played is : " + lastPlayed);
                if (serverMoney == -1)
                {
                    serverMoney = 0;
                }
                if (serverXp == -1)
                {
                    serverXp = 0;
                }
                if (serverStar == -1)
                {
                    serverStar = 0;
                }
                var gui = FindObjectOfType(typeof (GuiManager)) as GuiManager;
                // The two buttons call OnConflictUploadLocal and OnConflictDownloadFromServer on
                // this object by name. The local gui shadows the cached field, which the else
                // branch reaches as this.gui.
                gui.ShowMessageTwoButtons(this.gameObject, "Profile Conflict", "Upload", "Download",
                    "OnConflictUploadLocal", "OnConflictDownloadFromServer",
                    "server money : " + serverMoney + " \n server xp : " + serverXp + " \n server star : " + serverStar + " \n last played " + lastPlayed);
            }
            else
            {
                this.gui.ShowMessage("on conflict : wrong data base from server",4,Color.red);
                OnSyncFailed("on conflict : wrong data base from server");
            }
           
            res.Cleanup();
            db.CloseDatabase();
        }
        catch (System.Exception e) {
            // Any exception in the file or database steps ends the sync as failed through
            // OnSyncFailed.
            GuiManager._ShowMessage("exception in requesting on conflict/n"+ e.Message ,10,Color.red);
            m.HideLoading("Request Server Data");
            Debug.LogError("exception in requesting on conflict/n" + e.Message);
            OnSyncFailed(e.Message);
            db.CloseDatabase();
        }
        
    }
    void OnConflict(PRMGR.Profile.UserChoice userChoice)
    {
        lastUserChoice = userChoice;
        // Started by name, so the string must match the coroutine method's name.
        StartCoroutine("onConflictRequestServerInfo");
    }

    void OnConflictUploadLocal()
    {
        var m = GetComponent<Manager>();
        m.ShowLoading("Upload Profile", true, false, false);
        // Shows the loading key that OnSyncSucceed and OnSyncFailed hide, then hands the decision
        // to the stored choice.
        lastUserChoice.UploadLocal();
    }

    void OnConflictDownloadFromServer()
    {
        var m = GetComponent<Manager>();
        m.ShowLoading("Download Profile", true, false, false);
        lastUserChoice.DownloadFromServer();
    }

    void OnDestroy()
    {
        // Writes pending prefs changes when this component is destroyed.
        PlayerPrefsWrapper.Save();
    }
}
