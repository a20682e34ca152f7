/*
 * A Command that, on Do, sends Function with the Command's data as its argument to the scene
 * object named ObjectName, and does nothing if no such object is found. Clone builds a copy on a
 * new object under commandsRoot.
 */
using UnityEngine;

public class SendMessageCommand : Command
{
    private string objectName;
    private string function;

    public string ObjectName
    {
        set { objectName = value; }
        get { return objectName; }
    }

    public string Function
    {
        set { function = value; }
        get { return function ; }
    }
    public override void Do()
    {
        // Cleared before base.Do on every call, whatever value was set before.
        addToStack = false;
        base.Do();
        GameObject go = GameObject.Find(objectName);
        if (go)
        {
            // ProfileManager sets data to "sync succeed" or "sync failed" before Do, and that
            // value becomes the message argument here.
            go.SendMessage(function, data);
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
        var sc = c.AddComponent<SendMessageCommand>();
        sc.objectName = objectName;
        sc.function = function;
        sc.addToHistory = false;
        sc.CloneBaseFrom(this);

        return sc;
    }
}
