using UnityEngine;

/// <summary>
/// Only exposes a racer prefab field; its Start method is empty.
/// </summary>
public class AttachRacer : MonoBehaviour {

    public GameObject racerPrefab;

	void Start () {
	
	}
}
