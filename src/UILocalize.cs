using UnityEngine;

/// <summary>
/// Simple script that searches localization data for a specific key and applies the localized result
/// to the attached label's text or sprite's name.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/Localize")]
public class UILocalize : MonoBehaviour
{
	public string key;

	string mLanguage;
	bool mStarted = false;
	
	void OnLocalize (Localization loc)
	{
		// If this object's localization key should change, then we need to update it
		if (mLanguage != loc.currentLanguage)
		{
			UIWidget w = GetComponent<UIWidget>();
			UILabel lbl = w as UILabel;
			UISprite sp = w as UISprite;

			// Only on the first pass, an empty key takes the label's current text, so the text
			// entered on the label becomes the key.
			if (string.IsNullOrEmpty(mLanguage) && string.IsNullOrEmpty(key) && lbl != null)
			{
				key = lbl.text;
			}
			// With no key, the widget's object name is the lookup key.
			string value = string.IsNullOrEmpty(key) ? loc.Get(w.name) : loc.Get(key);
			if (lbl != null)
			{
				lbl.text = value;
			}
			else if (sp != null)
			{
				sp.spriteName = value;
				sp.MakePixelPerfect();
			}
			
			mLanguage = loc.currentLanguage;
		}
	}

	void OnEnable ()
	{
		// Skipped before Start, which does the first pass itself.
		if (mStarted && Localization.instance != null)
			OnLocalize(Localization.instance);
	}

	void Start ()
	{
		mStarted = true;
		if (Localization.instance != null) OnLocalize(Localization.instance);
	}
}
