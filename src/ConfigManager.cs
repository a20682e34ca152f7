/*
 * Loads the Config asset named configFileName from Resources at Awake and writes its entries into
 * player preferences. The common list goes to the "Common" profile, the config list to the current
 * profile, and the player-pref list to the empty profile, in that order. UILabelDynamic.Refresh
 * then runs. If the asset is missing, the error is logged and nothing is written.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;


public class ConfigManager : MonoBehaviour 
{
	public static Config config;
		
	public static string configFileName = "configFile";
		
	// Use this for initialization
	void Awake () 
	{
		config = Resources.Load(configFileName, typeof(Config)) as Config;
		
		if(config == null)
		{
			Debug.LogError("unable to find config file " + configFileName);
			return;
		}

		DoConfig("Common");
		DoConfig(PlayerPrefsWrapper.GetCurrentProfile());
		DoConfig(string.Empty);
		
		UILabelDynamic.Refresh();
	}
	
	void Start () {
		
	}	
	
	public static void DoConfig(string profile, List<Config.ConfigValue> list)
	{
		for(int i = 0; i < list.Count; i++)
		{
			Config.ConfigValue value = list[i];
			
			switch (value.type)
			{
				case DataChunk.DataType.FloatType:
					// An entry is written when it is IfNotFound and the profile lacks the key, or
					// when it is AlwayesOverride. For example, key "MusicVolume", value "0.75",
					// IfNotFound sets 0.75 only in a profile that has no such key yet.
					if((value.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, value.key)) 
						|| value.change == Config.ChangeType.AlwayesOverride)
					{
						float tmpFloat;
		
						// Unparsable text is skipped silently. Parsing uses the invariant
						// culture.
						if(float.TryParse(value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out tmpFloat))
						{
							PlayerPrefsWrapper.SetFloatToProfile(profile, value.key, tmpFloat);
						}
					}
					break;
				case DataChunk.DataType.IntType:
					if((value.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, value.key)) 
						|| value.change == Config.ChangeType.AlwayesOverride)
					{
						int tmpInt;
		
						// Unlike the float case, this parse uses the current culture, and text
						// that does not parse is skipped.
						if(int.TryParse(value.value, out tmpInt))
						{
							PlayerPrefsWrapper.SetIntToProfile(profile, value.key, tmpInt);
						}
					}
					break;
				case DataChunk.DataType.StringType:
					if((value.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, value.key)) 
						|| value.change == Config.ChangeType.AlwayesOverride)
					{
						string tmpString = value.value;
						
						if(tmpString != null)
						{
							PlayerPrefsWrapper.SetStringToProfile(profile, value.key, tmpString);
						}
					}
					break;
				case DataChunk.DataType.TextureType:
					if((value.change == Config.ChangeType.IfNotFound && !PlayerPrefsWrapper.HasKeyInProfile(profile, value.key)) 
						|| value.change == Config.ChangeType.AlwayesOverride)
					{
						// For textures, the value is a Resources path. A texture that fails to
						// load is skipped.
						Texture2D tmpTexture = Resources.Load(value.value, typeof(Texture2D)) as Texture2D;
						
						if(tmpTexture != null)
						{
							PlayerPrefsWrapper.SetIconToProfile(profile, value.key, tmpTexture);							
						}
					}
					break;
				default:
					break;
			}
		}
	}
	
	public static void DoConfig(string profile)
	{
		if(config == null)
		{
			return;
		}
		
		// The empty string selects playerPrefList and "Common" selects commonList. Any other name,
		// such as the current profile, selects configList.
		if(profile == string.Empty)
		{
			DoConfig(profile, config.playerPrefList);
		}
		else if(profile == "Common")
		{
			DoConfig(profile, config.commonList);
		}
		else 
		{
			DoConfig(profile, config.configList);
		}
		
	}
	

}
