// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): calls go to the Device stand-in.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		private readonly Func<string, object[], object> _answer;

		internal AndroidJavaObject(Func<string, object[], object> answer) { _answer = answer; }

		public void Call(string methodName, params object[] args) { _answer(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)_answer(methodName, args); }
		public T Get<T>(string fieldName) { return (T)_answer(fieldName, null); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base((name, args) =>
		{
			if (className == "com.unity3d.player.UnityPlayer" && name == "currentActivity") return Device.activity;
			throw new Exception("java.lang.NoSuchFieldError: " + className + "." + name);
		}) { }

		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
	}

	/// <summary>A Java interface implemented in C#: the device calls its methods by name.</summary>
	public class AndroidJavaProxy
	{
		public AndroidJavaProxy(string javaInterface) { }

		internal void Invoke(string methodName)
		{
			GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null);
		}
	}
}
