using System.Collections.Generic;
using System.Text;

/// <summary>
/// Puts Arabic text into the joined letter shapes (Unicode presentation forms) in display order,
/// since the text renderer draws characters left to right as they come; getUnfixed gives the plain
/// text back.
/// </summary>
public static class CharSetControl
{
	/// <summary>
	/// A converted text, with the display position of each character of the original text.
	/// </summary>
	public class csRes
	{
		public string convStr = string.Empty;
		public float[] charPlaces = new float[0];
	}
	
	// For each letter from U+0621: its isolated form; the final, initial and medial forms follow
	// it. Letters that join only to the previous letter have no initial or medial form.
	static readonly int[] forms = {
		0xFE80, 0xFE81, 0xFE83, 0xFE85, 0xFE87, 0xFE89, 0xFE8D, 0xFE8F, 0xFE93, 0xFE95, 0xFE99, 0xFE9D, 0xFEA1, 0xFEA5,
		0xFEA9, 0xFEAB, 0xFEAD, 0xFEAF, 0xFEB1, 0xFEB5, 0xFEB9, 0xFEBD, 0xFEC1, 0xFEC5, 0xFEC9, 0xFECD,
		0, 0, 0, 0, 0, 0,
		0xFED1, 0xFED5, 0xFED9, 0xFEDD, 0xFEE1, 0xFEE5, 0xFEE9, 0xFEED, 0xFEEF, 0xFEF1 };
	const string rightJoining = "\u0622\u0623\u0624\u0625\u0627\u0629\u062F\u0630\u0631\u0632\u0648\u0649";
	const char lam = '\u0644';
	// Alef variants after lam, and the isolated form of each lam-alef ligature.
	const string alefs = "\u0622\u0623\u0625\u0627";
	static readonly int[] lamAlef = { 0xFEF5, 0xFEF7, 0xFEF9, 0xFEFB };
	
