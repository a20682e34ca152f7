/*
 * Component holding an inspector-editable array of PlateData entries.
 */
using UnityEngine;

public class PlateList : MonoBehaviour {
	public PlateData[] plates;
}
