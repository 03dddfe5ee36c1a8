using System.Collections.Generic;
using Newtonsoft.Json;

// Turns analytics dictionaries into the JSON text that an analytics event parameter holds.
public static class AnalyticsUtils
{
    public static string DictionaryToJsonString<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
    {
        return JsonConvert.SerializeObject(dictionary);
    }
}
