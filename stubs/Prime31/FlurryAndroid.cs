// Stand-in for the Flurry analytics plug-in for Android (FlurryAndroid): events are kept in a local, readable list; nothing is sent.
using System.Collections.Generic;
using System.Linq;

public static class FlurryAndroid
{
	// Host API (stand-in only): one line per call, e.g. "Take Photo", "Quiz {Correct Ans=3, Wrong Ans=1}",
	// "Arabic (timed)", "session ended". The host may read or clear it.
	public static readonly List<string> loggedEvents = new List<string>();

	public static void logEvent(string eventName) { loggedEvents.Add(eventName); }
	public static void logEvent(string eventName, bool isTimed) { loggedEvents.Add(isTimed ? eventName + " (timed)" : eventName); }

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		loggedEvents.Add(eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
	}

	public static void onEndSession() { loggedEvents.Add("session ended"); }
}
