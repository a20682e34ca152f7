/*
 * Builds the achievements screen once at Start: it logs a page view to two analytics services,
 * loads the achievement definitions from a Resources asset, marks each completed from its stored
 * pref, then instantiates one row per achievement under this object and lets UITable lay them out.
 */
using UnityEngine;

public class LoadAchievements : MonoBehaviour {
	
	public AchievementInfo[] achievementList;
	#region utility methods

	/// <summary>
	/// A stored 1 is the only value read as completed; a missing key (default 0) or any other
	/// number clears the flag.
	/// </summary>
	private void updateDataFromPrefs() {
		for(int i = 0; i < achievementList.Length; i++) {
			AchievementInfo achievement = achievementList[i];
			int isCompleted = PlayerPrefsWrapper.GetInt(achievement.key, 0);
			if(isCompleted == 1) {
				achievement.isCompleted = true;
			}
			else {
				achievement.isCompleted = false;
			}
		}
	}
	#endregion

	#region unity methods
	void Start() {

		FlurryAndroid.logEvent("Profile-Achievement");
		AppEngineUtility.logEvent("Profile-Achievement");
		
		AchievementInfoData achievementInfo = (AchievementInfoData)Resources.Load("achievementList", typeof(AchievementInfoData));
		achievementList = achievementInfo.achievementList;
		{
			updateDataFromPrefs();
		}

		MakeTable();
	}
	#endregion

	private void MakeTable() {
		for(int i = 0; i < achievementList.Length; i++) {
			AchievementInfo achievementInfoInTable = achievementList[i];
			GameObject achievementItemAsset = (GameObject)Resources.Load("achievementItem");
			GameObject achievementItem = (GameObject)Instantiate(achievementItemAsset);
			
			// Parenting keeps world scale, so the prefab's local scale is saved first and restored
			// after the new parent is set.
			Vector3 scl = achievementItem.transform.localScale;
			achievementItem.transform.parent = transform;
			achievementItem.transform.localScale = scl;
			
			achievementItem.transform.localPosition = Vector3.zero;
			
			UIDragCamera drag = achievementItem.GetComponent<UIDragCamera>();
			
			// Every row is tied to the sibling View Camera, so dragging any row scrolls the list.
			UIDraggableCamera camera = transform.parent.transform.FindChild("View Camera").GetComponent<UIDraggableCamera>();
			drag.draggableCamera = camera;
			
			UILabelDynamic title = achievementItem.transform.FindChild ("Label - Title").GetComponent<UILabelDynamic>();
			UILabelDynamic value = achievementItem.transform.FindChild ("Label - Value").GetComponent<UILabelDynamic>();
			UITextureDynamic row = achievementItem.transform.FindChild ("Texture - Row").GetComponent<UITextureDynamic>();
			
			Color color = new Color(255f/255f, 255f/255f, 255f/255f, 1f);
			
			// Even rows (0, 2, 4 and so on) get an orange title; odd rows keep white.
			if(i % 2 == 0) {
				color = new Color(0.9375f, 0.64453125f, 0.1015625f, 1f);
			}
			
			if(i == achievementList.Length - 1) {
				row.gameObject.transform.localRotation = new Quaternion(0,0,0,0);
			}
			
			row.enabled = false;
			row.File = achievementInfoInTable.imageBG;
			row.enabled = true;
			
			title.enabled = false;
			title.color = color;
			title.TextKey = achievementInfoInTable.key;
			title.enabled = true;
			
			value.enabled = false;
			// Status is a text key: red Not Completed unless the pref marked it completed, then
			// green Completed.
			color = new Color(255f/255f, 0f/255f, 0f/255f, 1f);
			string valueText = "Not Completed";
			if(achievementInfoInTable.isCompleted) {
				color = new Color(0.3984375f, 0.9765625f, 0.19921875f, 1f);
				valueText = "Completed";
			}
			value.color = color;
			value.TextKey = valueText;
			value.enabled = true;
		}
		
		// Positions were all zeroed above; Reposition spreads the rows out once every row exists.
		UITable table = GetComponent<UITable>();
		table.Reposition ();
	}
}
