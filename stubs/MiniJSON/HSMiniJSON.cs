// Stand-in for the MiniJSON copy shipped as HSMiniJSON: Json.Serialize/Deserialize handed on to
// Newtonsoft.Json, giving what MiniJSON gives (Dictionary<string, object>, List<object>, string,
// long, double, bool, null).
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string _json)
        {
            if (_json == null)
            {
                return null;
            }
            try
            {
                return ToPlain(JToken.Parse(_json));
            }
            catch (JsonReaderException)
            {
                // MiniJSON answers null for text it cannot read.
                return null;
            }
        }

        public static string Serialize(object _value)
        {
            return JsonConvert.SerializeObject(_value);
        }

        private static object ToPlain(JToken _token)
        {
            switch (_token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)_token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)_token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    return _token.Value<long>();
                case JTokenType.Float:
                    return _token.Value<double>();
                case JTokenType.Boolean:
                    return _token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return _token.ToString();
            }
        }
    }
}
