using UnityEngine;

public class GoButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Loads the scene named after the object selected in the grid called TrackSelection; that
	/// object must carry LevelInformation.
	/// </summary>
	void Go() {
		UIGridSelected[] allSelectionList = FindObjectsOfType(typeof(UIGridSelected)) as UIGridSelected[];
		foreach(UIGridSelected item in allSelectionList)
			if(item.name=="TrackSelection") {
				LevelInformation levelInfo = item.Selected.GetComponent<LevelInformation>();
				Application.LoadLevel(levelInfo.name);
			}
		
		
		}
}
