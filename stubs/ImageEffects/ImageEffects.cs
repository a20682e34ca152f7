// Stand-in for the camera image effects MotionBlur and Color3Grading: their settings as plain values, nothing is drawn.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount = 0.8f;
}

public class Color3Grading : MonoBehaviour
{
	public Texture2D LutTexture;
	public float BlendAmount = 1f;
}
