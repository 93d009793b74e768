// Stand-in for the Unity engine's player loop: the host API that runs frames, the lifecycle messages,
// coroutines, Invoke and destruction. Time is simulated: each frame advances it by Engine.FrameStep.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the simulated player loop for the host: Frame advances time, then runs queued Start
	/// calls, FixedUpdate, the physics hook, Update, timers and Invoke, LateUpdate and the
	/// coroutine resumes between them, and finally destroys what was queued. Scripts are found by
	/// walking the registered root objects, and lifecycle messages are looked up by name through a
	/// reflection cache. Each coroutine keeps a stack of nested enumerators and what it waits on,
	/// and Resume steps those whose wait is over.
	/// </summary>
	internal sealed class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator root;
		public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public object wait;
		public float waitUntil;
		public int lastStep = -1;
		public bool done;
	}

	public static class Engine
	{
		/// <summary>Simulated seconds per frame.</summary>
		public static float FrameStep = 1f / 30f;
		/// <summary>Folder that holds persistentDataPath and the PlayerPrefs file.</summary>
		public static string DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "elrivex-data");
		public static bool QuitRequested;
		/// <summary>Hooks of other engine parts: input at frame start, physics each fixed step.</summary>
		internal static Action beforeFrame, physicsStep;

		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<Routine> routines = new List<Routine>();
		private static readonly List<Component> startQueue = new List<Component>();
		private static readonly List<KeyValuePair<float, Action>> timed = new List<KeyValuePair<float, Action>>();
		private static readonly List<Invocation> invocations = new List<Invocation>();
		private static readonly List<Object> pendingDestroy = new List<Object>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		private sealed class Invocation
		{
			public MonoBehaviour owner; public string method; public float time; public float repeat;
		}

		// ---- host API ----

		public static void Frame()
		{
			Time.Advance(FrameStep);
			if (beforeFrame != null) beforeFrame();
			RunStarts();
			// FixedUpdate and the physics hook run exactly once per frame here; Unity runs them as
			// many times as its fixed timestep needs, which can be zero or several per frame.
			foreach (var b in Behaviours()) Message(b, "FixedUpdate");
			if (physicsStep != null) physicsStep();
			Resume(r => r.wait is WaitForFixedUpdate);
			RunStarts();
			foreach (var b in Behaviours()) Message(b, "Update");
			RunTimed();
			Resume(r => !(r.wait is WaitForFixedUpdate) && !(r.wait is WaitForEndOfFrame) && Ready(r));
			foreach (var b in Behaviours()) Message(b, "LateUpdate");
			Resume(r => r.wait is WaitForEndOfFrame, true);
			var dying = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (var o in dying) DestroyNow(o);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Runs frames as fast as it can until the condition holds or the simulated timeout passes; while
		/// network replies are pending, a frame waits for them up to its step of wall-clock time, so simulated time
		/// does not run ahead of the replies.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 60f)
		{
			float end = Time.realtimeSinceStartup + timeoutSeconds;
			while (!condition())
			{
				if (Time.realtimeSinceStartup >= end || QuitRequested) return false;
				var clock = Stopwatch.StartNew();
				while (clock.Elapsed.TotalSeconds < FrameStep && routines.Any(r => r.wait is AsyncOperation && !((AsyncOperation)r.wait).isDone)) System.Threading.Thread.Sleep(1);
				Frame();
			}
			return true;
		}

		public static void RunFor(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			RunUntil(() => Time.realtimeSinceStartup >= end, seconds + 1f);
		}

		/// <summary>Runs frames paced to the wall clock until stop() or Application.Quit.</summary>
		public static void RunRealtime(Func<bool> stop)
		{
			var clock = Stopwatch.StartNew();
			double next = 0;
			while (!QuitRequested && !stop())
			{
				Frame();
				next += FrameStep;
				var wait = next - clock.Elapsed.TotalSeconds;
				if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		/// <summary>Destroys every scene object, stops all routines and restarts the clock (for a fresh start in one process).</summary>
		public static void Reset()
		{
			foreach (var go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); routines.Clear(); startQueue.Clear(); timed.Clear(); invocations.Clear(); pendingDestroy.Clear();
			QuitRequested = false;
			Time.Reset();
		}

		public static IEnumerable<GameObject> Roots() { return roots.ToArray(); }

		// ---- scene membership and activation ----

		internal static void Register(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static bool IsRegistered(GameObject go) { return roots.Contains(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			var all = new List<GameObject>();
			foreach (var r in roots.ToArray()) Subtree(r, all);
			return all;
		}

		private static void Subtree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (var c in go.transform.children.ToArray()) Subtree(c.gameObject, into);
		}

		internal static void Reparented(GameObject go, bool wasRoot)
		{
			if (go.transform.parent != null) roots.Remove(go);
			else if (!wasRoot && !go.isAsset) Register(go);
		}

		internal static List<KeyValuePair<GameObject, bool>> ActiveStates(GameObject go)
		{
			var all = new List<GameObject>();
			Subtree(go, all);
			return all.Select(g => new KeyValuePair<GameObject, bool>(g, g.activeInHierarchy)).ToList();
		}

		internal static void ApplyActivation(List<KeyValuePair<GameObject, bool>> before)
		{
			foreach (var kv in before)
			{
				var go = kv.Key;
				bool now = go.activeInHierarchy;
				if (now == kv.Value) continue;
				foreach (var c in go.components.ToArray())
				{
					if (now) Wake(c);
					else
					{
						var b = c as Behaviour;
						if (b != null && b.enabled) Message(c, "OnDisable");
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
					}
				}
			}
		}

		internal static void Wake(Component c)
		{
			if (!(c is MonoBehaviour) || c.destroyed || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; Message(c, "Awake"); }
			if (((Behaviour)c).enabled && !c.destroyed && c.gameObject.activeInHierarchy)
			{
				Message(c, "OnEnable");
				if (!c.started && !startQueue.Contains(c)) startQueue.Add(c);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour)) return;
			if (b.enabled) Wake(b);
			else Message(b, "OnDisable");
		}

		private static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				var batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (var c in batch)
				{
					if (c.started || c.destroyed || !((Behaviour)c).isActiveAndEnabled) continue;
					c.started = true;
					var result = Message(c, "Start") as IEnumerator;
					if (result != null) StartCoroutine((MonoBehaviour)c, result);
				}
			}
		}

		private static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components)
				{
					var m = c as MonoBehaviour;
					if (m != null && m.enabled && m.started && !m.destroyed) list.Add(m);
				}
			}
			return list;
		}

		// ---- messages ----

		private static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a lifecycle message if the script has it; an exception is logged, as Unity does.</summary>
		internal static object Message(Component target, string name)
		{
			var m = Find(target.GetType(), name, 0);
			return m == null ? null : Invoke(m, target, null);
		}

		/// <summary>SendMessage: the method with one parameter when an argument is given, else none.</summary>
		internal static object Call(Component target, string name, object arg)
		{
			var m = (arg != null ? Find(target.GetType(), name, 1) : null) ?? Find(target.GetType(), name, 0);
			// With no argument a one-parameter method is still used and receives null, so Invoke
			// reaches methods that Unity's Invoke would not, since Unity only invokes methods
			// without parameters.
			if (m == null && arg == null) m = Find(target.GetType(), name, 1);
			if (m == null) return null;
			return Invoke(m, target, m.GetParameters().Length == 1 ? new[] { arg } : null);
		}

		/// <summary>Sends OnApplicationPause/OnApplicationFocus to every active script, as the host decides.</summary>
		public static void SendToAll(string message, bool value)
		{
			foreach (var b in Behaviours()) Call(b, message, value);
		}

		private static object Invoke(MethodInfo m, object target, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var r = new Routine { owner = owner, root = routine };
			r.stack.Push(routine);
			var handle = new Coroutine { routine = r };
			routines.Add(r);
			Step(r);
			return handle;
		}

		internal static void StopCoroutine(Coroutine c) { if (c != null && c.routine != null) c.routine.done = true; }
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator e) { foreach (var r in routines) if (r.owner == owner && r.root == e) r.done = true; }
		internal static void StopCoroutines(MonoBehaviour owner) { foreach (var r in routines) if (ReferenceEquals(r.owner, owner)) r.done = true; }

		private static void Step(Routine r)
		{
			r.lastStep = Time.frameCount;
			r.wait = null;
			while (!r.done)
			{
				var top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					r.done = true;
					break;
				}
				if (!moved)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) r.done = true;
					continue;
				}
				var y = top.Current;
				var nested = y as IEnumerator;
				if (nested != null) { r.stack.Push(nested); continue; }
				r.wait = y;
				var s = y as WaitForSeconds;
				if (s != null) r.waitUntil = Time.time + s.seconds;
				return;
			}
			routines.Remove(r);
		}

		private static bool Ready(Routine r)
		{
			if (r.wait is WaitForSeconds) return Time.time >= r.waitUntil;
			var c = r.wait as Coroutine;
			if (c != null) return c.routine == null || c.routine.done;
			var a = r.wait as AsyncOperation;
			if (a != null) return a.isDone;
			return true;
		}

		private static void Resume(Func<Routine, bool> due, bool sameFrame = false)
		{
			foreach (var r in routines.ToArray())
			{
				if (r.done) { routines.Remove(r); continue; }
				if (r.owner == null || !r.owner.gameObject.activeInHierarchy) { r.done = true; routines.Remove(r); continue; }
				if ((sameFrame || r.lastStep < Time.frameCount) && due(r)) Step(r);
			}
		}

		// ---- Invoke, timers, destruction ----

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invocations.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invocations.Any(i => ReferenceEquals(i.owner, owner) && i.method == method);
		}

		internal static void Schedule(float delay, Action action) { timed.Add(new KeyValuePair<float, Action>(Time.time + delay, action)); }

		private static void RunTimed()
		{
			foreach (var t in timed.Where(t => t.Key <= Time.time).ToArray())
			{
				timed.Remove(t);
				t.Value();
			}
			foreach (var i in invocations.ToArray())
			{
				if (i.owner == null) { invocations.Remove(i); continue; }
				// As in Unity, an invoke also fires while its object is inactive.
				if (i.time > Time.time) continue;
				if (i.repeat < 0) invocations.Remove(i);
				else i.time += Math.Max(i.repeat, FrameStep);
				// A method that is not found is skipped silently here, where Unity logs an error
				// for the invoke.
				Call(i.owner, i.method, null);
			}
		}

		internal static void DestroyAtEndOfFrame(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			var comp = obj as Component;
			if (go == null && comp == null) { obj.destroyed = true; return; }
			// Destroying a Transform removes its whole GameObject here; Unity refuses and logs an
			// error instead.
			if (comp != null && comp is Transform) { DestroyNow(comp.gameObject); return; }
			var objects = new List<GameObject>();
			if (go != null) Subtree(go, objects);
			var comps = go != null ? objects.SelectMany(g => g.components).ToList() : new List<Component> { comp };
			foreach (var c in comps)
			{
				var b = c as MonoBehaviour;
				if (b != null && b.enabled && c.gameObject.activeInHierarchy) Message(c, "OnDisable");
			}
			foreach (var c in comps) if (c is MonoBehaviour && c.awoken) Message(c, "OnDestroy");
			foreach (var c in comps)
			{
				c.destroyed = true;
				if (c is MonoBehaviour) { StopCoroutines((MonoBehaviour)c); CancelInvoke((MonoBehaviour)c, null); }
			}
			if (go != null)
			{
				foreach (var g in objects) g.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
			}
			else comp.gameObject.components.Remove(comp);
		}
	}
}
