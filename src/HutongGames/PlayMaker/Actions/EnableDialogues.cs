/*
 * PlayMaker action that enables or disables the DialogSystemComponent on a GameObject according to
 * the enable flag, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{	
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class EnableDialogues : FsmStateAction
    {
        [CheckForComponent(typeof(DialogSystemComponent))]
        [RequiredField]
        public FsmGameObject gameObject;
        GameObject go;

        /// <summary>
        /// Defaults to false, which disables the component.
        /// </summary>
        public FsmBool enable=false;


        public override void Reset()
        {
           
        }

        public override void OnEnter()
        {
           go = gameObject.Value;
           // GetComponent returns a single DialogSystemComponent, so when an object has several,
           // only one of them changes.
           go.GetComponent<DialogSystemComponent>().enabled = enable.Value;
               

            Finish();
        }

        public override void OnGUI()
        {

        }
    }
}
