/*
 * Saves the chosen game type name on Activate and, for practice, shows zero opponents and rewards.
 */
using UnityEngine;

public class gameTypeInfo : MonoBehaviour {

	public bool clearPrefsOnStart = true;
	public string key = "gameType";
	/// <summary>
	/// This field hides the inherited Object.name, so this class reads the inspector string rather
	/// than the GameObject's name.
	/// </summary>
	public string name; 
	public UILabelDynamic gameTypeLabel;
    public UILabelDynamic oppLabel;
    public UILabelDynamic moneyLabel;
    public UILabelDynamic xpLabel;
    public UILabelDynamic starLabel;

	// Use this for initialization
	void Start () {
		if (clearPrefsOnStart){
			PlayerPrefsWrapper.DeleteKey(key);
		}
	}
	
	void Activate () {
		if (Manager.Instance!=null && !Manager.Instance.Release)
			Debug.Log("OnClick");
		
		PlayerPrefsWrapper.SetString(key, name); 
        if (gameTypeLabel!=null)
            gameTypeLabel.TextKey = name; 
			
        // Matched case-insensitively; other game types leave these labels for difficultyInfo to
        // fill.
        if (name.ToLower()=="practice") {
            if (oppLabel!=null)
                oppLabel.TextKey = 0.ToString(); 
            if (moneyLabel!=null)
                moneyLabel.TextKey = 0.ToString(); 
            if (xpLabel!=null)
                xpLabel.TextKey = 0.ToString(); 
            if (starLabel!=null)
                starLabel.TextKey = 0.ToString(); 
        }
	}
}
