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
    /// A null reference to a manager or HUD (a type with a static Instance) points at the one in the scene, or stays
    /// empty (a prefab holds none; a service spawned at run time is in no scene); any other null reference gets a
    /// placeholder: a child object named after the field carrying the declared component, or a blank asset (sprite,
    /// clip, material...). A field the game clones (its name passed to Instantiate or CreateChild in src/, unless the
    /// scripts use its transform's parent: a template in the scene), a field named "*prefab*" and every field of a class
    /// named like a prefab holder get prefab assets (no lifecycle until cloned). Inside a prefab everything made is part
    /// of the asset. What the scripts in src/ ask tells the rest: the components asked of a field's name or of a class's
    /// own object (GetComponent, GetComponentInChildren), a RectTransform for UI objects, the elements of an array they
    /// index with a number; a field a class sets from a method parameter is a run-time reference and stays empty; a list
    /// template its class shows only while cloning it starts hidden.
    /// Each component made gets its values from Scenes.values first. Placeholders are filled the same way, down to a
    /// depth limit, never placing a script inside a placeholder of its own type.
    /// </summary>
    public static class Placeholders
    {
        public static int maxDepth = 12;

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
            Scan();
            bool prefabHolder = _asPrefab || _target.GetType().Name.Contains("Prefab");
            foreach (FieldInfo field in SerializedFields(_target.GetType()))
            {
                object value = field.GetValue(_target);
                Type type = field.FieldType;
                bool prefab = prefabHolder || field.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0
                    || (ClonedFields().Contains(field.Name) && !s_parented.Contains(field.Name));
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (value as Object != null || (!prefabHolder && SetFromParameter(field)))
                    {
                        continue;
                    }
                    Object made = Make(type, field.Name, _host, _depth, prefab, _inAsset, _seen);
                    if (made != null)
                    {
                        field.SetValue(_target, made);
                        if (HiddenTemplate(field))
                        {
                            (made is GameObject ? (GameObject)made : ((Component)made).gameObject).SetActive(false);
                        }
                    }
                }
                else if (value != null && IsPlainSerializable(type))
                {
                    FillObject(value, _host, _depth + 1, prefab, _inAsset, _seen);
                }
                else if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()) && s_indexed.ContainsKey(field.Name)
                    && (value == null || ((Array)value).Length == 0))
                {
                    // An array the scripts index with a number ([0]) holds at least that many objects.
                    Array items = Array.CreateInstance(type.GetElementType(), s_indexed[field.Name] + 1);
                    for (int i = 0; i < items.Length; i++)
                    {
                        items.SetValue(Make(type.GetElementType(), field.Name + i, _host, _depth, prefab, _inAsset, _seen), i);
                    }
                    field.SetValue(_target, items);
                }
            }
        }

        /// <summary>The component types being filled, outermost first: a type is not placed again inside itself.</summary>
        private static readonly List<Type> s_chain = new List<Type>();

        private static Object Make(Type _type, string _name, GameObject _host, int _depth, bool _prefab, bool _inAsset, HashSet<object> _seen)
        {
            if (_type == typeof(GameObject))
            {
                GameObject made = _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name, _inAsset);
                AddComponents(made, Wanted(_name), _depth, _prefab || _inAsset, _seen);
                return made;
            }
            if (typeof(Component).IsAssignableFrom(_type))
            {
                Type concrete = Concrete(_type);
                if (concrete == null || _depth >= maxDepth || (typeof(MonoBehaviour).IsAssignableFrom(concrete) && s_chain.Contains(concrete)))
                {
                    return null;
                }
                if (!_prefab && IsSingleton(concrete))
                {
                    // A scene points at the manager it holds; a prefab holds none, and a service the game spawns at run
                    // time is in no scene: left empty, so no second instance takes its Instance.
                    return _inAsset ? null : Object.FindObjectOfType(concrete);
                }
                GameObject go = _prefab ? EngineLoop.CreatePrefab(_name) : Child(_host, _name, _inAsset);
                if (IsClosedWindow(concrete))
                {
                    go.SetActive(false);
                }
                AddComponents(go, new[] { concrete }.Concat(Wanted(_name)), _depth, _prefab || _inAsset, _seen);
                return go.GetComponent(concrete);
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

        /// <summary>The component types the scripts ask of a field of that name.</summary>
        private static IEnumerable<Type> Wanted(string _name)
        {
            HashSet<string> names;
            return WantedComponents().TryGetValue(_name, out names) ? names.Select(FindType) : Enumerable.Empty<Type>();
        }

        /// <summary>Adds the components, and those each asks of itself with GetComponent, that the object lacks.</summary>
        public static List<Component> AddWithOwn(GameObject _go, IEnumerable<Type> _types)
        {
            List<Component> added = new List<Component>();
            Queue<Type> queue = new Queue<Type>(_types);
            while (queue.Count > 0)
            {
                Type type = queue.Dequeue();
                if (type == null || !typeof(Component).IsAssignableFrom(type) || (type = Concrete(type)) == null || _go.GetComponent(type) != null)
                {
                    continue;
                }
                Component component = _go.AddComponent(type);
                if (component == null)
                {
                    continue;
                }
                added.Add(component);
                if (!(_go.transform is RectTransform) && IsUi(type))
                {
                    _go.AddComponent<RectTransform>();
                }
                // What the class and its base classes ask of their own object (a UI widget's base wants its RectTransform).
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    HashSet<string> self;
                    if (SelfWanted().TryGetValue(t.Name, out self))
                    {
                        foreach (string name in self)
                        {
                            queue.Enqueue(FindType(name));
                        }
                    }
                }
            }
            // What a class asks of its children (GetComponentInChildren<T>()): a child named after the type carrying it.
            foreach (Component component in added.ToArray())
            {
                for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    HashSet<string> inChildren;
                    if (!s_childWanted.TryGetValue(t.Name, out inChildren))
                    {
                        continue;
                    }
                    foreach (Type wanted in inChildren.Select(FindType).Where(w => w != null && typeof(Component).IsAssignableFrom(w)))
                    {
                        if (_go.GetComponentInChildren(wanted, true) == null && Concrete(wanted) != null)
                        {
                            added.AddRange(AddWithOwn(Child(_go, wanted.Name, !_go.scene.IsValid()), new[] { wanted }));
                        }
                    }
                }
            }
            return added;
        }

        private static readonly Dictionary<Type, bool> s_ui = new Dictionary<Type, bool>();

        /// <summary>A UI object (laid out by a RectTransform): a UI widget, or a script holding widgets or rect transforms.</summary>
        public static bool IsUi(Type _type)
        {
            bool ui;
            if (s_ui.TryGetValue(_type, out ui))
            {
                return ui;
            }
            ui = typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(_type) || typeof(Canvas).IsAssignableFrom(_type)
                || SerializedFields(_type).Any(f =>
                {
                    Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                    return typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || typeof(RectTransform).IsAssignableFrom(t);
                });
            s_ui[_type] = ui;
            return ui;
        }

        /// <summary>Adds the components (AddWithOwn), then gives each its values and fills it.</summary>
        private static void AddComponents(GameObject _go, IEnumerable<Type> _types, int _depth, bool _inAsset, HashSet<object> _seen)
        {
            foreach (Component component in AddWithOwn(_go, _types))
            {
                Scenes.SetValues(component);
                if (component is MonoBehaviour)
                {
                    s_chain.Add(component.GetType());
                    try
                    {
                        FillObject(component, component.gameObject, _depth + 1, false, _inAsset, _seen);
                    }
                    finally
                    {
                        s_chain.RemoveAt(s_chain.Count - 1);
                    }
                }
            }
        }

        private static GameObject Child(GameObject _host, string _name, bool _inAsset)
        {
            GameObject child = _inAsset ? EngineLoop.CreatePrefab(_name) : new GameObject(_name);
            child.transform.SetParent(_host.transform, false);
            return child;
        }

        /// <summary>A window a scene or prefab holds closed (inactive) until the game opens it: a component named *Window(s) or
        /// *Layout (the shop's offer layouts) with no Awake (a FENLAREXWindow, or a window with an Awake of its own, closes
        /// itself when it wakes).</summary>
        public static bool IsClosedWindow(Type _type)
        {
            return (_type.Name.EndsWith("Window") || _type.Name.EndsWith("Windows") || _type.Name.EndsWith("Layout"))
                && _type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null;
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

        private static readonly Dictionary<string, Type> s_byName = new Dictionary<string, Type>();

        public static Type FindType(string _name)
        {
            Type found;
            if (!s_byName.TryGetValue(_name, out found))
            {
                found = GameTypes().FirstOrDefault(t => t.FullName == _name) ?? GameTypes().FirstOrDefault(t => t.Name == _name && typeof(Component).IsAssignableFrom(t))
                    ?? GameTypes().FirstOrDefault(t => t.Name == _name);
                s_byName[_name] = found;
            }
            return found;
        }

        private static HashSet<string> s_clonedFields;
        private static Dictionary<string, HashSet<string>> s_wantedComponents;
        private static Dictionary<string, HashSet<string>> s_selfWanted;
        private static Dictionary<string, HashSet<string>> s_childWanted = new Dictionary<string, HashSet<string>>();
        /// <summary>Names whose transform's parent the scripts use: templates inside the scene, cloned beside themselves.</summary>
        private static HashSet<string> s_parented = new HashSet<string>();
        /// <summary>Names the scripts set from a method parameter (name = _param): references made at run time, not held by
        /// a scene, so left empty.</summary>
        private static Dictionary<string, HashSet<string>> s_fromParameter = new Dictionary<string, HashSet<string>>();

        /// <summary>The field's own class (its file) sets it from a method parameter.</summary>
        private static bool SetFromParameter(FieldInfo _field)
        {
            Type owner = _field.DeclaringType;
            while (owner.DeclaringType != null)
            {
                owner = owner.DeclaringType;
            }
            HashSet<string> names;
            return s_fromParameter.TryGetValue(owner.Name, out names) && names.Contains(_field.Name);
        }

        /// <summary>Class name -> the list templates its file shows only while cloning them beside themselves
        /// (SetActive(true), Instantiate, transform.parent): a scene or prefab holds those hidden.</summary>
        private static Dictionary<string, HashSet<string>> s_hiddenTemplates = new Dictionary<string, HashSet<string>>();

        /// <summary>The field's own class (its file) shows it only while cloning it: a hidden list template.</summary>
        private static bool HiddenTemplate(FieldInfo _field)
        {
            HashSet<string> names;
            return s_hiddenTemplates.TryGetValue(_field.DeclaringType.Name, out names) && names.Contains(_field.Name);
        }
        /// <summary>Names the scripts index with a number literal, with the highest index used.</summary>
        private static Dictionary<string, int> s_indexed = new Dictionary<string, int>();

        /// <summary>
        /// Class name -> the component types its file asks of its own object (GetComponent&lt;T&gt;() unqualified or through
        /// this/gameObject): what a scene or prefab gives that object beside it.
        /// </summary>
        public static Dictionary<string, HashSet<string>> SelfWanted()
        {
            Scan();
            return s_selfWanted;
        }

        /// <summary>
        /// Names the game's scripts clone: the (last) name passed first to Instantiate or CreateChild anywhere in src/.
        /// A scene holds those as prefab references. Empty when src/ is not found above the running assembly.
        /// </summary>
        public static HashSet<string> ClonedFields()
        {
            Scan();
            return s_clonedFields;
        }

        /// <summary>
        /// Name -> the component types the game's scripts ask of it (name.GetComponent&lt;T&gt;(), also through .gameObject
        /// and InChildren): a placeholder for a field of that name carries them.
        /// </summary>
        public static Dictionary<string, HashSet<string>> WantedComponents()
        {
            Scan();
            return s_wantedComponents;
        }

        private static void Scan()
        {
            if (s_clonedFields != null)
            {
                return;
            }
            s_clonedFields = new HashSet<string>();
            s_wantedComponents = new Dictionary<string, HashSet<string>>();
            s_selfWanted = new Dictionary<string, HashSet<string>>();
            string src = FindSourceFolder();
            if (src == null)
            {
                return;
            }
            Regex call = new Regex(@"\b\w*(?:Instantiate|CreateChild)\w*\s*(?:<[\w.]+>)?\s*\(\s*(?:\(\s*[\w.]+\s*\)\s*)?([\w.]+)\s*(?:[,)]|as\b)");
            Regex get = new Regex(@"\b(\w+)\s*\.\s*(?:gameObject\s*\.\s*)?GetComponent(?:InChildren)?\s*<\s*([\w.]+)\s*>");
            Regex own = new Regex(@"(?:(?<![\w.])|\bthis\s*\.\s*|\bgameObject\s*\.\s*)GetComponent(InChildren)?\s*<\s*([\w.]+)\s*>\s*\(");
            Regex declared = new Regex(@"\bclass\s+(\w+)");
            Regex assigned = new Regex(@"(?<![\w.])(?:this\s*\.\s*)?(\w+)\s*=\s*_\w+\s*;");
            Regex indexed = new Regex(@"\b(\w+)\s*\[\s*(\d+)\s*\]");
            Regex parent = new Regex(@"\b(\w+)\s*\.\s*(?:gameObject\s*\.\s*)?transform\s*\.\s*parent\b");
            Regex shown = new Regex(@"\b(\w+)\s*\.\s*(?:gameObject\s*\.\s*)?SetActive\s*\(\s*true\s*\)");
            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
            {
                string text = File.ReadAllText(file);
                foreach (Match m in call.Matches(text))
                {
                    string chain = m.Groups[1].Value;
                    s_clonedFields.Add(chain.Substring(chain.LastIndexOf('.') + 1));
                }
                foreach (Match m in get.Matches(text))
                {
                    Add(s_wantedComponents, m.Groups[1].Value, m.Groups[2].Value);
                }
                foreach (Match m in indexed.Matches(text))
                {
                    int index = int.Parse(m.Groups[2].Value);
                    int known;
                    if (index < 8 && (!s_indexed.TryGetValue(m.Groups[1].Value, out known) || known < index))
                    {
                        s_indexed[m.Groups[1].Value] = index;
                    }
                }
                foreach (Match m in parent.Matches(text))
                {
                    s_parented.Add(m.Groups[1].Value);
                }
                Match owner = declared.Match(text);
                if (owner.Success)
                {
                    foreach (Match m in assigned.Matches(text))
                    {
                        Add(s_fromParameter, owner.Groups[1].Value, m.Groups[1].Value);
                    }
                    foreach (Match m in own.Matches(text))
                    {
                        Add(m.Groups[1].Value.Length > 0 ? s_childWanted : s_selfWanted, owner.Groups[1].Value, m.Groups[2].Value);
                    }
                    HashSet<string> cloned = new HashSet<string>(call.Matches(text).Select(c => c.Groups[1].Value.Substring(c.Groups[1].Value.LastIndexOf('.') + 1)));
                    HashSet<string> parented = new HashSet<string>(parent.Matches(text).Select(c => c.Groups[1].Value));
                    foreach (Match m in shown.Matches(text).Where(c => cloned.Contains(c.Groups[1].Value) && parented.Contains(c.Groups[1].Value)))
                    {
                        Add(s_hiddenTemplates, owner.Groups[1].Value, m.Groups[1].Value);
                    }
                }
            }
        }

        private static void Add(Dictionary<string, HashSet<string>> _map, string _key, string _value)
        {
            HashSet<string> values;
            if (!_map.TryGetValue(_key, out values))
            {
                values = _map[_key] = new HashSet<string>();
            }
            values.Add(_value);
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
