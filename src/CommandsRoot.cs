/*
 * Keeps its object, the parent of cloned commands, alive across scene loads.
 */
using UnityEngine;

public class CommandsRoot : MonoBehaviour {
	void Start () {
		DontDestroyOnLoad(this);
	}
}
