using UnityEngine;

/// <summary>
/// The checkbox counterpart of UILabelDynamic: an NGUI checkbox that a saved setting can update.
/// </summary>
public class UICheckboxDynamic : UICheckbox
{
	public void updateCheckbox(bool state)
	{
		isChecked = state;
	}
}
