using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Simple example script that equips a random item from the first item database when clicked.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	/// <summary>
	/// Picks from the first database only. Does nothing without equipment or items.
	/// </summary>
	void OnClick ()
	{
		if (equipment == null) return;

		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int qualityLevels = 12;

		int itemIndex = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[itemIndex];
		InvGameItem item = new InvGameItem(itemIndex, baseItem);
		// Quality is 0 to 11, since the integer Random.Range excludes 12.
		item.quality = (InvGameItem.Quality) Random.Range(0, qualityLevels);
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

		equipment.Equip(item);
	}
}
