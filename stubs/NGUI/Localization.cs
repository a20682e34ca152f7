// Stand-in for NGUI 2.x Localization and NGUITools: the language file is a TextAsset of "key = value" lines (from `languages` or Resources).
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public string startingLanguage = "English";
	public TextAsset[] languages;

	readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	// The scene's Localization, or a new kept one when there is none.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null)
				{
					GameObject go = new GameObject("_Localization");
					DontDestroyOnLoad(go);
					mInstance = go.AddComponent<Localization>();
				}
			}
			return mInstance;
		}
	}

	// Setting it loads that language's file, remembers it in PlayerPrefs and sends OnLocalize(this) to every object.
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			if (string.IsNullOrEmpty(value) || value == mLanguage) return;
			TextAsset asset = null;
			if (languages != null)
				foreach (TextAsset t in languages)
					if (t != null && t.name == value) { asset = t; break; }
			if (asset == null) asset = Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset == null) { Debug.LogWarning("Localization: no language file " + value); return; }
			Load(asset.text);
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			foreach (Object o in FindObjectsOfType(typeof(Transform)))
			{
				Transform t = (Transform)o;
				if (t.parent == null) t.gameObject.BroadcastMessage("OnLocalize", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Awake()
	{
		if (mInstance != null && mInstance != this) { Destroy(gameObject); return; }
		mInstance = this;
		DontDestroyOnLoad(gameObject);
		currentLanguage = PlayerPrefs.GetString("Language", startingLanguage);
		if (mLanguage == null && languages != null && languages.Length > 0 && languages[0] != null)
			currentLanguage = languages[0].name;
	}

	void OnDestroy() { if (mInstance == this) mInstance = null; }

	void Load(string text)
	{
		mDictionary.Clear();
		foreach (string raw in text.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	// The text of key in the current language; the key itself when it has none.
	public string Get(string key)
	{
		string value;
		return key != null && mDictionary.TryGetValue(key, out value) ? value : key;
	}
}

public static class NGUITools
{
	// Both ends included.
	public static int RandomRange(int min, int max)
	{
		return min >= max ? min : Random.Range(min, max + 1);
	}
}
