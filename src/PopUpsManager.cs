/*
 * Shows popups by additively loading a menu scene through a LoadMenuCommand that each command adds
 * to its sender, then fills that scene's elements with the message, button labels and handler
 * names once the level has loaded. Show builds and runs the menu command. _OnLevelWasLoaded,
 * entered with state Do, points every element's sender at this command's GameObject so that a
 * press calls back OnButton1, OnButton2, OnButton, OnOk or OnCancel here. Each handler forwards to
 * the sender by SendMessage with the configured method name, then UnDo unloads the scene and
 * destroys both components, so a shown popup is used once.
 */
using UnityEngine;


/// <summary>
/// Popup with a message, two buttons and an input field; the typed text is passed as the single
/// argument to whichever button command runs.
/// </summary>
public class ShowMessageInputTwoButtonsCommand : Command
{
	public string button1Txt=string.Empty;
	public string button2Txt=string.Empty;
	/// <summary>
	/// Method names called on sender with SendMessage; an empty string means the button only closes
	/// the popup.
	/// </summary>
	public string button1Command=string.Empty;
	public string button2Command=string.Empty;
	public string inputText=string.Empty;
	public string message;
	/// <summary>
	/// Must be set before Show: the menu command is added to this GameObject, and button commands
	/// are sent to it.
	/// </summary>
	public GameObject sender;
	
	LoadMenuCommand	c;
	/// <summary>
	/// The order is Start, then add and configure the menu command, then c.Do to load the scene,
	/// then base.Do. additiveDestroy names the same scene as menuScene so that c.UnDo removes
	/// exactly the popup scene.
	/// </summary>
	void _show()
	{				
		Start();
		c=sender.AddComponent<LoadMenuCommand>();
		c.enableOnPress=false;
		c.Start();
		c.addToStack=false;
		c.menuScene="messageInputTwoButtons";
		c.loadAdditive=true;
		c.additiveDestroy=new string[1];
		c.additiveDestroy[0]="messageInputTwoButtons";
		c.disableOldCameras=true;
		c.Do();
		base.Do();
	}
	public void Show()
	{
		_show();
		
	}
	public override void Do ()
	{
		base.Do ();
	}
	/// <summary>
	/// The menu command is undone before the base command, then both components are destroyed.
	/// Unity destroys objects at the end of the frame, so this method still finishes, but the
	/// instance must not be shown again.
	/// </summary>
	public override void UnDo ()
	{				
		c.UnDo();
		base.UnDo ();	
		
		Object.Destroy(c);		
		Object.Destroy(this);
	}
	/// <summary>
	/// A popup whose menu loads additively returns itself, and _show always sets loadAdditive, so
	/// the copying path below runs only for a menu command changed after showing. Clone reads c, so
	/// Show must have run first.
	/// </summary>
	public override Command Clone ()
	{
		if(c.loadAdditive)
			return this;
		
		// Copies are parented under a single CommandsRoot, which is created if the scene has none.
		CommandsRoot root=GameObject.FindObjectOfType(typeof(CommandsRoot))as CommandsRoot;
		if(!root)
			root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		
		
		GameObject g=new GameObject();
		g.name="commandClone";
		g.transform.parent=root.transform;
		ShowMessageInputTwoButtonsCommand cmd=g.AddComponent<ShowMessageInputTwoButtonsCommand>();
		cmd.CloneBaseFrom(this);
		cmd.message=message;
		cmd.button1Txt=button1Txt;
		cmd.button2Txt=button2Txt;
		cmd.button1Command=button1Command;
		cmd.button2Command=button2Command;
		cmd.inputText=inputText;	
		cmd.c =(LoadMenuCommand) c.Clone();
		return cmd;
	}
	/// <summary>
	/// Runs after the popup scene loads. With state Do it configures each element. The command
	/// strings must equal this class's public handler names, because the elements are given this
	/// GameObject as sender. With state UnDo it only reports completion.
	/// </summary>
	public override void _OnLevelWasLoaded ()
	{
		
		if(state==CommandState.Do)
		{
			message_button_element[] elements=GameObject.FindObjectsOfType(typeof(message_button_element))as message_button_element[];
			for(int i=0;i<elements.Length;i++)
			{
				elements[i].sender=this.gameObject;
				if(elements[i].type== message_button_element.ElementType.Message)
					elements[i].GetComponent<UILabelDynamic>().TextKey=message;
				else if(elements[i].type==message_button_element.ElementType.Button1)
				{
					elements[i].Text=button1Txt;
					elements[i].command="OnButton1";
				}
				else if(elements[i].type==message_button_element.ElementType.Button2)
				{
					elements[i].Text=button2Txt;
					elements[i].command="OnButton2";
				}
				else if(elements[i].type==message_button_element.ElementType.InputField)
				{
					elements[i].Text=inputText;						
				}
				else if(elements[i].type==message_button_element.ElementType.Extra)
				{
					// Extra elements show the base command's data; with no data they are
					// deactivated along with their children.
					if(data==string.Empty)
						elements[i].gameObject.SetActiveRecursively(false);					
					else
						elements[i].Text=data;
				}
				
			}
			// Completion is reported only after every element found has been wired.
			OnDone();
		}
		else if(state==CommandState.UnDo)
		{
			OnUndoDone();
		}	
	}
	
