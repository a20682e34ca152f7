// Stand-in for ProRacing's timing (Net.Lasik.ProRacing): the checkpoint manager that times every vehicle's sectors and laps, its race events and TimeHelper.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Net.Lasik.ProRacing
{
	// A listener: the named method of the object's scripts, sent the event (by SendMessage).
	public class EventCallback
	{
		readonly GameObject target;
		readonly string method;

		public EventCallback(GameObject target, string method)
		{
			this.target = target;
			this.method = method;
		}

		public void Invoke(object e)
		{
			if (target != null) target.SendMessage(method, e, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class RaceEvent { public VehicleInterface vehicle; }
	public class RaceStartEvent : RaceEvent { }
	public class RaceEndEvent : RaceEvent { }
	public class RaceCompletedEvent : RaceEvent { public float fastestLap; public float totalTime; }
	public class LapCompletedEvent : RaceEvent { public int lap; public float lapTime; public bool isPersonalBestLap; public bool isAbsoluteBestLap; }
	public class CheckpointReachedEvent : RaceEvent
	{
		public int lap; public int checkpoint; public float sectorTime;
		public bool isPersonalBestSector; public bool isAbsoluteBestSector;
	}
	public class CheckpointMissedEvent : RaceEvent { public int lap; public int previousCheckpoint; public int expectedCheckpoint; public int reachedCheckpoint; }
	public class PitInEvent : RaceEvent { public int lap; }
	public class PitOutEvent : RaceEvent { public int lap; public float pitLaneTime; public float? pitStopTime; public string pitStopType; }
	public class PitStopStartEvent : RaceEvent { public int lap; public float? pitStopPlannedTime; public string pitStopType; }
	public class PitStopCompletedEvent : RaceEvent { public int lap; public float pitStopTime; public string pitStopType; }

	// One vehicle's race: laps and sectors are counted from 0.
	public class RaceInformation
	{
		public VehicleInterface vehicle;
		internal float startTime, finishTime, lastCrossTime;
		internal int currentLap, checkpointsPassed;
		internal int lastCompletedSector = -1;
		internal bool finished;
		internal readonly List<float[]> sectorTimes = new List<float[]>();  // per lap, NaN until reached
		internal readonly List<float> lapTimes = new List<float>();
		internal readonly List<float> totalTimes = new List<float>();       // race time at the end of each lap
		internal Vector3 lastPosition;
	}

	public static class TimeHelper
	{
		// m:ss.fff
		public static string ToString(float seconds)
		{
			string sign = seconds < 0f ? "-" : "";
			int ms = (int)Math.Round(Math.Abs(seconds) * 1000.0);
			return sign + (ms / 60000) + ":" + (ms / 1000 % 60).ToString("00") + "." + (ms % 1000).ToString("000");
		}
	}

	// Checkpoints are box triggers: a vehicle reaches one when it crosses the checkpoint's local XY plane going along its
	// forward axis, inside its scaled unit box. Checkpoint i ends sector i; the last one is the finish line.
	public class BaseCheckpointManager : MonoBehaviour
	{
		public static BaseCheckpointManager instance;

		public List<Transform> checkpoints = new List<Transform>();
		public int laps = 1;

		public EventCallback raceStartEvent, raceEndEvent, raceCompletedEvent, lapCompletedEvent;
		public EventCallback checkpointReachedEvent, checkpointMissedEvent;
		public EventCallback pitInEvent, pitOutEvent, pitStopStartEvent, pitStopCompletedEvent;

		readonly List<RaceInformation> races = new List<RaceInformation>();
		bool started, ended;

		void Awake() { instance = this; }

		void OnDestroy() { if (instance == this) instance = null; }

		void FixedUpdate()
		{
			if (!started) StartRace();
			if (ended) return;
			foreach (RaceInformation r in races)
			{
				GameObject go = r.vehicle.GetGameObject();
				if (go == null || r.finished) continue;
				Vector3 now = go.transform.position;
				for (int i = 0; i < checkpoints.Count; i++)
					if (checkpoints[i] != null && Crosses(checkpoints[i], r.lastPosition, now))
						Reached(r, i);
				r.lastPosition = now;
			}
			if (races.Count > 0 && races.TrueForAll(r => r.finished))
			{
				ended = true;
				Raise(raceEndEvent, new RaceEndEvent());
			}
		}

		void StartRace()
		{
			started = true;
			foreach (VehicleInterface v in ProRacingAI.FindVehicles())
			{
				RaceInformation r = new RaceInformation { vehicle = v, startTime = Time.time, lastCrossTime = Time.time };
				r.lastPosition = v.GetGameObject().transform.position;
				r.sectorTimes.Add(NewLap());
				races.Add(r);
				Raise(raceStartEvent, new RaceStartEvent { vehicle = v });
			}
		}

		float[] NewLap()
		{
			float[] s = new float[checkpoints.Count];
			for (int i = 0; i < s.Length; i++) s[i] = float.NaN;
			return s;
		}

		static bool Crosses(Transform cp, Vector3 from, Vector3 to)
		{
			Vector3 a = cp.InverseTransformPoint(from), b = cp.InverseTransformPoint(to);
			if (!(a.z < 0f && b.z >= 0f)) return false;
			float t = a.z / (a.z - b.z);
			Vector3 hit = a + (b - a) * t;
			return Mathf.Abs(hit.x) <= 0.5f && Mathf.Abs(hit.y) <= 0.5f;
		}

		void Reached(RaceInformation r, int cp)
		{
			int expected = (r.lastCompletedSector + 1) % checkpoints.Count;
			if (cp != expected)
			{
				Raise(checkpointMissedEvent, new CheckpointMissedEvent
				{
					vehicle = r.vehicle, lap = r.currentLap, previousCheckpoint = r.lastCompletedSector,
					expectedCheckpoint = expected, reachedCheckpoint = cp
				});
				return;
			}
			float now = Time.time;
			int lap = r.currentLap;
			float sector = now - r.lastCrossTime;
			r.lastCrossTime = now;
			r.sectorTimes[lap][cp] = sector;
			r.lastCompletedSector = cp;
			r.checkpointsPassed++;
			Raise(checkpointReachedEvent, new CheckpointReachedEvent
			{
				vehicle = r.vehicle, lap = lap, checkpoint = cp, sectorTime = sector,
				isPersonalBestSector = GetPersonalBestSectorLap(r.vehicle, cp) == lap,
				isAbsoluteBestSector = GetAbsoluteBestSectorVehicle(cp) == r.vehicle && GetPersonalBestSectorLap(r.vehicle, cp) == lap
			});
			if (cp != checkpoints.Count - 1) return;

			float lapTime = 0f;
			foreach (float s in r.sectorTimes[lap]) lapTime += float.IsNaN(s) ? 0f : s;
			r.lapTimes.Add(lapTime);
			r.totalTimes.Add(now - r.startTime);
			r.currentLap++;
			Raise(lapCompletedEvent, new LapCompletedEvent
			{
				vehicle = r.vehicle, lap = lap, lapTime = lapTime,
				isPersonalBestLap = GetPersonalBestLap(r.vehicle) == lap,
				isAbsoluteBestLap = GetAbsoluteBestLapVehicle() == r.vehicle && GetPersonalBestLap(r.vehicle) == lap
			});
			if (r.currentLap >= laps)
			{
				r.finished = true;
				r.finishTime = now - r.startTime;
				Raise(raceCompletedEvent, new RaceCompletedEvent
				{
					vehicle = r.vehicle, fastestLap = r.lapTimes[GetPersonalBestLap(r.vehicle)], totalTime = r.finishTime
				});
			}
			else r.sectorTimes.Add(NewLap());
		}

		static void Raise(EventCallback cb, object e) { if (cb != null) cb.Invoke(e); }

		RaceInformation Info(VehicleInterface v)
		{
			foreach (RaceInformation r in races) if (r.vehicle == v) return r;
			return null;
		}

		public int GetCurrentLap(VehicleInterface v) { RaceInformation r = Info(v); return r != null ? r.currentLap : 0; }
		public int GetLastCompletedLap(VehicleInterface v) { RaceInformation r = Info(v); return r != null ? r.lapTimes.Count - 1 : -1; }
		public int GetLastCompletedSector(VehicleInterface v) { RaceInformation r = Info(v); return r != null ? r.lastCompletedSector : -1; }

		public float? GetLapTime(VehicleInterface v, int lap)
		{
			RaceInformation r = Info(v);
			return r != null && lap >= 0 && lap < r.lapTimes.Count ? r.lapTimes[lap] : (float?)null;
		}

		public float? GetSectorTime(VehicleInterface v, int lap, int sector)
		{
			RaceInformation r = Info(v);
			if (r == null || lap < 0 || lap >= r.sectorTimes.Count || sector < 0 || sector >= r.sectorTimes[lap].Length) return null;
			float s = r.sectorTimes[lap][sector];
			return float.IsNaN(s) ? (float?)null : s;
		}

		// Race time at the end of the lap.
		public float? GetTotalTime(VehicleInterface v, int lap)
		{
			RaceInformation r = Info(v);
			return r != null && lap >= 0 && lap < r.totalTimes.Count ? r.totalTimes[lap] : (float?)null;
		}

		// Race time so far, or the final time once finished.
		public float? GetTotalTime(VehicleInterface v)
		{
			RaceInformation r = Info(v);
			if (r == null) return null;
			return r.finished ? r.finishTime : Time.time - r.startTime;
		}

		public int GetPersonalBestLap(VehicleInterface v)
		{
			RaceInformation r = Info(v);
			int best = -1;
			if (r != null)
				for (int i = 0; i < r.lapTimes.Count; i++)
					if (best < 0 || r.lapTimes[i] < r.lapTimes[best]) best = i;
			return best;
		}

		public int GetPersonalBestSectorLap(VehicleInterface v, int sector)
		{
			int best = -1;
			float bestTime = float.PositiveInfinity;
			RaceInformation r = Info(v);
			if (r != null)
				for (int lap = 0; lap < r.sectorTimes.Count; lap++)
				{
					float? s = GetSectorTime(v, lap, sector);
					if (s != null && s.Value < bestTime) { bestTime = s.Value; best = lap; }
				}
			return best;
		}

		public VehicleInterface GetAbsoluteBestLapVehicle()
		{
			VehicleInterface best = null;
			float bestTime = float.PositiveInfinity;
			foreach (RaceInformation r in races)
			{
				int lap = GetPersonalBestLap(r.vehicle);
				if (lap >= 0 && r.lapTimes[lap] < bestTime) { bestTime = r.lapTimes[lap]; best = r.vehicle; }
			}
			return best;
		}

		public VehicleInterface GetAbsoluteBestSectorVehicle(int sector)
		{
			VehicleInterface best = null;
			float bestTime = float.PositiveInfinity;
			foreach (RaceInformation r in races)
			{
				int lap = GetPersonalBestSectorLap(r.vehicle, sector);
				if (lap >= 0 && r.sectorTimes[lap][sector] < bestTime) { bestTime = r.sectorTimes[lap][sector]; best = r.vehicle; }
			}
			return best;
		}

		// By checkpoints passed, then by who passed the last one first.
		public VehicleInterface[] GetFastClasification()
		{
			return Classify(false);
		}

		// As the fast one, then by how far along the track each vehicle's driver is.
		public VehicleInterface[] GetAccurateClasification()
		{
			return Classify(true);
		}

		VehicleInterface[] Classify(bool accurate)
		{
			List<RaceInformation> order = new List<RaceInformation>(races);
			order.Sort((a, b) =>
			{
				if (a.finished && b.finished) return a.finishTime.CompareTo(b.finishTime);
				if (a.checkpointsPassed != b.checkpointsPassed) return b.checkpointsPassed.CompareTo(a.checkpointsPassed);
				if (accurate)
				{
					float ta = Progress(a), tb = Progress(b);
					if (ta != tb) return tb.CompareTo(ta);
				}
				return a.lastCrossTime.CompareTo(b.lastCrossTime);
			});
			VehicleInterface[] result = new VehicleInterface[order.Count];
			for (int i = 0; i < result.Length; i++) result[i] = order[i].vehicle;
			return result;
		}

		static float Progress(RaceInformation r)
		{
			ProRacingAI ai = r.vehicle.GetProRacingAI();
			return ai != null ? ai.trackPercentage : 0f;
		}
	}
}
