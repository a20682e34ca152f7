/*
 * Runs a network connection test as a command. Do shows a loading indicator and starts a coroutine
 * that waits for Network.TestConnection to settle, hands the status to the OnFailed commands where
 * the switch says so, and then hides the indicator. Clone builds a fresh command object under a
 * shared commands root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Command that polls Network.TestConnection until it is determined and runs the OnFailed
/// commands for any status except the two private-IP ones.
/// </summary>
public class NetworkTestConnectionCommand : Command
{
    public List<Command> OnSucceed = new List<Command>();
    public List<Command> OnFailed = new List<Command>();
	
	public override void Do()
	{
		// Cleared before base.Do so this test is not added to the undo stack.
		this.addToStack = false;
		base.Do();
		Manager m = FindObjectOfType(typeof(Manager)) as Manager;
		m.ShowLoading("Testing Connection",true,false,false);
		StartCoroutine(WaitForConnectionTest(m));
	}
	private IEnumerator WaitForConnectionTest(Manager m)
	{
		// The TestConnection result is polled until it is determined.
		ConnectionTesterStatus status = Network.TestConnection();
		while (status == ConnectionTesterStatus.Undetermined)
		{
			yield return null;
			status = Network.TestConnection();
		}
		switch(status)
		{
			case ConnectionTesterStatus.Error:
			case ConnectionTesterStatus.PublicIPIsConnectable:
			case ConnectionTesterStatus.PublicIPPortBlocked:
			case ConnectionTesterStatus.PublicIPNoServerStarted:
			case ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
			case ConnectionTesterStatus.NATpunchthroughFullCone:
			case ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				
				// Each failed command gets the status name in its data before its Do runs, so it
				// can report which result triggered it.
				foreach (Command c in this.OnFailed)
				{c.data = status.ToString();c.Do();}
				break;
			case ConnectionTesterStatus.PrivateIPNoNATPunchthrough:
			case ConnectionTesterStatus.PrivateIPHasNATPunchThrough:
				break;
		}
		// Uses the same "Testing Connection" key as Do, so the indicator is hidden whichever
		// branch ran.
		m.HideLoading("Testing Connection");
	}
	public override void UnDo()
	{
		base.UnDo();
	}
	public override Command Clone()
	{
		// Clones share one CommandsRoot in the scene, and one named commandsRoot is created when
		// none exists.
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
		NetworkTestConnectionCommand pnewCommand =
				cloned.AddComponent<NetworkTestConnectionCommand>();
		pnewCommand.CloneBaseFrom(this);
		return pnewCommand;
	}
    void OnDestroy()
	{
		// Destroying the object stops the coroutine before its own HideLoading runs, so the
		// indicator is hidden here as well.
		Manager.Instance.HideLoading("Testing Connection");
	}
}
