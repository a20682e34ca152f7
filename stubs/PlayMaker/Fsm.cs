// Stand-in for PlayMaker (HutongGames.PlayMaker): an FSM's data (name, owner, variables) and the events sent to it; the state graph itself is scene data and is not run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmEvent
	{
		public string Name { get; }
		public FsmEvent(string name) { Name = name; }
	}

	[Serializable]
	public class Fsm
	{
		public string Name { get; set; } = "FSM";
		public PlayMakerFSM Owner { get; set; }
		public GameObject GameObject => Owner != null ? Owner.gameObject : null;
		public FsmVariables Variables { get; set; } = new FsmVariables();

		// Host side: every event this FSM was sent, in order, and an optional hook so the host can play the graph's part.
		public List<string> EventLog { get; } = new List<string>();
		[field: NonSerialized] public Action<string> EventReceived { get; set; }

		public void Event(FsmEvent fsmEvent)
		{
			if (fsmEvent != null) Event(fsmEvent.Name);
		}

		public void Event(string eventName)
		{
			if (string.IsNullOrEmpty(eventName)) return;
			EventLog.Add(eventName);
			EventReceived?.Invoke(eventName);
		}

		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			if (ownerDefault == null) return null;
			return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
		}

		public FsmFloat GetFsmFloat(string name) => Variables.GetFsmFloat(name);
		public FsmGameObject GetFsmGameObject(string name) => Variables.GetFsmGameObject(name);
	}

	// Base of the actions a state runs. The host runs one by setting its fields and Fsm, then calling OnEnter/OnUpdate/OnGUI/OnExit.
	[Serializable]
	public abstract class FsmStateAction
	{
		public Fsm Fsm { get; set; }
		public GameObject Owner => Fsm != null ? Fsm.GameObject : null;
		public bool Finished { get; private set; }

		public void Finish() { Finished = true; }

		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public virtual void OnGUI() { }
		public virtual void OnExit() { }
		public virtual void OnDrawGizmos() { }
	}

	public static class ActionHelpers
	{
		public static PlayMakerFSM GetGameObjectFsm(this GameObject go, string fsmName)
		{
			if (go == null) return null;
			foreach (var fsm in go.GetComponents<PlayMakerFSM>())
				if (fsm.FsmName == fsmName) return fsm;
			return null;
		}
	}
}

// PlayMaker's component: one FSM on a GameObject, with its variables and the events sent to it.
public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField] HutongGames.PlayMaker.Fsm fsm = new HutongGames.PlayMaker.Fsm();

	public HutongGames.PlayMaker.Fsm Fsm
	{
		get { fsm.Owner = this; return fsm; }
	}

	public string FsmName
	{
		get => Fsm.Name;
		set => Fsm.Name = value;
	}

	public HutongGames.PlayMaker.FsmVariables FsmVariables => Fsm.Variables;

	public void SendEvent(string eventName) => Fsm.Event(eventName);
}
