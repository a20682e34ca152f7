/*
 * PlayMaker action that stores the index of the first enabled DialogSystemComponent on the target
 * GameObject in an int variable, or -1 when none is enabled.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class GetFirstEnabledDialogs : FsmStateAction
    {
        public FsmOwnerDefault gameObject;

        GameObject go;

        [UIHint(UIHint.Variable)]
        public FsmInt storeChoosedDialogsName;

        public override void Reset()
        {
           
        }

        public override void OnEnter()
        {

            // -1 is stored first, so it remains when the target is missing or no component is
            // enabled. Example: components disabled, enabled, enabled store 1.
            storeChoosedDialogsName.Value = -1;
            go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;


            if (go == null)
                return;

            DialogSystemComponent[] DialogsSystems = go.GetComponents<DialogSystemComponent>();

            if (DialogsSystems == null)
                return;

            for (int i = 0; i < DialogsSystems.Length; i++)
            {
                if (DialogsSystems[i].enabled)
                {
                    storeChoosedDialogsName.Value = (i);
                    break;
                }
            }

            Finish();
        }

        public override void OnGUI()
        {

        }
    }
}
