/*
 * Keeps a list of recorded fine speeds, emptied at Start, and the time of the last fine.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSpeedFines : MonoBehaviour {
	[HideInInspector]
	public float lastFineTime = 0;
	
	public List<SpeedFine> fines;
	
	void Start() {
		fines = new List<SpeedFine>();
	}
	
	
	public struct SpeedFine {
		public float speed;
	}
}
