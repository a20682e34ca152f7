/*
 * loadTrackWithPath saves the chosen path name under "PathToLoad" before loading the TrackName
 * scene; loadLevel loads any scene by name without saving anything.
 */
using UnityEngine;

public class LoadTrack : MonoBehaviour {

	public string TrackName = "Telvabex";
	
	public void loadTrackWithPath(string pathName) {
        if (Manager.Instance != null && Manager.Instance.Release == false)
        {
            Debug.Log("pathname: " + pathName);
        }
		PlayerPrefsWrapper.SetString("PathToLoad", pathName);
		Application.LoadLevel(TrackName);
	}
	
	public void loadLevel(string levelName) {
		Application.LoadLevel(levelName);
	}
}
