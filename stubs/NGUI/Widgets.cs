// Stand-in for NGUI 2.x (old API) widgets: UIWidget, UILabel (with the game's mFixArabic), UISprite, UISlicedSprite, UITexture, UIPanel, UIFont, UIAnchor; state only, nothing drawn.
using System.Text.RegularExpressions;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;

	public float alpha { get { return color.a; } set { color.a = value; } }

	// The position snaps to whole pixels; the size stays, as there is no atlas data to size a sprite from.
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}

	// The widget's rectangle in world space: its transform scale is its size, placed by the pivot.
	internal void GetWorldCorners(out Vector3 min, out Vector3 max)
	{
		Vector3 size = transform.lossyScale, pos = transform.position;
		int col = (int)pivot % 3, row = (int)pivot / 3;
		float left = pos.x - size.x * col * 0.5f, top = pos.y + size.y * row * 0.5f;
		min = new Vector3(left, top - size.y, pos.z);
		max = new Vector3(left + size.x, top, pos.z);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	public UIFont font;
	[SerializeField] string mText = "";
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public int lineWidth;
	public int maxLineCount;
	public bool supportEncoding = true;
	public bool password;
	public bool mFixArabic;

	// Null leaves the text as it is.
	public string text { get { return mText; } set { if (value != null) mText = value; } }
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget
{
	public Material material;
}

public class UIPanel : MonoBehaviour { }

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	// Size of the printed text in line heights: no glyph data, so each character is half a line wide.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbols)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		if (encoding) text = Regex.Replace(text, @"\[[0-9A-Fa-f]{6}\]|\[-\]", "");
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string l in lines) if (l.Length > longest) longest = l.Length;
		return new Vector2(longest * 0.5f, lines.Length);
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
}
