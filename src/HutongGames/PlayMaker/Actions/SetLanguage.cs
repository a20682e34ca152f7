/*
 * PlayMaker action that switches the game to the chosen language when its state is entered, then
 * finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Localization")]
	[Tooltip("")]
	public class SetLanguage : FsmStateAction
	{
		public LanguageCode language;
		
		
		public override void Reset()
		{
		}
		
		public override void OnEnter()
		{
			Language.SwitchLanguage(this.language);
			
			Finish();
		}
		
	}
}