	static bool isLetter(char c) { return (c >= '\u0621' && c <= '\u064A' && (c <= '\u063A' || c >= '\u0640')); }
	static bool isMark(char c) { return c >= '\u064B' && c <= '\u0652'; }
	static bool joinsNext(char c) { return isLetter(c) && c != '\u0621' && rightJoining.IndexOf(c) < 0; }
	static bool isArabic(char c) { return (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFE70' && c <= '\uFEFF'); }
	static bool isStrongLtr(char c) { return char.IsLetterOrDigit(c) && !isArabic(c); }
	
	public static void fixArabicSymbols(string text, ref string result)
	{
		csRes res = null;
		fixArabicSymbols(text, ref res);
		result = res.convStr;
	}
	
	public static void fixArabicSymbols(string text, ref csRes result)
	{
		fixArabicSymbols(text, ref result, false);
	}
	
	/// <summary>
	/// withPlaces also fills charPlaces: for each character of text, its index in convStr.
	/// </summary>
	public static void fixArabicSymbols(string text, ref csRes result, bool withPlaces)
	{
		if (result == null)
			result = new csRes();
		text = text ?? string.Empty;
		// Shape in logical order, remembering where each original character went.
		List<char> shaped = new List<char>();
		int[] origin = new int[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			origin[i] = shaped.Count;
			if (!isLetter(c) || c == '\u0640')
			{
				shaped.Add(c);
				continue;
			}
			char prev = neighbour(text, i, -1), next = neighbour(text, i, 1);
			bool joinPrev = joinsNext(prev);
			int alef = alefs.IndexOf(next);
			if (c == lam && alef >= 0)
			{
				shaped.Add((char)(lamAlef[alef] + (joinPrev ? 1 : 0)));
				int skip = text.IndexOf(next, i + 1);
				for (int k = i + 1; k <= skip; k++) origin[k] = shaped.Count - 1;
				i = skip;
				continue;
			}
			int isolated = forms[c - '\u0621'];
			bool joinNext = joinsNext(c) && isLetter(next);
			if (isolated == 0 || c == '\u0621')
				shaped.Add(isolated == 0 ? c : (char)isolated);
			else if (joinPrev && joinNext)
				shaped.Add((char)(isolated + 3));
			else if (joinPrev)
				shaped.Add((char)(isolated + 1));
			else if (joinNext)
				shaped.Add((char)(isolated + 2));
			else
				shaped.Add((char)isolated);
		}
		int[] order = displayOrder(shaped);
		StringBuilder sb = new StringBuilder();
		int[] place = new int[shaped.Count];
		for (int d = 0; d < order.Length; d++)
		{
			sb.Append(mirror(shaped[order[d]], order.Length > 1 && hasArabic(shaped)));
			place[order[d]] = d;
		}
		result.convStr = sb.ToString();
		result.charPlaces = new float[withPlaces ? text.Length : 0];
		for (int i = 0; i < result.charPlaces.Length; i++)
			result.charPlaces[i] = place[origin[i]];
	}
	
	/// <summary>
	/// The plain text of a fixed one: logical order, and the base letters of the joined shapes.
	/// Text with no joined shapes is returned as it is.
	/// </summary>
	public static string getUnfixed(string text)
	{
		if (string.IsNullOrEmpty(text))
			return text;
		bool shapedText = false;
		foreach (char c in text)
			shapedText |= c >= '\uFE70' && c <= '\uFEFF';
		if (!shapedText)
			return text;
		List<char> visual = new List<char>(text);
		int[] order = displayOrder(visual);
		char[] logical = new char[visual.Count];
		for (int d = 0; d < order.Length; d++)
			logical[d] = mirror(visual[order[d]], true);
		StringBuilder sb = new StringBuilder();
		foreach (char c in logical)
		{
			int lig = c >= 0xFEF5 && c <= 0xFEFC ? (c - 0xFEF5) / 2 : -1;
			if (lig >= 0)
			{
				sb.Append(lam).Append(alefs[lig]);
				continue;
			}
			sb.Append(baseLetter(c));
		}
		return sb.ToString();
	}
	
	static char baseLetter(char c)
	{
		for (int i = forms.Length - 1; i >= 0; i--)
		{
			int count = rightJoining.IndexOf((char)('\u0621' + i)) >= 0 ? 2 : (i == 0 ? 1 : 4);
			if (forms[i] != 0 && c >= forms[i] && c < forms[i] + count)
				return (char)('\u0621' + i);
		}
		return c;
	}
	
	static char neighbour(string text, int i, int step)
	{
		for (int k = i + step; k >= 0 && k < text.Length; k += step)
		{
			if (!isMark(text[k]))
				return text[k];
		}
		return '\0';
	}
	
	static bool hasArabic(List<char> chars)
	{
		foreach (char c in chars)
		{
			if (isArabic(c)) return true;
		}
		return false;
	}
	
	static char mirror(char c, bool rtl)
	{
		if (!rtl) return c;
		switch (c)
		{
			case '(': return ')';
			case ')': return '(';
			case '[': return ']';
			case ']': return '[';
			case '<': return '>';
			case '>': return '<';
		}
		return c;
	}
	
	/// <summary>
	/// For each display position, the index of the character shown there: text with Arabic reads
	/// right to left, while runs of Latin letters and digits keep their own order. Applied to the
	/// displayed text, it gives the logical order back.
	/// </summary>
	static int[] displayOrder(List<char> chars)
	{
		int n = chars.Count;
		int[] order = new int[n];
		for (int i = 0; i < n; i++) order[i] = i;
		if (!hasArabic(chars))
			return order;
		System.Array.Reverse(order);
		// Put runs of left-to-right characters (with the spaces and dots inside them) back in order.
		for (int start = 0; start < n; )
		{
			if (!isStrongLtr(chars[order[start]])) { start++; continue; }
			int end = start, last = start;
			while (end < n && (isStrongLtr(chars[order[end]]) || (!isArabic(chars[order[end]]) && (char.IsWhiteSpace(chars[order[end]]) || char.IsPunctuation(chars[order[end]])))))
			{
				if (isStrongLtr(chars[order[end]])) last = end;
				end++;
			}
			System.Array.Reverse(order, start, last - start + 1);
			start = last + 1;
		}
		return order;
	}
}