	/// <summary>
	/// The input is read from the field's label before UnDo, because UnDo unloads the scene that
	/// holds it. Only the first InputField found is used; if none exists, inputText keeps its
	/// current value.
	/// </summary>
	void _onButton1()
	{
		message_button_element[] elements=GameObject.FindObjectsOfType(typeof(message_button_element))as message_button_element[];
		for(int i=0;i<elements.Length;i++)
		{
			if(elements[i].type==message_button_element.ElementType.InputField)
			{
				inputText=elements[i].GetComponent<UILabelDynamic>().TextKey;
				break;
			}
		}
		if(button1Command!=string.Empty)
		{			
			sender.SendMessage(button1Command, inputText);	
		}
		UnDo();
	}
	
	public void OnButton1()
	{
		// The manager's last command is popped before the press is handled.
		Command c=manager.PopLastCommand();
		
		_onButton1();
	}
	
	void _onButton2()
	{
		message_button_element[] elements=GameObject.FindObjectsOfType(typeof(message_button_element))as message_button_element[];
		for(int i=0;i<elements.Length;i++)
		{
			if(elements[i].type==message_button_element.ElementType.InputField)
			{
				inputText=elements[i].GetComponent<UILabelDynamic>().TextKey;
				break;
			}
		}
		if(button2Command!=string.Empty)
		{			
			sender.SendMessage(button2Command, inputText);						
		}
		UnDo();
	}
	
	public void OnButton2()
	{
		Command c=manager.PopLastCommand();
		
		_onButton2();
	}
}
/// <summary>
/// Same flow as the input popup but without an input field, so button commands are sent with no
/// argument.
/// </summary>
public class ShowMessageTwoButtonsCommand : Command
{
	public string button1Txt=string.Empty;
	public string button2Txt=string.Empty;
	public string button1Command=string.Empty;
	public string button2Command=string.Empty;
	public string message;
	public GameObject sender;
	
	LoadMenuCommand	c;
	void _show()
	{				
		Start();
		c=sender.AddComponent<LoadMenuCommand>();
		c.enableOnPress=false;
		c.Start();
		c.addToStack=false;
		// The scene name is used exactly as written and must match the scene to load;
		// additiveDestroy repeats it.
		c.menuScene="messageTowButtons";
		c.loadAdditive=true;
		c.additiveDestroy=new string[1];
		c.additiveDestroy[0]="messageTowButtons";
		c.disableOldCameras=true;
		c.Do();
		base.Do();
	}
	public void Show()
	{
		_show();
		
	}
	public override void Do ()
	{
		base.Do ();
	}
	public override void UnDo ()
	{				
		c.UnDo();
		base.UnDo ();	
		
		Object.Destroy(c);		
		Object.Destroy(this);
	}
	public override Command Clone ()
	{
		if(c.loadAdditive)
			return this;
		
		CommandsRoot root=GameObject.FindObjectOfType(typeof(CommandsRoot))as CommandsRoot;
		if(!root)
			root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		
		
		GameObject g=new GameObject();
		g.name="commandClone";
		g.transform.parent=root.transform;
		ShowMessageTwoButtonsCommand cmd=g.AddComponent<ShowMessageTwoButtonsCommand>();
		cmd.CloneBaseFrom(this);
		cmd.message=message;
		cmd.button1Txt=button1Txt;
		cmd.button2Txt=button2Txt;
		cmd.button1Command=button1Command;
		cmd.button2Command=button2Command;	
		cmd.c =(LoadMenuCommand) c.Clone();
		return cmd;
	}
	/// <summary>
	/// Wires the same element types as the input popup except InputField, which is left untouched
	/// here.
	/// </summary>
	public override void _OnLevelWasLoaded ()
	{
		
		if(state==CommandState.Do)
		{
			message_button_element[] elements=GameObject.FindObjectsOfType(typeof(message_button_element))as message_button_element[];
			for(int i=0;i<elements.Length;i++)
			{
				elements[i].sender=this.gameObject;
				if(elements[i].type== message_button_element.ElementType.Message)
					elements[i].GetComponent<UILabelDynamic>().TextKey=message;
				else if(elements[i].type==message_button_element.ElementType.Button1)
				{
					elements[i].Text=button1Txt;
					elements[i].command="OnButton1";
				}
				else if(elements[i].type==message_button_element.ElementType.Button2)
				{
					elements[i].Text=button2Txt;
					elements[i].command="OnButton2";
				}
				
				else if(elements[i].type==message_button_element.ElementType.Extra)
				{
					if(data==string.Empty)
						elements[i].gameObject.SetActiveRecursively(false);					
					else
						elements[i].Text=data;
				}
				
			}
			OnDone();
		}
		else if(state==CommandState.UnDo)
		{
			OnUndoDone();
		}	
	}
	
