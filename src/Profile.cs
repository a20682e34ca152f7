/*
 * In-memory key-value profile whose values keep their type: string, int or float. Typed setters go
 * through SetValue, which stores only when the profile type is SaveMemory. SetInt, the
 * two-argument GetInt, GetFloat and GetString use the dictionary for either type. For SaveMemory
 * profiles, Dump writes all entries into one string and Set parses such a string back through
 * SetValue, so the two form a round trip.
 */
using UnityEngine;
using System.Collections.Generic;

public class Profile
{
    public enum DataType
    {
        Unknow = 0,
        StringType = 1,
        IntType = 2,
        FloatType = 3,
    };
	
    public enum ProfileType
    {
        SaveLocally = 1,
        SaveMemory  = 2,
    };
	
    private string Profilename;
    private ProfileType type = ProfileType.SaveLocally;
	private bool profileChanged ;
  
    Dictionary<string, ProfileValue> memoryData = new Dictionary<string, ProfileValue>();
	
  
    public Profile(string name, ProfileType type)
    {
        Profilename = name;
        this.type = type;
    }	
	
	/// <summary>
	/// Overwriting with a different value marks the profile changed; adding a new key does not. The
	/// existing value is unboxed as int, which throws InvalidCastException if the key holds a
	/// string or float.
	/// </summary>
	public void SetInt(string key, int value)
	{
		if(memoryData.ContainsKey(key))
		{
			ProfileValue pv = memoryData[key];
			if((int)pv.value != value)
			{
				memoryData[key].value = value;
				profileChanged = true;
			}
		}
		else 
		{
			ProfileValue pv = new ProfileValue();
			pv.type = (int)DataType.IntType;
			pv.value = value;
			memoryData[key] = pv;
		}
	}
	
	public int GetInt(string key, int defaultValue)
	{
		if(memoryData.ContainsKey(key))
		{			
			// Same unboxing rule: the key must hold an int.
			return (int)memoryData[key].value;
		}
		
		return defaultValue;
	}
	
	public bool ProfileChanged 
	{
		get 
		{
			return profileChanged;
		}
	}


    public void SetDefaultInt(string key, int value)
    {
    }

    public int GetInt(string key)
    {
        return 0;
    }

    public void SetFloat(string key, float value)
    {
        SetValue(key, DataType.FloatType, value.ToString());
    }

    public float GetFloat(string key)
    {
        return GetFloat(key, 0);
    }

    public float GetFloat(string key, float defaultValue)
    {
        // Values are stored boxed, so this cast needs a float entry; an int or string under the
        // key throws.
        return memoryData.ContainsKey(key) ? (float)memoryData[key].value : defaultValue;
    }

    public void SetString(string key, string value)
    {
        SetValue(key, DataType.StringType, value);
    }

    public string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public string GetString(string key, string defaultValue)
    {
        return memoryData.ContainsKey(key) ? (string)memoryData[key].value : defaultValue;
    }

    /// <summary>
    /// Returns true only for SaveMemory profiles that hold the key; a SaveLocally profile always
    /// answers false.
    /// </summary>
    public bool HasKey(string key)
    {
        if (type == ProfileType.SaveMemory)
        {
            return memoryData.ContainsKey(key);
        }

        return false;
    }

    public void DeleteKey(string key)
    {
    }

    public void DeleteAll()
    {
    }

    public void Save()
    {
    }

    /// <summary>
    /// These separators frame each dumped entry, so keys and string values must not contain them or
    /// Set splits the entry wrongly.
    /// </summary>
    private static string typedKeysSeperator = "-key-";
    private static string keyTypeSeperator = ".type.";
    private static string keyValueSeperator = "=value=";

