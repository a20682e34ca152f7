/*
 * A Command that shows message for time with color through GuiManager, or does nothing if no
 * GuiManager is found. Clone places a copy under commandsRoot and creates that root if it is
 * missing.
 */
using UnityEngine;

public class ShowMessageCommand : Command
{
    public string message;
    public Color color;
    public float time;
    public override void Do()
    {
        // Cleared before base.Do on every call, whatever value the command was set up with.
        addToStack = false;
        base.Do();
        GuiManager g = FindObjectOfType(typeof (GuiManager)) as GuiManager;
        if (g)
        {
            g.ShowMessage(message,time,color);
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
        // Looked up again on each clone; a missing root is created once and reused by later
        // clones.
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
        var sc = c.AddComponent<ShowMessageCommand>();
        // message, color and time are copied so the clone shows the same message.
        sc.message = message;
        sc.color = color;
        sc.time = time;
        sc.CloneBaseFrom(this);

        return sc;
    }
}
