// Stand-in for ProRacing's driver (Net.Lasik.ProRacing.ProRacingAI): steers towards a point ahead on its racing line and gives throttle, brake and steering from the car's position and speed; respawns a stuck car.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Net.Lasik.ProRacing
{
	public interface VehicleInterface
	{
		GameObject GetGameObject();
		ProRacingAI GetProRacingAI();
	}

	[Serializable]
	public class ProRacingAI
	{
		public enum VehicleType { AI, PLAYER }

		public class InputParameters
		{
			public float throttle;
			public float brake;
			public float steering;
		}

		[Serializable] public class CollisionAvoidance { public bool enabled = true; }
		[Serializable] public class Traits { public float steeringSensibility = 1f; public float anticipation = 1f; }
		[Serializable] public class AIParameters { public CollisionAvoidance collisionAvoidance = new CollisionAvoidance(); public Traits traits = new Traits(); }
		[Serializable]
		public class Respawn
		{
			public bool respawnOnStuck = true;
			public bool respawnOutOfLimits = true;
			public bool respawnOnWrongWay = true;
			public float timeStuckTillRespawn = 5f;
		}
		[Serializable] public class CommonParameters { public Respawn respawn = new Respawn(); }

		// Where the driver is on its line: the node it is at and the point it drives to.
		public class VehicleInformation
		{
			public Vector3 currentNodePosition;
			public Vector3 destinationPosition;
		}

		// Percent (0..100) for every AI driver: below 100 they aim for lower speeds.
		public static float AIDriverAccuracy = 100f;

		public VehicleType vehicleType = VehicleType.AI;
		public AIParameters aiParameters = new AIParameters();
		public CommonParameters commonParameters = new CommonParameters();

		public float TimeStuck { get; set; }
		// Fraction (0..1) of the loop from the line's first node; -1 until the car is placed on a line.
		public float trackPercentage { get; private set; } = -1f;
		// Metres per second.
		public float speed { get; private set; }
		public VehicleInformation VehicleInfo { get; } = new VehicleInformation();

		const float MaxSteerAngle = 30f;    // degrees of heading error that give full lock
		const float LookAhead = 6f;         // metres, plus half a second of travel per anticipation level
		const float CruiseSpeed = 50f;      // m/s on a straight
		const float CornerSpeed = 10f;      // m/s for a 60 degree turn ahead
		const float StuckSpeed = 1f;        // m/s
		const float OutOfLimits = 30f;      // metres off the line
		const float AvoidRange = 15f;       // metres ahead
		const float AvoidOffset = 3f;       // metres sideways

		[NonSerialized] Rigidbody body;
		[NonSerialized] List<RacingLineInformation> lines;
		[NonSerialized] int lineIndex = -1;
		[NonSerialized] int node = -1;
		[NonSerialized] float offLine;
		[NonSerialized] float wrongWayTime;
		[NonSerialized] float lastInputTime = -1f;
		[NonSerialized] float steerSmoothed;

		public RacingLine racingLine
		{
			get { return lines != null && lineIndex >= 0 && lineIndex < lines.Count ? lines[lineIndex].racingLine : null; }
		}

		// Index of the line the driver follows (see IndexOfRacingLine); an index out of range is ignored.
		public int currentRacingLine
		{
			get { return lineIndex; }
			set
			{
				if (lines == null || value < 0 || value >= lines.Count || value == lineIndex) return;
				lineIndex = value;
				node = -1;
				if (body != null) Locate(body.transform.position);
			}
		}

		// Takes the car's body and the scene's racing lines (by name), and places the driver on the first one.
		public void Init(Rigidbody rigidbody)
		{
			body = rigidbody;
			if (lines == null) lines = new List<RacingLineInformation>();
			RacingLine[] found = UnityEngine.Object.FindObjectsOfType<RacingLine>();
			Array.Sort(found, (a, b) => string.CompareOrdinal(a.name, b.name));
			foreach (RacingLine l in found) IndexOfRacingLine(l);
			if (lineIndex < 0 && lines.Count > 0) lineIndex = 0;
			node = -1;
			if (body != null) Locate(body.transform.position);
		}

		// The line's index in this driver's list; a line it doesn't know yet is added. -1 for none.
		public int IndexOfRacingLine(RacingLine line)
		{
			if (line == null) return -1;
			if (lines == null) lines = new List<RacingLineInformation>();
			for (int i = 0; i < lines.Count; i++)
				if (lines[i].racingLine == line) return i;
			lines.Add(new RacingLineInformation(line, 1f));
			return lines.Count - 1;
		}

		public float CalculateTrackPercentage(Vector3 position)
		{
			Locate(position);
			return trackPercentage;
		}

		// The fraction of the loop at a position, leaving the driver's own state alone.
		public float CustomCalculateTrackPercentage(Vector3 position)
		{
			RacingLine line = racingLine;
			if (line == null || line.Count < 2) return -1f;
			float dist, off;
			int n = line.NearestNode(position, out dist);
			return line.Percentage(position, n, out off);
		}

		public void GetInput(InputParameters input)
		{
			float dt = lastInputTime < 0f ? Time.fixedDeltaTime : Time.time - lastInputTime;
			lastInputTime = Time.time;
			RacingLine line = racingLine;
			if (body == null || line == null || line.Count < 2)
			{
				input.throttle = input.brake = input.steering = 0f;
				return;
			}
			Transform tr = body.transform;
			Vector3 velocity = body.velocity;
			speed = velocity.magnitude;
			Locate(tr.position);

			Vector3 target = VehicleInfo.destinationPosition;
			if (aiParameters.collisionAvoidance.enabled) target += Avoidance(tr);

			Vector3 local = tr.InverseTransformPoint(target);
			float angle = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
			float wanted = Mathf.Clamp(angle / MaxSteerAngle, -1f, 1f);
			steerSmoothed = Mathf.Lerp(steerSmoothed, wanted, Mathf.Clamp01(aiParameters.traits.steeringSensibility));

			float accuracy = Mathf.Clamp(AIDriverAccuracy, 0f, 100f) / 100f;
			float targetSpeed = Mathf.Lerp(CruiseSpeed, CornerSpeed, Mathf.Clamp01(Mathf.Abs(angle) / 60f))
				* lines[lineIndex].speedFactor * (0.5f + 0.5f * accuracy);

			if (Mathf.Abs(angle) > 120f && speed < 2f)
			{
				// The target is behind: back up (the vehicle reverses on brake at a standstill) with the wheels turned the other way.
				input.throttle = 0f;
				input.brake = 1f;
				input.steering = -Mathf.Sign(angle);
			}
			else
			{
				input.throttle = speed < targetSpeed ? Mathf.Clamp01((targetSpeed - speed) / 5f) : 0f;
				input.brake = speed > targetSpeed + 3f ? Mathf.Clamp01((speed - targetSpeed) / 10f) : 0f;
				input.steering = steerSmoothed;
			}

			CheckRespawn(tr, velocity, dt);
		}

		// Puts the car back on its line at the nearest node, facing along it and at rest.
		public void ResetCar()
		{
			RacingLine line = racingLine;
			if (body == null || line == null || line.Count < 2) return;
			float dist;
			int n = line.NearestNode(body.transform.position, out dist);
			Vector3 ahead = line.NodePosition(n + 1) - line.NodePosition(n);
			ahead.y = 0f;
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
			Teleport(line.NodePosition(n), ahead.sqrMagnitude > 0f ? Quaternion.LookRotation(ahead) : body.transform.rotation);
			TimeStuck = 0f;
			wrongWayTime = 0f;
			steerSmoothed = 0f;
			body.gameObject.SendMessage("OnCarRespawned", SendMessageOptions.DontRequireReceiver);
		}

		public void Teleport(Vector3 position, Quaternion rotation)
		{
			if (body == null) return;
			body.transform.position = position;
			body.transform.rotation = rotation;
			node = -1;
			Locate(position);
		}

		// Editor gizmos: the line's segments and the point the driver aims at.
		public void Draw()
		{
			RacingLine line = racingLine;
			if (line == null || line.Count < 2) return;
			Gizmos.color = Color.yellow;
			for (int i = 0; i < line.Count; i++) Gizmos.DrawLine(line.NodePosition(i), line.NodePosition(i + 1));
			if (body != null)
			{
				Gizmos.color = Color.red;
				Gizmos.DrawLine(body.transform.position, VehicleInfo.destinationPosition);
			}
		}

		public static VehicleInterface GetVehicleInterface(Rigidbody rigidbody)
		{
			return rigidbody != null ? rigidbody.GetComponent<VehicleInterface>() : null;
		}

		public static List<VehicleInterface> FindVehicles()
		{
			List<VehicleInterface> found = new List<VehicleInterface>();
			foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				if (mb is VehicleInterface v) found.Add(v);
			return found;
		}

		// Moves the driver's node along the line to the position and updates the track fraction and the aim point.
		void Locate(Vector3 position)
		{
			RacingLine line = racingLine;
			if (line == null || line.Count < 2) return;
			float dist;
			node = node < 0 ? line.NearestNode(position, out dist) : line.NearestNodeAround(position, node, 3, 20);
			trackPercentage = line.Percentage(position, node, out offLine);
			float along = trackPercentage * line.trackLength;
			float ahead = LookAhead + speed * 0.5f * Mathf.Max(0f, aiParameters.traits.anticipation);
			int seg;
			VehicleInfo.currentNodePosition = line.NodePosition(node);
			VehicleInfo.destinationPosition = line.PointAt(along + ahead, out seg);
		}

		// A sideways shift of the aim point away from the nearest vehicle just ahead.
		Vector3 Avoidance(Transform tr)
		{
			Vector3 best = Vector3.zero;
			float nearest = AvoidRange;
			foreach (VehicleInterface v in FindVehicles())
			{
				GameObject other = v.GetGameObject();
				if (other == null || other == body.gameObject) continue;
				Vector3 local = tr.InverseTransformPoint(other.transform.position);
				if (local.z <= 0f || local.z >= nearest || Mathf.Abs(local.x) > AvoidOffset) continue;
				nearest = local.z;
				best = tr.right * (local.x > 0f ? -AvoidOffset : AvoidOffset);
			}
			return best;
		}

		void CheckRespawn(Transform tr, Vector3 velocity, float dt)
		{
			Respawn r = commonParameters.respawn;
			TimeStuck = speed < StuckSpeed ? TimeStuck + dt : 0f;
			Vector3 lineDir = VehicleInfo.destinationPosition - VehicleInfo.currentNodePosition;
			wrongWayTime = speed > StuckSpeed && Vector3.Dot(velocity, lineDir) < 0f ? wrongWayTime + dt : 0f;
			bool due = (r.respawnOnStuck && TimeStuck > r.timeStuckTillRespawn)
				|| (r.respawnOnWrongWay && wrongWayTime > r.timeStuckTillRespawn)
				|| (r.respawnOutOfLimits && offLine > OutOfLimits);
			// The vehicle decides how it resets (the game's adapter calls ResetCar back).
			if (due) tr.gameObject.SendMessage("ResetCar", SendMessageOptions.DontRequireReceiver);
		}
	}
}
