using UnityEngine;

/// <summary>
/// Script that can be used by a UIItemSlot to wear items dragged by the user.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Shows whatever is worn in slot, or null without equipment.
	/// </summary>
	protected override InvGameItem observedItem
	{
		get
		{
			return (equipment != null) ? equipment.GetItem(slot) : null;
		}
	}

	/// <summary>
	/// Without equipment the dragged item is handed back unchanged, so nothing is worn.
	/// </summary>
	protected override InvGameItem Replace (InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
