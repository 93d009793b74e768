// Stand-in for UnityEngine.GameObject: components, activation and hierarchy lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		private readonly RectTransform _transform;
		internal bool _activeSelf = true;
		/// <summary>A prefab asset (from Resources) lives outside the scene: its scripts never wake.</summary>
		internal bool isAsset;
		/// <summary>
		/// Any string can be assigned here, unlike Unity, whose tag setter throws for a tag not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// No range check here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var t in components) AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = new RectTransform();
			_transform.gameObject = this;
			components.Add(_transform);
			if (register) Engine.Register(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !_activeSelf) return false;
				var p = _transform.parent;
				return p == null ? Engine.IsRegistered(this) : p.gameObject.activeInHierarchy;
			}
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			var before = Engine.ActiveStates(this);
			_activeSelf = value;
			Engine.ApplyActivation(before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return _transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var r in new[] { req.m_Type0, req.m_Type1 })
					if (r != null && GetComponent(r) == null) AddComponent(r);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type, false).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}

		private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go._activeSelf) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.transform) Collect(child.gameObject, type, includeInactive, found);
		}

		/// <summary>
		/// Walks up through every parent, active or not; Unity's GetComponentInParent without
		/// includeInactive returns only components on active objects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null && (object)c is Component && (Component)(object)c) return c;
			}
			return default(T);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		public void SendMessage(string methodName, object value)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour) Engine.Call(c, methodName, value);
		}

		/// <summary>Finds an active object by name, or by a path of names from a root ("A/B/C").</summary>
		public static GameObject Find(string name)
		{
			var parts = name.Trim('/').Split('/');
			foreach (var go in Engine.Roots())
			{
				if (!go.activeInHierarchy) continue;
				if (parts.Length > 1)
				{
					if (go.name != parts[0]) continue;
					var t = go.transform.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				else
				{
					var hit = Search(go, name);
					if (hit != null) return hit;
				}
			}
			return null;
		}

		private static GameObject Search(GameObject go, string name)
		{
			if (!go.activeInHierarchy) return null;
			if (go.name == name) return go;
			foreach (Transform child in go.transform)
			{
				var hit = Search(child.gameObject, name);
				if (hit != null) return hit;
			}
			return null;
		}
	}
}
