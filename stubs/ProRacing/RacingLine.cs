// Stand-in for ProRacing's racing lines (Net.Lasik.ProRacing): a closed loop of world-space nodes with its length and nearest-point queries.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Net.Lasik.ProRacing
{
	[Serializable]
	public class RacingLineNode
	{
		public Vector3 position;
	}

	public class BaseRacingLine : MonoBehaviour
	{
		public List<RacingLineNode> nodes = new List<RacingLineNode>();

		// Length of the closed loop, last node back to the first included.
		public float trackLength
		{
			get
			{
				float len = 0f;
				for (int i = 0; i < nodes.Count; i++) len += SegmentLength(i);
				return len;
			}
		}

		internal int Count { get { return nodes.Count; } }
		internal int Wrap(int i) { int n = nodes.Count; return ((i % n) + n) % n; }
		internal Vector3 NodePosition(int i) { return nodes[Wrap(i)].position; }
		internal float SegmentLength(int i) { return Vector3.Distance(NodePosition(i), NodePosition(i + 1)); }

		internal int NearestNode(Vector3 p, out float distance)
		{
			int best = -1;
			distance = float.PositiveInfinity;
			for (int i = 0; i < nodes.Count; i++)
			{
				float d = Vector3.Distance(nodes[i].position, p);
				if (d < distance) { distance = d; best = i; }
			}
			return best;
		}

		// Nearest node among a window of nodes around 'from' (back and ahead), so a car follows its own part of the loop.
		internal int NearestNodeAround(Vector3 p, int from, int back, int ahead)
		{
			int best = Wrap(from);
			float bestD = float.PositiveInfinity;
			for (int k = -back; k <= ahead; k++)
			{
				int i = Wrap(from + k);
				float d = (nodes[i].position - p).sqrMagnitude;
				if (d < bestD) { bestD = d; best = i; }
			}
			return best;
		}

		// Distance along the loop from node 0 to the point's projection on the segments beside node i.
		internal float DistanceAlong(Vector3 p, int i, out float offLine)
		{
			float start = 0f;
			for (int k = 0; k < Wrap(i); k++) start += SegmentLength(k);
			float tAfter, tBefore;
			float dAfter = Project(p, i, out tAfter);
			float dBefore = Project(p, i - 1, out tBefore);
			float total = trackLength;
			if (dAfter <= dBefore)
			{
				offLine = dAfter;
				return start + tAfter * SegmentLength(i);
			}
			offLine = dBefore;
			float along = start - SegmentLength(i - 1) * (1f - tBefore);
			return along < 0f ? along + total : along;
		}

		internal float Percentage(Vector3 p, int i, out float offLine)
		{
			float total = trackLength;
			float along = DistanceAlong(p, i, out offLine);
			return total > 0f ? Mathf.Repeat(along, total) / total : 0f;
		}

		// The point 'along' metres from node 0, wrapping round the loop.
		internal Vector3 PointAt(float along, out int segment)
		{
			float total = trackLength;
			along = total > 0f ? Mathf.Repeat(along, total) : 0f;
			for (int i = 0; i < nodes.Count; i++)
			{
				float len = SegmentLength(i);
				if (along <= len || i == nodes.Count - 1)
				{
					segment = i;
					return len > 0f ? Vector3.Lerp(NodePosition(i), NodePosition(i + 1), Mathf.Clamp01(along / len)) : NodePosition(i);
				}
				along -= len;
			}
			segment = 0;
			return NodePosition(0);
		}

		// Distance from p to segment i (node i to i+1), with t the projection's fraction along it.
		float Project(Vector3 p, int i, out float t)
		{
			Vector3 a = NodePosition(i), b = NodePosition(i + 1), ab = b - a;
			float len2 = ab.sqrMagnitude;
			t = len2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2) : 0f;
			return Vector3.Distance(p, a + ab * t);
		}
	}

	public class RacingLine : BaseRacingLine { }

	// A line as a driver uses it: the line, a speed factor on it, and a lookup of its nodes.
	public class RacingLineInformation
	{
		internal readonly RacingLine racingLine;
		internal readonly float speedFactor;
		public readonly RacingLineNodeTree nodeTree;

		public RacingLineInformation(RacingLine line, float speedFactor)
		{
			racingLine = line;
			this.speedFactor = speedFactor;
			nodeTree = new RacingLineNodeTree(line);
		}
	}

	// Nearest-node lookup over the node positions taken when it was made.
	public class RacingLineNodeTree
	{
		readonly Vector3[] points;

		public RacingLineNodeTree(BaseRacingLine line)
		{
			points = new Vector3[line != null ? line.nodes.Count : 0];
			for (int i = 0; i < points.Length; i++) points[i] = line.nodes[i].position;
		}

		// Index of the nearest node (-1 for an empty line) and its distance (infinite then).
		public int FindNearest(Vector3 p, out float distance)
		{
			int best = -1;
			distance = float.PositiveInfinity;
			for (int i = 0; i < points.Length; i++)
			{
				float d = Vector3.Distance(points[i], p);
				if (d < distance) { distance = d; best = i; }
			}
			return best;
		}
	}
}
