/*
 * Loads a scene by build index, either replacing the open scene or additively, and can first keep
 * the owner's whole root hierarchy alive across the load; it then sends loadedEvent and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Level)]
	[Tooltip("Loads a Level by Index number. Before you can load a level, you have to add it to the list of levels defined in File->Build Settings...")]
	public class LoadLevelNum : FsmStateAction
	{
		[RequiredField()]
		public FsmInt levelIndex;
		public bool additive;
		public FsmEvent loadedEvent;
		public FsmBool dontDestroyOnLoad;
		public override void Reset()
		{
			levelIndex = null;
			additive = false;
            loadedEvent = null;
			dontDestroyOnLoad = true;
		}

		public override void OnEnter()
		{
			if(dontDestroyOnLoad.Value == true)
			{
				// The root is marked rather than the owner itself, because Unity's
				// DontDestroyOnLoad applies to root GameObjects.
				Transform tempRoot = Owner.transform.root;
				Object.DontDestroyOnLoad(tempRoot.gameObject);
			}
			if(additive)
			{
				Application.LoadLevelAdditive(levelIndex.Value);
			}
			else
			{
				Application.LoadLevel(levelIndex.Value);
			}
			Fsm.Event(loadedEvent);
			Finish();
		}
	}
}
