using UnityEngine;

/// <summary>
/// Has no behaviour.
/// </summary>
public class LanguageSetter : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
}
