/*
 * Exposes a public string array; its Start and Update are empty.
 */
using UnityEngine;

public class CarBodyModels : MonoBehaviour {
	public string[] cars;

	void Start () {
	}

	void Update () {
	}
}
