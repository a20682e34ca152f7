/*
 * Holds one difficulty preset. On the Activate message it writes each value under its key through
 * PlayerPrefsWrapper, updates the optional labels and passes the reward values to NetworkLobby.
 * Start can first delete all those keys, so no values from an earlier choice remain.
 */
using UnityEngine;

public class difficultyInfo : MonoBehaviour {

	public bool clearPrefsOnStart = true;
	public string diffkey = "difficulty";
	public string diffValue; 
	public UILabelDynamic lapsLabel;
	public string lapKey = "LapNumber";
	public int lapValue = 1;
	public string oppKey = "gameAIPlayers";
	public int oppValue;
	public UILabelDynamic oppLabel;
    public UILabelDynamic moneyLabel;
    public UILabelDynamic xpLabel;
    public UILabelDynamic starLabel;
	public string timeKey = "time";
	public int timeValue = 30;
	public string startTimeKey = "startTime";
	public int startTimeValue = 30;
	public string eliminationTimeKey = "eliminationTime";
	public int eliminationTimeValue = 30;
	
    public string xpKey = "quickXP";
    public int xpValue = 10;
    
    public string moneyKey = "quickMoney";
    public int moneyValue = 100;
    
    public string starKey = "quickStar";
    public int starValue = 15;

	// Use this for initialization
	void Start () {
		// Deletes every key Activate writes, so nothing stored earlier remains until a preset is
		// picked.
		if (clearPrefsOnStart){
			PlayerPrefsWrapper.DeleteKey(diffkey);
			PlayerPrefsWrapper.DeleteKey(lapKey);
			PlayerPrefsWrapper.DeleteKey(oppKey);
			PlayerPrefsWrapper.DeleteKey(timeKey);
            PlayerPrefsWrapper.DeleteKey(xpKey);
            PlayerPrefsWrapper.DeleteKey(moneyKey);
            PlayerPrefsWrapper.DeleteKey(starKey);
			PlayerPrefsWrapper.DeleteKey(startTimeKey);
			PlayerPrefsWrapper.DeleteKey(eliminationTimeKey);
		}
	}
	
	void Activate () {
        
        // Defaults to "lap" when no game type is stored; it is compared case-insensitively below.
        string gameType = PlayerPrefsWrapper.GetString("selected_gameType","lap");
        
        if (Manager.Instance!=null && !Manager.Instance.Release)
			Debug.Log("OnClick");
		
		PlayerPrefsWrapper.SetString(diffkey, diffValue);
		
		// The lap label shows the count in every game type, unlike the labels below.
		PlayerPrefsWrapper.SetInt(lapKey, lapValue); 
        if (lapsLabel!=null)
            lapsLabel.TextKey = lapValue.ToString(); 

		PlayerPrefsWrapper.SetInt(oppKey, oppValue); 
        // In practice mode the opponent and reward labels keep their values, which gameTypeInfo
        // sets to zero.
        if (oppLabel!=null && gameType.ToLower()!="practice")
            oppLabel.TextKey = oppValue.ToString(); 
		
		// The time, start time and elimination time values are stored but not shown on any label.
		PlayerPrefsWrapper.SetInt(timeKey, timeValue);
		
		PlayerPrefsWrapper.SetInt(startTimeKey, startTimeValue);
		PlayerPrefsWrapper.SetInt(eliminationTimeKey, eliminationTimeValue);
        
        PlayerPrefsWrapper.SetInt(xpKey, xpValue);
		PlayerPrefsWrapper.SetInt(moneyKey, moneyValue); 
        if (moneyLabel!=null && gameType.ToLower()!="practice")
            moneyLabel.TextKey = moneyValue.ToString(); 

		PlayerPrefsWrapper.SetInt(xpKey, xpValue); 
        if (xpLabel!=null && gameType.ToLower()!="practice")
            xpLabel.TextKey = xpValue.ToString(); 

		PlayerPrefsWrapper.SetInt(starKey, starValue); 
        if (starLabel!=null && gameType.ToLower()!="practice")
            starLabel.TextKey = starValue.ToString();  
            
        // Only the three reward values go to NetworkLobby, and they are sent whatever the game
        // type.
        NetworkLobby.SetInt(xpKey, xpValue);
        NetworkLobby.SetInt(moneyKey, moneyValue);
        NetworkLobby.SetInt(starKey, starValue);        
	}
}
