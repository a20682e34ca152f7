/*
 * Shows and hides the scene object named "TellAFriend" on each click, swapping to the icon_d
 * texture while it is visible.
 */
using UnityEngine;

public class ShareButtonToggle : MonoBehaviour
{
    public GameObject toggleTarget;
    private UITextureDynamic icon, icon_d;

    void Start()
    {
        // This scene lookup replaces any inspector value. The target then starts hidden.
        toggleTarget = GameObject.Find("TellAFriend");
        if (toggleTarget != null)
        {
            toggleTarget.SetActiveRecursively(false);
        }
        icon = transform.FindChild("icon").gameObject.GetComponent<UITextureDynamic>();
        icon_d = transform.FindChild("icon_d").gameObject.GetComponent<UITextureDynamic>();
    }

    void OnClick()
    {
        // If no target was found, clicks do nothing.
        if (toggleTarget == null) return;
        if (!toggleTarget.active)
        {
            icon.enabled = false;
            icon_d.enabled = true;
            toggleTarget.SetActiveRecursively(true);
        }
        else
        {
            icon.enabled = true;
            icon_d.enabled = false;
            toggleTarget.SetActiveRecursively(false);
        }
    }
}
