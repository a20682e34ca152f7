/*
 * PlayMaker action that shows a question with one button per response and sends the clicked
 * entry's id as an FSM event. OnEnter checks the skin and the responder target, builds the layout
 * once through setupQuestions and plays the audio clip on the owner's AudioSource. OnGUI then
 * draws entry 0 as a label and the others as buttons on every GUI pass. The entries are stacked as
 * half-screen-wide rectangles, centred horizontally, with the bottom of the stack at three
 * quarters of the screen height.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DialogSystem")]
    public class AskQuestion : FsmStateAction
    {   
        public GUISkin skin;


        public FsmOwnerDefault responder;
        GameObject responderGo;

        public FsmGameObject response;
        GameObject responseGo;

        public FsmString questionId;
        public FsmString[] responses;



        public enum QuestionType
        {
            none, radio, checkBox
        }
        /// <summary>
        /// Layout record for one entry: its caption id and its screen rectangle.
        /// </summary>
        public class Response
        {
            public string captionId;
            public Rect rect;
            public bool isChecked;
        }

        public QuestionType type;


        [CheckForComponent(typeof(AudioSource))]
        [RequiredField]
        public AudioClip audioClip;



        /// <summary>
        /// Entry 0 is the question and the later entries are the responses; filled by
        /// setupQuestions and drawn by OnGUI.
        /// </summary>
        Response[] responses_info;

        /// <summary>
        /// OnGUI loops up to this count, so it must match the length of responses_info.
        /// </summary>
        int dialogsCount;

        public override void Reset()
        { 
        }

        bool setupQuestions()
        {
            // With no responses there is nothing to ask, so OnEnter finishes at once.
            if (responses.Length == 0)
                return false;

            if (responses.Length > 0)
            {
                // Example: three responses with type none give 4 entries; with radio or checkBox
                // they give 5, the last one captioned "Enter The Answer".
                dialogsCount = responses.Length + 1;
                if (type != QuestionType.none)
                    dialogsCount += 1;

                float i_width = Screen.width * 0.5f; // width & height of each rect

                responses_info = new Response[dialogsCount];

                float i_posY = 0;

                for (int i = 0; i < dialogsCount; i++)
                {
                    responses_info[i] = new Response();

                    // Response entry i shows responses[i - 1], so entry 1 holds the first
                    // response.
                    if (i == 0)
                        responses_info[i].captionId = questionId.Value;
                    else if (type != QuestionType.none && i == dialogsCount - 1)
                    {
                        responses_info[i].captionId = "Enter The Answer";
                    }
                    else
                    {
                        responses_info[i].captionId = responses[i - 1].Value;
                    }

                    string text = Language.Get(responses_info[i].captionId);

                    // The height is measured with the skin's button style wrapped to the
                    // half-screen width, so a long caption takes more lines.
                    Vector2 responseSize = skin.button.CalcSize(new GUIContent(text));

                    float responseHeight = skin.button.CalcHeight(new GUIContent(text), i_width);

                    responses_info[i].rect = new Rect();

                    responses_info[i].rect.width = i_width;
                    responses_info[i].rect.height = responseHeight;

                    while (responses_info[i].rect.width > i_width)
                    {
                        responses_info[i].rect.width -= i_width;
                        responses_info[i].rect.height += responseSize.y;
                    }

                    if (responses_info[i].rect.width < i_width)
                        responses_info[i].rect.width = i_width;

                    i_posY += responses_info[i].rect.height;

                }

                // Entries stack upward from 75% of the screen height, with the last entry lowest.
                // Example on a 1024 by 768 screen: width 512 and x = 512 - 256 = 256; with
                // 30-pixel entries the last gets y = 576 - 30 = 546 and the one before it 516.
                float crntPosY = Screen.height * 0.75f;

                for (int i = dialogsCount - 1; i >= 0; i--)
                {
                    crntPosY -= responses_info[i].rect.height;

                    // The x position that centres the entry horizontally.
                    float r_x = Screen.width * 0.5f - responses_info[i].rect.width * 0.5f;
                    float r_y = crntPosY;
                    float l_width = responses_info[i].rect.width;
                    float l_height = responses_info[i].rect.height;


                    responses_info[i].rect = new Rect(r_x, r_y, l_width, l_height);
                }
            }


            return true;
        }


        public override void OnEnter()
        {
            if (skin == null)
            {
                // Logs only when a Manager instance exists and its Release flag is false.
                if (Manager.Instance != null && Manager.Instance.Release == false)
                    Debug.Log("AskQuestion : no default skin is seted");
                Finish();
                return;
            }

            responderGo = Fsm.GetOwnerDefaultTarget(responder);
            responseGo = response.Value;


            // Returns without building a layout and without calling Finish.
            if (responderGo == null)
                return;

            if (setupQuestions() == false)
            {
                Finish();
                return;
            }

            // The clip is played through the owner's AudioSource shortcut, and only when both the
            // source and the clip exist.
            if (Owner.audio != null && audioClip != null)
            {
                Owner.audio.clip = audioClip;
                Owner.audio.Play();
            }
        }

        public override void OnUpdate()
        {
        }




        public override void OnGUI()
        {
            for (int i = 0; i < dialogsCount; i++)
            {
                Response r_info = responses_info[i];
                if (i == 0)
                    GUI.Label(r_info.rect, Language.Get(r_info.captionId), skin.label);
                else
                {
                    // A click sends the caption id, not the translated text, as the FSM event
                    // name, so the FSM needs events named after those ids.
                    if (GUI.Button(r_info.rect, Language.Get(r_info.captionId), skin.button))
                        Fsm.Event(r_info.captionId);
                }
            }
        }



        public override void OnExit()
        {
        }

		
    }
 
}
