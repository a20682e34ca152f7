// Stand-in for Unity's engine (UnityEngine): Debug (prints to the console), Screen, SystemInfo and Handheld as plain values.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			(type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception, LogType.Exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static int sleepTimeout { get; set; } = -2;
		// Also the host's way to set the screen size.
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "PC";
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		// Host API (stand-in only): the last movie played.
		public static string LastMovie { get; set; }
		// No video output: the movie is reported and counts as played to its end.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Console.WriteLine("Handheld.PlayFullScreenMovie: " + path);
			LastMovie = path;
			return true;
		}
	}
}
