/*
 * Logs the checkpoint manager's race events for debugging. Awake binds each event slot on the
 * manager's singleton to a handler method of this object by name. Each handler formats its event's
 * fields into one log entry. Logging happens only when a Manager instance exists and is not in
 * release mode. Times are formatted before that check, so the formatting runs even when nothing is
 * printed.
 */
using UnityEngine;

public class TestEvents : MonoBehaviour {

	// Use this for initialization
	void Awake () 
	{
		// Needs BaseCheckpointManager.instance to be set before this Awake runs. Each assignment
		// replaces whatever callback the slot already held.
		BaseCheckpointManager cm = BaseCheckpointManager.instance;
		GameObject go = gameObject;
		
		// The handlers are referenced only by these strings, so a handler's method name and its
		// string here must be changed together.
		cm.checkpointReachedEvent = new EventCallback(go, "OnCheckpointReachedEvent");
		cm.checkpointMissedEvent = new EventCallback(go, "OnCheckpointMissedEvent");
		cm.lapCompletedEvent = new EventCallback(go, "OnLapCompletedEvent");
		cm.pitInEvent = new EventCallback(go, "OnPitInEvent");
		cm.pitOutEvent = new EventCallback(go, "OnPitOutEvent");
		cm.pitStopCompletedEvent = new EventCallback(go, "OnPitStopCompletedEvent");
		cm.pitStopStartEvent = new EventCallback(go, "OnPitStopStartEvent");
		cm.raceStartEvent = new EventCallback(go, "OnRaceStartEvent");
		cm.raceCompletedEvent = new EventCallback(go, "OnRaceCompletedEvent");
		cm.raceEndEvent = new EventCallback(go, "OnRaceEndEvent");
	}

	public void OnCheckpointMissedEvent(CheckpointMissedEvent e)
	{
		// Short-circuit order means the Release flag is read only after the Manager instance is
		// known to exist.
		if (e != null && Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log(	"CHECKPOINT MISSED EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
				  		"Lap = " + e.lap + "\n" +
					  	"Previous Checkpoint = " + e.previousCheckpoint + "\n" +
					  	"Expected Checkpoint = " + e.expectedCheckpoint + "\n" +
						"Reached Checkpoint = " + e.reachedCheckpoint);
		}
	}
	
	public void OnCheckpointReachedEvent(CheckpointReachedEvent e)
	{
		if (e != null)
		{
			string sectorTime = TimeHelper.ToString(e.sectorTime);
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(  "CHECKPOINT REACHED EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
					  	"Lap = " + e.lap + "\n" +
						"Checkpoint = " + e.checkpoint + "\n" +
		          		"Sector Time = " + sectorTime + "\n" +
					  	"Is Personal Best Sector = " + (e.isPersonalBestSector ? "YES" : "NO") + "\n" +
					  	"Is Absolute Best Sector = " + (e.isAbsoluteBestSector ? "YES" : "NO"));
			}
	    }
	}
	
	public void OnLapCompletedEvent(LapCompletedEvent e)
	{
		if (e != null)
		{
			string lapTime = TimeHelper.ToString(e.lapTime);
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(	"LAP COMPLETED EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
		          		"Lap = " + e.lap + "\n" +
		          		"Lap Time = " + lapTime + "\n" +
					  	"Is Personal Best Lap = " + (e.isPersonalBestLap ? "YES" : "NO") + "\n" +
					  	"Is Absolute Best Lap = " + (e.isAbsoluteBestLap ? "YES" : "NO"));
			}
	    }
	}
	
	public void OnPitInEvent(PitInEvent e)
	{
		if (e != null && Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log(	"PIT IN EVENT: \n\n" +
					"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
	          		"Lap = " + e.lap);
		}
	}
	
	public void OnPitOutEvent(PitOutEvent e)
	{
		if (e != null)
		{
			string pitLaneTime = TimeHelper.ToString(e.pitLaneTime);
			string pitStopTime = "-";
			
			// pitStopTime is nullable. Without a value the column prints "-" instead of a
			// formatted time.
			if (e.pitStopTime != null && e.pitStopTime.HasValue)
			{
				pitStopTime = TimeHelper.ToString(e.pitStopTime.Value);
			}
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(	"PIT OUT EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
		          		"Lap = " + e.lap + "\n" +
		          		"Pit Lane Time = " + pitLaneTime + "\n" +
		          		"Pit Stop Time = " + pitStopTime + "\n" +
					  	"Pit Stop Type = " + e.pitStopType);
			}
	    }
	}
	
	public void OnPitStopCompletedEvent(PitStopCompletedEvent e)
	{
		if (e != null)
		{
			string pitStopTime = TimeHelper.ToString(e.pitStopTime);
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(	"PIT STOP COMPLETED EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
		          		"Lap = " + e.lap + "\n" +
		          		"Pit Stop Time = " + pitStopTime + "\n" +
					  	"Pit Stop Type = " + e.pitStopType);
			}
	    }
	}
	
	public void OnPitStopStartEvent(PitStopStartEvent e)
	{
		if (e != null)
		{
			string pitStopPlannedTime = "-";
			
			// A planned stop time without a value is shown as "-", as with the pit-out stop time.
			if (e.pitStopPlannedTime != null && e.pitStopPlannedTime.HasValue)
			{
				pitStopPlannedTime = TimeHelper.ToString(e.pitStopPlannedTime.Value);
			}
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(	"PIT STOP START EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
		          		"Lap = " + e.lap + "\n" +
		          		"Pit Stop Planned Time = " + pitStopPlannedTime + "\n" +
					  	"Pit Stop Type = " + e.pitStopType);
			}
	    }
	}

	public void OnRaceStartEvent(RaceStartEvent e)
	{
		if (e != null && Manager.Instance != null && !Manager.Instance.Release)
		{
			Debug.Log(	"RACE START EVENT: \n\n" +
					"Vehicle = " + e.vehicle.GetGameObject().name);
		}
	}
	
	public void OnRaceCompletedEvent(RaceCompletedEvent e)
	{
		if (e != null)
		{
			string fastestLap = TimeHelper.ToString(e.fastestLap);
			string totalTime = TimeHelper.ToString(e.totalTime);
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(	"RACE COMPLETED EVENT: \n\n" +
						"Vehicle = " + e.vehicle.GetGameObject().name + "\n" +
						"Fastest Lap = " + fastestLap + "\n" +
						"TotalTime = " + totalTime);
			}
	    }
	}
	
	public void OnRaceEndEvent(RaceEndEvent e)
	{
		if (e != null)
		{
			System.Text.StringBuilder clasification = new System.Text.StringBuilder();
			
			// The accurate classification is taken at the moment the event fires, even in release
			// mode; only the log call is skipped there. Positions are written from index i, so
			// they start at 0. For example, the leader appears as "0", a tab, then its name.
			VehicleInterface[] clas = BaseCheckpointManager.instance.GetAccurateClasification();
			clasification.Append("RACE END EVENT: \n\n");
			
			for (int i = 0; i < clas.Length; i++)
			{
				clasification.Append(i).Append("\t").
					Append(clas[i].GetGameObject().name).Append("\n");
			}
			
			if (Manager.Instance != null && !Manager.Instance.Release)
			{
				Debug.Log(clasification.ToString());
			}
	    }
	}
}
