// Stand-in for Unity's engine (UnityEngine): Android's Java bridge, a plain stand-in with no Java behind it: calls answer default
// values, and an object (AndroidJavaObject) where one is asked for, as Unity gives.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Answer<T>(); }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return Answer<T>(); }
		static T Answer<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(null) : default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
