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
            return GameSparks.Core.GSJson.ToPlain(_token);
        }
    }
}
