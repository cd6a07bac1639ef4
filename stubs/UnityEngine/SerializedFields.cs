// Stand-in for Unity's serializer rules (internal helper): which fields Unity serializes (public or [SerializeField],
// not static/readonly/[NonSerialized], of a serializable type), the defaults it gives a new component or asset (null
// [Serializable] class fields get fresh instances, null arrays/lists empty ones, null strings ""), the deep copy that
// Instantiate makes (references into the cloned hierarchy remapped), and a Newtonsoft contract resolver with these rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        /// <summary>
        /// Nesting of plain serializable classes is cut off at depth 7 here; Unity's serializer
        /// allows a depth of 10.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Assembly s_engine = typeof(Object).Assembly;
        private static readonly Type[] s_coreTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform), typeof(ScriptableObject) };
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes on a type. Stand-in types (this assembly) keep all their instance fields.</summary>
        internal static FieldInfo[] Fields(Type _type)
        {
            FieldInfo[] result;
            lock (s_fields)
            {
                if (s_fields.TryGetValue(_type, out result)) { return result; }
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = _type; t != null && t != typeof(object) && !s_coreTypes.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                    bool stub = t.Assembly == s_engine;
                    if (!stub && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
                    // Auto-property backing fields are always skipped here, even when marked
                    // [field: SerializeField], whereas Unity serializes such backing fields.
                    if (!stub && f.IsDefined(typeof(CompilerGeneratedAttribute), false)) { continue; }
                    if (!stub && !IsSerializableType(f.FieldType, 0)) { continue; }
                    list.Add(f);
                }
            }
            result = list.ToArray();
            lock (s_fields) { s_fields[_type] = result; }
            return result;
        }

        internal static bool IsSerializableType(Type _t, int _depth)
        {
            if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || _t == typeof(decimal)) { return true; }
            if (typeof(Object).IsAssignableFrom(_t)) { return true; }
            if (_depth > 1) { return false; }
            if (_t.IsArray) { return _t.GetArrayRank() == 1 && !_t.GetElementType().IsArray && IsSerializableType(_t.GetElementType(), _depth + 1); }
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) { return IsSerializableType(_t.GetGenericArguments()[0], _depth + 1); }
            if (_t.IsAbstract || _t.IsInterface || typeof(Delegate).IsAssignableFrom(_t)) { return false; }
            if (_t.IsGenericType && _t.Namespace != null && _t.Namespace.StartsWith("System")) { return false; }
            return _t.IsSerializable || _t.IsDefined(typeof(SerializableAttribute), false) || (_t.IsValueType && _t.Assembly == s_engine);
        }

        private static bool IsPlainSerializableClass(Type _t)
        {
            return _t.IsClass && !_t.IsAbstract && !typeof(Object).IsAssignableFrom(_t) && _t != typeof(string)
                && !_t.IsArray && _t.IsDefined(typeof(SerializableAttribute), false) && (_t.Namespace == null || !_t.Namespace.StartsWith("System"));
        }

        private static object New(Type _t)
        {
            if (_t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return RuntimeHelpers.GetUninitializedObject(_t);
            }
            return Activator.CreateInstance(_t, true);
        }

        #region Defaults
        internal static void ApplyDefaults(object _target) { ApplyDefaults(_target, 0); }

        private static void ApplyDefaults(object _target, int _depth)
        {
            if (_depth > MaxDepth) { return; }
            Type type = _target.GetType();
            foreach (FieldInfo f in Fields(type))
            {
                if (f.DeclaringType.Assembly == s_engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
                if (f.FieldType.IsValueType) { continue; }
                object v;
                try { v = f.GetValue(_target); }
                catch (Exception) { continue; }
                if (v != null)
                {
                    if (_depth < MaxDepth && IsPlainSerializableClass(v.GetType())) { ApplyDefaults(v, _depth + 1); }
                    continue;
                }
                object made = DefaultFor(f.FieldType, _depth);
                if (made != null) { f.SetValue(_target, made); }
            }
        }

        private static object DefaultFor(Type _t, int _depth)
        {
            if (_t == typeof(string)) { return ""; }
            if (_t.IsArray && _t.GetArrayRank() == 1) { return Array.CreateInstance(_t.GetElementType(), 0); }
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) { return New(_t); }
            if (_depth < MaxDepth && IsPlainSerializableClass(_t))
            {
                object o = New(_t);
                ApplyDefaults(o, _depth + 1);
                return o;
            }
            return null;
        }
        #endregion

        #region Copy
        /// <summary>Copies the serialized fields of _src onto _dst; Objects found in _map are replaced by their clones.</summary>
        internal static void CopyFields(object _src, object _dst, Dictionary<Object, Object> _map)
        {
            foreach (FieldInfo f in Fields(_src.GetType()))
            {
                f.SetValue(_dst, CopyValue(f.GetValue(_src), _map, 0));
            }
        }

        private static object CopyValue(object _v, Dictionary<Object, Object> _map, int _depth)
        {
            if (_v == null) { return null; }
            Object o = _v as Object;
            if (o != null)
            {
                Object mapped;
                return _map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = _v.GetType();
            if (t.IsPrimitive || t.IsEnum || _v is string || _v is decimal) { return _v; }
            if (_depth > MaxDepth) { return null; }
            if (t.IsArray)
            {
                Array src = (Array)_v;
                if (src.Rank != 1) { return src.Clone(); }
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) { dst.SetValue(CopyValue(src.GetValue(i), _map, _depth + 1), i); }
                return dst;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList dst = (IList)New(t);
                foreach (object e in (IList)_v) { dst.Add(CopyValue(e, _map, _depth + 1)); }
                return dst;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_engine) { return _v; }
                object copy = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) { f.SetValue(copy, CopyValue(f.GetValue(_v), _map, _depth + 1)); }
                return copy;
            }
            if (t.IsGenericType && t.Namespace == "System.Collections.Generic")
            {
                // Other collections (only stand-in types keep them): a shallow copy of their contents.
                try { return Activator.CreateInstance(t, _v); }
                catch (MissingMethodException) { return _v; }
            }
            if (_v is Events.UnityEventBase)
            {
                // Only persistent listeners are serialized (none here): the copy starts without runtime listeners.
                return New(t);
            }
            if (IsPlainSerializableClass(t))
            {
                object dst = New(t);
                foreach (FieldInfo f in Fields(t)) { f.SetValue(dst, CopyValue(f.GetValue(_v), _map, _depth + 1)); }
                return dst;
            }
            return _v;
        }

        #endregion

        #region JSON
        /// <summary>Newtonsoft resolver following Unity's field rules: serialized fields only, no properties.</summary>
        internal sealed class UnityContractResolver : DefaultContractResolver
        {
            internal static readonly UnityContractResolver Instance = new UnityContractResolver();

            protected override List<MemberInfo> GetSerializableMembers(Type _objectType)
            {
                if (_objectType.IsPrimitive || _objectType == typeof(string)) { return base.GetSerializableMembers(_objectType); }
                List<MemberInfo> members = new List<MemberInfo>();
                for (Type t = _objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) { continue; }
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) { continue; }
                        if (s_coreTypes.Contains(t)) { continue; }
                        members.Add(f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo _member, MemberSerialization _memberSerialization)
            {
                JsonProperty p = base.CreateProperty(_member, _memberSerialization);
                // Unity's serializer knows nothing of Newtonsoft's [JsonIgnore]: an asset still holds such a field.
                p.Ignored = false;
                p.Readable = true;
                p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type _objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(_objectType);
                if (typeof(Object).IsAssignableFrom(_objectType) || IsPlainSerializableClass(_objectType))
                {
                    c.DefaultCreator = () => Activator.CreateInstance(_objectType, true);
                }
                return c;
            }
        }
        #endregion
    }
}
