/*
 * Holds per-track settings in a TrackData array inside a ScriptableObject asset, with lookups by
 * track name.
 */
using System;
using UnityEngine;

[Serializable]
public class TrackData
{
	public string name;
	public string readableName;
	public int maxPlayers;
	public string trackPrefab;
	public Texture2D postProcessImage;
	public float postProcessImageBlend;
	
	public string plateType;
	
	public string flag;
	
	public Vector3 posOnMap = Vector3.zero;
	// Difficulty Significance
	public float difficultyFactor = 1.0f;
	public float playerBoostFactor = 2.0f;
	public float aiBoostFactor = 5.0f;
	public float checkpointTime = 20.0f;
}
	
public class TrackListData : ScriptableObject
{
	public TrackData[] tracks;

	//get the readable name from the levels
	public string getTrackReadableName(string scene){
		// Exact, case-sensitive match on name; returns an empty string when no track matches.
		foreach( TrackData t in this.tracks){
			if(t.name == scene){
				return t.readableName;
			}
		}
		return string.Empty;
	}
	
	public TrackData GetDataOf( string level )
	{
		foreach(TrackData item in tracks)
        {
        	// Case-insensitive, so "Track1" finds a track named "track1"; null when nothing
        	// matches.
        	if( item.name.ToLower() == level.ToLower() )
        		return item;
        }
        return null;
	}

}
