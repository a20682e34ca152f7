/*
 * Localizes the attached widget by looking up a key with Language.Get and writing the result to a
 * label's text or a sprite's name. For labels, it also swaps the font and scales the transform to
 * match a per-language entry in fonts. It stores the label's first font and scale so it can
 * restore them when no entry matches. mLanguage records the language last applied, so repeated
 * calls from Awake, OnEnable and Start do nothing until the language changes or a forced refresh
 * resets it.
 */
using System;
using UnityEngine;

/// <summary>
/// Script that handles localization.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/UI/Localize2")]
public class UILocalize2 : MonoBehaviour
{
    [Serializable]
    public class FontsAtlas
    {
        public LanguageCode language;
        public UIFont font;
        public Vector3 scale;
    }

    private Vector3 temp;
    public string key;
    public LanguageCode mLanguage;
    private UILocalize2.FontsAtlas orginalFont;
    public FontsAtlas[] fonts;

    private void Awake()
    {
        // Resetting to LanguageCode.N makes the first OnLocalize run the full update, unless the
        // current language is N too.
        mLanguage = LanguageCode.N;
        if (orginalFont == null)
        {
            orginalFont = new FontsAtlas();
        }
        OnLocalize();
    }

    public void OnLocalize()
    {
        if (mLanguage != Language.CurrentLanguage())
        {
            UIWidget component = GetComponent<UIWidget>();
            UILabel label = component as UILabel;
            UISprite sprite = component as UISprite;
            if (label != null)
            {
                label.mFixArabic = false;
                if (orginalFont == null)
                {
                    orginalFont = new FontsAtlas();
                }
                // The original font and scale are captured only once, before any per-language
                // swap, so a restore later goes back to the authored values.
                if ((orginalFont.font == null) && (label.font != null))
                {
                    orginalFont.font = label.font;
                    orginalFont.scale = base.transform.localScale;
                }
            }
            // Only before the first localization does an empty key take the label's authored text;
            // later, the label holds an already translated string.
            if (((mLanguage == LanguageCode.N) && string.IsNullOrEmpty(key)) && (label != null))
            {
                key = label.text;
            }
            // With no key, the GameObject's name serves as the lookup key.
            string str = !string.IsNullOrEmpty(key) ? Language.Get(key) : Language.Get(component.name);
            if (label != null)
            {
                label.text = str;
            }
            else if (sprite != null)
            {
                sprite.spriteName = str;
            }
            mLanguage = Language.CurrentLanguage();
            if (label && (fonts.Length > 0))
            {
                bool found = false;
                FontsAtlas[] fonts = this.fonts;
                int index = 0;
                while (index < fonts.Length)
                {
                    FontsAtlas atlas = fonts[index];
                    if (atlas.language == mLanguage)
                    {
                        label.font = atlas.font;
                        found = true;
                        // The scale multiplies the original, not the current, scale, so switching
                        // languages repeatedly never compounds: original (2,2,1) times entry
                        // (0.5,1,1) gives (1,2,1).
                        temp.x = orginalFont.scale.x * atlas.scale.x;
                        temp.y = orginalFont.scale.y * atlas.scale.y;
                        temp.z = orginalFont.scale.z * atlas.scale.z;
                        base.transform.localScale = temp;
                        break;
                    }
                    index++;
                }
                // When no entry matches the language, the stored font and scale are put back.
                if (!found && (orginalFont.font != null))
                {
                    label.font = orginalFont.font;
                    base.transform.localScale = orginalFont.scale;
                }
            }
        }
    }

    /// <summary>
    /// Passing true clears mLanguage, so the update runs even when the language has not changed.
    /// </summary>
    public void OnLocalize(bool forceChange)
    {
        if (forceChange)
        {
            mLanguage = LanguageCode.N;
        }
        this.OnLocalize();
    }

    private void OnEnable()
    {
        this.OnLocalize();
        UILabel component = base.gameObject.GetComponent<UILabel>();
        if (component != null)
        {
            component.mFixArabic = false;
            // This capture is reached only if OnLocalize skipped it, for example when the language
            // was unchanged or the label had no font then.
            if ((this.orginalFont.font == null) && (component.font != null))
            {
                this.orginalFont.font = component.font;
                this.orginalFont.scale = base.transform.localScale;
            }
        }
    }

    private void Start()
    {
        this.OnLocalize();
        UILabel component = base.gameObject.GetComponent<UILabel>();
        if (component != null)
        {
            component.mFixArabic = false;
            if ((this.orginalFont.font == null) && (component.font != null))
            {
                this.orginalFont.font = component.font;
                this.orginalFont.scale = base.transform.localScale;
            }
        }
    }
}
