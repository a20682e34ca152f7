/*
 * Asset holding every CarData, loaded as carsList by CarInformations. Lookups match on model and
 * return null or an empty name when none matches.
 */
using UnityEngine;

public class CarListData : ScriptableObject {
	public CarData[] cars;
	CarData getCar(string carName)
	{
		for (int i = 0; i < cars.Length; i++)
		{
			if (cars[i].model == carName)
			{
				return cars[i];
			}
		}
		return null;
	}

	public string getCarReadableName(string modelName) {
		foreach (CarData data in cars) {
			if (data.model == modelName) {
				return data.name;
			}
		}
		return string.Empty;
	}
}
