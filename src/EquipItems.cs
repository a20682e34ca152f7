using UnityEngine;

/// <summary>
/// Sample script showing how easy it is to link items to game objects -- just call Equip().
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	/// <summary>
	/// Equips the listed items once, adding InvEquipment if absent. Unknown IDs are warned about
	/// and skipped.
	/// </summary>
	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equipment = GetComponent<InvEquipment>();
			if (equipment == null) equipment = gameObject.AddComponent<InvEquipment>();
			int qualityLevels = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];
				InvBaseItem baseItem = InvDatabase.FindByID(itemID);

				if (baseItem != null)
				{
					InvGameItem item = new InvGameItem(itemID, baseItem);
					// The integer Random.Range excludes its maximum, so quality is 0 to 11.
					item.quality = (InvGameItem.Quality) Random.Range(0, qualityLevels);
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);
					equipment.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}

		// No more scripting required
		Destroy(this);
	}
}
