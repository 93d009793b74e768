// Stand-in for UnityEngine.Events: UnityAction and UnityEvent with runtime and persistent (prefab-wired) listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A listener wired in a prefab: a method of a target object, called with the event's
	/// arguments when its parameters match them, else with the fixed argument, else with none.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public object argument;

		internal void Invoke(object[] args)
		{
			if (target == null) return;
			var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName).ToArray();
			var m = methods.FirstOrDefault(x => Fits(x, args)) ?? (argument != null ? methods.FirstOrDefault(x => x.GetParameters().Length == 1) : null)
				?? methods.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) { Debug.LogError("No method " + methodName + " on " + target); return; }
			var ps = m.GetParameters();
			object[] values = ps.Length == 0 ? null : Fits(m, args) ? args : new[] { Convert(argument, ps[0].ParameterType) };
			try { m.Invoke(target, values); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		private static bool Fits(MethodInfo m, object[] args)
		{
			var ps = m.GetParameters();
			if (args.Length == 0 || ps.Length != args.Length) return false;
			for (int i = 0; i < ps.Length; i++)
				if (args[i] != null && !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		private static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (type.IsEnum) return Enum.Parse(type, value.ToString());
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

		protected void Add(Delegate d) { _listeners.Add(d); }
		public void RemoveAllListeners() { _listeners.Clear(); }

		/// <summary>Calls the persistent listeners and returns the runtime ones to call next; an exception stops the rest.</summary>
		protected Delegate[] Raise(params object[] args)
		{
			foreach (var c in m_PersistentCalls.ToArray()) c.Invoke(args);
			return _listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { foreach (UnityAction a in Raise()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Raise(arg0)) a(arg0); }
	}
}
