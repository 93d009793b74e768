using System.Collections.Generic;


namespace Gen {
public static class SortedDictionaryEx {
	/// <summary>
	/// The entry with the least key greater than the given one, or the default entry (null value)
	/// when there is none.
	/// </summary>
	public static KeyValuePair<float, string> HigherEntry(this SortedDictionary<float, string> map, float key) {
		foreach (KeyValuePair<float, string> entry in map) {
			if (entry.Key > key) {
				return entry;
			}
		}
		return default(KeyValuePair<float, string>);
	}
}}
