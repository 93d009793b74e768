// Stand-in for Unity's Instantiate: deep-copies a hierarchy's serialized state, remapping references
// inside the copied hierarchy to the copies, then wakes the copy's scripts if it is active in the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a hierarchy in two passes: Build makes each object, transform and blank component,
	/// mapping every original to its copy, then CopyFields fills the serialized fields through that
	/// map, so references inside the copied tree point at copies and outside ones stay shared. The
	/// copy is then placed and woken by replaying its activation from all off.
	/// </summary>
	internal static class Cloner
	{
		private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject;
			var comp = original as Component;
			if (go == null && comp == null) return CloneAsset(original);
			var source = go ?? comp.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copy = Build(source, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			var t = copy.transform;
			var src = source.transform;
			t.localPosition = src.localPosition; t.localRotation = src.localRotation; t.localScale = src.localScale;
			copy.name = source.name + "(Clone)";
			if (parent != null)
			{
				t._parent = parent;
				parent.children.Add(t);
				if (worldPositionStays) { t.position = src.position; t.rotation = src.rotation; }
			}
			else Engine.Register(copy);
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			var states = Engine.ActiveStates(copy).Select(kv => new KeyValuePair<GameObject, bool>(kv.Key, false)).ToList();
			Engine.ApplyActivation(states);
			return go != null ? (Object)copy : (Object)map[comp];
		}

		private static GameObject Build(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name, false);
			copy._activeSelf = source._activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			map[source.transform] = copy.transform;
			var st = (RectTransform)source.transform;
			var ct = (RectTransform)copy.transform;
			ct.sizeDelta = st.sizeDelta; ct.anchorMin = st.anchorMin; ct.anchorMax = st.anchorMax; ct.pivot = st.pivot;
			foreach (var c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform)
			{
				var cc = Build(child.gameObject, map);
				var t = cc.transform;
				t.localPosition = child.localPosition; t.localRotation = child.localRotation; t.localScale = child.localScale;
				t._parent = copy.transform;
				copy.transform.children.Add(t);
			}
			return copy;
		}

		/// <summary>Serialized fields: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		private static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
			{
				var value = f.GetValue(from);
				// Unity serializes none of the game's other classes: the copy keeps what its own field initializer made.
				var type = value == null ? null : value.GetType();
				if (type != null && type.IsClass && type.Assembly != typeof(Object).Assembly && !(value is Object || value is string || value is IEnumerable) && !type.IsDefined(typeof(SerializableAttribute), false)) continue;
				f.SetValue(to, CopyValue(value, map));
			}
		}

		private static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
			var o = value as Object;
			if (o != null)
			{
				object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			var array = value as Array;
			if (array != null)
			{
				var n = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) n.SetValue(CopyValue(array.GetValue(i), map), i);
				return n;
			}
			var list = value as IList;
			if (list != null && type.IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(type);
				foreach (var item in list) n.Add(CopyValue(item, map));
				return n;
			}
			if (type.IsValueType && type.Namespace == "UnityEngine") return value;
			if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
			var copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
			foreach (var f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
			return copy;
		}

		private static Object CloneAsset(Object original)
		{
			var copy = (Object)Activator.CreateInstance(original.GetType(), true);
			// Only serialized fields are copied, so a cloned Material starts without its colors
			// and textures and a cloned Texture2D with zero size, whereas Unity's Instantiate
			// copies the whole asset.
			foreach (var f in SerializedFields(original.GetType())) f.SetValue(copy, f.GetValue(original));
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
