/*
 * A toggle that flips checkedValue on each press, shows the on or off sprite, and sends the new
 * bool via SendMessage to a receiver, or to every transform under it.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Image Check Box")]
public class UIImageCheckBox : MonoBehaviour
{
	public UISprite target;
	public string onSprite;
	public string offSprite;
	public GameObject reciever;
	public string functionName;
	public bool includeChildren;
	bool mCheckedValue = false;
	

    void Start()
    {
        if (target == null)
            target = GetComponentInChildren<UISprite>();
    }

    void OnHover(bool isOver)
    {
        if (enabled && target != null)
        {
        }
    }

    void OnPress(bool pressed)
    {
        // Only the press-down edge toggles, so a release changes nothing.
        if (enabled && target != null && pressed)
        {
            checkedValue = !checkedValue;
        }
    }   
	
	void Send ()
	{
		// Messages go out only in play mode, while enabled and active, with a function name and a
		// receiver set.
		if (!enabled || !gameObject.active || string.IsNullOrEmpty(functionName))
			return;
		
		if (reciever == null || !Application.isPlaying)
			return;

		if (includeChildren)
		{
			// This lookup includes the receiver's own transform, so the receiver itself is also
			// notified.
			Transform[] transforms = reciever.GetComponentsInChildren<Transform>();	
			foreach (Transform t in transforms)
				t.gameObject.SendMessage(functionName, mCheckedValue, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			reciever.SendMessage(functionName, mCheckedValue, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public bool checkedValue
	{
		get
		{
			return mCheckedValue;
		}
		set
		{
			// The message fires only on an actual change, but the sprite is refreshed on every
			// set, which keeps it in sync with the value.
			if (mCheckedValue != value)
			{
				mCheckedValue = value;
				Send();
			}
			string sprite = checkedValue ? onSprite: offSprite;
            if (target.spriteName != sprite)
            {
                target.spriteName = sprite;
                target.MakePixelPerfect();
            }
		}
	}
}
