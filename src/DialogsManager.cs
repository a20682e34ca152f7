/*
 * Runs one dialog panel. Start finds the child name label, text label and image, copies the dialog
 * list from the "dialogInfoList" resource and starts Initialize. After waitTime, Initialize hands
 * the panel to the FSM, shows the entry whose name matches the stored DialogID (or
 * overrideDialog), and fires "Show Dialog". Each OnClick either stores nextDialogID and shows that
 * entry, or records nextScene and fires "Hide Dialog". ChangeScene then loads the scene chosen
 * from the recorded value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;

public class DialogsManager : MonoBehaviour {
	
	public List<DialogInformation> allDialogs;
	
	public GameObject dialogPanel;
	public UILabelDynamic dialogName;
	public UILabelDynamic dialogDesc;
	public UITextureDynamic dialogImage;

	private DialogInformation currentDialog;
	
	public PlayMakerFSM dialogFSM;
	
	public float waitTime = 2.0f;
	
	public int dialogIndex = -1;
	
	public string loadSceneAfterEnd = string.Empty;
	
	public string overrideDialog = string.Empty;
	// Use this for initialization
	void Start () 
	{
		dialogPanel = this.gameObject;
		// Places the panel at local x 1024 before anything is shown; the y and z values are taken
		// from the world position.
		dialogPanel.transform.localPosition = new Vector3(1024, dialogPanel.transform.position.y, dialogPanel.transform.position.z);
		
		dialogFSM = ActionHelpers.GetGameObjectFsm(this.gameObject, "dialogFSM"); 
		
		GameObject goName = utiles.findChildByName(this.gameObject, "Label (name)");
		if(goName)
			dialogName = goName.GetComponent<UILabelDynamic>();
		
		GameObject goDesc = utiles.findChildByName(this.gameObject, "Label (dialog)");
		if(goDesc)
			dialogDesc = goDesc.GetComponent<UILabelDynamic>();
		
		GameObject goImage = utiles.findChildByName(this.gameObject, "Sprite (char)");
		if(goImage)
			dialogImage = goImage.GetComponent<UITextureDynamic>();
		
		//Load Data from ScriptableObject
		DialogInformationData sc = (DialogInformationData)Resources.Load("dialogInfoList", typeof(DialogInformationData));
        // A new list, so later changes to allDialogs leave the asset's list alone, though both
        // lists share the same entry objects.
        allDialogs = new List<DialogInformation>(sc.dialogInfoList);
		
		StartCoroutine("Initialize");
		
	}
	
	IEnumerator Initialize(){
		
		// Nothing is shown until waitTime seconds have passed (2 by default).
		yield return new WaitForSeconds(waitTime);
		
		
		FsmGameObject panel = dialogFSM.FsmVariables.GetFsmGameObject("panel");
		panel.Value = dialogPanel;	
		
		reset();
		
		LoadDialog();

		dialogFSM.Fsm.Event("Show Dialog");
		
		MusicManager man = FindObjectOfType(typeof(MusicManager)) as MusicManager;
		if(man)
		{
			man.Play(MusicManager.MusicType.StoryMusic);
			
			man.GetComponent<AudioListener>().enabled = false;
		}
	}
	
	void LoadDialog(){
	
		// The stored DialogID picks the entry, and any non-empty overrideDialog replaces it; for
		// example, overrideDialog "intro" shows the entry named "intro" whatever is stored.
		string ID = PlayerPrefsWrapper.GetString("DialogID");
		if(overrideDialog.Length > 0)
		{
			ID = overrideDialog;
		}
		Debug.Log("DialogID: "+ID);
		
		// If no name matches, this blank entry stays current and its unset fields go to the labels
		// and the image.
		currentDialog = new DialogInformation();
		foreach(DialogInformation dialog in allDialogs)
		{
			if(dialog.name == ID)
			{
				currentDialog = dialog;
				break;
			}
		}
		
		dialogName.TextKey = currentDialog.player;
		dialogDesc.TextKey = currentDialog.desc;
		
		dialogImage.enabled = false;
		dialogImage.File = currentDialog.image;
		dialogImage.enabled = true;

		// Counts the entries shown since reset: 0 after the first load in Initialize, 1 after the
		// first click chains on, and so on.
		dialogIndex++;
	}
	
	void reset(){
		
		dialogIndex = -1;

	}
	
	void OnClick()
	{
		Debug.Log("clickedd...");
		
		// A non-empty nextDialogID is also saved as DialogID, so a later LoadDialog resumes from
		// there; an empty one ends the dialog.
		if(currentDialog.nextDialogID.Length > 0)
		{
			PlayerPrefsWrapper.SetString("DialogID", currentDialog.nextDialogID);
			LoadDialog();
		}
		else
		{
			// Kept for ChangeScene, which decides the next scene from it.
			loadSceneAfterEnd = currentDialog.nextScene;
			dialogFSM.Fsm.Event("Hide Dialog");
		}
	
	}
	
	
	void ChangeScene()
	{
		Debug.Log("stop fly by");
		
		Manager man = FindObjectOfType(typeof(Manager)) as Manager;
		if(man)
		{
			man.RemoveAllCommandsAfterScene("career_menu");
		}
		
		
		
		// "Race" loads the track saved under selected_track, an empty value goes back to
		// career_menu without adding to the stack, and any other value is loaded as a scene name.
		if(loadSceneAfterEnd == "Race")
		{
			string track = PlayerPrefsWrapper.GetString("selected_track");
			new LoadLevelCommand() { currentScene = "career_menu", menuScene = track}.Do();
		}	
		else if(loadSceneAfterEnd == string.Empty)
		{
			new LoadMenuCommand() { addToStack = false, menuScene = "career_menu"}.Do();
		}
		else
		{
			new LoadLevelCommand() { currentScene = "career_menu", menuScene = loadSceneAfterEnd}.Do();
		}
	}
	
}
