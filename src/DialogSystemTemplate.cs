/*
 * Asset that holds a category and a DialogsGroup to stamp onto GameObjects. AddToObject adds a new
 * DialogSystemComponent, copies the group's name and description, rebuilds each dialog as a fresh
 * Dialog with the template's name, position, texts, icon and per-language entries, and then
 * relinks the copies to the new group.
 */
using UnityEngine;
using DialogSystem;

[System.Serializable]
public class DialogSystemTemplate : ScriptableObject
{
  [SerializeField]
  string category;  
  
  
  public DialogsGroup dialogsGroup;
  
  
  public string Category
  {
       get{return category;}
       set{category=value;}    
  }
  
  public DialogsGroup DialogsGroup
  {
      get{return dialogsGroup;}
      set{dialogsGroup=value;}     
  }
  
  public void AddToObject(GameObject go)
  {
    // On an active GameObject, AddComponent runs the new component's Awake at once, so its default
    // group and dialog already exist before they are overwritten below.
    DialogSystemComponent dialogsGroupComponent= go.AddComponent<DialogSystemComponent>();
          
    dialogsGroupComponent.DialogsGroup.Name=dialogsGroup.Name;
    	    





    // A new array replaces the default single-dialog one, so nothing of the default dialog
    // remains.
    dialogsGroupComponent.DialogsGroup.Dialogs=new Dialog[DialogsGroup.Dialogs.Length];
    for (int i=0;i<DialogsGroup.Dialogs.Length; i++)
    {
         
           Dialog dialog=DialogsGroup.Dialogs[i];	
           // Null group, so response starts null. The back-reference is set by Reinitialize below.
           Dialog toDialog=new Dialog(null);
           
           // Only these fields are taken from the template; isVisible, defaultPeriod, response and
           // responder keep the constructor's values (visible, 2, null, null).
           toDialog.Name=dialog.Name;
           toDialog.Position=new Rect(dialog.Position);
           toDialog.caption=dialog.caption;
           toDialog.responseText=dialog.responseText;
           toDialog.icon=dialog.icon;
           // Entries are assigned by reference, so a change made to one through either the
           // template or the copy is seen by both. Index k relies on toDialog's lists being at
           // least as long, which is one entry per LanguageCode value.
           for (int k=0;k<dialog.LanguagedCaptionInfo.Count; k++)
           {  
                toDialog.LanguagedCaptionInfo[k]=dialog.LanguagedCaptionInfo[k];      
           }
           
           for (int k=0;k<dialog.LanguagedResponseInfo.Count; k++)
           {  
                toDialog.LanguagedResponseInfo[k]=dialog.LanguagedResponseInfo[k];      
           }
           
           dialogsGroupComponent.DialogsGroup.Dialogs[i]=toDialog;
    }

    dialogsGroupComponent.DialogsGroup.Description	 =dialogsGroup.Description;
    // Awake's Init ran on the default group, so the copies are sorted and linked to the group again.
    dialogsGroupComponent.DialogsGroup.Reinitialize();

  }
  
    
}
