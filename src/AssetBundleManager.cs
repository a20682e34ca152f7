using UnityEngine;
using System.Collections.Generic;

using System;
using System.IO;

public class AssetBundleManager
{
	public static Dictionary<string, WWW> bundles = new Dictionary<string, WWW>();

	public static string GetPath(string file)
	{
		string platform = Application.platform.ToString();
		
		if(platform.Contains("Editor"))
		{
			platform = "Android";
		}
		
		// For file "level" on Android this gives streamingAssetsPath/level_android.assetbundle;
		// editor platforms name the Android bundle.
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, file + "_" + platform.ToLower() + ".assetbundle");
		
		if (Application.platform != RuntimePlatform.OSXWebPlayer 
			&& Application.platform != RuntimePlatform.WindowsWebPlayer
			&& !path.Contains("://"))
		{
			path = "file://" + path;
		}

		return path;
	}
 
    public static WWW Get(string file)
    {
		// Requests are cached by file name, so the same WWW, which may still be downloading, is
		// returned until Unload removes it.
		if (bundles.ContainsKey(file))
            return bundles[file]; 
 
		string path = GetPath(file);
		if(Manager.Instance != null && !Manager.Instance.Release)
		{
	    	Debug.Log("Loading " + path + " ...");
		}
		
        WWW bundle = new WWW(path);        
        bundles[file] = bundle;
        return bundle;
    }
 
    public static void Unload(string file)
    {
        if (bundles.ContainsKey(file))
        {
            // Passing true also destroys the objects loaded from the bundle.
            bundles[file].assetBundle.Unload(true);
            bundles.Remove(file);
        }
    }
}
