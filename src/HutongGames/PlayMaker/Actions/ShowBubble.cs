/*
 * Draws a text label in a fixed horizontal band while its state is active. OnEnter resolves the
 * chat node, falling back to the owner, resets the timer and measures the text with the skin's
 * label style both unwrapped and wrapped at half the screen width. OnGUI re-resolves the node and
 * draws the label each pass.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("DialogSystem")]
    [Tooltip("")]
	public class ShowBubble : FsmStateAction
	{
		private GameObject goChatNode = null;
		public FsmOwnerDefault chatNode;
        public GUISkin Skin;


        public FsmString text;
        Vector2 size = new Vector2();
        public FsmFloat maxWidth;
        float height = 0f;

        GameObject go;
        public FsmFloat period;
        float elapsed = 0f;
		
		public override void Reset()
		{
            elapsed = 0f;
		}
		
		public override void  OnEnter()
		{
            goChatNode = chatNode.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : chatNode.GameObject.Value;

            if (goChatNode == null)
            {
                goChatNode = Owner;                
            }

            elapsed = 0f;

            // size is the single-line extent, and only its height feeds the vertical offset;
            // height is the wrapped height and becomes the rect's height.
            size = Skin.label.CalcSize( new GUIContent( text.Value ) );
            height = Skin.label.CalcHeight( new GUIContent( text.Value ), Screen.width * 0.5f );
        }

        public override void OnUpdate()
        {
            elapsed += Time.deltaTime;
        }

        public override void OnGUI()
        {
            goChatNode = chatNode.OwnerOption == OwnerDefaultOption.UseOwner ? Owner : chatNode.GameObject.Value;            
            // The node is resolved again on each pass, so a node that has become null finishes the
            // action.
            if (goChatNode == null)
            {
                Finish(); 
                return;
            }

            Vector3 chatNodePosition = goChatNode.transform.position;            
            Vector3 chatNodeScreenPosition = Camera.main.WorldToScreenPoint(chatNodePosition);
            chatNodeScreenPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.25f);


            float x = chatNodeScreenPosition.x / Screen.width;
            float y = chatNodeScreenPosition.y / Screen.height;

            float OffSetX = 0f;
            float OffSetY = 0f;

            float halfWidth = size.x / (float)2;
            float halfHeight = size.y / (float)2;
            float bouble = size.x*0.2f;

            // GUI y runs down from the top while a screen point's y runs up, hence Screen.height
            // minus it. Example: on an 800×600 screen with size.y 20, the rect sits at x 200, y
            // 440 with width 400.
            Rect messageRect = new Rect(Screen.width * 0.25f, Screen.height - chatNodeScreenPosition.y - halfHeight - OffSetY, Screen.width*0.5f, height);

            GUI.Label(messageRect,text.Value, Skin.label);
		}


	}
}
