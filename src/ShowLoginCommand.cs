/*
 * A Command that opens the login dialog through GuiManager with its own success and failure
 * Commands, unless profileIndex is already logged in. With clear set, it first empties
 * ProfileManager's login command lists. Clone copies it onto a new object under commandsRoot.
 */
using UnityEngine;

public class ShowLoginCommand : Command
{
    public bool clear = false;
    public Command onLoginSucceed = Command.Empty;
    public Command onLoginSFailed = Command.Empty;
    public int profileIndex = -1;

    public override void Do()
    {
        // With the default profileIndex of -1, the value is passed to PRMGR as it is.
        if (PRMGR.Instance.IsProfileLogged(profileIndex))
        {
            return;
        }

        addToStack = false;
        base.Do();
        ProfileManager gm = FindObjectOfType(typeof (ProfileManager)) as ProfileManager;
        if (clear)
        {
            // This also removes the SyncProfileCommand entries that CheckForLogInAndSync appended.
            gm.OnLogInSucceedCommand.Clear();
            gm.OnLogInFailedCommand.Clear();
        }
        GuiManager g = FindObjectOfType(typeof (GuiManager)) as GuiManager;
        if (g)
        {
            g.ShowLogIn(onLoginSucceed,onLoginSFailed);
        }
    }

    public override void UnDo()
    {
        base.UnDo();
    }

    /// <summary>
    /// create exact clone of this class
    /// </summary>
    /// <returns></returns>
    public override Command Clone()
    {
        CommandsRoot cRoot = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if (cRoot == null)
        {
            GameObject cr = new GameObject();
            cr.name = "commandsRoot";
            cRoot = cr.AddComponent<CommandsRoot>();
        }
        var c = new GameObject();
        c.name = "commandClone";
        c.transform.parent = cRoot.transform;
        var sc = c.AddComponent<ShowLoginCommand>();
        // onLoginSucceed, onLoginSFailed and clear are copied along with profileIndex.
        sc.CloneBaseFrom(this);
        sc.profileIndex = profileIndex;
        sc.clear = clear;
        // Command is a class, so the clone and the original share the same callback objects.
        sc.onLoginSucceed = onLoginSucceed;
        sc.onLoginSFailed = onLoginSFailed;

        return sc;
    }
}