	void _onButton1()
	{
		if(button1Command!=string.Empty)
		{			
			sender.SendMessage(button1Command);	
		}
		UnDo();
	}
	
	public void OnButton1()
	{
		Command c=manager.PopLastCommand();
		
		_onButton1();
	}
	
	void _onButton2()
	{
		
		if(button2Command!=string.Empty)
		{			
			sender.SendMessage(button2Command);						
		}
		UnDo();
	}
	
	public void OnButton2()
	{
		Command c=manager.PopLastCommand();
		
		_onButton2();
	}
}

/// <summary>
/// Single-button variant: the scene's Button1 element is bound to OnButton, and buttonCommand is
/// sent to sender without an argument.
/// </summary>
public class ShowOKMessageCommand : Command
{
	public string buttonTxt=string.Empty;
	public string buttonCommand=string.Empty;
	public string message;
	public GameObject sender;
	
	LoadMenuCommand	c;
	void _show()
	{				
		Start();
		c=sender.AddComponent<LoadMenuCommand>();
		c.enableOnPress=false;
		c.Start();
		c.addToStack=false;
		c.menuScene="OKmessageButton";
		c.loadAdditive=true;
		c.additiveDestroy=new string[1];
		c.additiveDestroy[0]="OKmessageButton";
		c.disableOldCameras=true;
		c.Do();
		base.Do();
	}
	public void Show()
	{
		_show();
		
	}
	public override void Do ()
	{
		base.Do ();
	}
	public override void UnDo ()
	{				
		c.UnDo();
		base.UnDo ();	
		
		Object.Destroy(c);		
		Object.Destroy(this);
	}
	public override Command Clone ()
	{
		if(c.loadAdditive)
			return this;
		
		CommandsRoot root=GameObject.FindObjectOfType(typeof(CommandsRoot))as CommandsRoot;
		if(!root)
			root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		
		
		GameObject g=new GameObject();
		g.name="commandClone";
		g.transform.parent=root.transform;
		ShowOKMessageCommand cmd=g.AddComponent<ShowOKMessageCommand>();
		cmd.CloneBaseFrom(this);
		cmd.message=message;
		cmd.buttonTxt=buttonTxt;
		cmd.buttonCommand=buttonCommand;	
		cmd.c =(LoadMenuCommand) c.Clone();
		return cmd;
	}
	public override void _OnLevelWasLoaded ()
	{
		
		if(state==CommandState.Do)
		{
			message_button_element[] elements=GameObject.FindObjectsOfType(typeof(message_button_element))as message_button_element[];
			for(int i=0;i<elements.Length;i++)
			{
				elements[i].sender=this.gameObject;
				if(elements[i].type== message_button_element.ElementType.Message)
					elements[i].GetComponent<UILabelDynamic>().TextKey=message;
				else if(elements[i].type==message_button_element.ElementType.Button1)
				{
					elements[i].Text=buttonTxt;
					// This must match the public method name OnButton below.
					elements[i].command="OnButton";
				}					
				
				else if(elements[i].type==message_button_element.ElementType.Extra)
				{
					if(data==string.Empty)
						elements[i].gameObject.SetActiveRecursively(false);					
					else
						elements[i].Text=data;
				}
				
			}
			OnDone();
		}
		else if(state==CommandState.UnDo)
		{
			OnUndoDone();
		}	
	}
	
