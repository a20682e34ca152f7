/*
 * Stores game settings in Unity PlayerPrefs and splits them into named profiles ("Profile1" to
 * "Profile3" plus "Common") by putting the profile name in front of each key, so key "coins" in
 * Profile1 is stored as "Profile1coins". Each profile also keeps an index of typed keys such as
 * "coins.type.2". The index is an in-memory list, loaded lazily from the pref "<profile>_AllKeys"
 * and written back by Save. Dump turns a profile into one string of "typedKey=value=val" entries
 * joined by "-key-", and Validate, Set and Merge parse that same format back. While Lock is on,
 * writes are also copied into a memory chunk, which is merged into the current profile on unlock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class PlayerPrefsWrapper
{
	/// <summary>
	/// The numeric values are stored inside typed keys (Unknow 0, StringType 1, IntType 2,
	/// FloatType 3, TextureType 4). Reordering or inserting members changes how already saved data
	/// is read back.
	/// </summary>
	public enum DataType
	{
		Unknow, 
		StringType, 
		IntType, 
		FloatType, 
		TextureType
	}
	
	
	
	/// <summary>
	/// These separators join typed keys in the "_AllKeys" index and in dumped strings. AddKey
	/// rejects any key that contains one of the three, since it would break splitting.
	/// </summary>
	private static string typedKeysSeperator = "-key-";
	private static string keyTypeSeperator = ".type.";
	private static string keyValueSeperator = "=value=";
	
	/// <summary>
	/// Dump and Validate set this to empty when they start and fill it with a message when they
	/// reject data. It is exposed through LastError.
	/// </summary>
	private static string lastError = "";
	
	public int[] profileSizes = new int[4];
	
	/// <summary>
	/// A null list means the profile's index hasn't been loaded yet. AddKey and DeleteAll(profile)
	/// load it on demand through fillAllKeysFromPref, and Save writes back only non-null lists. Any
	/// profile name other than these four throws KeyNotFoundException when used as an index.
	/// </summary>
	public static Dictionary<string, List<string>> allTypedKeyes = new Dictionary<string, List<string>>()	{
		{"Profile1" , null},
		{"Profile2" , null},
		{"Profile3" , null},
		{"Common" , null}
	};
	
	public static string LastError {
		get {
			return lastError;
		}
	}
	
	
	/// <summary>
	/// Maps a runtime value to a DataType. Double is folded into FloatType, null is logged and
	/// treated as StringType, and any other type gives Unknow.
	/// </summary>
	private static DataType getType(object value)
	{
		if (value == null) {
			Debug.LogError("value of key is null");
			return DataType.StringType;
		}
		Type t = value.GetType();
		if (t == typeof(string)) {
			return DataType.StringType;
		} else if (t == typeof(string)) {
			return DataType.StringType;
		} else if (t == typeof(int)) {
			return DataType.IntType;
		} else if (t == typeof(float)) {
			return DataType.FloatType;
		} else if (t == typeof(double)) {
			return DataType.FloatType;
		} else {
			return DataType.Unknow;
		}
	}
	
	
	private static int getTypeIndex(object value)
	{
		return (int)getType(value);
	}
	
	
	/// <summary>
	/// Receives copies of SetInt, SetFloat, SetString and SetIcon writes while locked. It never
	/// replaces the normal write, which still goes to PlayerPrefs.
	/// </summary>
	static DataChunk onLockedData = new DataChunk("onLockedData", DataChunk.SaveType.SaveMemory);
	static bool _locked = false;
	
	public static bool Lock {
		get {
			return _locked;
		}
		// Locking clears the chunk, so it gathers only the writes made during this lock. Unlocking
		// merges its dump into whichever profile is current at that moment and then clears it.
		set {
			_locked =value ;
			if (_locked) {
				//turn on lock = empty onLockedData
				onLockedData.DeleteAll();
			} else {
				Merge(GetCurrentProfile(),onLockedData.Dump());
				onLockedData.DeleteAll();
			}
		}
	}
	
	/// <summary>
	/// The selected profile name is kept in the Common profile under "CurrentProfile" (pref
	/// "CommonCurrentProfile"). If nothing has been selected yet, Profile1 is used.
	/// </summary>
	public static string GetCurrentProfile()
	{
		return GetStringFromProfile("Common", "CurrentProfile", "Profile1");
	}
	
	/// <summary>
	/// Returns 0 to 2 for the three player profiles. Any other stored name logs an error and
	/// returns -1.
	/// </summary>
	public static int GetCurrentProfileIndex()
	{
		string cur = GetCurrentProfile();
		switch (cur) {
		
		case "Profile1":
			return 0;
		case "Profile2":
			return 1;
		case "Profile3":
			return 2;
		}
		Debug.LogError("undefined profile name");
		return -1;
	}
	
	/// <summary>
	/// Uses the same mapping as GetCurrentProfileIndex, but for any given name. Unknown names log
	/// an error and return -1.
	/// </summary>
	public static int GetProfileIndex(string profile)
	{
		if (profile == "Profile1") {
			return 0;
		} else if (profile == "Profile2") {
			
			return 1;
		} else if (profile == "Profile3") {
			return 2;
		} else {
			Debug.LogError("Unknown profile " + profile);
		}
		return -1;
	}
	
	/// <summary>
	/// The inverse of GetProfileIndex. An index outside 0 to 2 logs an error and returns an empty
	/// string, which AddKey treats as no profile and skips.
	/// </summary>
	public static string GetProfile(int index)
	{
		if (index == 0) {
			return "Profile1";
		} else if (index == 1) {
			return "Profile2";
		} else if (index == 2) {
			return "Profile3";
		} else {
			
			Debug.LogError("wrong profile index ");
		}
		return string.Empty;
	}
	
	
	/// <summary>
	/// Only writes the selection. The Common index is persisted on the next Save.
	/// </summary>
	public static void SelectProfile(string profile)
	{
		SetStringToProfile("Common", "CurrentProfile", profile);
	}
	
	
	/// <summary>
	/// Every setter looks up the current profile on each call, so SelectProfile takes effect at
	/// once. AddKey records the key in memory only, so the "_AllKeys" index is persisted only after
	/// Save or a delete.
	/// </summary>
	public static void SetInt(string key,int value)
	{
		if (_locked) {
			onLockedData.SetInt(key, value);
		}
		
		string cur = GetCurrentProfile();
		PlayerPrefs.SetInt(cur + key, value);
		AddKey(key, DataType.IntType, cur);
	}
	
	public static void SetDefaultInt(string key, int value)
	{
	}
	
	/// <summary>
	/// The ToProfile variants write to a named profile and ignore Lock, so nothing from them is
	/// copied into the locked chunk.
	/// </summary>
	public static void SetIntToProfile(string profile, string key, int value)
	{
		PlayerPrefs.SetInt(profile + key, value);
		AddKey(key, DataType.IntType, profile);
	}
	
	/// <summary>
	/// Getters read the prefixed pref directly and don't look at the key index. A missing key gives
	/// the PlayerPrefs default (0 here) unless the overload with defaultValue is used.
	/// </summary>
	public static int GetInt(string key)
	{
		string cur = GetCurrentProfile();
		return PlayerPrefs.GetInt(cur + key);
	}
	
	public static int GetIntFromProfile(string profile, string key)
	{
		return PlayerPrefs.GetInt(profile + key);
	}
	
	public static int GetInt(string key, int defaultValue)
	{
		string cur = GetCurrentProfile();
		return PlayerPrefs.GetInt(cur + key, defaultValue);
	}
	
	public static int GetIntFromProfile(string profile, string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(profile + key, defaultValue);
	}
	
	
	/// <summary>
	/// SetFloat and SetIcon also log a warning when called while locked. SetInt and SetString copy
	/// into the chunk without a warning.
	/// </summary>
	public static void SetFloat(string key,float value)
	{
		if (_locked) {
			Debug.LogWarning("you tring to write on locked state ... please do unlock ");
			onLockedData.SetFloat(key, value);
		}
		
		string cur = GetCurrentProfile();
		PlayerPrefs.SetFloat(cur + key, value);
		AddKey(key, DataType.FloatType, cur);
	}
	
	public static void SetFloatToProfile(string profile, string key, float value)
	{
		PlayerPrefs.SetFloat(profile + key, value);
		AddKey(key, DataType.FloatType, profile);
	}
	
	public static float GetFloat(string key)
	{
		string cur = GetCurrentProfile();
		return PlayerPrefs.GetFloat(cur + key);
	}
	
	public static float GetFloatFromProfile(string profile, string key)
	{
		return PlayerPrefs.GetFloat(profile + key);
	}
	
	public static float GetFloat(string key, float defaultValue)
	{
		string cur = GetCurrentProfile();
		return PlayerPrefs.GetFloat(cur + key, defaultValue);
	}
	
	public static float GetFloatFromProfile(string profile, string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(profile + key, defaultValue);
	}
	
	
	public static void SetString(string key,string value)
	{
		if (_locked) {
			onLockedData.SetString(key, value);
		}
		
		string cur = GetCurrentProfile();
		PlayerPrefs.SetString(cur + key, value);
		AddKey(key, DataType.StringType, cur);
	}
	
	public static void SetStringToProfile(string profile, string key, string value)
	{
		PlayerPrefs.SetString(profile + key, value);
		AddKey(key, DataType.StringType, profile);
	}
	
	public static string GetString(string key)
	{
		string cur = GetCurrentProfile();
		
		return PlayerPrefs.GetString(cur + key);
	}
	
	
	public static string GetStringFromProfile(string profile, string key)
	{
		return PlayerPrefs.GetString(profile + key);
	}
	
	public static string GetString(string key, string defaultValue)
	{
		string cur = GetCurrentProfile();
		
		return PlayerPrefs.GetString(cur + key, defaultValue);
	}
	
	public static string GetStringFromProfile(string profile, string key, string defaultValue)
	{
		return PlayerPrefs.GetString(profile + key, defaultValue);
	}
	
	
	/// <summary>
	/// The image is serialized to a string and stored through SetValue, which also adds the key
	/// with TextureType.
	/// </summary>
	public static void SetIcon(string key,Texture2D image)
	{
		if (_locked) {
			Debug.LogWarning("you tring to write on locked state ... please do unlock ");
			onLockedData.SetIcon(key, image);
		}
		
		string cur = GetCurrentProfile();
		
		// convert meta into string
		string meta = utiles.getStringData(image);
		SetValue(cur, key, DataType.TextureType, meta);
	}
	
	public static void SetIconToProfile(string profile, string key, Texture2D image)
	{
		string meta = utiles.getStringData(image);
		SetValue(profile, key, DataType.TextureType, meta);
		AddKey(key, DataType.TextureType, profile);
	}
	
	/// <summary>
	/// Reads the serialized string from the current profile through GetString and decodes it into a
	/// new 1x1 texture.
	/// </summary>
	public static Texture2D GetIcon(string key)
	{
		
		string cur = GetCurrentProfile();
		
		Texture2D image = new Texture2D(1, 1);
		
		string meta = GetString(key);
		utiles.setFromStringData(image, meta);
		
		return image;
	}
	
	/// <summary>
	/// A result still at 1x1 is taken to mean no image was stored, so defaultValue is returned. A
	/// 1x1 image that really was stored can't be told apart from a missing one.
	/// </summary>
	public static Texture2D GetIcon(string key, Texture2D defaultValue)
	{
		Texture2D image = GetIcon(key);
		if (image.width == 1 && image.height == 1) {
			return defaultValue;
		} else {
			return image;
		}
	}
	
	
	/// <summary>
	/// Checks the prefixed pref itself, not the key index.
	/// </summary>
	public static bool HasKey(string key)
	{
		string cur = GetCurrentProfile();
		if (PlayerPrefs.HasKey(cur + key)) {
			return true;
		}
		return false;
	}
	
	public static bool HasKeyInProfile(string profile, string key)
	{
		if (PlayerPrefs.HasKey(profile + key)) {
			return true;
		}
		return false;
	}
	
	

	
	public static void DeleteKey(string key)
	{
		string cur = GetCurrentProfile();
		deleteKey(key, cur);
	}
	
	public static void DeleteKeyFromProfile(string profile, string key)
	{
		deleteKey(key, profile);
	}
	
	
	/// <summary>
	/// Uses the in-memory index if it is loaded, otherwise the stored one, and deletes every pref
	/// listed in it. It then empties the stored index and drops the cached list so it reloads next
	/// time. Prefs of this profile that are not listed in the index stay.
	/// </summary>
	public static void DeleteAll(string profile)
	{
		if (allTypedKeyes[profile] == null) {
			fillAllKeysFromPref(profile);
		}
		
		foreach (string tk in allTypedKeyes[profile]) {
			
			string[] parts = tk.Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			string key = parts[0];
			PlayerPrefs.DeleteKey(profile + key);
		}
		PlayerPrefs.SetString(profile + "_AllKeys", string.Empty);
		allTypedKeyes[profile] = null;
		PlayerPrefs.Save();
	}
	
	
	/// <summary>
	/// Wipes all PlayerPrefs, including keys this class doesn't manage and the profile selection,
	/// which then falls back to Profile1. The cached indexes are reset so they reload as empty.
	/// </summary>
	public static void DeleteAll()
	{
		string cur = GetCurrentProfile();
		
		allTypedKeyes["Profile1"] = null;
		allTypedKeyes["Profile2"] = null;
		allTypedKeyes["Profile3"] = null;
		allTypedKeyes["Common"] = null;	
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Writes every loaded index into its "_AllKeys" pref, then flushes PlayerPrefs to disk.
	/// </summary>
	public static void Save()
	{
		
		foreach (KeyValuePair<string, List<string>> kv  in allTypedKeyes) {
			fillPrefFromAllKeys(kv.Key);
		}
		PlayerPrefs.Save();
	}

	
	/// <summary>
	/// Registers the key in the profile's in-memory index as "key.type.N", e.g. "coins.type.2" for
	/// an int. An existing entry is matched by key name only, so storing a key again under a
	/// different type keeps the first type. An empty profile returns silently. Empty keys, or keys
	/// that contain a separator, are logged and left out of the index, even though the caller has
	/// already written the value.
	/// </summary>
	public static void AddKey(string key, DataType type, string profile)
	{
		if (profile == string.Empty) {
			return;
		}
		
		if (key == string.Empty) {
			Debug.LogError("you trying to add empty key");
			return;
		}
		
		if (key.IndexOf(typedKeysSeperator) != -1) {
			Debug.LogError("key " + key + " is invalid it contains " + typedKeysSeperator);
			return;
		}
		
		if (key.IndexOf(keyTypeSeperator) != -1) {
			Debug.LogError("key " + key + " is invalid it contains " + keyTypeSeperator);
			return;
		}
		
		if (key.IndexOf(keyValueSeperator) != -1) {
			Debug.LogError("key " + key + " is invalid it contains " + keyValueSeperator);
			return;
		}
		
		if (allTypedKeyes[profile] == null) {
			fillAllKeysFromPref(profile);
		}
		
		bool found = false;
		foreach (string tk in allTypedKeyes[profile]) {
			
			string[] parts = tk.Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			string keyPart = parts[0];
			if (keyPart == key) {
				found = true;
				break;
			}
		}
		
		if (!found) {
			allTypedKeyes[profile].Add(key + keyTypeSeperator + (int)type);
		}
	}
	
	
	/// <summary>
	/// Removes the pref and the first matching index entry, then rewrites "_AllKeys" straight away.
	/// If the index was never loaded, fillPrefFromAllKeys returns without writing anything.
	/// </summary>
	private static void deleteKey(string key, string profile)
	{
		PlayerPrefs.DeleteKey(profile + key);
		if (allTypedKeyes[profile] != null) {
			for (int i = 0; i < allTypedKeyes[profile].Count; i++) {
			
				string[] parts = allTypedKeyes[profile][i].Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
				string keyPart = parts[0];
				if (keyPart == key) {
				
					allTypedKeyes[profile].RemoveAt(i);
					break;
				}
			}
		}
		fillPrefFromAllKeys(profile);
	}
	
	
	/// <summary>
	/// Replaces the cache with a new list filled from the stored index. An empty stored value gives
	/// an empty list, which still counts as loaded.
	/// </summary>
	private static void fillAllKeysFromPref(string profile)
	{
		string allKeys = PlayerPrefs.GetString(profile + "_AllKeys");
		allTypedKeyes[profile] = new List<string>();
		if (allKeys == string.Empty) {
			return;
		}
		
		string[] tks = allKeys.Split(new string[]{typedKeysSeperator}, StringSplitOptions.None);
		foreach (string tk in tks) {
			allTypedKeyes[profile].Add(tk);
		}
	}
	
	/// <summary>
	/// Joins entries with "-key-" and adds no trailing separator, e.g. ["a.type.1","b.type.2"]
	/// gives "a.type.1-key-b.type.2". An index that isn't loaded (null) is left as it is in
	/// PlayerPrefs.
	/// </summary>
	private static void fillPrefFromAllKeys(string profile)
	{
		string allKeys = string.Empty;
		if (allTypedKeyes[profile] == null) {
			return;
		}
		
		for (int i = 0; i < allTypedKeyes[profile].Count; i++) {
			if (i == 0) {
				allKeys = allTypedKeyes[profile][i];
			} else {
				allKeys = allKeys + typedKeysSeperator + allTypedKeyes[profile][i];
			}
		}
		PlayerPrefs.SetString(profile + "_AllKeys", allKeys);
	}
	
	
	/// <summary>
	/// typeIndex is the number after ".type." in a typed key. An unknown index logs an error and
	/// returns an empty string, which Dump then writes as an empty value.
	/// </summary>
	public static object GetValue(string profile, string key, int typeIndex)
	{
		// Indexes follow DataType: 1 string, 2 int, 3 float. Texture (4) is stored as a string and
		// read like one.
		if (typeIndex == (int)DataType.StringType || typeIndex == (int)DataType.TextureType) {//strint
			return PlayerPrefs.GetString(profile + key);
		} else if (typeIndex == (int)DataType.IntType) {//int
			return PlayerPrefs.GetInt(profile + key);
		} else if (typeIndex == (int)DataType.FloatType) {//float
			return PlayerPrefs.GetFloat(profile + key);
		}
		Debug.LogError("Unknow key type " + key + " " + typeIndex);
		return string.Empty;
	}
	
	/// <summary>
	/// val is always text. int.Parse and float.Parse throw on text that isn't a number. The key is
	/// indexed even when the type is unknown and no value was written.
	/// </summary>
	public static void SetValue(string profile, string key, DataType type, string val)
	{
		if (type == DataType.StringType) {
			PlayerPrefs.SetString(profile + key, val);
		} else if (type == DataType.IntType) {
			PlayerPrefs.SetInt(profile + key, int.Parse(val));
		} else if (type == DataType.FloatType) {
			PlayerPrefs.SetFloat(profile + key, float.Parse(val));
		} else if (type == DataType.TextureType) {
			PlayerPrefs.SetString(profile + key, val);
		} else {
			Debug.LogError("Unknow key type " + key + " " + type.ToString());
		}
		
		AddKey(key, type, profile);
	}
	
	
	
	public static string Dump(int profileIndex)
	{
		return Dump(GetProfile(profileIndex));
	}
	
	/// <summary>
	/// Save runs first so that the stored "_AllKeys" matches the in-memory index before it is read
	/// back. Each entry becomes "typedKey=value=val", e.g. "coins.type.2=value=5", and entries are
	/// joined by "-key-". A profile with no stored index logs an error and returns empty.
	/// </summary>
	public static string Dump(string profile)
	{
		lastError = string.Empty;
		
		Save();
		
		string ret = string.Empty;
		
		string allKeys = PlayerPrefs.GetString(profile + "_AllKeys", string.Empty);
		
		if (allKeys == string.Empty) {
			Debug.LogError("profile " + profile + "is fresh : no data saved yet");
			return string.Empty;
		}
		
		// get all typedKeys
		string[] typedKeys = allKeys.Split(new string[]{typedKeysSeperator}, StringSplitOptions.None);
		
		//loop on every key and add pair of key value seperated by keyValueSeperator
		for (int i = 0; i < typedKeys.Length; i++) {
			if (typedKeys[i] == string.Empty) {
				Debug.LogError("key is empty ");
				continue;
			}
			
			string[] parts = typedKeys[i].Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			// A typed key that doesn't split into exactly two parts around ".type." stops the
			// whole dump: it returns empty and sets LastError to "wrong data". int.Parse throws if
			// the type part isn't a number.
			if (parts.Length != 2) {
				Debug.LogError("key , type is incorrect " + typedKeys[i].ToString());
				lastError = @"wrong data";
				return string.Empty;
			}
			
			string key = parts[0];
			int type = int.Parse(parts[1]);
			
			object val = GetValue(profile, key, type);
			
			ret += typedKeys[i] + keyValueSeperator + val.ToString();
			
			// The separator goes only between entries. If the last entry is empty and skipped, the
			// result ends in "-key-", which Merge skips.
			if (i < typedKeys.Length - 1) {//its not last so tolist seperator
				ret += typedKeysSeperator;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Checks structure only and writes nothing. Every "-key-" entry must contain "=value=", and
	/// its key part must split into exactly two pieces around ".type.". Values aren't parsed.
	/// int.Parse on the type number throws, instead of returning false, when the text isn't
	/// numeric. Unlike Merge, an empty trailing entry fails here.
	/// </summary>
	public static bool Validate(string profile, string data)
	{
		lastError = string.Empty;
		
		// data = key :val , key2:val2
		
		if (data == string.Empty) {
			lastError = "data is empty";
			Debug.LogError("no data to copy : may be it is fresh create");
			return false;
		}
		
		// get all typedKeys
		string[] typedKeys = data.Split(new string[]{typedKeysSeperator}, StringSplitOptions.None);
		
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log(" validating datas : " + typedKeys.toString(" "));
		}
		
		//loop on every key and add pair of key value seperated by keyValueSeperator
		for (int i = 0; i < typedKeys.Length; i++) {
			
			int ind = typedKeys[i].IndexOf(keyValueSeperator);
			if (ind == -1) {
				// LastError names the bad entry and, if there is one, the entry after it.
				lastError = @"pair key is not correct key is " + typedKeys[i];
				
				if (i < typedKeys.Length - 1) {//its not last so tolist seperator
					lastError = lastError + " next key is " + typedKeys[i + 1];
				}
				
				Debug.LogError("pair key is not correct key is " + typedKeys[i] + @" data is " + data);
				return false;
			}
			
			string[] pair = new string[2];
			pair[0]=typedKeys[i].Substring(0,ind);
			pair[1]=typedKeys[i].Substring(ind+1);
			
			
			if (pair.Length != 2) {
				lastError = @"pair key is not correct : data is "+data;
				Debug.LogError(lastError);
				return false;
			}
			
			string[] parts = pair[0].Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			if (parts.Length != 2) {
					lastError = "incorrect typed key " + parts.ToString();
					Debug.LogError(lastError);
					return false;
			}
			string key = parts[0];
			int type = int.Parse(parts[1]);
		}
		
		return true;
	}
	
	
	public static bool Validate(int profileIndex, string data)
	{
		string profile = GetProfile(profileIndex);
		return Validate(profile, data);
	}
	
	public static void Set(int profileIndex, string data)
	{
		string profile = GetProfile(profileIndex);
		Set(profile, data);
	}
	
	/// <summary>
	/// Replaces the profile's contents. Empty data returns before anything is deleted. Otherwise
	/// DeleteAll(profile) runs before any parsing. If an entry is malformed, the method returns
	/// with the profile already cleared, only the earlier entries written, and no final Save.
	/// </summary>
	public static void Set(string profile, string data)
	{
		// data = key :val , key2:val2
		
		if (data == string.Empty) {
			Debug.LogError("no data to copy : may be it is fresh create");
			return;
		}
		
		DeleteAll(profile);
		
		// get all typedKeys
		string[] typedKeys = data.Split(new string[]{typedKeysSeperator}, StringSplitOptions.None);
		
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("------------------replacing local player pref -----------------------" + typedKeys.toString(" "));
		}
		//loop on every key and add pair of key value seperated by keyValueSeperator
		for (int i = 0; i < typedKeys.Length; i++) {
			int ind = typedKeys[i].IndexOf(keyValueSeperator);
			if (ind == -1) {
				Debug.LogError("pair key is not correct : data is " + data);
				return;
			}
			
			string[] pair = new string[2];
			pair[0]=typedKeys[i].Substring(0,ind);
			// The value is everything after the first "=value=", e.g. "coins.type.2=value=5" gives
			// "coins.type.2" and "5". A value that contains "-key-" would already have been split
			// apart.
			pair[1]=typedKeys[i].Substring(ind+keyValueSeperator.Length);
			
			
			if (pair.Length != 2) {
				Debug.LogError("pair key is not correct : data is " + data);
				return;
			}
			
			string[] parts = pair[0].Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			if (parts.Length != 2) {
					Debug.LogError("incorrect typed key " + parts.ToString());
					return;
			}
			string key = parts[0];
			int type = int.Parse(parts[1]);
			// The parsed number is cast straight to DataType. Numbers outside the enum reach
			// SetValue's error branch but are still indexed.
			SetValue(profile, key, (DataType)type, pair[1]);
		}
		Save();
	}
	
	
	/// <summary>
	/// Parses the same way as Set but keeps existing keys: each entry overwrites or adds a single
	/// key in the profile. An empty last entry, as left by a string ending in "-key-", is skipped.
	/// </summary>
	public static void Merge(string profile, string data)
	{
		// data = key :val , key2:val2
		
		if (data == string.Empty) {
			if (Manager.Instance != null && !Manager.Instance.Release) {
				Debug.LogWarning("no data to merge ");
			}
			return;
		}
		
		
		// get all typedKeys
		string[] typedKeys = data.Split(new string[]{typedKeysSeperator}, StringSplitOptions.None);
		
		if (Manager.Instance != null && !Manager.Instance.Release) {
			Debug.Log("------------------merging local player pref -----------------------" + typedKeys.toString(" "));
		}
		//loop on every key and add pair of key value seperated by keyValueSeperator
		for (int i = 0; i < typedKeys.Length; i++) {
			if (i == typedKeys.Length - 1 && typedKeys[i] == string.Empty) {
				continue;
			}
			int ind = typedKeys[i].IndexOf(keyValueSeperator);
			if (ind == -1) {
				Debug.LogError("pair key is not correct : data is " + data);
				return;
			}
			
			string[] pair = new string[2];
			pair[0]=typedKeys[i].Substring(0,ind);
			pair[1]=typedKeys[i].Substring(ind+keyValueSeperator.Length);
			
			
			if (pair.Length != 2) {
				Debug.LogError("pair key is not correct : data is " + data);
				return;
			}
			
			string[] parts = pair[0].Split(new string[]{keyTypeSeperator}, StringSplitOptions.None);
			if (parts.Length != 2) {
					Debug.LogError("incorrect typed key " + parts.ToString());
					return;
			}
			string key = parts[0];
			int type = int.Parse(parts[1]);
			SetValue(profile, key, (DataType)type, pair[1]);
		}
		Save();
	}
}
