using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// Each time its state is entered, disables the current camera, enables the next one, wrapping to
/// index 0 after the last, and finishes at once. The index starts at 0, so the first entry goes
/// from camera 0 to 1.
/// </summary>
[ActionCategory("SwitchCamera")]
[Tooltip("Cycles between cameras.")]
public class SwitchCamera : FsmStateAction
{
    public Camera[] camera;

    private int currentCamera;
    private int oldCamera;

    public override void OnEnter()
    {
        oldCamera = currentCamera;

        if (currentCamera < camera.Length - 1)
        {
            currentCamera += 1;
        }
        else
        {
            currentCamera = 0;
        }

        camera[oldCamera].enabled = false;
        camera[currentCamera].enabled = true;

        Finish();
    }


}
