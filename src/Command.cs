using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for undoable commands. Do hands a clone to the Manager, so that the stack, the history and
/// DoingCommand all hold the clone, not this instance.
/// </summary>
public class Command : MonoBehaviour {
    public static Command Empty = new Command();

    public enum TriggerType {
        None,
        OnAwake,
        OnStart,
        OnPress,
    }

    public enum CommandState {
        None,
        Do,
        IsDoing,
        Done,
        UnDo,
        IsUndoing,
        UnDoDone
    }

    public TriggerType trigger;
    public bool isEmpty;
    public CommandState state;
    public string progress = string.Empty;
    public string data = string.Empty;
	public bool addToStack = true;
	public bool undoOnEscape = true; //some commands don't need undo, like UnLoadModelCommand
	public bool addToHistory = true;
    
    protected Manager _manager;

    public Manager manager {
        get {
            return _manager;
        }
        set {
            _manager = value;
        }
    }

    //sounds to play before undo or do
    public AudioClip doAudio;
    public AudioClip undoAudio;
    
    public bool freezUser; //whether to set user control after do
    public bool ableToCancel; //whether user can cancel this command, this was used with freezUser
    
	//commands to trigger when done
    public List<Command> onDoneCommands = new List<Command>();
    public List<Command> onUnDoneCommands = new List<Command>();
    
    public Command() {
    }

    /// <summary>
    /// Both Awake and Start find the Manager, because either one may trigger Do, depending on
    /// trigger.
    /// </summary>
    public virtual void Awake() {
        if (manager == null)
            Init();
        if (trigger == TriggerType.OnAwake)
            Do();
    }

    public virtual void Start() {
        if (manager == null)
            Init();
        if (trigger == TriggerType.OnStart)
            Do();
    }

    /// <summary>
    /// Uses an existing Manager, otherwise instantiates the "manager" prefab from Resources. That
    /// prefab must carry a Manager component.
    /// </summary>
    private void Init() {
        manager = FindObjectOfType(typeof(Manager)) as Manager;
        if (manager == null) { 
            GameObject m = (GameObject)Resources.Load("manager", typeof(GameObject));
            manager = ((GameObject)GameObject.Instantiate(m)).GetComponent<Manager>();
        }
    }
	
    public virtual void Do() {
        // Empty commands change no state and reach no Manager.
        if (isEmpty)
            return;

        state = CommandState.Do;
        progress = string.Empty;
        if (manager == null) {
            Init();
        }
        if (manager) {
            //create a cloned new command for manager
            Command c = Clone();
			
            if (addToStack)
                manager.AddCommandToStack(c);
			
			if (addToHistory)
				manager.AddCommandToHistory(c);
			
            manager.DoingCommand(c);
        }
    }

    //this will be called when command done and ready to execute in the main scene
    public virtual void Active() {
    }
	
	//this will be called when user has canceled the doing command
	public virtual void Cancel () {
	}
	
    //called to undo 
    public virtual void UnDo() {
        // Unlike Do, undo passes this instance itself to the Manager.
        state = CommandState.UnDo;
        if (manager)
            manager.UnDoingCommand(this);
    }

    public virtual void _OnLevelWasLoaded() {}

    //called from manager when current finish its operation
    public virtual void OnDone() {
        //trigger other commands
        int i = 0;
        // Each chained command runs its own Do, so each one is cloned in turn.
        for (i = 0; i < onDoneCommands.Count; i++) {
            onDoneCommands[i].Do();
        }
    }

    //called from manager when current finish its operation
    public virtual void OnUndoDone() {
        state = CommandState.UnDoDone;

        //trigger other commands
        int i = 0;
        for (i = 0; i < onUnDoneCommands.Count; i++) {
            onUnDoneCommands[i].Do();
        }
    }

    /// <summary>
    /// The base version logs an error and returns a plain Command under "commandsRoot", creating
    /// that root if it is missing.
    /// </summary>
    public virtual Command Clone() {
        Debug.LogError("you should override this");
        CommandsRoot root = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
        if (root == null ) {
            root = (new GameObject() { name = "commandsRoot" }).AddComponent<CommandsRoot>();
        }
        GameObject go = new GameObject();
        go.name = "commandClone";
        go.transform.parent = root.transform;
        Command c = go.AddComponent<Command>();
        c.manager = manager;
        return c;
    }
	
	/// <summary>
	/// Copies the shared base fields. isEmpty, freezUser and ableToCancel are not copied, nor trigger,
	/// so that a clone does not run Do again from its own Start.
	/// </summary>
	public void CloneBaseFrom ( Command c ) {
        this.manager = c.manager;
        this.state = c.state;
        this.data = c.data;
        this.progress = c.progress;
		this.addToStack = c.addToStack;
		this.addToHistory = c.addToHistory;
		this.undoOnEscape = c.undoOnEscape;
        this.doAudio = c.doAudio;
        this.undoAudio = c.undoAudio;
        // The lists are shared by reference, so the clone and its source chain the same commands.
        this.onDoneCommands = c.onDoneCommands;
        this.onUnDoneCommands = c.onUnDoneCommands;
	}
	
}
