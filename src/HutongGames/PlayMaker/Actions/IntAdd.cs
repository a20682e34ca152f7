/*
 * Adds add to intVariable once when the state is entered and, if everyFrame is set, again on every
 * update, so the total keeps growing while the state stays active.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Math)]
	[Tooltip("Adds a value to an Integer Variable.")]
	public class IntAdd : FsmStateAction
	{
		[UIHint(UIHint.Variable)]
		[RequiredField]
		public FsmInt intVariable;
		
		[RequiredField]
		public FsmInt add;
		
		public bool everyFrame;
		
		public override void Reset()
		{
			intVariable=null;
			add=null;
			everyFrame=false;
		}
		
		public override void OnEnter()
		{
			intVariable.Value += add.Value;
			
			if (!everyFrame)
			{
				Finish();
			}
		}
		
		public override void OnUpdate()
		{
			intVariable.Value += add.Value;
		}	
	}
}
