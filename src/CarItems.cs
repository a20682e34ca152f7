/*
 * Loads the current car's item table from a resource named after its model plus _items, and
 * exposes lookups into it.
 */
using UnityEngine;

public class CarItems : MonoBehaviour {
    public Item[] items;

	void Awake() {
		CarInformations ci = GetComponent<CarInformations>();
		CarItemsData ciData = (CarItemsData)Resources.Load( ci.carModel + "_items", typeof(CarItemsData) );
		if (ciData != null)
		{
            items = ciData.items;
		}
    }

	void Start () {

	}
    /// <summary>
    /// Reloads the resource on every call, refreshing items, then returns the id-th item of the
    /// category.
    /// </summary>
    public Item GetItem(string category, int id)
    {
        CarInformations ci = GetComponent<CarInformations>();
        CarItemsData ciData = (CarItemsData)Resources.Load(ci.carModel + "_items", typeof(CarItemsData));
        if (ciData != null)
        {
            items = ciData.items;
        }
        return ciData.GetItem(category, id);
    }
}
