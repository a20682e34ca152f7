/*
 * Places a track marker on the map from a track list loaded from Resources. On activation it
 * stores the chosen track name and its player limit in preferences. If the track index is past the
 * end of the list, the object disables itself in Awake.
 */
using UnityEngine;

public class LevelInformation : MonoBehaviour {
	
	public bool clearPrefsOnStart = false;
	public int trackIndex=0;
	
	[HideInInspector]
	public TrackData data;
	
	public string key = "selected_track";
	public bool isLocked = true;
	public string trackFile = "tracksList";
	
	/// <summary>
	/// Loads the entry at trackIndex from the list asset into data.
	/// </summary>
	public void loadLevelInfoData()
	{
		TrackListData tracksList =  (TrackListData)Resources.Load(trackFile, typeof(TrackListData));
		if(trackIndex >= tracksList.tracks.Length)
		{
			Debug.LogWarning("cars index is worng ");
		}
		data = tracksList.tracks[trackIndex];
	}
	
	void Awake()
	{
		// The list is read again here because Awake runs before data has been filled.
		TrackListData tracksList =  (TrackListData)Resources.Load(trackFile, typeof(TrackListData));
		if(trackIndex >= tracksList.tracks.Length)
		{
			gameObject.SetActive(false);
			return;
		}
		// A zero posOnMap keeps the position set in the scene.
		if(tracksList.tracks[trackIndex].posOnMap!=Vector3.zero){
			transform.localPosition = tracksList.tracks[trackIndex].posOnMap;
		}
	}
	
	
	// Use this for initialization
	void Start () {
		if(!enabled)
			return;
		// Deleting the key clears any track chosen in an earlier session.
		if(clearPrefsOnStart)
			PlayerPrefsWrapper.DeleteKey(key);
	}
	
	void OnSelectItem()
	{
		
		if(Manager.Instance!=null){
			if(!Manager.Instance.Release)
				Debug.Log("OnSelectItem");
		}
		
	}
	void OnUnSelectItem()
	{
		if(Manager.Instance!=null){
			if(!Manager.Instance.Release)
				Debug.Log("OnUnSelectItem");
		}
	}
	
	void Activate()
	{
		// Locked tracks write nothing. Data is loaded only on demand, when its name is still
		// empty.
		if(!isLocked){
			if(data.name==string.Empty)
				loadLevelInfoData();
			PlayerPrefsWrapper.SetString(key,data.name);
			PlayerPrefsWrapper.SetInt("multiplayerMaxPlayers",data.maxPlayers);
		}
		
		
	}
	
	

}
