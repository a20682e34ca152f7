/*
 * PlayMaker action that picks one DialogSystemComponent at random on the target GameObject,
 * enables it and stores its group name. When deactivateOthers is set, it also disables all the
 * other components.
 */
using System;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class EnableRandomDialogs : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(DialogSystemComponent))]
        public FsmOwnerDefault gameObject;
        private GameObject go;
        public FsmBool deactivateOthers;

        [UIHint(UIHint.Variable)]
        public FsmString storeChoosedDialogsName;

        public override void Reset()
        {
           
            deactivateOthers = null;
        }

        public override void OnEnter()
        {
            go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;


            if (go == null)
                return;

            DialogSystemComponent[] DialogSystems = go.GetComponents<DialogSystemComponent>();

            // GetComponents gives an empty array when there are none. Range(0, 0) then returns 0,
            // the loop never runs, and the action finishes without storing a name.
            if (DialogSystems == null)
                return;
			// Integer Range excludes the maximum, so with three components crntSystem is 0, 1 or
			// 2, each equally likely.
			int crntSystem=UnityEngine.Random.Range(0,DialogSystems.Length);

            // With deactivateOthers false, the components that were not picked keep their current
            // enabled state.
            for (int i = 0; i < DialogSystems.Length; i++)
            {
                if (i==crntSystem)
                {
                    DialogSystems[i].enabled = true;
                    storeChoosedDialogsName.Value = DialogSystems[i].DialogsGroupName;

                }
                else
                if (deactivateOthers.Value)
                    DialogSystems[i].enabled = false;
            }

            Finish();
        }

        public override void OnGUI()
        {

        }
    }
}
