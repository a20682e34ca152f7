/*
 * PlayMaker action that sets isVisible on a named dialog inside one DialogSystemComponent of the
 * target GameObject. The component is chosen by its index among that object's components.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class EnableDialog : FsmStateAction
    {
        public FsmOwnerDefault gameObject;
        public FsmInt dialogSystemId;
        public FsmString dialogName;
        public FsmBool enable;

        public override void Reset()
        {
            gameObject = null;
            dialogSystemId = null;
            dialogName = null;
            enable = null;
        }
		 

        public override void OnEnter()
        {
            // A negative index returns without calling Finish, and so do a missing target and an
            // index past the last component.
            if (dialogSystemId.Value < 0)
                return;

            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
                return;
            


            DialogSystemComponent[] components = go.GetComponents<DialogSystemComponent>();

            // Example: with two components, ids 0 and 1 are accepted and id 2 returns here.
            if (dialogSystemId.Value >= components.Length)
                return;



            DialogSystemComponent component = components[dialogSystemId.Value];

            foreach (DialogSystem.Dialog dialog in component.Dialogs)
            {
                // Only the first match changes; later dialogs with the same name keep their
                // visibility.
                if (dialog.Name == dialogName.Value)
                {
                    dialog.isVisible = enable.Value;
                    break;
                }

            }

            Finish();
        }
    }
}
