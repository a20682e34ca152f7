/*
 * Dialog display styles, with None as the zero default.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	public enum ShowDialogStyle
	{
		None = 0,
		Cartoon = 1,
		IncreasingSize = 2
	}
}
