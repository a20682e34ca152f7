/*
 * Holds the configuration lists that ConfigManager applies. Each entry has a key, a data type, a
 * value as text and a rule for when it overwrites a stored value. The static GetInt and GetFloat
 * return 0 and GetString returns an empty string, whatever the key.
 */
using UnityEngine;
using System.Collections.Generic;


public class Config : MonoBehaviour 
{

	[System.Serializable]
	public class ConfigValue
	{
		public string key;
		public DataChunk.DataType type;
		public string value;
		
		public ChangeType change;
		
	}
	
	public enum ChangeType
	{
		IfNotFound,
		AlwayesOverride
	}
	
	DataChunk data;
	
	public List<ConfigValue> configList;
	public List<ConfigValue> commonList;
	public List<ConfigValue> playerPrefList;
	
	public static int GetInt(string key)
	{
		return 0;
	}
	
	public static float GetFloat(string key)
	{
		return 0;
	}
	
	public string GetString(string key)
	{
		return string.Empty;
	}
}
