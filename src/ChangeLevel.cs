/*
 * Handles the choices after a race: continue, return to the main menu, or retry. Start reads the
 * chosen game type and mode from saved prefs. Continuing pops the Manager's last command and plays
 * menu music. In career mode it then loads a scene; in other modes it sends "Do" to the
 * continueButton object.
 */
using UnityEngine;
/// <summary>
/// Change scene.
/// </summary>
public class ChangeLevel : MonoBehaviour 
{
	public string levelToLoad = "main_menu";
    public string gameType = "lap";
    public string gameMode = "quickrace";
    public string dialogScene = string.Empty;
	
	void Start ()
    {
        gameType = PlayerPrefsWrapper.GetString("selected_gameType", "lap");
        gameMode = PlayerPrefsWrapper.GetString("selected_gameMode", "quickrace");
	}

    // Load last scene.
    void LoadLevelOnContinue(string arg)
    {
        Manager manager = FindObjectOfType(typeof(Manager)) as Manager;
        if(manager != null)
        {
            manager.PopLastCommand();
        }

        MusicManager mm = FindObjectOfType(typeof(MusicManager)) as MusicManager;
        mm.Play(MusicManager.MusicType.MenuMusic);
        // Career mode falls back to career_menu when PostScene is empty. A non-empty PostScene
        // switches to story music. If its name contains "dialog" and dialogScene is set, the name
        // is stored under DialogID and dialogScene is loaded instead.
        if (gameMode == "career")
        {
            levelToLoad = "career_menu";
            string postScene = PlayerPrefsWrapper.GetString("PostScene");
            if (postScene.Length > 0)
            {
                levelToLoad = postScene;
                if(dialogScene.Length >0 && postScene.ToLower().Contains("dialog"))
                {
                    PlayerPrefsWrapper.SetString("DialogID", postScene);
                    levelToLoad = dialogScene;
                }
                mm.Play(MusicManager.MusicType.StoryMusic);
            }
            Application.LoadLevel(levelToLoad);
        }
        else
        {
            GameObject button = GameObject.Find("continueButton");
            if(button)
                button.SendMessage("Do", SendMessageOptions.DontRequireReceiver);
        }
    }

    void LoadLevelOnMenu(string arg)
    {
        levelToLoad = "main_menu";
        Application.LoadLevel(levelToLoad);
    }

    void LoadLevelOnRetry()
    {
        // Reloads the current scene by name.
        levelToLoad = Application.loadedLevelName;
        Application.LoadLevel(levelToLoad);
    }
}
