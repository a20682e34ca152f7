/*
 * A PlayMaker action that resolves its target GameObject, passes it to
 * EZReplayManager.mark4Recording and finishes in the same frame it enters.
 */
using UnityEngine;
using HutongGames.PlayMaker;


[ActionCategory("EZReplayManager")]
[Tooltip("Marks the game object for recording.")]
public class MarkForRecording : FsmStateAction
{
	[RequiredField]
	public FsmOwnerDefault gameObject;
	
	private GameObject cacheGameObject = null;
	
	
	public override void OnEnter ()
	{
		cacheGameObject = Fsm.GetOwnerDefaultTarget( gameObject );
		EZReplayManager.mark4Recording( cacheGameObject );
		
		Finish();
	}
	
}
