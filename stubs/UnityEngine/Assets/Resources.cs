// Stand-in for UnityEngine.Resources: reads the repository's Resources/ folder (Host.ResourcesPath).
// <path>.prefab.json builds a prefab asset (see PrefabLoader), <path>.txt|.json|.bytes a TextAsset; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>A missing prefab or text gives null; art of any other type is always a placeholder named after the path.</summary>
		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				var go = (GameObject)Cached(path + ".prefab.json", file => PrefabLoader.Load(file, path));
				if (go == null && type == typeof(Object)) return Load(path, typeof(TextAsset));
				return go == null || type == typeof(GameObject) || type == typeof(Object) ? go : (Object)go.GetComponent(type);
			}
			if (type == typeof(TextAsset))
			{
				foreach (var ext in new[] { ".txt", ".json", ".bytes" })
				{
					var text = Cached(path + ext, file => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) });
					if (text != null) return text;
				}
				return null;
			}
			Object art;
			var key = type.FullName + ":" + path;
			if (!cache.TryGetValue(key, out art) || art == null) cache[key] = art = PrefabLoader.Placeholder(type, Path.GetFileName(path), null, 0);
			return art;
		}

		private static Object Cached(string relative, Func<string, Object> make)
		{
			var file = Path.Combine(Host.ResourcesPath, relative);
			Object o;
			if (cache.TryGetValue(file, out o) && o != null) return o;
			if (!File.Exists(file)) return null;
			return cache[file] = make(file);
		}
	}
}
