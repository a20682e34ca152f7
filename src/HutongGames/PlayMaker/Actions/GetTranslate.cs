// For localtization
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	
	[ActionCategory("Localization")]
	[Tooltip("")]
	public class GetTranslate : FsmStateAction
    {
		
		public FsmString key;
		
		[UIHint(UIHint.Variable)]
		public FsmString value;
		
		public override void Reset()
        {
		}
		
		/// <summary>
		/// Stores Language.Get's translation of key in the chosen variable and finishes in the same
		/// frame.
		/// </summary>
		public override void OnEnter()
        {
			value.Value = Language.Get(key.Value);
			Finish();
		}
	}
}
