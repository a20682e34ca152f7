/*
 * PlayMaker action that, on entry, only resolves its target GameObject into go: the owner when
 * UseOwner is set, and otherwise the GameObject variable's value.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class EnableDialogs : FsmStateAction
    {
        FsmString dialogsName;

        FsmBool deactivateOthers;

        [CheckForComponent(typeof(DialogSystemComponent))]
        [RequiredField]
        public FsmOwnerDefault gameObject;
        GameObject go;
      

        public override void Reset()
        {
          

        }

        public override void OnEnter()
        {
            go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner)? Owner : gameObject.GameObject.Value;


        }

        public override void OnGUI()
        {
        }


    }
}
