/*
 * PlayMaker action that loads a DialogSystemTemplate from Resources at "Templates/" plus the
 * template name. It applies the template to the chosen GameObject through AddToObject, which adds
 * a new DialogSystemComponent, and then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class AddDialogsFromTemplate : FsmStateAction
    {
        [RequiredField]
        public FsmOwnerDefault gameObject;
        GameObject go;

        public FsmString templateName;
        public FsmString setToName;




        public override void Reset()
        { 
        }

         

        public override void OnEnter()
        {

            // UseOwner targets the FSM's owner; otherwise the GameObject variable's value is used.
            go = (gameObject.OwnerOption == OwnerDefaultOption.UseOwner)? Owner : gameObject.GameObject.Value;

            // An empty name, like a missing template below, returns without calling Finish.
            if (templateName.Value == string.Empty)
                return;

            // For example, templateName "Shop" loads "Templates/Shop".
            DialogSystemTemplate dialogTemplate = (DialogSystemTemplate)Resources.Load("Templates/"+templateName.Value, typeof(DialogSystemTemplate));

            if (dialogTemplate == null)
            {			
				if (!Manager.Instance.Release)	
				{
                Debug.Log("Can not find dialogs template : " + "Templates/" + templateName.Value);
                }
                return;
            }
            
            

            if (go != null && dialogTemplate != null)
            dialogTemplate.AddToObject(this.go);





            Finish();
        }

    }
}
