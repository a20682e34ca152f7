/*
 * A dialog element that, when an OK or Cancel button is pressed, sends the message named in txt to
 * the sender object; an empty txt or a null sender sends nothing.
 */
using UnityEngine;

public class ok_cancel_message_element : MonoBehaviour {

    public enum ElementType { Message, OkButton, CancelButton };
    public ElementType type;

    [HideInInspector]
    public GameObject sender;
    [HideInInspector]
    public string txt = string.Empty;

    private void OnPress(bool isPressed)
    {
        if (isPressed && txt!= string.Empty)
        {
            if (type == ElementType.OkButton || type == ElementType.CancelButton)
            {
                if (sender != null)
                {
                    sender.SendMessage(txt);
                }
            }
        }
    }
}
