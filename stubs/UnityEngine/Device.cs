// Stand-in for Unity's engine (UnityEngine): Android's Java bridge, a plain stand-in with no Java behind it: calls answer default values.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void Call(string methodName, params object[] args) { }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
