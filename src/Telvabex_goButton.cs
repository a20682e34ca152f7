using UnityEngine;


// Controls go to driving button, through it you can go to selected scene which selected before
// check for locked path
public class Telvabex_goButton : MonoBehaviour {

    public UIRadioButton difficultyButton;
	// Use this for initialization
	void Start () {
        
	}

    /// <summary>
    /// Called by name through Unity messaging, so the method name must stay "Go". A path game
    /// checks the unlock status first and falls back to the difficulty button instead of loading.
    /// </summary>
    void Go()
    {
        string gameType = PlayerPrefsWrapper.GetString("gameType", string.Empty);
        if (gameType == "path")
        {
            // The key is the scene with its first letter uppercased, then "_", the path, and "
            // Path_Status"; for example scene "desert" and path "A" give "Desert_A Path_Status".
            string statusToCk = UppercaseFirst(PlayerPrefsWrapper.GetString("scene")) + "_" + PlayerPrefsWrapper.GetString("PathToLoad", string.Empty) + " Path_Status";
            bool locked = !PlayerProgress.IsUnlocked(statusToCk);

            if (locked)
            {
                if (Manager.Instance != null && !Manager.Instance.Release)
                    Debug.Log(statusToCk + "  path is locked ");

                difficultyButton.Activate();
                return;
            }
        }
        
        // Preferences are saved before the scene change so that the new scene reads the choices
        // just made.
        PlayerPrefsWrapper.Save();
        Application.LoadLevel(PlayerPrefsWrapper.GetString("scene"));
        
        
        if (Manager.Instance != null && !Manager.Instance.Release)
            Debug.Log("Go is called ");
    }
    // return string in upper case
    public string UppercaseFirst(string s)
    {
        // Null or empty input is returned unchanged, which also keeps a[0] from going out of
        // range.
        if (string.IsNullOrEmpty(s))
            return s;
        char[] a = s.ToCharArray();
        a[0] = char.ToUpper(a[0]);
        return new string(a);
    }
}
