/*
 * Do pops the manager's most recent command, moves it to the history and undoes it. With an empty
 * stack, Do asks to quit when already on the first scene and loads the first scene otherwise.
 * Pressing the object runs Do. Clone copies the command onto a new child of a shared commands
 * root. On iPhone, the button's textures are hidden when the first scene loads with an empty
 * stack.
 */
using UnityEngine;

public class PopLastCommand : Command
{
    public override void Do()
    {
        if (Manager.Instance != null&&!Manager.Instance.Release)
            Debug.Log("PopLastCommand Do started");
        if (manager != null)
        {
            if (manager.GetStackCommandsCount() == 0)
            {
                // With nothing to undo, the command either asks to quit on the first scene or
                // returns to it from any other scene.
                if(Application.loadedLevelName == manager.firstScene)
                {
                    manager.AskForQuit();
                }
                else
                {
                    Application.LoadLevel(manager.firstScene);
                }
                return;
            }
            if (Manager.Instance != null&&!Manager.Instance.Release)
                Debug.Log("Manager value is " + manager);
            if (Manager.Instance != null&&!Manager.Instance.Release)
                Debug.Log("ManagerCount is : " + manager.GetStackCommandsCount());
            Command c = manager.PopLastCommand();
            manager.AddCommandToHistory(c);
            c.UnDo();
            if (Manager.Instance != null&&!Manager.Instance.Release)
                Debug.Log("PopLastCommand Do Finished");
        }
    }
    /// <summary>
    /// Undoing this command has no effect; it acts only through Do.
    /// </summary>
    public override void UnDo()
    {
        return;
    }
    public override void OnDone()
    {
        return;
    }
    public override void OnUndoDone()
    {
        return;
    }
    public override void _OnLevelWasLoaded()
    {  
    }
    public override Command Clone()
    {
         // Reuses an existing CommandsRoot or creates one, so clones are grouped under a single
         // parent object.
         CommandsRoot pclRoot =
               (CommandsRoot)FindObjectOfType(typeof(CommandsRoot));
        if (pclRoot == null)
        {
            GameObject pcommandRoot = new GameObject();
            pcommandRoot.name = "commandsRoot";
            pclRoot = pcommandRoot.AddComponent<CommandsRoot>();
        }

        GameObject cloned = new GameObject();
        cloned.name = "commandClone";
        cloned.transform.parent = pclRoot.transform;
        PopLastCommand pnewCommand =
                cloned.AddComponent<PopLastCommand>();
        pnewCommand.CloneBaseFrom(this);
        return pnewCommand;
    }
    void OnPress(bool isPressed)
    {
        if (Manager.Instance != null&&!Manager.Instance.Release)
            Debug.Log("PopLastCommand Do OnPress : is presses == " + isPressed);
        if (isPressed)
        {
            if (Manager.Instance != null&&!Manager.Instance.Release)
                Debug.Log("PopLastCommand Do is pressed");
            
            Do();
        }
    }
    void OnLevelWasLoaded()
    {
        // Only on iPhone, and only on the first scene with nothing to pop, where Do would just ask
        // to quit, the button's textures are turned off.
        if(manager && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if(manager.GetStackCommandsCount() == 0 )
            {
                if(Application.loadedLevelName == manager.firstScene)
                {
                    UITextureDynamic[] textures = GetComponentsInChildren<UITextureDynamic>();
                    foreach(UITextureDynamic t in textures)
                    {
                        t.enabled = false;
                    }
                }
            }
        }
        
    }
}
