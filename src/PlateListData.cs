/*
 * Asset type of the "platesList" resource that PlateInformations reads plates from.
 */
using UnityEngine;

public class PlateListData : ScriptableObject {
	public PlateData[] plates;
}
