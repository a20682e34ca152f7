/*
 * Drives an NGUI UILabel on the same GameObject, choosing its font per language and filling its
 * text from a localization key, a player preference or the raw key. Set does all the work: it
 * keeps Language in step with the stored CurrentLanguage preference, picks a font name, and loads
 * that font from Resources under the theme and resolution preferences. It can rescale the object
 * to fit lineWidth, then writes text and style to the label. Property setters, enabling,
 * OnLocalize and the static Refresh all call Set, and it runs in edit mode too.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UILabelDynamic : MonoBehaviour{
	
	public enum Type{
			None,
			Localization,
			PlayerPrefInt,
			PlayerPrefString,
			GameSettings,
		}
	/// <summary>
	/// With autoResizing, originalScale is the unshrunk scale: it is captured in OnEnable, restored
	/// in Awake and OnDisable, and used by DoAutoResize as its base.
	/// </summary>
	public bool autoResizing=false;	
	public Vector3 originalScale=Vector3.zero;
	
	public Type type;
	
		
	[System.Serializable]
	public class FontsAtlas
	{
		public LanguageCode language;
		public string font;
	}
	public FontsAtlas[] fonts;
	FontsAtlas[] oldFonts;
		
	public string defaultValue=string.Empty;
	
	[SerializeField]
	string textKey=string.Empty;
		
	/// <summary>
	/// Setting a different key re-applies the label at once; assigning the same key does nothing.
	/// </summary>
	public string TextKey{
		set{
				if(textKey!=value)
				{
					textKey=value;
					Set();
				}
			}
		get{
				return textKey;
			}
	}
	
	public string loadFromPref=string.Empty;
	public string saveToPref=string.Empty;
	
	
	UILabel label;
	[SerializeField]
	LanguageCode _language;
	/// <summary>
	/// Auto follows the current language; any other value pins the font choice. Setting this does
	/// not call Set.
	/// </summary>
	public LanguageCode language{
		
		set{
				_language=value;							
			}
		get{
				return _language;
			}
	}
		
	public enum Effect{
		None,
		Shadow,
		Outline,
	}
	[SerializeField]		
	Effect _effect;
	public Effect effect{
		set{
				if(_effect!=value)
				{
					_effect=value;
					Set();
				}
			}
		get{
				return _effect;
			}
	}
	
	[SerializeField]
	Color _effectColor=Color.black;
	/// <summary>
	/// Unlike the other style setters, this one calls Set on every assignment, even when the value
	/// is unchanged.
	/// </summary>
	public Color effectColor{
		set{
			
			_effectColor=value;
				Set();
			}
		get{
				return _effectColor;
			}
	}
	
	[SerializeField]
	Color _color=Color.white;	
	public Color color{
		set{
				if(_color!=value)
				{
					_color=value;
					Set();
				}
			}
		get{
				return _color;
			}
	}
	
	public bool password=false;
	public int lineWidth=0;
	public int lineCount=0;
	
	[SerializeField]
	public UIWidget.Pivot pivot=UIWidget.Pivot.Center;
	
	public UIWidget.Pivot Pivot
	{
		get
		{
			return pivot;
		}
	}
	
	
	[SerializeField]
	bool fixArabic;
	
	/// <summary>
	/// The getter reads the live label and returns false when no label exists yet, even if the
	/// serialized field is true.
	/// </summary>
	public bool FixArabic
	{
		get
		{
			if(label!=null)
				return label.mFixArabic;
			return false;
		}
		set{
			
			fixArabic=value;
			if(label!=null)
			{
				label.mFixArabic=value;
			}		
		}
	}
	
		
	void Awake()
	{
		if(autoResizing)
			transform.localScale=originalScale;
		
		if(label==null)
			Set();
	}
	
	/// <summary>
	/// Example: entries English→A and Arabic→B with French requested return A, the first entry. A
	/// null or empty array gives an empty string.
	/// </summary>
	string getFont(LanguageCode code)
	{
		if(fonts==null)
			return string.Empty;
		for(int i=0;i<fonts.Length;i++)
		{
			if(fonts[i].language==code)
				return fonts[i].font;
		}
	
		if(fonts.Length>0)
			return fonts[0].font;
		
		return string.Empty;
	}
	
		
	/// <summary>
	/// Example: printed width 200, originalScale.x 1, lineWidth 150 gives delta 50 and scale 0.25,
	/// so x becomes 0.75 and y drops by the same 0.25. With lineWidth 250, x would reach 1.25 and
	/// is clamped back to 1. Z is kept as it is.
	/// </summary>
	void DoAutoResize(UIFont f)
	{
		if (autoResizing)
		{
			// Newlines are removed from the stored key itself, not just from the measured copy.
			textKey=textKey.Replace("\n",string.Empty);
			string shown=(type==Type.Localization)?Language.Get(textKey).Replace("\n",string.Empty):textKey;
			Vector2 s= f.CalculatePrintedSize(shown, label.supportEncoding, UIFont.SymbolStyle.None);
			float originalWidth=s.x*originalScale.x;
					
			float delta= originalWidth - lineWidth;
			float scale = delta / s.x;
			float newScaleX = originalScale.x - scale;
			float newScaleY = originalScale.y - scale;
			float newScaleZ = originalScale.z ;
			
			if(newScaleX>originalScale.x)
				newScaleX=originalScale.x;
			
			if(newScaleY>originalScale.y)
				newScaleY=originalScale.y;
		
		if(originalWidth==lineWidth)
			transform.localScale=originalScale;
		else
			transform.localScale=new Vector3(newScaleX,newScaleY,newScaleZ);
			
		}
	}
	
	void Set()
	{
		string tmpLang=PlayerPrefsWrapper.GetString("CurrentLanguage","English");
		LanguageCode currentLanguageCode=Language.NameToCode(tmpLang);
		if(Language.CurrentLanguage()!=currentLanguageCode)
			Language.SwitchLanguage(currentLanguageCode);
		
		string font=string.Empty;
		if(_language==LanguageCode.Auto)
			font=getFont(currentLanguageCode);			
		else
			font=getFont(_language);			
		
		
		// With no font name, Set returns before creating or touching the label, so its text and
		// style stay as they were.
		if(font==string.Empty)
			return;
		
	
		
		string theme = PlayerPrefs.GetString("gui_theme","theme1");
		string reselution = PlayerPrefs.GetString("gui_theme_reselution","HD");
		
		label=gameObject.GetComponent<UILabel>();
		if(label==null)
			label=gameObject.AddComponent<UILabel>();
		
		
		label.mFixArabic=fixArabic;		
		// With the default preferences and font name F, this loads theme1/HD/F. If the font is
		// missing, text and style are skipped.
		UIFont uiFont =(UIFont)Resources.Load(theme+ "/" + reselution+ "/" + font,typeof(UIFont));
					
		if(uiFont!=null)
		{
			DoAutoResize(uiFont);
			label.font=uiFont;
		
			// Localization with an empty key, and GameSettings, leave the label's text unchanged.
			if(type==Type.Localization && textKey!=string.Empty)			
				label.text=Language.Get(textKey);
			else if(type==Type.None)
				label.text=textKey;
			else	if(type==Type.PlayerPrefString)
			{
				label.text=PlayerPrefsWrapper.GetString(textKey,string.Empty);
				if(label.text==string.Empty)
					label.text=defaultValue;
			}
			else if(type==Type.PlayerPrefInt)
			{
				// -1 marks a missing value, so a stored -1 counts as missing too. A missing key
				// with defaultValue 5 shows 5, and with no default it shows empty. A non-integer
				// defaultValue makes int.Parse throw.
				int value=PlayerPrefsWrapper.GetInt(textKey,-1);
	
				if(value==-1 && defaultValue!=string.Empty)
					label.text=int.Parse(defaultValue).ToString();
				else if(value!=-1)
					label.text=value.ToString();
				else
					label.text=string.Empty;
			}
			
			
			// The cast goes by numeric value, so Effect's members must stay in the same order as
			// UILabel.Effect.
			label.effectStyle=(UILabel.Effect)effect;
			label.effectColor=effectColor;
			label.color=color;
			
			label.password=password;
			label.lineWidth=lineWidth;
			label.maxLineCount=lineCount;
			label.pivot=pivot;
		}	
		
		oldFonts=new FontsAtlas[fonts.Length];
		for(int i=0;i<fonts.Length;i++)
		{
		}		
	
	}
	
	void OnEnable()
	{
			
		// The scale at enable time becomes originalScale, so any scaling applied earlier counts as
		// the unshrunk size.
		if(autoResizing)
			originalScale=transform.localScale;
		
		if(label==null)
			Set();	
	
		if(label)
			label.enabled=true;
		
	}
	void OnDisable()
	{
		if(autoResizing)
			transform.localScale=originalScale;
		
		if(label==null)
			Set();			
		
		
		if(label)		
			label.enabled=false;
		

		// Dropping the reference makes the next OnEnable run Set again and re-read the language,
		// font and text.
		label=null;
	}
	
	void OnDestroy()
	{
		label=null;
	}
	
	public void OnLocalize()
	{
		
		Set();		
	}
	
	/// <summary>
	/// Re-applies every UILabelDynamic in the scene so that a changed language or preference shows
	/// everywhere at once; the cost grows with the number of labels.
	/// </summary>
	public static void Refresh()
	{
		UILabelDynamic[] m=GameObject.FindObjectsOfType(typeof(UILabelDynamic))as UILabelDynamic[];
		foreach(UILabelDynamic a in m)
		{
			a.Set();
		}
	}
	
}
