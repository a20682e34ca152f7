using UnityEngine;

/// <summary>
/// The input counterpart of UILabelDynamic: an NGUI input whose text the game reads and sets.
/// </summary>
public class UIInputDynamic : UIInput
{
}
