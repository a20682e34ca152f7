using UnityEngine;

public class ControllButtonByInput : MonoBehaviour {

    public UIButton button;
    public UIInput input;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (button != null && input != null)
        {    
            // The button is shown only while the input holds at least one character, checked every
            // frame.
            button.gameObject.SetActiveRecursively(input.text.Length > 0);
        }
	}
}
