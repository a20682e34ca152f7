/*
 * Shows this level's message through messageShowSystem with the requested type, using id 1 when
 * the stored id is 0.
 */
using UnityEngine;

public class levelDA : MonoBehaviour
{
    public FinesMessagesDataBase.MessageIndecator messageID;

    void Start()
    {

    }

    void Update()
    {

    }

    void ToDestroy()
    {
    }

    public void showLevelMessage(FinesMessagesDataBase.eMessageType mt)
    {
        if(messageID.Id==0)
        {
            messageID.Id = 1;
        }
        messageID.type = mt;
        messageShowSystem.ShowMessage(1, 1, null, null, messageID);
    }
}
