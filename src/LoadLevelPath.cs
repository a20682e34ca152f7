/*
 * Unlocks the path named by initialUnlockedPath on start, then goes through each path object whose
 * progress key reads as unlocked. For each one it blanks the lock label, gives the button hover
 * and press scaling, and enables its message sender. Both methods build keys as this object's
 * name, an underscore, the path name and " Path_Status", so the two must stay in step.
 */
using UnityEngine;

public class LoadLevelPath : MonoBehaviour {
	
	public GameObject[] paths;
	public string initialUnlockedPath = "Curve";
	
	// Use this for initialization
	void Start () {
		
		// With an object named "Map" and the default value, the key becomes "Map_Curve
		// Path_Status".
		string initialPath = gameObject.name + "_" + initialUnlockedPath + " Path_Status";
		PlayerProgress.UnlockLevel(initialPath);
		
		checkPlayerProgress();
	}
	
	public void checkPlayerProgress() {
		for(int i=0; i < paths.Length; i++) {
			string currentPath = this.name + "_" + paths[i].name + " Path_Status";
			if(PlayerProgress.IsUnlocked(currentPath)) {
                if (Manager.Instance != null && Manager.Instance.Release == false)
                {
                    Debug.Log("unlockpath: " + currentPath);
                }
				//deactivate the lock
				foreach(Transform child in paths[i].transform) {
					if(child.name == "LockLabel") {
						UILabel l = child.GetComponent<UILabel>();
						l.text = "";
						break;
					}
				}
				
				UIButtonScale bs = paths[i].GetComponent<UIButtonScale>();
				bs.hover 	= new Vector3(1.1f, 1.1f, 1.1f);
				bs.pressed 	= new Vector3(1.05f, 1.05f, 1.05f);
				
				UIButtonMessageParam li = paths[i].GetComponent<UIButtonMessageParam>();
				if(li) li.enabled = true;
			}
		}
	}
	
}
