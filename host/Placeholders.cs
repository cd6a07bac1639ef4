// The start: fills the serialized references a scene or prefab would hold with blank placeholders of the declared type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// A reference to a component already in the scene is pointed at that object (one manager, one HUD); any other null
    /// reference gets a placeholder: a child object named after the field carrying the declared component, or a blank asset
    /// (sprite, clip, material...). Fields of a class named like a prefab holder, and fields named "*prefab*", get prefab
    /// assets (no lifecycle until instantiated). Placeholders are filled the same way, down to a depth limit.
    /// </summary>
    public static class Placeholders
    {
        public static int maxDepth = 3;

        public static void Fill(Component _owner, int _depth = 0)
        {
            FillObject(_owner, _owner.gameObject, _depth, false, new HashSet<object>());
        }

        private static void FillObject(object _target, GameObject _host, int _depth, bool _asPrefab, HashSet<object> _seen)
        {
            if (_target == null || !_seen.Add(_target) || _depth > maxDepth)
            {
                return;
            }
            bool prefabHolder = _asPrefab || _target.GetType().Name.Contains("Prefab");
            foreach (FieldInfo field in SerializedFields(_target.GetType()))
            {
                object value = field.GetValue(_target);
                Type type = field.FieldType;
                bool prefab = prefabHolder || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (value as Object != null)
                    {
                        continue;
                    }
                    Object made = Make(type, field.Name, _host, _depth, prefab, _seen);
                    if (made != null)
                    {
                        field.SetValue(_target, made);
                    }
                }
                else if (value != null && IsPlainSerializable(type))
                {
                    FillObject(value, _host, _depth + 1, prefab, _seen);
                }
            }
        }

        private static Object Make(Type _type, string _name, GameObject _host, int _depth, bool _prefab, HashSet<object> _seen)
        {
            if (_type == typeof(GameObject))
            {
                return _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name);
            }
            if (typeof(Component).IsAssignableFrom(_type))
            {
                Type concrete = Concrete(_type);
                if (concrete == null || _depth >= maxDepth)
                {
                    return null;
                }
                if (!_prefab)
                {
                    Object existing = Object.FindObjectOfType(concrete);
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                GameObject go = _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name);
                Component component = go.GetComponent(concrete) ?? go.AddComponent(concrete);
                if (component is MonoBehaviour)
                {
                    FillObject(component, go, _depth + 1, false, _seen);
                }
                return component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(_type))
            {
                Type concrete = Concrete(_type);
                return concrete == null ? null : ScriptableObject.CreateInstance(concrete);
            }
            if (!_type.IsAbstract && _type.GetConstructor(Type.EmptyTypes) != null)
            {
                Object blank = (Object)Activator.CreateInstance(_type);
                blank.name = _name;
                return blank;
            }
            return null;
        }

        private static GameObject Child(GameObject _host, string _name)
        {
            GameObject child = new GameObject(_name);
            child.transform.SetParent(_host.transform, false);
            return child;
        }

        /// <summary>The type itself, or for an abstract one the first concrete game type deriving from it.</summary>
        public static Type Concrete(Type _type)
        {
            if (!_type.IsAbstract && !_type.IsInterface)
            {
                return _type;
            }
            return GameTypes().Where(t => !t.IsAbstract && _type.IsAssignableFrom(t)).OrderBy(t => t.Name).FirstOrDefault();
        }

        private static List<Type> s_gameTypes;

        public static List<Type> GameTypes()
        {
            if (s_gameTypes == null)
            {
                s_gameTypes = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).ToList();
            }
            return s_gameTypes;
        }

        private static IEnumerable<Type> SafeTypes(Assembly _assembly)
        {
            try
            {
                return _assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        public static Type FindType(string _name)
        {
            return GameTypes().FirstOrDefault(t => t.FullName == _name) ?? GameTypes().FirstOrDefault(t => t.Name == _name);
        }

        private static bool IsPlainSerializable(Type _type)
        {
            return _type.IsClass && !_type.IsArray && !typeof(IEnumerable).IsAssignableFrom(_type) && _type != typeof(string)
                && _type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type _type)
        {
            for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }
    }
}
