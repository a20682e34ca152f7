// Stand-in for the Prime31 Facebook and Twitter plug-ins for Android: no account is ever signed in here, a login
// attempt answers with its failure event, and nothing is sent anywhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action loggedOutEvent;

	internal static void LoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }
	internal static void LoggedOut() { if (loggedOutEvent != null) loggedOutEvent(); }
}

public static class FacebookAndroid
{
	internal static string appId;

	public static void init(string appId) { FacebookAndroid.appId = appId; }
	public static bool isSessionValid() { return false; }

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		// The failure event is raised synchronously, before this call returns, so handlers must
		// already be subscribed; the plug-in reports its login result later, from the native side.
		FacebookManager.LoginFailed("Facebook login is not available on this host");
	}

	public static void logout() { FacebookManager.LoggedOut(); }

	public static void showPostMessageDialogWithOptions(string link, string linkName, string linkToImage, string caption)
	{
		Debug.Log("Facebook post dialog not shown (no session): " + link);
	}
}

public class Facebook
{
	public static Facebook instance { get; } = new Facebook();

	// Every request answers at once with an error and no result, since there is no session.
	public void graphRequest(string graphPath, Action<string, object> completionHandler)
	{
		if (completionHandler != null) completionHandler("no valid Facebook session for " + graphPath, null);
	}

	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		if (completionHandler != null) completionHandler("no valid Facebook session: image not posted", null);
	}
}

public static class TwitterAndroidManager
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;

	internal static void LoginFailed(string error) { if (loginDidFailEvent != null) loginDidFailEvent(error); }
}

public static class TwitterAndroid
{
	internal static string consumerKey, consumerSecret;

	public static void init(string consumerKey, string consumerSecret)
	{
		TwitterAndroid.consumerKey = consumerKey;
		TwitterAndroid.consumerSecret = consumerSecret;
	}

	public static bool isLoggedIn() { return false; }
	public static void logout() { }
	/// <summary>
	/// As with the Facebook login, the failure event is raised within this call rather than on a
	/// later frame.
	/// </summary>
	public static void showLoginDialog() { TwitterAndroidManager.LoginFailed("Twitter login is not available on this host"); }

	// Not signed in: the request is dropped, so requestSucceededEvent never comes.
	public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
	{
		Debug.Log("Twitter request not sent (not logged in): " + methodType + " " + path);
	}

	public static void postUpdateWithImage(string update, byte[] image)
	{
		Debug.Log("Twitter update not sent (not logged in)");
	}
}

public static class ResultLogger
{
	// Logs a plug-in result (Hashtable, ArrayList, string, ...) as readable text.
	public static void logObject(object result) { Debug.Log(Format(result)); }

	static string Format(object value)
	{
		if (value == null) return "null";
		if (value is string s) return s;
		var sb = new StringBuilder();
		if (value is IDictionary dict)
		{
			sb.Append('{');
			foreach (DictionaryEntry e in dict) sb.Append(sb.Length > 1 ? ", " : "").Append(e.Key).Append(": ").Append(Format(e.Value));
			return sb.Append('}').ToString();
		}
		if (value is IEnumerable list)
		{
			sb.Append('[');
			foreach (object item in list) sb.Append(sb.Length > 1 ? ", " : "").Append(Format(item));
			return sb.Append(']').ToString();
		}
		return value.ToString();
	}
}
