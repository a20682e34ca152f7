/*
 * MonoBehaviour whose Awake, Start and Update hooks are all empty.
 */
using UnityEngine;

public class test : MonoBehaviour {
				
	void Awake() {
		
	}
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
