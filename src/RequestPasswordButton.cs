/*
 * On click, shows a "Request New Password" loading key and runs SDNet.RecoverPW with the email
 * label text. OnRecoverPW hides that key and shows the outcome. On success it pops the last
 * command; on failure it shows the server result and sends DeActivate to this object.
 */
using UnityEngine;

public class RequestPasswordButton : MonoBehaviour
{
    public UILabelDynamic email;

    // Use this for initialization

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnClick()
    {
        var m = FindObjectOfType(typeof (Manager)) as Manager;
        if (m)
        {
            m.ShowLoading("Request New Password", true,false,false);
        }
        // The coroutine starts even when no Manager was found; only the loading display is
        // skipped.
        StartCoroutine(SDNet.Instance.RecoverPW(OnRecoverPW, email.TextKey));
    }

    private void OnRecoverPW(SDNet.ReturnCode code, string result, byte[] bytes)
    {
        var m = FindObjectOfType(typeof (Manager)) as Manager;
        if (m)
        {
            m.HideLoading("Request New Password");
        }

        if (code == SDNet.ReturnCode.OK)
        {
           GuiManager._ShowMessage("request password succeed",5,Color.green);
            if (m)
            {
                m.DoPopLastCommand();
            }
        }
        else
        {

            GuiManager._ShowMessage("request password failed \n " + result,7,Color.red);
            gameObject.SendMessage("DeActivate");
        }
    }
}
