/*
 * Relays each command string it receives to target by calling SendMessage with it.
 */
using UnityEngine;

public class AminationEventHelper : MonoBehaviour {
    public GameObject target;

    void Start () {
	
	}
	
	void Update () {
	
	}

    void Message(string command) {
        target.SendMessage(command);
    }
}
