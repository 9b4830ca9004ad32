/*
 * Reads values out of a JSON property bag and removes each key it reads, so later reads of the
 * same key find nothing. TakeDictionary and GetString return null for an absent key, and GetLong
 * returns 0.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

internal static partial class DictionaryHelpers
{
    public static IDictionary<string, string> TakeDictionary(JObject bag, string key)
    {
        JToken value;
        if (bag.TryGetValue(key, out value))
        {
            // This cast throws if the value under the key is not a JSON object. In that case the
            // key stays in the bag, because removal comes after the conversion.
            JObject nested = (JObject)(object)value;
            Dictionary<string, string> result = ((IEnumerable<KeyValuePair<string, JToken>>)nested)
                .ToDictionary(pair => pair.Key, pair => (string)pair.Value);
            bag.Remove(key);
            return result;
        }
        return null;
    }

    public static long GetLong(JObject bag, string key)
    {
        // Going through GetString removes the key even when parsing fails. For example, "abc"
        // yields 0 and the key is gone.
        string text = GetString(bag, key);
        if (!string.IsNullOrWhiteSpace(text))
        {
            long number;
            if (long.TryParse(text, out number))
            {
                return number;
            }
        }
        return 0L;
    }

    /// <summary>
    /// Takes the text stored under the key out of the bag, as TakeDictionary does; null when the
    /// key is absent.
    /// </summary>
    public static string GetString(JObject bag, string key)
    {
        JToken value;
        if (bag.TryGetValue(key, out value))
        {
            bag.Remove(key);
            return (string)value;
        }
        return null;
    }
}
