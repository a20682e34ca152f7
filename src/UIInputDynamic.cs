using UnityEngine;

/// <summary>
/// The input counterpart of UILabelDynamic: an NGUI input whose text the game reads and sets.
/// </summary>
public class UIInputDynamic : UIInput
{
	// Typing changes only the UILabel's text; the forms read it as the TextKey of the label's
	// UILabelDynamic.
	void OnInputChanged(char c)
	{
		UILabelDynamic dynamic = GetComponentInChildren<UILabelDynamic>();
		if (dynamic != null)
			dynamic.TextKey = text;
	}
}
