using UnityEngine;
using System;

public static class StringExtensions
{
    /// <summary>
    /// Replaces XML escape sequences with the actual characters.
    /// </summary>
    public static string UnescapeXML(this string s)
    {
		if( string.IsNullOrEmpty( s ) )
			return s;

        string temp = s;
        temp = temp.Replace("&apos;", "'");
        temp = temp.Replace("&quot;", "\"");
        temp = temp.Replace("&gt;", ">");
        temp = temp.Replace("&lt;", "<");
        // "&amp;" is replaced last so "&amp;lt;" becomes the literal "&lt;" rather than "<".
        temp = temp.Replace("&amp;", "&");
        return temp;
    } // UnescapeXML()
}
