/*
 * Empty component whose Start and Update do nothing.
 */
using UnityEngine;

public class RacingSetup : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
		
	}
}
