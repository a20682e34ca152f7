using UnityEngine;

/// <summary>
/// Relays clicks on this collider to every object in to, passing this object.
/// </summary>
public class ForwardOnMouseDown : MonoBehaviour {

	public GameObject[] to;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnMouseDown() {
		foreach(GameObject g in to) {
			g.SendMessage("OnGameObjectMouseDown", gameObject);
		}
		
	}
}
