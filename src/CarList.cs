/*
 * Holds an editable array of CarData entries on a scene object.
 */
using UnityEngine;

public class CarList : MonoBehaviour {
	public CarData[] cars;
}
