// Stand-in for the GameSparks SDK's GSJson: JSON text to plain values (Dictionary<string, object>,
// List<object>, string, long, double, bool, null) and back, handed on to Newtonsoft.Json.
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public static class GSJson
    {
        public static object From(string _json)
        {
            if (string.IsNullOrEmpty(_json))
            {
                return null;
            }
            JToken token = JToken.Parse(_json);
            return ToPlain(token);
        }

        public static string To(object _value)
        {
            return JsonConvert.SerializeObject(ToSerializable(_value));
        }

        internal static object ToPlain(JToken _token)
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
                // JToken.Parse turns date-like strings into Date tokens by default, so such a
                // string comes back in Newtonsoft's ISO form rather than as it was written,
                // whereas a plain JSON parser returns the string unchanged.
                case JTokenType.Date:
                    return _token.ToString(Formatting.None).Trim('"');
                default:
                    return _token.ToString();
            }
        }

        /// <summary>Unwraps GSData values so the serializer sees plain dictionaries.</summary>
        internal static object ToSerializable(object _value)
        {
            GSData gsData = _value as GSData;
            if (gsData != null)
            {
                _value = gsData.BaseData;
            }
            IDictionary<string, object> dictionary = _value as IDictionary<string, object>;
            if (dictionary != null)
            {
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (KeyValuePair<string, object> pair in dictionary)
                {
                    result[pair.Key] = ToSerializable(pair.Value);
                }
                return result;
            }
            if (_value is IList && !(_value is string))
            {
                List<object> list = new List<object>();
                foreach (object item in (IList)_value)
                {
                    list.Add(ToSerializable(item));
                }
                return list;
            }
            return _value;
        }

        /// <summary>An object's values as the SDK hands them to the game: nested objects as GSData, also inside lists.</summary>
        internal static Dictionary<string, object> Nest(IDictionary<string, object> _data)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in _data)
            {
                result[pair.Key] = NestValue(pair.Value);
            }
            return result;
        }

        private static object NestValue(object _value)
        {
            GSData gsData = _value as GSData;
            IDictionary<string, object> dictionary = gsData != null ? gsData.BaseData : _value as IDictionary<string, object>;
            if (dictionary != null)
            {
                return new GSData(Nest(dictionary));
            }
            if (_value is IList && !(_value is string))
            {
                List<object> list = new List<object>();
                foreach (object item in (IList)_value)
                {
                    list.Add(NestValue(item));
                }
                return list;
            }
            return _value;
        }

        /// <summary>A deep copy of a value as plain JSON values (what the server would receive).</summary>
        internal static object Copy(object _value)
        {
            return From(To(_value));
        }
    }
}
