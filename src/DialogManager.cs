/*
 * Drives a dialog sequence built from this object's children. After a delay it sorts them by
 * numeric name, stores dialog ID "0", fills the panel's labels, image and voice from the matching
 * DialogInfo and fires "Show Dialog". A click follows nextDialogID or, at a nextScene or the last
 * entry, fires "Hide Dialog"; ChangeScene then loads career_menu with a target taken from
 * loadSceneAfterEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


using HutongGames.PlayMaker;

public class DialogManager : MonoBehaviour {

	public List<GameObject> allDialogs;
	
	public GameObject dialogPanel;
	public UILabelDynamic dialogName;
	public UILabelDynamic dialogDesc;
	public UITextureDynamic dialogImage;
	
	public DialogInfo currentDialog;
	public float waitTime = 2.0f;
	public PlayMakerFSM dialogFSM;
	public int dialogIndex = -1;
	public string loadSceneAfterEnd = string.Empty;
	
	// Use this for initialization
	void Start () {
		dialogPanel.transform.localPosition = new Vector3(1024, dialogPanel.transform.position.y, dialogPanel.transform.position.z);
		StartCoroutine("Initialize");
	}
	
	IEnumerator Initialize()
	{
		// Setup waits waitTime seconds, so dialogFSM and allDialogs are unset until then.
		yield return new WaitForSeconds(waitTime);
		
		
		dialogFSM = ActionHelpers.GetGameObjectFsm(gameObject, "dialogFSM");
		
		FsmGameObject panel = dialogFSM.FsmVariables.GetFsmGameObject("panel");
		panel.Value = dialogPanel;
		
		allDialogs = new List<GameObject>();
		
		foreach(Transform trChild in gameObject.transform)
		{
		    allDialogs.Add(trChild.gameObject);
		}
		
		// Every child name must parse as an integer or int.Parse throws; numeric order puts "10"
		// after "9", unlike string order.
		allDialogs.Sort(delegate(GameObject go1, GameObject go2)
		{ 
			int val1 = int.Parse(go1.name);
			int val2 = int.Parse(go2.name);
			return val1.CompareTo(val2); 
		});
		
		
		
		// reset stores DialogID "0", so LoadDialog always opens on the entry named "0", with
		// dialogIndex counting up from -1.
		reset();
		
		LoadDialog();
		
		
		
		dialogFSM.Fsm.Event("Show Dialog");
		
		MusicManager musicMng = (MusicManager) FindObjectOfType(typeof(MusicManager));
		if (musicMng)
		{
			musicMng.Play(MusicManager.MusicType.StoryMusic);
			musicMng.GetComponent<AudioListener>().enabled = false;
		}
	}
	
	void LoadDialog()
	{
		string dialogID = PlayerPrefsWrapper.GetString("DialogID", "0");
		
		foreach(GameObject go in allDialogs)
		{
			DialogInfo info = go.GetComponent<DialogInfo>();
			
			// Matches DialogInfo's own name field; with no match currentDialog keeps its previous
			// value.
			if (info.name == dialogID)
			{
				currentDialog = info;
				break;
			}
		}
		
		dialogName.TextKey = currentDialog.player;
		dialogDesc.TextKey = currentDialog.desc;
		dialogImage.File = currentDialog.image;
		
		// Disabling and re-enabling runs the component's OnDisable and OnEnable again after File
		// has changed.
		dialogImage.enabled = false;
		dialogImage.enabled = true;
		
		if (currentDialog.voice != null)
		{
			audio.Stop();
			audio.PlayOneShot(currentDialog.voice);
		}
		
		dialogIndex++;
	}
	
	void reset()
	{
		dialogIndex = -1;
		
		PlayerPrefsWrapper.SetString("DialogID", "0");
		
		foreach(GameObject go in allDialogs)
		{
			DialogInfo info = go.GetComponent<DialogInfo>();
		}
	}
	
	void OnClick()
	{
		//If click during flyby, Manager will be null.
		if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("clickedd...");
		
		if (currentDialog.nextScene.Length > 0)
		{
			loadSceneAfterEnd = currentDialog.nextScene;
			
			dialogFSM.Fsm.Event("Hide Dialog");
		}
		else
		{
		
			PlayerPrefsWrapper.SetString("DialogID", currentDialog.nextDialogID);
			
			// dialogIndex counts loads from 0, so with three dialogs the third load leaves it at
			// 2, which equals Count - 1 and hides the panel on the next click.
			if (dialogIndex >= allDialogs.Count - 1)
			{
				
				dialogFSM.Fsm.Event("Hide Dialog");
			}
			else
			{
				LoadDialog();
			}
		}
	}
	
	void ChangeScene()
	{
		if (Manager.Instance != null && Manager.Instance.Release == false)
			Debug.Log("stop fly by");
		
		Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
		if (manager)
		{		
			manager.RemoveAllCommandsAfterScene("career_menu");
		}
		
		// "Race" loads the stored selected_track, an empty value uses the overload taking false,
		// and any other value is passed on as the scene name.
		if (loadSceneAfterEnd == "Race")
		{
			
			string track = PlayerPrefsWrapper.GetString("selected_track");
			
			LoadLevelCommand.Load("career_menu", track);
		}
		else if (loadSceneAfterEnd == string.Empty)
		{
			LoadLevelCommand.Load("career_menu", false);
		}
		else
		{
			LoadLevelCommand.Load("career_menu", loadSceneAfterEnd);
		}
		
	}
	
}
