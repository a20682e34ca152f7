/*
 * Unity component that owns one DialogsGroup and exposes its name, description and dialogs. The
 * editor Reset callback and Awake build a default group when none exists, and Awake then registers
 * the group in the shared list with this component as its owner. OnDestroy takes the group out of
 * that list again.
 */
using UnityEngine;
using DialogSystem;

[AddComponentMenu("SollaNor/DialogSystem")]
public class DialogSystemComponent : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    DialogsGroup dialogsGroup;

    GameObject dialogSystemObj;

    public void AddToDialogSystemList()
    {
        dialogsGroup.AddToDialogSystemList();
    }

    void Start()
    {
    }

    void Update()
    {
    }

    void Awake()
    {
        // If no group exists yet, Reset creates the default one so that Init has something to
        // register.
        if (dialogsGroup == null)
            Reset();
        dialogsGroup.Init(this);
    }

    void Reset()
    {
        if (dialogsGroup == null)
            dialogsGroup = new DialogsGroup();
        // Unity calls this when the component is added or reset in the editor; an existing group
        // object is kept, but its contents are replaced with the defaults.
        dialogsGroup.Reset(this);
    }

    void OnDestroy()
    {  
        // Keeps the shared list from holding the groups of destroyed components.
        DialogsGroup.DialogsGroupList.Remove(dialogsGroup);
    }

    public DialogsGroup DialogsGroup
    {
        get { return dialogsGroup; }
    }
	
		
	
	public string DialogsGroupDescription
        {
            get { return dialogsGroup.Description; }
            set { dialogsGroup.Description = value; }
        }
	
	public string DialogsGroupName
        {
            get { return dialogsGroup.Name; }
            set { dialogsGroup.Name = value; }
        }

    public Dialog[] Dialogs
    {
        get { return dialogsGroup.Dialogs; }
    }

    void OnMouseDown()
    {
    }

    public GameObject Manager
    {
        get { return dialogSystemObj; }
    }
}
