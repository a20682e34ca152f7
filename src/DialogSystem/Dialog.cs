/*
 * Describes one dialog node: a name and editor rectangle, caption and response text, an icon, a
 * visibility flag and a default period, plus two per-language lists of CultureDialog entries. The
 * constructor links the node to its DialogsGroup and picks the response object from that group's
 * GameObject. Both language lists get one entry per LanguageCode value, so they can be indexed by
 * language without growing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DialogSystem
{
    [System.Serializable]
	public class Dialog 
	{
         /// <summary>
         /// Not serialized, so after loading it is null until DialogsGroup.Init or Reinitialize
         /// sets it again.
         /// </summary>
         [System.NonSerialized]
         DialogsGroup system;
         
         [SerializeField]
         string name;
         
         [SerializeField]
         Rect position;

         public GameObject response;
     
         public List<CultureDialog> LanguagedCaptionInfo;
                
         public GameObject responder;

         public List<CultureDialog> LanguagedResponseInfo;

         [SerializeField]
         public string caption;
       
         [SerializeField]
         public string responseText;

		 
		 public bool isVisible;
		 
		 public float defaultPeriod;
		 [SerializeField]
        	 public Texture2D icon;
		 
                         
        public Dialog(DialogsGroup system)
        {
            if (system != null)
            {
                this.system = system;

                // A child named "Model" is preferred as the response object, and the group's own
                // GameObject is the fallback; with a null group, response stays null.
                Transform modelTransform = system.GameObject.transform.FindChild("Model");
                if (modelTransform)
                {
                    response = modelTransform.gameObject;

                }
                else
                    response = system.GameObject;
            }
            

            LanguagedCaptionInfo = new List<CultureDialog>();
            // One entry per LanguageCode value; for example, three language codes give three
            // CultureDialog entries in each list.
            int enumsCount=System.Enum.GetValues(typeof(LanguageCode)).Length;
			
            for (int i = 0; i < enumsCount; i++)
            {
		 
                LanguagedCaptionInfo.Add(new CultureDialog());
	    }
            
					 
		
            responder = null;
            
            LanguagedResponseInfo = new List<CultureDialog>();
            for (int i = 0; i < enumsCount; i++)
            {
                LanguagedResponseInfo.Add(new CultureDialog());
            }
           
			
			defaultPeriod = 2;
			name=string.Empty;
			caption=string.Empty;
			responseText=string.Empty;
			icon=null;
			isVisible=true;
			
      
        }

        /// <summary>
        /// Builds "owner : group : dialog" text. For example, owner "NPC", group "Dialog System"
        /// and dialog "Dialog 1" give "NPC : Dialog System : Dialog 1"; a dialog with a null group
        /// gives "None (Dialog System) : Dialog 1".
        /// </summary>
        public static string GetFullDialogLabel(Dialog dialog)
        {
            if (dialog == null) return "None (Dialog)";

            return DialogsGroup.GetFullDialogSystemLabel(dialog.DialogsGroup)
            + " : " + dialog.Name;
        }

        public DialogsGroup DialogsGroup
        {
            get { return system; }
            set { system = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Rect Position
        {
            get { return position; }
            set { position = value; }
        }
		
		
	}
}
