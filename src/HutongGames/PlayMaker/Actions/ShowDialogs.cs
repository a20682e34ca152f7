/*
 * Draws one GUI button per visible dialog of a DialogSystemComponent and reports the clicked one
 * to FSMs. OnEnter resolves the target, takes its component at position dialogSystemId and calls
 * CalculateSize, which stacks half-screen-wide rects upward from the bottom edge. OnGUI draws the
 * localized captions in those rects and rebuilds them when the visible count changes. A click runs
 * fireDialogStarted, which writes the dialog's texts, current-language audio, animations and
 * durations into the output variables and sends start events to every PlayMakerFSM on the
 * responder.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DialogSystem")]
	[Tooltip("")]
	public class ShowDialogs : FsmStateAction
	{

        [HideInInspector]
		public GUISkin Skin = null;
		GameObject go;
		[RequiredField]
		[CheckForComponent(typeof(DialogSystemComponent))]
		public FsmOwnerDefault gameObject;

		GameObject goResponder;
		public FsmOwnerDefault responder;


		public ShowDialogStyle ShowStyle;
		public FsmFloat TimeToShow;
		public FsmFloat maxWidth;
        public FsmInt dialogSystemId; 
		
		DialogSystemComponent dialogSystemComponent = null;
		
		float elapsed = 0f;
        Rect[] dialogsRects;

        public FsmBool KeepVisibleAtDialog;
        public FsmBool AddClose;
		
		/// <summary>
		/// Output variables written by fireDialogStarted when a dialog button is clicked.
		/// </summary>
		[UIHint(UIHint.Variable)]
		public FsmString chosedCaption;
		
		[UIHint(UIHint.Variable)]
		public FsmString chosedResponse;
		
		[ObjectType(typeof(AudioClip))]
		[UIHint(UIHint.Variable)]
		public FsmObject chosedCaptionAudio;
		
		[ObjectType(typeof(AudioClip))]
		[UIHint(UIHint.Variable)]
		public FsmObject chosedResponseAudio;
		
		
		[UIHint(UIHint.Variable)]
		public FsmString chosedCaptionAnimation;
		
		[UIHint(UIHint.Variable)]
		public FsmString chosedResponseAnimation;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat chosedCaptionPeriod;
		
		[UIHint(UIHint.Variable)]
		public FsmFloat chosedResponsePeriod;

        [UIHint(UIHint.Variable)]
        public FsmString chosedDialog;
		
		public override void Reset()
		{
			gameObject = null;
			ShowStyle = ShowDialogStyle.None;
			elapsed = 0f;
            dialogsRects = null;
			chosedCaption = null;
		}
		
		private void CalculateSize()
		{
            // The first pass counts visible dialogs so the rect array gets exactly one slot each;
            // with none visible, dialogsRects keeps its previous value.
            int numb = 0;
            for (int i = 0; i < dialogSystemComponent.Dialogs.Length; i++)
            {
                if (dialogSystemComponent.Dialogs[i].isVisible == true)
                {
                    numb++;
                }
            }

            if (numb > 0)
            {
                float width = Screen.width * 0.5f;


                dialogsRects = new Rect[numb];
                float resultHeight = 0;
                int real = -1;
                for (int i = 0; i < dialogSystemComponent.Dialogs.Length; i++)
                {
                    if (dialogSystemComponent.Dialogs[i].isVisible == false)
                    {
                        continue;
                    }
                    real++;

                    DialogSystem.Dialog d = dialogSystemComponent.Dialogs[i];

                   

                    string str = Language.Get(d.caption);
                    Vector2 originalSize = Skin.button.CalcSize(new GUIContent(str));


                    // The height is the caption's wrapped height in the button style at half the
                    // screen width.
                    float height = Skin.button.CalcHeight(new GUIContent(str), width);

                    if (Manager.Instance != null && !Manager.Instance.Release)
                    {
                        Debug.Log("orginalSize is " + originalSize.ToString());
                    }

                    dialogsRects[real] = new Rect();
                    dialogsRects[real].width = width;
                    dialogsRects[real].height = height;

                    while (dialogsRects[real].width > width)
                    {
                        dialogsRects[real].width -= width;
                        dialogsRects[real].height += originalSize.y;
                    }

                    if (dialogsRects[real].width < width)
                    {
                        dialogsRects[real].width = width;
                    }
                    resultHeight += dialogsRects[real].height;

                }

                float startAt = Screen.height;

                // Walks backwards from the bottom edge so the last visible dialog sits lowest.
                // Example: on an 800×600 screen with heights 40 and 60, rect 1 lands at y 540 and
                // rect 0 at y 500, both at x 200 with width 400.
                for (int i = numb - 1; i >= 0; i--)
                {
                    startAt -= dialogsRects[i].height;
                    dialogsRects[i] = new Rect(Screen.width * 0.5f - dialogsRects[i].width * 0.5f, startAt, dialogsRects[i].width, dialogsRects[i].height);
                }
            }
		}

		public override void OnEnter()
		{
			go = gameObject.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : gameObject.GameObject.Value;
			// Without a target object, the action returns without finishing and without choosing a
			// component.
			if (go == null)
			{
				return;
			}
			goResponder = responder.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : responder.GameObject.Value;


			DialogSystemComponent[] dialogSystems = go.GetComponents<DialogSystemComponent>(); 
			// dialogSystemId indexes the object's DialogSystemComponents in GetComponents order;
			// an index outside that range finishes the action at once.
			if (dialogSystemId.Value < 0 || dialogSystemId.Value >= dialogSystems.Length)
			{
				Finish();
				return;
			}
			
			dialogSystemComponent = dialogSystems[dialogSystemId.Value];
			
			elapsed = 0f;

            CalculateSize();
		}

		
		public override void OnUpdate()
		{
			elapsed += Time.deltaTime;
		}
		/// <summary>
		/// index is the dialog's position in the full Dialogs array, not among the visible ones,
		/// and it also numbers the event name.
		/// </summary>
		private void fireDialogStarted(int index)
		{
			DialogSystem.Dialog d = dialogSystemComponent.Dialogs[index];
			
			// The language enum's integer value indexes the per-language info arrays, so each
			// dialog needs an entry for every language that can be current.
			int currentLangIndex = (int)Language.CurrentLanguage();
			
			chosedCaption.Value = Language.Get(d.caption);
			chosedResponse.Value = Language.Get(d.responseText);
			
			AudioClip chosedCaptionAudio1 = d.LanguagedCaptionInfo[currentLangIndex].audio;
			chosedCaptionAudio.Value = chosedCaptionAudio1;
			
			AudioClip chosedResponseAudio1 = d.LanguagedResponseInfo[currentLangIndex].audio;
			chosedResponseAudio.Value = chosedResponseAudio1;
			
			chosedCaptionAnimation.Value = d.LanguagedCaptionInfo[currentLangIndex].animation;
			chosedResponseAnimation.Value = d.LanguagedResponseInfo[currentLangIndex].animation;
			
			// The duration is the clip's length when a clip exists and defaultPeriod otherwise;
			// for example, a 3.2 s clip gives 3.2.
			chosedCaptionPeriod.Value = chosedCaptionAudio1 != null ? chosedCaptionAudio1.length : d.defaultPeriod;
			chosedResponsePeriod.Value = chosedResponseAudio1 != null ? chosedResponseAudio1.length : d.defaultPeriod;

            chosedDialog.Value = d.Name; 
			
			PlayMakerFSM[] fsms = goResponder.GetComponents<PlayMakerFSM>();
			for (int i = 0; i < fsms.Length; i++)
			{
				// Each FSM receives the generic event before the numbered one, for example Start
				// Dialog and then Start Dialog 2 for index 2.
				fsms[i].Fsm.Event("Start Dialog");
				fsms[i].Fsm.Event("Start Dialog " + index.ToString());
			}
		}
		
		private void fireDialogFinished()
		{

		}

		public override void OnGUI()
		{


            // The component stays null when OnEnter returned for a missing target before any
            // component was chosen, and the error then repeats on every GUI pass.
            if (dialogSystemComponent == null)
            {
                Debug.LogError("Please specify dialog system name in show dialog action");
                return;
            }
            int numb = 0;
            for (int i = 0; i < dialogSystemComponent.Dialogs.Length; i++)
            {
                if (dialogSystemComponent.Dialogs[i].isVisible == true)
                {
                    numb++;
                }
            }

            // Visibility is counted again each pass; the rects are rebuilt when the count no
            // longer matches the array.
            if (numb == 0)
            {
                return;
            }
            if (dialogsRects == null || dialogsRects.Length != numb)
            {
                CalculateSize();
            }
            int real = -1;
			// real counts only visible dialogs, so each one maps to the rect that CalculateSize
			// built in the same order.
			for (int i=0; i<dialogSystemComponent.Dialogs.Length; i++)
			{
				if (dialogSystemComponent.Dialogs[i].isVisible == false)
				{
					continue;
				}
                real++;
                DialogSystem.Dialog d = dialogSystemComponent.Dialogs[i];


                bool Disabled = (KeepVisibleAtDialog.Value ? false : true);

                // GUI.Button returns true only on the pass that handles the click, so
                // fireDialogStarted runs once per click with the array index i.
                if (GUI.Button(dialogsRects[real], Language.Get(d.caption), Skin.button))
                {
                    string str = Language.Get(d.responseText);
                    fireDialogStarted(i);
                }

			}
		}
	}
}
