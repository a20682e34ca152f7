using UnityEngine;

/// <summary>
/// Start and Update are empty; this component does nothing.
/// </summary>
public class daLevelsMenu : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
