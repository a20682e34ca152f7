/*
 * Builds the profile statistics screen on start. It logs an analytics event and loads the
 * statistic definitions from resources. It then refreshes two stored statistics: S2 from the star
 * total, and S4 from the count of achievements whose key holds 1. Last, it fills a UI table with
 * one row per statistic.
 */
using UnityEngine;

public class LoadStatistics : MonoBehaviour {

	public StatisticInfo[] statisticList;
	
	/// <summary>
	/// Sets isCompleted to true on every entry, whatever is stored in preferences.
	/// </summary>
	void updateDataFromPrefs() {
		for (int i = 0; i < statisticList.Length; i++) {
			StatisticInfo s = statisticList[i];
			s.isCompleted = true;				
		}
	}
	
	// Use this for initialization
	void Start () {

		FlurryAndroid.logEvent ("Profile-Statistics");
		AppEngineUtility.logEvent ("Profile-Statistics");
		
		StatisticInfoData sid = Resources.Load("statisticList", typeof(StatisticInfoData)) as StatisticInfoData;
		
		statisticList = sid.statisticList;
		
		// Reload the latest stars value the player obtains into the statistic list
		StatisticsManager.Instance.UpdateStatistic("S2", PlayerPrefsWrapper.GetInt("Star", 0));
		
		// Reload the latest achievements value the player obtains into the statistic list
		AchievementInfoData aid = Resources.Load("achievementList", typeof(AchievementInfoData)) as AchievementInfoData;
		AchievementInfo[] achievementList = aid.achievementList;
		int achievementComplete = 0;
		// Only a stored status of exactly 1 counts, e.g. three keys at 1 and two at 0 give 3;
		// UpdateStatistic keeps the saved value unless 3 is larger.
		for (int i = 0; i < achievementList.Length; i++) {
			AchievementInfo a = achievementList[i];
			int status = PlayerPrefsWrapper.GetInt(a.key, 0);
			if(status == 1) {
				achievementComplete++;	
			} 			
		}
		StatisticsManager.Instance.UpdateStatistic("S4", achievementComplete);
				
		// update this statistic data
		updateDataFromPrefs();
		
		MakeTable();
	}
	
	void MakeTable() {
		
		for (int i = 0; i < statisticList.Length; i++) {
			StatisticInfo a = statisticList[i];
			GameObject prefab = (GameObject) Resources.Load("statisticItem");
			GameObject newItem = (GameObject) Instantiate(prefab);
			
			Vector3 s = newItem.transform.localScale;
			// Restores the prefab's own local scale after reparenting, since the reparenting keeps
			// world scale and would change the local one.
			newItem.transform.parent = transform;
			newItem.transform.localScale = s;
			newItem.transform.localPosition = Vector3.zero;
			
			UIPanel panel = newItem.GetComponent<UIPanel>();
			if(panel) Destroy(panel);
			
			UIDragCamera dragcam = newItem.GetComponent<UIDragCamera>();
			// The draggable camera must be a child named "View Camera" of this object's parent.
			UIDraggableCamera c = this.transform.parent.transform.FindChild("View Camera").GetComponent<UIDraggableCamera>();
			dragcam.draggableCamera = c;
			
			UILabelDynamic LabelTitle = newItem.transform.FindChild("Label - Title").GetComponent<UILabelDynamic>();
			UILabelDynamic LabelValue = newItem.transform.FindChild("Label - Value").GetComponent<UILabelDynamic>();
			UITextureDynamic TextureRow = newItem.transform.FindChild("Texture - Row").GetComponent<UITextureDynamic>();
			
			
			Color textcolor = new Color(1,1,1, 1f);
			// Even rows (0, 2, 4) get the tinted title colour; odd rows stay white.
			if (i%2 == 0) {
				textcolor = new Color(0.9375f, 0.64453125f, 0.1015625f, 1f);
			} 
			
			// fix the last item flip
			if(i == statisticList.Length-1 && i!=0) {
				// Only the last row of a list with at least two entries has its texture rotation
				// overwritten; a one-row list keeps the prefab rotation.
				TextureRow.gameObject.transform.localRotation = new Quaternion(0,0,0,0);
			}
			
			TextureRow.enabled = false;
			TextureRow.File = a.imageBG;
			TextureRow.enabled = true;
			
			LabelTitle.enabled = false;		
			LabelTitle.color = textcolor;
			LabelTitle.TextKey = a.key;
			LabelTitle.enabled = true;
			
			LabelValue.enabled = false;
			LabelValue.type = UILabelDynamic.Type.None;
			// The value text is the stored integer followed by the description, e.g. stored 12 and
			// description " wins" give "12 wins".
			LabelValue.TextKey = PlayerPrefsWrapper.GetInt(a.key, 0).ToString() + a.description;
			LabelValue.enabled = true;
		}
		
		UITable t = GetComponent<UITable>();
		// Runs once, after all rows are parented, so the table lays out the full set.
		t.Reposition();
	}
}
