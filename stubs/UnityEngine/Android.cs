// Stand-in for Unity's Android bridge (UnityEngine): there is no Java side here; calls are logged and answer defaults.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string m_className;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_className = className;
		}

		public void Call(string methodName, params object[] args) { Debug.Log("AndroidJavaObject " + m_className + "." + methodName + " (no Java here)"); }
		/// <summary>
		/// Calls only log and return default(T) here, unlike Unity, which invokes the Java method
		/// through JNI.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Call(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Call(methodName, args); return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
