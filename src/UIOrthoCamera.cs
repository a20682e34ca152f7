/*
 * Keeps an orthographic camera pixel-perfect by setting its orthographic size each frame to half
 * its viewport height in pixels.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to an orthographic camera will automatically make it pixel-perfect.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
public class UIOrthoCamera : MonoBehaviour
{
    private Camera mCam;
    private Transform mTrans;

    private void Start()
    {
        mCam = camera;
        mTrans = transform;
        mCam.orthographic = true;
    }

    private void Update()
    {
        float h = mCam.rect.yMin * Screen.height;
        float f = mCam.rect.yMax * Screen.height;
        // A full-screen rect on a screen 1080 pixels high, with lossy y scale 1, gives a size of
        // 540, so one unit maps to one pixel.
        float orthographicSize = ((f - h) * 0.5f) * mTrans.lossyScale.y;
        if (!Mathf.Approximately(mCam.orthographicSize, orthographicSize))
        {
            mCam.orthographicSize = orthographicSize;
        }
    }
}
