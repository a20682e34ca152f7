/*
 * PlayMaker action in the DialogSystem category whose Reset and OnEnter have empty bodies.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    [Tooltip("")]
    public class AddDialog : FsmStateAction
    {
  

        public override void Reset()
        {
           
         
        }

    
        public override void OnEnter()
        {


        }

    }
}
