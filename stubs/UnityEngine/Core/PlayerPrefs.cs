// Stand-in for UnityEngine.PlayerPrefs: kept in a file under Engine.DataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, string> _values;
		private static string _loadedFrom;

		private static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }

		private static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null || _loadedFrom != FilePath)
				{
					_loadedFrom = FilePath;
					_values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Every setter writes the file at once; Unity writes to disk only on Save or at quit.
		/// </summary>
		public static void SetString(string key, string value) { Values[key] = value; Save(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// Reads any string that parses; Unity returns the default for a key stored as another
		/// type.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { int i; return int.TryParse(GetString(key, null), out i) ? i : defaultValue; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static float GetFloat(string key, float defaultValue) { float f; return float.TryParse(GetString(key, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f) ? f : defaultValue; }
		public static void SetFloat(string key, float value) { SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}
