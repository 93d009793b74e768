namespace Core.Helpers
{
    /// <summary>
    /// JSON text to Dictionary&lt;string, object&gt;, List&lt;object&gt;, numbers, bools, strings.
    /// </summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return MiniJSON.Json.Deserialize(json);
        }
    }
}
