/*
 * Parts of a message dialog. The Text setter pushes its string into a child UILabelDynamic, and
 * pressing a button or input element sends the command name as a message to the sender object.
 */
using UnityEngine;

public class message_button_element : MonoBehaviour
{
    public enum ElementType { Message, Button1, Button2, Extra, Icon ,InputField};

    [HideInInspector]
    public string Text
    {
        set
        {
            text = value;
            UILabelDynamic l = gameObject.GetComponentInChildren<UILabelDynamic>();
            if (l != null)
                l.TextKey = text;
        }
        get { return text; }
    }

    private string text;
    public ElementType type;
    [HideInInspector]
    public GameObject sender;
    public string command = string.Empty;

    private void OnPress(bool isPressed)
    {
        if (isPressed)
        {
            // Button1 and Button2 send the command with no argument, and InputField sends it with
            // the stored text. Other types, an empty command or a null sender send nothing.
            if (command != string.Empty)
            {
                if (type == ElementType.Button1 || type == ElementType.Button2)
                {
                    if (sender != null)
                    {
                        sender.SendMessage(command);
                        return;
                    }
                }
            }
            if (command != string.Empty && type == ElementType.InputField)
            {
                if (sender != null)
                {
                    sender.SendMessage(command, text);

                }
            }
        } 
    }
}
