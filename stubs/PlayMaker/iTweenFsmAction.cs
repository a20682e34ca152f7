// Stand-in for PlayMaker's iTween action base (HutongGames.PlayMaker.Actions): ties a tween's start/complete callbacks back to the action and its FSM.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public enum AxisRestriction { none, x, y, z, xy, xz, yz }

	[Serializable]
	public abstract class iTweenFsmAction : FsmStateAction
	{
		static int lastId;

		public FsmEvent startEvent;
		public FsmEvent finishEvent;
		public FsmBool realTime;
		public FsmBool stopOnExit;

		protected string itweenType = "";
		protected int itweenID = -1;
		bool isLooping;
		iTweenFsmEvents events;

		public override void Reset()
		{
			startEvent = null;
			finishEvent = null;
			realTime = new FsmBool { Value = false };
			stopOnExit = new FsmBool { Value = true };
			isLooping = false;
		}

		protected void OnEnteriTween(FsmOwnerDefault anOwner)
		{
			var go = Fsm.GetOwnerDefaultTarget(anOwner);
			if (go == null) return;
			itweenID = ++lastId;
			events = go.AddComponent<iTweenFsmEvents>();
			events.action = this;
			events.itweenID = itweenID;
		}

		protected void IsLoop(bool looping) { isLooping = looping; }

		protected void OnExitiTween(FsmOwnerDefault anOwner)
		{
			var go = Fsm.GetOwnerDefaultTarget(anOwner);
			if (events != null) UnityEngine.Object.Destroy(events);
			events = null;
			if (go != null && (stopOnExit == null || stopOnExit.Value)) iTween.Stop(go, itweenType);
		}

		internal void TweenStarted() { Fsm.Event(startEvent); }

		internal void TweenCompleted()
		{
			Fsm.Event(finishEvent);
			if (!isLooping) Finish();
		}
	}

	// Put on the tweened object: receives the tween's "iTweenOnStart"/"iTweenOnComplete" messages and hands those with the action's id back to it.
	class iTweenFsmEvents : MonoBehaviour
	{
		[NonSerialized] internal iTweenFsmAction action;
		internal int itweenID;

		void iTweenOnStart(int id)
		{
			if (id == itweenID && action != null) action.TweenStarted();
		}

		void iTweenOnComplete(int id)
		{
			if (id == itweenID && action != null) action.TweenCompleted();
		}
	}
}
