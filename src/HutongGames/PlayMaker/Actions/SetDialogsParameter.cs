/*
 * PlayMaker action that finds the DialogSystemComponent whose group name matches dialogsName on
 * the target GameObject. It then sets the response and responder objects of every dialog in that
 * group.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class SetDialogsParameter : FsmStateAction
    {


        public FsmOwnerDefault gameObject;
        GameObject go;

        public FsmString dialogsName;

        public FsmGameObject response;
        public FsmBool onlyNullResponse; //NotOverWriteResponse

        public FsmGameObject responder;
        public FsmBool onlyNullResponder;


        public override void Reset()
        {

        }

        public override void OnEnter()
        {
            go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner) ? Owner : gameObject.GameObject.Value;

            if (go == null)
                return;


            DialogSystemComponent foundDialog = null;
            DialogSystemComponent[] dialogComponents = go.GetComponents<DialogSystemComponent>();

            // The first component with a matching group name wins; if none matches, the action
            // returns without calling Finish.
            foreach (DialogSystemComponent target in dialogComponents)
            {
                if (target.DialogsGroupName == dialogsName.Value)
                {
                    foundDialog = target;
                    break;
                }
            }


            if (foundDialog == null)
                return;
            foreach (DialogSystem.Dialog dialog in foundDialog.Dialogs)
            {
                // With onlyNullResponse true, only dialogs whose response is null are filled; with
                // it false, every dialog is overwritten, even with a null value. Example: a dialog
                // already pointing at a model keeps it, while a dialog with a null response gets
                // the new object.
                if (dialog.response == null || (!onlyNullResponse.Value))
                    dialog.response = response.Value;
                if (dialog.responder == null || (!onlyNullResponder.Value))
                    dialog.responder = responder.Value;
            }


            Finish();
        }

        public override void OnUpdate()
        {
        }

        public override void OnGUI()
        {
        }
    }
}
