/*
 * When pressed, loads the level whose name is stored in preferences under key, if that name is
 * non-empty.
 */
using UnityEngine;

public class GoInfo : MonoBehaviour {
	public string key;
	// Use this for initialization
	void Start () {
	
	}
	
	public void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			string theKey = PlayerPrefsWrapper.GetString(key, "");
			if (theKey.Length > 0)
			{
				Application.LoadLevel(theKey);
			}
		}
	}
}
