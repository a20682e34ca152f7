// Stand-in for NGUI 2.x's inventory example: InvBaseItem, InvGameItem, InvDatabase, InvEquipment, UIItemSlot.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulder, Bracers, Boots, Trinket }

	public int id16;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

[System.Serializable]
public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;
	public int id;
	public InvBaseItem baseItem;

	public InvGameItem(int id, InvBaseItem baseItem) { this.id = id; this.baseItem = baseItem; }
}

// An item database in the scene; an item's full ID is (databaseID << 16) | id16.
public class InvDatabase : MonoBehaviour
{
	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static InvDatabase[] list
	{
		get
		{
			Object[] found = FindObjectsOfType(typeof(InvDatabase));
			var dbs = new InvDatabase[found.Length];
			for (int i = 0; i < found.Length; ++i) dbs[i] = (InvDatabase)found[i];
			return dbs;
		}
	}

	public static InvBaseItem FindByID(int id32)
	{
		foreach (InvDatabase db in list)
			if (db.databaseID == (id32 >> 16))
				foreach (InvBaseItem item in db.items)
					if (item.id16 == (id32 & 0xFFFF)) return item;
		return null;
	}
}

// What a character wears, one item per slot.
public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	// Wears item in its own slot; returns what was there before.
	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null || item.baseItem == null) return item;
		return Replace(item.baseItem.slot, item);
	}

	// Puts item (null: nothing) in slot and returns the previous item; an item of another slot is handed back.
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (slot == InvBaseItem.Slot.None || (item != null && item.baseItem != null && item.baseItem.slot != slot)) return item;
		InvGameItem prev = GetItem(slot);
		if (item == null) mItems.Remove(slot); else mItems[slot] = item;
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return mItems.TryGetValue(slot, out item) ? item : null;
	}
}

// A slot the user clicks to swap the item in hand (shared by all slots) with the slot's item.
public abstract class UIItemSlot : MonoBehaviour
{
	static InvGameItem mDraggedItem;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	void OnClick()
	{
		if (mDraggedItem != null) mDraggedItem = Replace(mDraggedItem);
		else if (observedItem != null) mDraggedItem = Replace(null);
	}
}
