// Stand-in for UnityEngine.Object: Unity's fake null, names, Instantiate, Destroy and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		private static int _nextId;
		private readonly int _id = ++_nextId;
		internal bool destroyed;
		private string _name;

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID() { return _id; }

		private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			var o = other as Object;
			return o == this || (other == null && destroyed);
		}

		public override int GetHashCode() { return _id; }

		/// <summary>
		/// Uses the short type name, while Unity's ToString puts the namespace-qualified type name
		/// in the brackets, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, position, rotation); }
		// The game's prefab handles (GameObjectAsset) convert to GameObject, and their callers use the copy as one.
		public static GameObject Instantiate(GameObject original) { return Instantiate<GameObject>(original); }
		public static GameObject Instantiate(GameObject original, Transform parent) { return Instantiate<GameObject>(original, parent); }
		public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) { return Instantiate<GameObject>(original, parent, worldPositionStays); }
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) { return Instantiate<GameObject>(original, position, rotation); }
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) { return Instantiate<GameObject>(original, position, rotation, parent); }
		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) Engine.Schedule(t, () => Destroy(obj));
			else Engine.DestroyAtEndOfFrame(obj);
		}

		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		/// <summary>
		/// Does nothing in this stub; in Unity it moves the target's root object out of the current
		/// scene so that it survives scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.components)
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}
