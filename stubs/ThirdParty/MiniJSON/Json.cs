// Stand-in for MiniJSON: parses with System.Text.Json into Dictionary<string, object>, List<object>, long, double, bool, string, null.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Parses JSON into dictionaries, lists and scalars; unlike MiniJSON, null input throws here.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
		}

		private static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