    public string Dump()
    {
        string data = string.Empty;
        if (type == ProfileType.SaveMemory)
        {
            foreach (var key in memoryData.Keys)
            {
                ProfileValue pv = memoryData[key];
                // Example: key "laps" holding int 3 becomes "laps.type.2=value=3-key-". Every
                // entry, including the last, ends with the entry separator.
                data += key + keyTypeSeperator + pv.type + keyValueSeperator + pv.value.ToString() + typedKeysSeperator;
            }
        }

		if(Manager.Instance != null)
		if(!Manager.Instance.Release)
        Debug.Log(" dump = " + data);

        return data;
    }

    public bool Validate(string data)
    {
        return false;
    }

    public void Set(string data)
    {
        string[] keys = data.Split(new string[] { typedKeysSeperator }, System.StringSplitOptions.None);

        for (int i = 0; i < keys.Length; i++)
        {
            // That trailing separator leaves one empty piece at the end, which is skipped, so an
            // empty string sets nothing. An empty piece anywhere else fails the check below.
            if (keys[i] == string.Empty && (i == (keys.Length - 1))) continue;

            // The value starts after the first "=value=", so a value may contain that text but the
            // key part may not.
            int index = keys[i].IndexOf(keyValueSeperator);
            if (index == -1)
            {
                Debug.LogError("Profile : pair key is not correct : data is " + data);
                // On a malformed entry Set logs and stops; entries before it are already applied,
                // later ones are not.
                return;
            }

            string[] keypairs = new string[2];

            keypairs[0] = keys[i].Substring(0, index);
            keypairs[1] = keys[i].Substring(index + keyValueSeperator.Length);

            if (keypairs.Length != 2)
            {
                Debug.LogError("Profile : pair key is not correct : data is " + data);
                return;
            }

            string[] typedkey = keypairs[0].Split(new string[] { keyTypeSeperator }, System.StringSplitOptions.None);
            if (typedkey.Length != 2)
            {
                Debug.LogError("Profile : incorrect typed key " + typedkey);
                return;
            }

            string objkey = typedkey[0];
            // Int32.Parse throws on a non-numeric type part. The number is cast to DataType, and
            // any value other than 1 to 3 is rejected by SetValue.
            int objtype = System.Int32.Parse(typedkey[1]);

            SetValue(objkey, (DataType)objtype, keypairs[1]);
        }
    }


    public void Merge(string data)
    {
    }

    public object GetValue(string key, int typeIndex)
    {
        Debug.LogError("Unknow key type ");
        return string.Empty;
    }

    /// <summary>
    /// For SaveLocally profiles this does nothing. Existing entries get the new value and type. Int
    /// and float text is parsed with Int32.Parse and Single.Parse, which throw on malformed text.
    /// </summary>
    public void SetValue(string key, DataType dataType, string val)
    {
        if (type == ProfileType.SaveMemory)
        {
            if (memoryData.ContainsKey(key))
            {
                if (dataType == DataType.StringType)
                {
                    memoryData[key].value = val;
                }
                else if (dataType == DataType.IntType)
                {
                    memoryData[key].value = System.Int32.Parse(val);
                }
                else if (dataType == DataType.FloatType)
                {
                    memoryData[key].value = System.Single.Parse(val);
                }
                else
                {
                    Debug.LogError("Profile : Unknow key type " + key + " " + type);
                    return;
                }

                memoryData[key].type = (int)dataType;
            }
            else
            {
                ProfileValue pv = new ProfileValue();
                if (dataType == DataType.StringType)
                {
                    pv.value = val;
                }
                else if (dataType == DataType.IntType)
                {
                    pv.value = System.Int32.Parse(val);
                }
                else if (dataType == DataType.FloatType)
                {
                    pv.value = System.Single.Parse(val);
                }
                else
                {
                    Debug.LogError("Profile : Unknow key type " + key + " " + type);
                    return;
                }

                pv.type = (int)dataType;
                memoryData[key] = pv;
            }
        }

    }

    /// <summary>
    /// type holds the DataType number; value holds the boxed string, int or float.
    /// </summary>
    private class ProfileValue
    {
        public int type;
        public object value;
    };

}
