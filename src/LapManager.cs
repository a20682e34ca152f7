/*
 * Keeps a running time per lap and draws a lap counter and the list of lap times with Unity's
 * immediate-mode GUI. Start seeds the time list with one entry. Update overwrites the entry at
 * currentLap every frame, and OnGUI and the total-time methods read that same list. An entry at
 * index currentLap must exist before currentLap is raised.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Tracks and draws per-lap times with the legacy immediate GUI.
/// </summary>
public class LapManager : MonoBehaviour {
	
	public int currentLap = 0;
	public string lapGuiText;
	public int totalCheckpointsCleared = 0;
	public bool showLap = false;
	
	public int currentCheckpoint = -1;
	public bool showLapTime = false;
	public bool showNextLapMarker = false;
	
	//-- For Handling Lap Time
	private float startTime;
	private float totalTime;
	private ArrayList totalLapsCompleted;

	private RacingSystem system;
	
	void Start () {
		startTime = Time.time;
		totalLapsCompleted = new ArrayList();
		// Slot 0 exists from the start so Update can write the running time into slot currentLap.
		totalLapsCompleted.Add(totalTime);
		
		system = FindObjectOfType(typeof(RacingSystem)) as RacingSystem;
	}

	void OnGUI () {
		//-- Showing Lap Marker.
		if(showLap) {
			// The box is 100 pixels wide and centred horizontally near the top of the screen.
			Rect rect = new Rect(Screen.width/2 - 50, 10, 100, 25);
			GUI.Box(rect, "");
 
			GUI.Label(new Rect(rect.x + 10, rect.y + 2, rect.width, rect.height), "  " + currentLap + lapGuiText);
		}

		//-- Showing Lap Time.
		if(showLapTime) {
			float xPos = Screen.width / 2 + 60;
			float yPos = 10;
			// Each lap gets its own row 30 pixels below the previous one, numbered from 0.
			for(int i = 0; i < totalLapsCompleted.Count; i ++) {
				string text = i.ToString() + ") " + returnTextForTimer((float) totalLapsCompleted[i]);
				GUI.Label(new Rect(xPos, yPos + (i * 30), 150, 30), text);
			}
		}
	}
	
	void Update () {
		// Seconds since Start, not since the lap began. Once currentLap moves on, the previous
		// entry keeps its last written value.
		totalTime = Time.time - startTime;
		if(totalLapsCompleted.Count > 0)
			totalLapsCompleted[currentLap] = totalTime;
	}

	private string returnTextForTimer(float tTime) {
		// 125.37 seconds prints as 02:05:037, where the last field is hundredths in three digits.
		int minutes = (int)tTime / 60;
		int seconds = (int)tTime % 60;
		int fraction = (int)(tTime * 100) % 100;
		return string.Format("{0:00}:{1:00}:{2:000}", minutes, seconds, fraction);
	}
	
	public string returnTextForTotalTime() {
		return returnTextForTimer(getTotalLapTime());
	}

	private float getTotalLapTime() {
		float totalLapTime = 0;
		// Sums every entry. For example, entries of 30 and 45 give 75, which prints as 01:15:000.
		for(int i = 0; i <  totalLapsCompleted.Count; i ++) {
			totalLapTime += (float)totalLapsCompleted[i];
		}
		return totalLapTime;
	}

	void OnTriggerEnter(Collider theCollider) {

		if(Manager.Instance != null && !Manager.Instance.Release) Debug.Log("remove this script");
	}

	private void updateMarker(Collider myCollider) {
		// After the last checkpoint, the index wraps back to 0.
		int nextCheckpointIndex = currentCheckpoint + 1;
		if(nextCheckpointIndex >= system.CheckPoints.Count) {
			nextCheckpointIndex = 0;
		}
		
		foreach(Transform child_transform in myCollider.transform) {
			if(child_transform.gameObject.name == "marker") {
				child_transform.transform.gameObject.active = false;
			}
		}
		
		GameObject newCheckPointGameObject = null;
		foreach(CheckPoint checkpoint in system.CheckPoints) {
		}
		
		foreach(Transform child_transform in newCheckPointGameObject.transform) {
			if(child_transform.gameObject.name == "marker") {
				child_transform.transform.gameObject.active = true;
			}
		}
	}
}
