/*
 * Shows Progress as a percentage by scaling child "foreground" on x: scale.x = original x ×
 * progress × 0.01. For example, an original x of 2 and a Progress of 25 give 0.5.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    private Transform background;
    private Transform foreground;
    private Vector3 orginalForegroundPosition;
    private Vector3 orginalForegroundScale ;
    private Vector3 foregroundDirection ;

    private int progress = 50;

    public int Progress
    {
        set
        {
            progress = value;
            setProgress();
        }
        get { return progress; }
    }

    void setProgress()
    {
        // init
        if (background == null)
        {
            // The children are found and the original scale saved on the first set; the initial
            // value of 50 is not drawn until Progress is assigned.
            background = transform.FindChild("background");
            foreground = transform.FindChild("foreground");
            orginalForegroundScale = foreground.localScale;
            orginalForegroundPosition = foreground.localPosition;
            foregroundDirection = foreground.right;
        }

        var scale = foreground.localScale;
        scale.x = orginalForegroundScale.x * progress * 0.01f;
        foreground.localScale = scale;

    }
}
