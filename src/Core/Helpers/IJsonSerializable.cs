/*
 * Contract for types that expose their state as a string-keyed dictionary of values.
 */
using System.Collections.Generic;

namespace Core.Helpers
{
    public interface IJsonSerializable
    {
        Dictionary<string, object> ToDictionary();
    }
}
