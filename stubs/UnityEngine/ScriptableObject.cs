// Stand-in for Unity's ScriptableObject: a data asset; CreateInstance applies the serializer defaults and sends Awake and
// OnEnable (found by reflection), Destroy sends OnDisable/OnDestroy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_live = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        /// <summary>
        /// An unknown class name gives null here without any log, unlike Unity, which logs an error
        /// that no script has that name before returning null.
        /// </summary>
        public static ScriptableObject CreateInstance(string _className)
        {
            Type t = TypeFinder.Find(_className);
            return t != null ? CreateInstance(t) : null;
        }
        public static ScriptableObject CreateInstance(Type _type) { return CreateInstance(_type, true); }

        internal static ScriptableObject CreateInstance(Type _type, bool _sendMessages)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(_type, true);
            SerializedFields.ApplyDefaults(so);
            s_live.Add(so);
            if (_sendMessages) { SendCreated(so); }
            return so;
        }

        internal static void SendCreated(ScriptableObject _so)
        {
            CallMessage(_so, "Awake");
            CallMessage(_so, "OnEnable");
        }

        internal static void CallMessage(ScriptableObject _so, string _name)
        {
            for (Type t = _so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) { continue; }
                try { m.Invoke(_so, null); }
                catch (TargetInvocationException e) { EngineLoop.ReportException(e.InnerException ?? e); }
                return;
            }
        }
    }

    /// <summary>Finds a type by full or short name in the loaded assemblies (stand-in helper for Resources/JSON).</summary>
    internal static class TypeFinder
    {
        private static readonly Dictionary<string, Type> s_cache = new Dictionary<string, Type>();

        internal static Type Find(string _name)
        {
            Type found;
            lock (s_cache)
            {
                if (s_cache.TryGetValue(_name, out found)) { return found; }
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = a.GetType(_name, false);
                if (found != null) { break; }
            }
            if (found == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (Type t in types)
                    {
                        if (t != null && (t.Name == _name || (t.FullName != null && t.FullName.Replace('+', '.') == _name))) { found = t; break; }
                    }
                    if (found != null) { break; }
                }
            }
            lock (s_cache) { s_cache[_name] = found; }
            return found;
        }
    }
}
