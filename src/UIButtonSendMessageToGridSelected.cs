using UnityEngine;

/// <summary>
/// On click, sends the message named by function to the grid's selected item; nothing happens when
/// the grid or its selection is unset.
/// </summary>
public class UIButtonSendMessageToGridSelected : MonoBehaviour {

    public UIGridSelected grid;
    public string function;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnClick(){
        if (grid != null && grid.Selected != null)
        {
            grid.Selected.SendMessage(function);
        }
    }

}
