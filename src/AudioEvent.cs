/*
 * Describes one sound tied to a race moment, such as a boost, an overtake, a distance mark or a
 * lap, with a priority and timing values. LoadAudio fetches the clip from Resources by filename
 * and copies the clip length into playLength and expireTime. The copy constructor duplicates an
 * entry field by field, and GetString turns a type into readable text.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioEvent {
	public enum AudioEventType{
		Boost,
		Overtaking,
		BeforeRace,
		StartingRace,
		AfterStartingRace,
		Distance25,
		Distance50,
		Distance75,
		Distance99,
		AfterCrossing,
		Specific,
		General,
		Blend,
		Timer,
		Lap,
		Checkpoint,
	}
	
	public string key;
	public string filename;
	public int priority;
	public AudioClip aClip;
	public AudioEventType type;
	public float expireTime;
	public float playLength;
	public float[] blendIntervals;
	
	public AudioEvent () {}
	
	public AudioEvent (AudioEvent e) {
		key = e.key;
		filename = e.filename;
		priority = e.priority;
		aClip = e.aClip;
		type = e.type;
		expireTime = e.expireTime;
		playLength = e.playLength;
		// Only the array reference is copied, so a change to an element of blendIntervals shows in
		// both the copy and the source.
		blendIntervals = e.blendIntervals;
	}

	public void LoadAudioFromFile ( string f ) {
		filename = f;
		LoadAudio();
	}
	
	public void LoadAudio () {
		// Resources.Load paths use forward slashes, so "Voice\\Lap" becomes "Voice/Lap" before the
		// lookup.
		filename = filename.Replace("\\", "/");
		aClip = (AudioClip)Resources.Load(filename, typeof(AudioClip));
		// When no clip is found, playLength and expireTime keep their earlier values, and the log
		// appears only while a Manager exists and is not in Release.
		if (aClip == null) {
			if (Manager.Instance != null && !Manager.Instance.Release)
				Debug.Log("No clip found.");
			return;
		}
		playLength = aClip.length;
		expireTime = aClip.length;
	}

    public static string GetString(AudioEventType t)
    {
        // Every declared member returns its own name, so "Unknown type" comes back only for a
        // value cast from an integer outside the enum.
        string randomType = "Unknown type";
        if (t == AudioEventType.General) {
            randomType = "General";
        } else if (t == AudioEventType.Specific) {
            randomType = "Specific";
        } else if (t == AudioEventType.Blend) {
            randomType = "Blend";
        } else if (t == AudioEventType.BeforeRace) {
            randomType = "BeforeRace";
        } else if (t == AudioEventType.StartingRace) {
            randomType = "StartingRace";
        } else if (t == AudioEventType.AfterStartingRace) {
            randomType = "AfterStartingRace";
        } else if (t == AudioEventType.Distance25) {
            randomType = "Distance25";
        } else if (t == AudioEventType.Distance50) {
            randomType = "Distance50";
        } else if (t == AudioEventType.Distance75) {
            randomType = "Distance75";
        } else if (t == AudioEventType.Distance99) {
            randomType = "Distance99";
        } else if (t == AudioEventType.AfterCrossing) {
            randomType = "AfterCrossing";
        } else if (t == AudioEventType.Boost) {
            randomType = "Boost";
        } else if (t == AudioEventType.Overtaking) {
            randomType = "Overtaking";
        } else if (t == AudioEventType.Timer) {
            randomType = "Timer";
        } else if (t == AudioEventType.Lap) {
            randomType = "Lap";
        } else if (t == AudioEventType.Checkpoint) {
            randomType = "Checkpoint";
        }
        return randomType;
    }
}
