// Stand-in for the localization plug-in (Language, LanguageCode): strings of the current language, read from Resources.
//
// Language files: Resources/Languages/<CODE>.txt, CODE being the LanguageCode name (EN.txt, AR.txt), UTF-8.
// One entry per line: key=value. The key runs to the first '=' and may hold spaces ("Time Left=Time left");
// blank lines and lines starting with '#' are skipped; "\n" in a value stands for a line break.
// A key missing from the file gives the key itself back.
using System;
using System.Collections.Generic;
using UnityEngine;

// N is "no language"; Auto is a setting meaning "the current language". Values are dense from 0, since the game
// sizes per-language lists by the count of values and indexes them with (int)code.
public enum LanguageCode { N, AR, EN, Auto }

public static class Language
{
	static LanguageCode current = LanguageCode.EN;
	static Dictionary<string, string> strings;

	static readonly Dictionary<LanguageCode, string> names = new Dictionary<LanguageCode, string>
	{
		{ LanguageCode.AR, "Arabic" },
		{ LanguageCode.EN, "English" },
	};

	public static LanguageCode CurrentLanguage() { return current; }

	// N and Auto are not languages: switching to them keeps the current one.
	public static void SwitchLanguage(LanguageCode code)
	{
		if (!names.ContainsKey(code)) return;
		current = code;
		strings = null;
	}

	public static string Get(string key)
	{
		if (key == null) return string.Empty;
		if (strings == null) strings = Load(current);
		return strings.TryGetValue(key, out string value) ? value : key;
	}

	public static string CodeToName(LanguageCode code) { return names.TryGetValue(code, out string name) ? name : string.Empty; }

	public static LanguageCode NameToCode(string name)
	{
		foreach (var pair in names)
			if (string.Equals(pair.Value, name, StringComparison.OrdinalIgnoreCase)) return pair.Key;
		return LanguageCode.N;
	}

	static Dictionary<string, string> Load(LanguageCode code)
	{
		var table = new Dictionary<string, string>();
		var file = Resources.Load("Languages/" + code, typeof(TextAsset)) as TextAsset;
		if (file == null) return table;
		foreach (string raw in file.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("#")) continue;
			table[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
		}
		return table;
	}
}
