// Stand-in for Unity's JsonUtility, written on Newtonsoft.Json with Unity's rules: an object is written as its
// serialized fields (public or [SerializeField], not [NonSerialized]; no properties, no dictionaries); a value that is
// not an object (array, string, number) at the top level has no fields and is written as "{}".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private sealed class UnityFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type _objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = _objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    List<MemberInfo> own = new List<MemberInfo>();
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || typeof(IDictionary).IsAssignableFrom(f.FieldType)) continue;
                        // Every public or [SerializeField] field is written whatever its type, and
                        // a null reference is written as null; Unity writes a field of a custom
                        // class only when that class is marked [Serializable], and writes a null
                        // one as an object holding default values.
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) own.Add(f);
                    }
                    members.InsertRange(0, own);
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo _member, MemberSerialization _memberSerialization)
            {
                JsonProperty p = base.CreateProperty(_member, _memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFieldsResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Include
        };

        private static bool IsObject(Type _type)
        {
            return !(_type.IsPrimitive || _type.IsEnum || _type == typeof(string) || _type == typeof(decimal) || typeof(IEnumerable).IsAssignableFrom(_type));
        }

        public static string ToJson(object _obj) { return ToJson(_obj, false); }

        public static string ToJson(object _obj, bool _prettyPrint)
        {
            if (_obj == null || !IsObject(_obj.GetType())) return "{}";
            return JsonConvert.SerializeObject(_obj, _prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string _json) { return (T)FromJson(_json, typeof(T)); }

        public static object FromJson(string _json, Type _type)
        {
            if (string.IsNullOrEmpty(_json)) return null;
            if (!IsObject(_type)) throw new ArgumentException("JSON must represent an object type.");
            if (typeof(Object).IsAssignableFrom(_type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + _type.Name + ".'");
            return JsonConvert.DeserializeObject(_json, _type, settings);
        }

        public static void FromJsonOverwrite(string _json, object _objectToOverwrite)
        {
            if (string.IsNullOrEmpty(_json) || _objectToOverwrite == null) return;
            JsonConvert.PopulateObject(_json, _objectToOverwrite, settings);
        }
    }
}
