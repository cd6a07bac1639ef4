// Stand-in for Unity's Resources and ResourceRequest: assets are read from the folder "Resources" next to the running
// assembly (src/Resources is copied to the output; stand-in-only: Resources.rootFolder may point elsewhere). A path is
// matched case-insensitively against file names without their extension; each file gives one asset, cached until
// UnloadAsset. File formats:
//   *.txt *.json *.csv *.bytes *.xml *.html *.yaml   -> TextAsset (text and bytes of the file)
//   *.asset   ScriptableObject as JSON of its serialized fields, naming its type:  {"$type": "RewardSO", "amount": 5, ...}
//             (also other engine assets given as data, e.g. {"$type": "UnityEngine.AnimationClip", "m_Length": 0.8, ...})
//   *.prefab  GameObject kept as a prefab asset (no lifecycle, not in a scene; Instantiate clones it), JSON:
//             {"name": "Chest", "active": true, "tag": "Untagged", "layer": 0, "rect": false,
//              "localPosition": {"x":0,"y":0,"z":0}, "localEulerAngles": {...}, "localScale": {...},
//              "components": [{"$type": "ChestController", "speed": 2.5, "lid": "/Lid", "icon": "Icons/chest"}],
//              "children": [ {same shape} ]}
//             Component field values use Unity's field rules; a value for an engine-object field is a string: "/" (the
//             prefab root) or "/Child/Grandchild" (an object inside the prefab; the field's type picks the component), or
//             any other string = a Resources path loaded as the field's type. Listed components get Unity's serializer
//             defaults first; fields not listed keep them. A prefab variant names its base prefab instead of its content,
//             {"name": "ChestGold", "variantOf": "Chests/Chest"}: it is that prefab under its own name.
//   any other extension (.png, .wav, .anim, .mat, ...) -> a blank asset of the requested type (Sprite, Texture2D,
//             AudioClip, ...), named after the file: art is blank in this project.
// Load<T> for a Component type loads the prefab and returns that component of its root. LoadAll searches a folder and its
// subfolders. LoadAsync finishes at once. Stand-in only: Resources.prefabLoaded is called with each prefab read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly string[] s_textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Type> s_blankTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static string s_root;

        public static string rootFolder
        {
            get { return s_root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { s_root = value; ClearCache(); }
        }

        internal static void ClearCache() { s_cache.Clear(); }

        /// <summary>Stand-in only: called with each prefab read from a file, once its listed fields are set (the host fills the rest).</summary>
        public static Action<GameObject> prefabLoaded;

        #region Load
        public static Object Load(string _path) { return Load(_path, typeof(Object)); }
        public static T Load<T>(string _path) where T : Object { return (T)Load(_path, typeof(T)); }
        public static Object Load(string _path, Type _type)
        {
            foreach (string file in FilesFor(_path))
            {
                Object o = LoadFile(file, _type);
                if (o != null) { return o; }
            }
            return null;
        }

        public static Object[] LoadAll(string _path) { return LoadAll(_path, typeof(Object)); }
        public static T[] LoadAll<T>(string _path) where T : Object { return LoadAll(_path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string _path, Type _type)
        {
            string dir = ResolveDir((_path ?? "").Replace('\\', '/').Trim('/'));
            List<Object> found = new List<Object>();
            if (dir != null)
            {
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
                {
                    Object o = LoadFile(file, _type);
                    if (o != null) { found.Add(o); }
                }
            }
            else
            {
                Object o = Load(_path, _type);
                if (o != null) { found.Add(o); }
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync(string _path) { return LoadAsync(_path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string _path) where T : Object { return LoadAsync(_path, typeof(T)); }
        public static ResourceRequest LoadAsync(string _path, Type _type)
        {
            ResourceRequest r = new ResourceRequest();
            r.asset = Load(_path, _type);
            r.SetDone();
            return r;
        }

        public static void UnloadAsset(Object _asset)
        {
            foreach (string key in s_cache.Where(p => p.Value == (object)_asset).Select(p => p.Key).ToList()) { s_cache.Remove(key); }
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }
        #endregion

        #region Files
        private static IEnumerable<string> FilesFor(string _path)
        {
            if (string.IsNullOrEmpty(_path)) { yield break; }
            string rel = _path.Replace('\\', '/').Trim('/');
            int slash = rel.LastIndexOf('/');
            string dir = ResolveDir(slash >= 0 ? rel.Substring(0, slash) : "");
            string name = rel.Substring(slash + 1);
            if (dir == null) { yield break; }
            foreach (string f in Directory.GetFiles(dir).OrderBy(f => Priority(f)).ThenBy(f => f, StringComparer.Ordinal))
            {
                if (!f.EndsWith(".meta") && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) { yield return f; }
            }
        }

        /// <summary>The folder for a relative path, its names matched case-insensitively; null when there is none.</summary>
        private static string ResolveDir(string _rel)
        {
            string dir = rootFolder;
            if (!Directory.Exists(dir)) { return null; }
            foreach (string part in _rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (next == null) { return null; }
                dir = next;
            }
            return dir;
        }

        private static int Priority(string _file)
        {
            string ext = Path.GetExtension(_file).ToLowerInvariant();
            return ext == ".prefab" ? 0 : (ext == ".asset" ? 1 : (s_textExtensions.Contains(ext) ? 2 : 3));
        }

        private static Object LoadFile(string _file, Type _type)
        {
            string ext = Path.GetExtension(_file).ToLowerInvariant();
            bool wantsComponent = typeof(Component).IsAssignableFrom(_type);
            if (ext == ".prefab")
            {
                if (!(wantsComponent || _type.IsAssignableFrom(typeof(GameObject)))) { return null; }
                GameObject go = (GameObject)Cached(_file, () => LoadPrefab(_file));
                if (go == null) { return null; }
                return wantsComponent ? go.GetComponent(_type) : go;
            }
            if (wantsComponent || _type == typeof(GameObject)) { return null; }
            if (ext == ".asset")
            {
                Object so = Cached(_file, () => LoadScriptableObject(_file));
                return so != null && _type.IsInstanceOfType(so) ? so : null;
            }
            if (s_textExtensions.Contains(ext))
            {
                if (!_type.IsAssignableFrom(typeof(TextAsset))) { return null; }
                return Cached(_file, () => new TextAsset(File.ReadAllBytes(_file)) { name = Path.GetFileNameWithoutExtension(_file) });
            }
            Type blank = BlankType(ext, _type);
            if (blank == null) { return null; }
            return Cached(_file + "|" + blank.FullName, () =>
            {
                Object o = NewBlank(blank);
                if (o != null) { o.name = Path.GetFileNameWithoutExtension(_file); }
                return o;
            });
        }

        /// <summary>The type of a blank art asset: the requested type if concrete, else the usual type for the extension.</summary>
        private static Type BlankType(string _ext, Type _requested)
        {
            if (_requested != typeof(Object) && !_requested.IsAbstract && !typeof(ScriptableObject).IsAssignableFrom(_requested) && _requested != typeof(TextAsset))
            {
                return _requested;
            }
            string name;
            switch (_ext)
            {
                case ".png": case ".jpg": case ".jpeg": case ".psd": case ".tga": case ".tif": case ".exr": name = "UnityEngine.Texture2D"; break;
                case ".wav": case ".mp3": case ".ogg": case ".aif": case ".aiff": name = "UnityEngine.AudioClip"; break;
                case ".anim": name = "UnityEngine.AnimationClip"; break;
                case ".mat": name = "UnityEngine.Material"; break;
                case ".controller": name = "UnityEngine.RuntimeAnimatorController"; break;
                case ".overridecontroller": name = "UnityEngine.AnimatorOverrideController"; break;
                case ".shader": name = "UnityEngine.Shader"; break;
                case ".fbx": case ".obj": case ".mesh": name = "UnityEngine.Mesh"; break;
                case ".mp4": case ".mov": name = "UnityEngine.Video.VideoClip"; break;
                case ".ttf": case ".otf": name = "UnityEngine.Font"; break;
                default: return null;
            }
            Type t = TypeFinder.Find(name);
            return t != null && _requested.IsAssignableFrom(t) && !t.IsAbstract ? t : null;
        }

        /// <summary>A blank asset: through its parameterless constructor, else its shortest one with 1 for numbers.</summary>
        private static Object NewBlank(Type _type)
        {
            ConstructorInfo ctor = _type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) { return null; }
            object[] args = ctor.GetParameters().Select(p => p.ParameterType.IsPrimitive ? Convert.ChangeType(1, p.ParameterType) : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
            try { return (Object)ctor.Invoke(args); }
            catch (TargetInvocationException) { return null; }
        }

        private static Object Cached(string _key, Func<Object> _load)
        {
            Object o;
            if (s_cache.TryGetValue(_key, out o) && o != null) { return o; }
            try
            {
                o = _load();
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is ArgumentException || e is FormatException)
            {
                Debug.LogError("Resources: can't read " + _key + ": " + e.Message);
                return null;
            }
            if (o != null) { s_cache[_key] = o; }
            return o;
        }
        #endregion

        #region JSON assets
        private static JsonSerializer Serializer(GameObject _root)
        {
            JsonSerializer s = JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = SerializedFields.UnityContractResolver.Instance,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            });
            s.Converters.Add(new ObjectRefConverter(_root));
            return s;
        }

        private static Object LoadScriptableObject(string _file)
        {
            JObject json = JObject.Parse(File.ReadAllText(_file));
            string typeName = (string)json["$type"];
            Type type = typeName != null ? TypeFinder.Find(typeName) : null;
            // Other engine assets given as data (AnimationClip, RuntimeAnimatorController, Material...) load the same way.
            bool plainAsset = type != null && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
                && !type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            if (type == null || !(typeof(ScriptableObject).IsAssignableFrom(type) || plainAsset))
            {
                Debug.LogError("Resources: " + _file + " names no ScriptableObject type (\"$type\").");
                return null;
            }
            json.Remove("$type");
            ScriptableObject so = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type, false) : null;
            Object asset = so != null ? so : (Object)Activator.CreateInstance(type, true);
            asset.name = Path.GetFileNameWithoutExtension(_file);
            Serializer(null).Populate(json.CreateReader(), asset);
            if (so != null) { ScriptableObject.SendCreated(so); }
            return asset;
        }

        private static Object LoadPrefab(string _file)
        {
            JObject json = JObject.Parse(File.ReadAllText(_file));
            string baseOf = (string)json["variantOf"];
            if (baseOf != null)
            {
                JToken name = json["name"];
                json = JObject.Parse(File.ReadAllText(FilesFor(baseOf).First(f => f.EndsWith(".prefab"))));
                json["name"] = name ?? Path.GetFileNameWithoutExtension(_file);
            }
            List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
            GameObject root = EngineLoop.AsAsset(() => BuildNode(json, Path.GetFileNameWithoutExtension(_file), null, fields));
            JsonSerializer s = Serializer(root);
            foreach (KeyValuePair<Component, JObject> p in fields) { s.Populate(p.Value.CreateReader(), p.Key); }
            if (prefabLoaded != null) { prefabLoaded(root); }
            return root;
        }

        private static GameObject BuildNode(JObject _json, string _defaultName, Transform _parent, List<KeyValuePair<Component, JObject>> _fields)
        {
            GameObject go = (bool?)_json["rect"] == true ? new GameObject((string)_json["name"] ?? _defaultName, typeof(RectTransform)) : new GameObject((string)_json["name"] ?? _defaultName);
            go.m_activeSelf = (bool?)_json["active"] ?? true;
            go.tag = (string)_json["tag"] ?? "Untagged";
            go.layer = (int?)_json["layer"] ?? 0;
            if (_parent != null) { go.transform.SetParentRaw(_parent); }
            if (_json["localPosition"] != null) { go.transform.localPosition = _json["localPosition"].ToObject<Vector3>(); }
            if (_json["localEulerAngles"] != null) { go.transform.localEulerAngles = _json["localEulerAngles"].ToObject<Vector3>(); }
            if (_json["localScale"] != null) { go.transform.localScale = _json["localScale"].ToObject<Vector3>(); }
            foreach (JObject c in (_json["components"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string typeName = (string)c["$type"];
                Type type = typeName != null ? TypeFinder.Find(typeName) : null;
                if (type == null) { Debug.LogError("Resources: unknown component type '" + typeName + "' in prefab " + _defaultName); continue; }
                Component comp = go.GetComponent(type) != null && (typeof(Transform).IsAssignableFrom(type) || go.GetComponents(type).Length > 0 && type.IsDefined(typeof(DisallowMultipleComponent), true))
                    ? go.GetComponent(type) : go.AddComponent(type);
                if (comp == null) { continue; }
                JObject values = (JObject)c.DeepClone();
                values.Remove("$type");
                _fields.Add(new KeyValuePair<Component, JObject>(comp, values));
            }
            foreach (JObject child in (_json["children"] as JArray ?? new JArray()).OfType<JObject>())
            {
                BuildNode(child, "GameObject", go.transform, _fields);
            }
            return go;
        }

        /// <summary>Engine-object fields in JSON assets: "/" or "/Child/Path" inside the prefab, else a Resources path.</summary>
        private sealed class ObjectRefConverter : JsonConverter
        {
            private readonly GameObject m_root;
            public ObjectRefConverter(GameObject _root) { this.m_root = _root; }
            public override bool CanConvert(Type _t) { return typeof(Object).IsAssignableFrom(_t); }
            public override bool CanWrite { get { return false; } }
            public override void WriteJson(JsonWriter _writer, object _value, JsonSerializer _s) { throw new NotSupportedException(); }
            public override object ReadJson(JsonReader _reader, Type _t, object _existing, JsonSerializer _s)
            {
                JToken token = JToken.Load(_reader);
                if (token.Type != JTokenType.String) { return null; }
                string path = (string)token;
                if (path.StartsWith("/") && this.m_root != null)
                {
                    Transform t = path == "/" ? this.m_root.transform : this.m_root.transform.Find(path.Substring(1));
                    if (t == null) { Debug.LogError("Resources: no object '" + path + "' in prefab " + this.m_root.name); return null; }
                    if (_t.IsAssignableFrom(typeof(GameObject))) { return t.gameObject; }
                    return t.gameObject.GetComponent(_t);
                }
                return Load(path, _t);
            }
        }
        #endregion
    }
}
