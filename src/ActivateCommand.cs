/*
 * Shows or hides the direct children of each listed object: Do applies each entry's activate flag
 * and UnDo applies its opposite. Each entry's target is its obj reference or, when that is null, a
 * scene lookup by objectName, and the target is sent OnActivateCommand with the flag. Pressing the
 * object this sits on runs Do, and Clone builds a copy under a shared commandsRoot object,
 * creating that root if needed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActivateCommand : Command
{
	[System.Serializable]
	public class Activate
	{
		/// <summary>
		/// Only read when obj is null, as the name given to GameObject.Find.
		/// </summary>
		public string objectName = null;
		public GameObject obj = null;
		public bool activate = false;
		/// <summary>
		/// True switches each child's whole subtree; false sets only the direct children.
		/// </summary>
		public bool recursively = false;
	}
	
	public ActivateCommand()
	{
	}
	public override void Do()
	{
		base.Do();
	
		for(int i = 0 ; i < activateList.Count ; i++)
		{
			Activate a = activateList[i];
	
			GameObject obj = a.obj;
			if(obj == null)
			{
				obj = GameObject.Find(a.objectName);
			}
			
			//add receiver component if it not exist
			ActivateCommandReceiver receiver = obj.GetComponent<ActivateCommandReceiver>();
			// The receiver is added when missing so the message sent next has a handler, since
			// SendMessage by default logs an error when nothing on the object receives it.
			if(receiver == null)
			{
				obj.AddComponent<ActivateCommandReceiver>();
			}
			//is pressed
			obj.SendMessage("OnActivateCommand" , a.activate as object);
			
			
			//activate or deactive
			if(a.recursively)
			{
				foreach(Transform child in obj.transform)
				{
					child.gameObject.SetActiveRecursively(a.activate);
				}
			}else
			{
				foreach(Transform child in obj.transform)
				{
					child.gameObject.active  = a.activate;
				}
			}
			
		}
	}
	
	/// <summary>
	/// An entry with activate true is hidden on undo, and one with false is shown.
	/// </summary>
	public override void UnDo()
	{
		base.UnDo();
		
		for(int i = 0 ; i < activateList.Count ; i++)
		{
			Activate a = activateList[i];
			
			GameObject obj = a.obj;
			if(obj == null)
			{
				obj = GameObject.Find(a.objectName);
			}
			
			//add receiver component if it not exist
			ActivateCommandReceiver receiver = obj.GetComponent<ActivateCommandReceiver>();
			if(receiver == null)
			{
				obj.AddComponent<ActivateCommandReceiver>();
			}
			//is pressed
			obj.SendMessage("OnActivateCommand" , !a.activate as object);
			
			
			//activate or deactive
			if(a.recursively)
			{
				foreach(Transform child in obj.transform)
				{
					child.gameObject.SetActiveRecursively(!a.activate);
				}
			}else
			{
				foreach(Transform child in obj.transform)
				{
					child.gameObject.active  = !a.activate;
				}
			}
			
		}
	}
	
	public override Command Clone()
	{
		CommandsRoot cr = FindObjectOfType(typeof(CommandsRoot)) as CommandsRoot;
		if(cr == null)
		{
			GameObject go1 = new GameObject();
			go1.name = "commandsRoot";
			cr = go1.AddComponent<CommandsRoot>();
		}
		
		GameObject go = new GameObject();
		
		go.name = "commandClone";
		go.transform.parent = cr.transform;
		ActivateCommand ac = go.AddComponent<ActivateCommand>();
		ac.CloneBaseFrom(this);		
		
		// The new list copies references, so the clone shares the same Activate entries with this
		// command.
		ac.activateList = new List<Activate>(this.activateList);
		return ac;
	}

	private void OnPress(bool isPressed) 
	{
		if(isPressed) 
		{
			Do();
		} 
	}
	
	
	private void OnActivateCommand(bool state)
	{
	}

	public List<Activate> activateList;
}
