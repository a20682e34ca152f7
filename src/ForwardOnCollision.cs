using UnityEngine;

/// <summary>
/// Relays this object's collisions to every object in to.
/// </summary>
public class ForwardOnCollision : MonoBehaviour {

	public GameObject[] to;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnCollisionEnter(Collision col) {

		// SendMessage without options requires a receiver, so each target must have
		// OnGameObjectCollision.
		foreach(GameObject g in to)
			g.SendMessage("OnGameObjectCollision", gameObject);

		
	}
}
