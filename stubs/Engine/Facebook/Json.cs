// Stand-in for the Facebook SDK's MiniJSON: JSON text to and from Dictionary<string, object>, List<object>, long, double, string, bool.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double
        };

        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                return Plain(JsonConvert.DeserializeObject<JToken>(json, settings));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            // Any other object is written by Newtonsoft as a JSON object of its public members,
            // where MiniJSON writes its ToString() as a string.
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }

        private static object Plain(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array:
                    return token.Select(Plain).ToList();
                case JTokenType.Integer:
                    object value = ((JValue)token).Value;
                    return value is long ? value : (object)(double)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return (string)token;
            }
        }
    }
}
