// The start: fills the serialized references a scene or prefab would hold with blank placeholders of the declared type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// A null reference to a manager or HUD (a type with a static Instance) that is already in the scene is pointed at
    /// that object; any other null reference gets a placeholder: a child object named after the field carrying the
    /// declared component, or a blank asset (sprite, clip, material...). A field the game clones (its name passed to
    /// Instantiate or CreateChild in src/), a field named "*prefab*" and every field of a class named like a prefab
    /// holder get prefab assets (no lifecycle until cloned). Inside a prefab everything made is part of the asset.
    /// Each component made gets its values from Scenes.values first. Placeholders are filled the same way, down to a
    /// depth limit.
    /// </summary>
    public static class Placeholders
    {
        public static int maxDepth = 3;

        /// <summary>Fills a scene object's component.</summary>
        public static void Fill(Component _owner, int _depth = 0)
        {
            FillObject(_owner, _owner.gameObject, _depth, false, false, new HashSet<object>());
        }

        /// <summary>Fills the components of a prefab asset loaded from Resources (what its file doesn't list).</summary>
        public static void FillPrefab(GameObject _root)
        {
            HashSet<object> seen = new HashSet<object>();
            foreach (MonoBehaviour mb in _root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                FillObject(mb, mb.gameObject, 1, false, true, seen);
            }
        }

        private static void FillObject(object _target, GameObject _host, int _depth, bool _asPrefab, bool _inAsset, HashSet<object> _seen)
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
                bool prefab = prefabHolder || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || ClonedFields().Contains(field.Name);
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (value as Object != null)
                    {
                        continue;
                    }
                    Object made = Make(type, field.Name, _host, _depth, prefab, _inAsset, _seen);
                    if (made != null)
                    {
                        field.SetValue(_target, made);
                    }
                }
                else if (value != null && IsPlainSerializable(type))
                {
                    FillObject(value, _host, _depth + 1, prefab, _inAsset, _seen);
                }
            }
        }

        private static Object Make(Type _type, string _name, GameObject _host, int _depth, bool _prefab, bool _inAsset, HashSet<object> _seen)
        {
            if (_type == typeof(GameObject))
            {
                return _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name, _inAsset);
            }
            if (typeof(Component).IsAssignableFrom(_type))
            {
                Type concrete = Concrete(_type);
                if (concrete == null || _depth >= maxDepth)
                {
                    return null;
                }
                if (!_prefab && !_inAsset && IsSingleton(concrete))
                {
                    Object existing = Object.FindObjectOfType(concrete);
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                GameObject go = _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name, _inAsset);
                Component component = go.GetComponent(concrete) ?? go.AddComponent(concrete);
                if (component is MonoBehaviour)
                {
                    Scenes.SetValues(component);
                    FillObject(component, go, _depth + 1, false, _prefab || _inAsset, _seen);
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

        private static GameObject Child(GameObject _host, string _name, bool _inAsset)
        {
            GameObject child = _inAsset ? EngineLoop.CreatePrefab(_name) : new GameObject(_name);
            child.transform.SetParent(_host.transform, false);
            return child;
        }

        /// <summary>A manager or HUD: the type (or a base) declares a static Instance of its own kind.</summary>
        public static bool IsSingleton(Type _type)
        {
            for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                PropertyInfo p = t.GetProperty("Instance", flags);
                FieldInfo f = t.GetField("instance", flags) ?? t.GetField("Instance", flags);
                Type held = p != null ? p.PropertyType : (f != null ? f.FieldType : null);
                if (held != null && held.IsAssignableFrom(_type))
                {
                    return true;
                }
            }
            return false;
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
                foreach (string name in new[] { "Game", "Stubs" })
                {
                    try
                    {
                        Assembly.Load(name);
                    }
                    catch (IOException)
                    {
                    }
                }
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

        private static HashSet<string> s_clonedFields;

        /// <summary>
        /// Names the game's scripts clone: the (last) name passed first to Instantiate or CreateChild anywhere in src/.
        /// A scene holds those as prefab references. Empty when src/ is not found above the running assembly.
        /// </summary>
        public static HashSet<string> ClonedFields()
        {
            if (s_clonedFields != null)
            {
                return s_clonedFields;
            }
            s_clonedFields = new HashSet<string>();
            string src = FindSourceFolder();
            if (src == null)
            {
                return s_clonedFields;
            }
            Regex call = new Regex(@"\b(?:Instantiate|CreateChild)\s*(?:<[\w.]+>)?\s*\(\s*(?:\(\s*[\w.]+\s*\)\s*)?([\w.]+)\s*(?:[,)]|as\b)");
            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
            {
                foreach (Match m in call.Matches(File.ReadAllText(file)))
                {
                    string chain = m.Groups[1].Value;
                    s_clonedFields.Add(chain.Substring(chain.LastIndexOf('.') + 1));
                }
            }
            return s_clonedFields;
        }

        private static string FindSourceFolder()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                string src = Path.Combine(d.FullName, "src");
                if (File.Exists(Path.Combine(src, "Game.csproj")))
                {
                    return src;
                }
            }
            return null;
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