	void _onButton()
	{
		
		if(buttonCommand!=string.Empty)
		{			
			sender.SendMessage(buttonCommand);						
		}
		UnDo();
	}
	
	public void OnButton()
	{
		Command c=manager.PopLastCommand();
		
		_onButton();
	}
}


/// <summary>
/// OK/Cancel variant with its own scene and element type; unlike the other popups, it leaves
/// enableOnPress at its default.
/// </summary>
public class ShowOk_Cancel_MessageCommand : Command
{
	public enum MessageType
	{
		None,
		FromPlayerPref
	}
	public MessageType type=MessageType.None;
	public string okTxt=string.Empty;
	public string cancelTxt=string.Empty;
	public string okCommand=string.Empty;
	public string cancelCommand=string.Empty;
	public string message;
	public GameObject sender;
	
	LoadMenuCommand	c;
	void _show()
	{				
		Start();
		c=sender.AddComponent<LoadMenuCommand>();
		c.Start();
		c.addToStack=false;
		c.menuScene="ok_cancel_message";
		c.loadAdditive=true;
		c.additiveDestroy=new string[1];
		c.additiveDestroy[0]="ok_cancel_message";
		c.disableOldCameras=true;
		c.Do();
		base.Do();
	}
	public void Show()
	{
		_show();
		
	}
	public override void Do ()
	{
		base.Do ();
	}
	public override void UnDo ()
	{				
		c.UnDo();
		base.UnDo ();	
		
		Object.Destroy(c);		
		Object.Destroy(this);
	}
	public override Command Clone ()
	{
		if(c.loadAdditive)
			return this;
		
		CommandsRoot root=GameObject.FindObjectOfType(typeof(CommandsRoot))as CommandsRoot;
		if(!root)
			root=new GameObject("commandsRoot").AddComponent<CommandsRoot>();
		
		
		GameObject g=new GameObject();
		g.name="commandClone";
		g.transform.parent=root.transform;
		ShowOk_Cancel_MessageCommand cmd=g.AddComponent<ShowOk_Cancel_MessageCommand>();
		cmd.CloneBaseFrom(this);
		
		cmd.type=this.type;
		cmd.okTxt=okTxt;
		cmd.cancelTxt=cancelTxt;
		cmd.okCommand=okCommand;
		cmd.cancelCommand=cancelCommand;	
		cmd.c =(LoadMenuCommand) c.Clone();
		return cmd;
	}
	public override void _OnLevelWasLoaded ()
	{
		
		if(state==CommandState.Do)
		{
			// Elements here are ok_cancel_message_element, and the handler names go into txt
			// rather than command.
			ok_cancel_message_element[] elements=GameObject.FindObjectsOfType(typeof(ok_cancel_message_element))as ok_cancel_message_element[];
			for(int i=0;i<elements.Length;i++)
			{
				elements[i].sender=this.gameObject;
				if(elements[i].type== ok_cancel_message_element.ElementType.Message)
					elements[i].GetComponent<UILabelDynamic>().TextKey=message;
				else if(elements[i].type==ok_cancel_message_element.ElementType.OkButton)
					elements[i].txt="OnOk";
				else if(elements[i].type==ok_cancel_message_element.ElementType.CancelButton)
					elements[i].txt="OnCancel";					
			}
			OnDone();
		}
		else if(state==CommandState.UnDo)
		{
			OnUndoDone();
		}	
	}
	
	/// <summary>
	/// Sends okCommand to sender if it is set, then closes the popup through UnDo, which also
	/// destroys this component.
	/// </summary>
	void _onOK()
	{
		
		if(okCommand!=string.Empty)
		{			
			sender.SendMessage(okCommand);						
		}
		UnDo();
	}
	
	public void OnOk()
	{
		Command c=manager.PopLastCommand();		
		_onOK();
	}
	
	void _onCancel()
	{
		
		if(cancelCommand!=string.Empty)
		{			
			sender.SendMessage(cancelCommand);						
		}
		UnDo();
	}
	
	public void OnCancel()
	{
		Command c=manager.PopLastCommand();		
		_onCancel();
	}
}
