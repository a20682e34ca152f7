/*
 * Swaps the target sprite among its normal, hover and pressed names on NGUI hover and press
 * events, then resizes it pixel-perfect; releasing a press always shows the normal sprite.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Image Button")]
[ExecuteInEditMode]
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

    void Start()
    {
        if (target == null)
            target = GetComponentInChildren<UISprite>();
    }
	void OnHover (bool isOver)
	{
		if (enabled && target != null)
		{
			target.spriteName = isOver ? hoverSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}

	public void OnPress(bool pressed)
	{
		if (enabled && target != null)
		{
			target.spriteName = pressed ? pressedSprite : normalSprite;
			target.MakePixelPerfect();
		}
	}
}
