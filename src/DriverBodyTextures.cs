/*
 * Exposes a public string array; its Start and Update are empty.
 */
using UnityEngine;

public class DriverBodyTextures : MonoBehaviour {
	public string[] textures;

	void Start () {
	}

	void Update () {
	}
}
