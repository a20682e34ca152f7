/*
 * Sets isVisible to false on dialogs with a given name, inside the DialogSystemComponent chosen by
 * index among those on the target object.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [
    ActionCategory("DialogSystem"),
    Tooltip("")
    ]
    public class HideDialog : FsmStateAction
    {
        public FsmOwnerDefault gameObject;

        public FsmInt dialogSystemId;
        public FsmString dialogName;

        public override void Reset()
        {

        }



        public override void OnEnter()
        {
            // A negative index, a missing object or an index past the component count returns
            // without calling Finish.
            if (dialogSystemId.Value < 0)
                return;

            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null)
                return;

            DialogSystemComponent[] components = go.GetComponents<DialogSystemComponent>();

            if (dialogSystemId.Value >= components.Length)
                return;



            // With two components, dialogSystemId 1 selects the second one GetComponents returned.
            DialogSystemComponent component = components[dialogSystemId.Value];

            // Hides every dialog that has the name, not just the first.
            foreach (DialogSystem.Dialog dialog in component.Dialogs)
            {
                if (dialog.Name == dialogName.Value)
                    dialog.isVisible = false;
            }

            Finish();
        }
    }
}
