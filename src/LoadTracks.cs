using UnityEngine;

public class LoadTracks : MonoBehaviour {
	
	/// <summary>
	/// Builds the track list from the named track list asset, one item per track.
	/// </summary>
	public string trackFile = "tracksList";
	
	void Start () {

		TrackListData tid = Resources.Load(trackFile, typeof(TrackListData)) as TrackListData;
		int i = 0;
		foreach(TrackData td in tid.tracks) {
			
			// skip SD
			if(td.name.IndexOf("SD") != -1) {
				continue;
			}
			
			GameObject prefab = (GameObject) Resources.Load(td.trackPrefab);
			GameObject newItem = (GameObject) Instantiate(prefab);
					
			// setup it's basic transform
			Vector3 currentScale = newItem.transform.localScale;
			Vector3 currentPos = newItem.transform.localPosition;
			
			newItem.transform.parent = transform;
			newItem.transform.localScale = currentScale;
			newItem.transform.localPosition = currentPos;
			
			// remove radio button triggers in Career menu
			UIRadioButton r = newItem.GetComponent<UIRadioButton>();
			// In the career menu the radio button never triggers, so items cannot be selected
			// there.
			if(Application.loadedLevelName == "career_menu") {
				r.trigger = UIRadioButton.Trigger.None;
			}
			
			// update this new data
			LevelInformation l = newItem.GetComponent<LevelInformation>();
			l.trackFile = trackFile;
			l.name = td.name;
			l.trackIndex = i;
			// The fields must be set before loading so the item looks up its own entry by index.
			l.loadLevelInfoData();
			
			// remove UIPanel in this item
			UIPanel p = newItem.GetComponent<UIPanel>();
			if(p) {
				// The panel is destroyed at once so no extra panel is drawn in this frame.
				DestroyImmediate(p);				
			}
			
			// show the first item (to animate the tracks progress/points)
			if(i==0) {
				// Only the first item gets "Activate". Items without a receiver are ignored.
				newItem.SendMessage("Activate",SendMessageOptions.DontRequireReceiver);	
			}
			
			i++;
		}
	
	}
		
}
