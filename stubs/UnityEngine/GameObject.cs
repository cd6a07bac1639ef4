// Stand-in for Unity's GameObject: holds its Transform and components, name, tag, layer and active state; belongs to the
// active scene when created; AddComponent honours [RequireComponent]/[DisallowMultipleComponent], applies Unity's
// serializer defaults and runs Awake/OnEnable when the object is active; Find/FindWithTag search active scene objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal string m_tag = "Untagged";
        internal int m_layer;
        internal int m_sceneHandle;
        internal bool m_isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string _name) : this(_name, new Type[0]) { }
        public GameObject(string _name, params Type[] _components)
        {
            this.name = _name;
            this.m_isAsset = EngineLoop.s_assetMode > 0;
            this.m_sceneHandle = this.m_isAsset ? 0 : SceneManagement.SceneManager.GetActiveScene().handle;
            bool rect = _components != null && _components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
            this.m_transform = (Transform)this.CreateComponent(rect ? typeof(RectTransform) : typeof(Transform));
            this.m_components.Add(this.m_transform);
            EngineLoop.Register(this);
            if (_components != null)
            {
                foreach (Type t in _components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t)) { this.AddComponent(t); }
                }
            }
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return this.m_transform; } }
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// others.
        /// </summary>
        public int layer { get { return this.m_layer; } set { this.m_layer = value; } }
        /// <summary>
        /// Any string is accepted here and null becomes "Untagged", while Unity throws a
        /// UnityException when the tag is not defined in the tag manager.
        /// </summary>
        public string tag { get { return this.m_tag; } set { this.m_tag = value ?? "Untagged"; } }
        public bool CompareTag(string _tag) { return this.m_tag == _tag; }
        public bool isStatic { get; set; }
        public SceneManagement.Scene scene { get { return new SceneManagement.Scene(this.m_transform.root.gameObject.m_sceneHandle); } }

        public bool activeSelf { get { return this.m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (this.m_destroyed || !this.m_activeSelf) { return false; }
                Transform p = this.m_transform.m_parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        [Obsolete] public bool active { get { return this.activeInHierarchy; } set { this.SetActive(value); } }

        public void SetActive(bool value)
        {
            if (this.m_activeSelf == value || this.m_destroyed) { return; }
            this.m_activeSelf = value;
            EngineLoop.RefreshTree(this);
        }

        #region Components
        internal Component CreateComponent(Type _type)
        {
            GameObject previous = Component.s_constructingFor;
            Component.s_constructingFor = this;
            try
            {
                Component c = (Component)Activator.CreateInstance(_type, true);
                c.m_gameObject = this;
                return c;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.s_constructingFor = previous;
            }
        }

        public Component AddComponent(Type _type)
        {
            if (_type == null || !typeof(Component).IsAssignableFrom(_type) || _type.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + _type + "' is not a concrete Component type.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(_type))
            {
                if (!_type.IsInstanceOfType(this.m_transform)) { this.ReplaceTransform(_type); return this.m_transform; }
                return null;
            }
            if (_type.IsDefined(typeof(DisallowMultipleComponent), true) && this.GetComponent(_type) != null)
            {
                Debug.LogWarning("The component " + _type.Name + " can't be added because " + this.name + " already contains the same component.");
                return null;
            }
            foreach (RequireComponent req in _type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && this.GetComponent(t) == null) { this.AddComponent(t); }
                }
            }
            return this.AddComponentInternal(_type, true);
        }

        public T AddComponent<T>() where T : Component { return (T)this.AddComponent(typeof(T)); }

        internal Component AddComponentInternal(Type _type, bool _applyDefaults)
        {
            Component c = this.CreateComponent(_type);
            if (_applyDefaults) { SerializedFields.ApplyDefaults(c); }
            this.m_components.Add(c);
            EngineLoop.ComponentAdded(c);
            return c;
        }

        /// <summary>A RectTransform replaces the plain Transform (as in Unity), keeping hierarchy and local values.</summary>
        internal void ReplaceTransform(Type _type)
        {
            Transform old = this.m_transform;
            Transform t = (Transform)this.CreateComponent(_type);
            old.CopyTransformTo(t);
            t.m_parent = old.m_parent;
            if (t.m_parent != null) { t.m_parent.m_children[t.m_parent.m_children.IndexOf(old)] = t; }
            t.m_children.AddRange(old.m_children);
            foreach (Transform c in t.m_children) { c.m_parent = t; }
            old.m_children.Clear();
            old.m_destroyed = true;
            this.m_components[0] = t;
            this.m_transform = t;
        }

        internal void RemoveComponent(Component _c) { this.m_components.Remove(_c); }

        private static bool Live(Component _c) { return _c != null && !_c.m_destroyed; }

        public Component GetComponent(Type _type) { return this.m_components.FirstOrDefault(c => Live(c) && _type.IsInstanceOfType(c)); }
        public Component GetComponent(string _type) { return this.m_components.FirstOrDefault(c => Live(c) && (c.GetType().Name == _type || c.GetType().FullName == _type)); }
        public T GetComponent<T>()
        {
            foreach (Component c in this.m_components)
            {
                if (Live(c) && c is T) { return (T)(object)c; }
            }
            return default(T);
        }
        public bool TryGetComponent<T>(out T _component) { _component = this.GetComponent<T>(); return _component != null; }
        public Component[] GetComponents(Type _type) { return this.m_components.Where(c => Live(c) && _type.IsInstanceOfType(c)).ToArray(); }
        public T[] GetComponents<T>() { return this.m_components.Where(c => Live(c) && c is T).Cast<T>().ToArray(); }
        public void GetComponents<T>(List<T> _results) { _results.Clear(); _results.AddRange(this.GetComponents<T>()); }

        private void CollectInChildren(Type _type, bool _includeInactive, List<Component> _into, bool _firstOnly)
        {
            if (!_includeInactive && !this.activeInHierarchy) { return; }
            foreach (Component c in this.m_components)
            {
                if (Live(c) && _type.IsInstanceOfType(c)) { _into.Add(c); if (_firstOnly) { return; } }
            }
            foreach (Transform child in this.m_transform.m_children.ToArray())
            {
                child.gameObject.CollectInChildren(_type, _includeInactive, _into, _firstOnly);
                if (_firstOnly && _into.Count > 0) { return; }
            }
        }
        public Component GetComponentInChildren(Type _type) { return this.GetComponentInChildren(_type, false); }
        public Component GetComponentInChildren(Type _type, bool _includeInactive)
        {
            List<Component> l = new List<Component>();
            this.CollectInChildren(_type, _includeInactive, l, true);
            return l.FirstOrDefault();
        }
        public T GetComponentInChildren<T>() { return this.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool _includeInactive) { return (T)(object)this.GetComponentInChildren(typeof(T), _includeInactive); }
        public Component[] GetComponentsInChildren(Type _type) { return this.GetComponentsInChildren(_type, false); }
        public Component[] GetComponentsInChildren(Type _type, bool _includeInactive)
        {
            List<Component> l = new List<Component>();
            this.CollectInChildren(_type, _includeInactive, l, false);
            return l.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return this.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive) { return this.GetComponentsInChildren(typeof(T), _includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _results) { _results.Clear(); _results.AddRange(this.GetComponentsInChildren<T>(_includeInactive)); }

        public Component[] GetComponentsInParent(Type _type) { return this.GetComponentsInParent(_type, false); }
        public Component[] GetComponentsInParent(Type _type, bool _includeInactive)
        {
            List<Component> l = new List<Component>();
            for (Transform t = this.m_transform; t != null; t = t.m_parent)
            {
                if (!_includeInactive && !t.gameObject.activeInHierarchy) { continue; }
                l.AddRange(t.gameObject.GetComponents(_type));
            }
            return l.ToArray();
        }
        public Component GetComponentInParent(Type _type) { return this.GetComponentsInParent(_type, false).FirstOrDefault(); }
        public T GetComponentInParent<T>() { return this.GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool _includeInactive) { return (T)(object)this.GetComponentsInParent(typeof(T), _includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return this.GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool _includeInactive) { return this.GetComponentsInParent(typeof(T), _includeInactive).Cast<T>().ToArray(); }
        #endregion

        #region Messages
        public void SendMessage(string _method) { this.SendMessage(_method, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string _method, object _value) { this.SendMessage(_method, _value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string _method, SendMessageOptions _options) { this.SendMessage(_method, null, _options); }
        public void SendMessage(string _method, object _value, SendMessageOptions _options)
        {
            bool received = false;
            foreach (Component c in this.m_components.ToArray())
            {
                if (c is MonoBehaviour && Live(c))
                {
                    received |= EngineLoop.SendMessageTo((MonoBehaviour)c, _method, _value);
                }
            }
            if (!received && _options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + _method + " has no receiver!");
            }
        }
        /// <summary>
        /// _options is never used: every level is sent with DontRequireReceiver, so nothing is
        /// logged when no component receives the message. Unity logs an error in that case under
        /// RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = this.m_transform; t != null; t = t.m_parent) { t.gameObject.SendMessage(_method, _value, SendMessageOptions.DontRequireReceiver); }
        }
        /// <summary>
        /// _options is only passed on to the children, and every SendMessage call here uses
        /// DontRequireReceiver, so "has no receiver" is never logged. Unity logs it under
        /// RequireReceiver.
        /// </summary>
        public void BroadcastMessage(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver)
        {
            if (!this.activeInHierarchy) { return; }
            this.SendMessage(_method, _value, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in this.m_transform.m_children.ToArray()) { child.gameObject.BroadcastMessage(_method, _value, _options); }
        }
        #endregion

        #region Find
        public static GameObject Find(string _name)
        {
            if (string.IsNullOrEmpty(_name)) { return null; }
            if (_name.Contains("/"))
            {
                string path = _name.TrimStart('/');
                string first = path.Split('/')[0];
                string rest = path.Substring(first.Length).TrimStart('/');
                foreach (GameObject root in EngineLoop.SceneObjects().Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
                {
                    if (rest.Length == 0) { return root; }
                    Transform t = root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
                }
                return null;
            }
            return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == _name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string _tag) { return FindGameObjectWithTag(_tag); }
        public static GameObject FindGameObjectWithTag(string _tag) { return EngineLoop.SceneObjects().FirstOrDefault(g => g.m_tag == _tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string _tag) { return EngineLoop.SceneObjects().Where(g => g.m_tag == _tag && g.activeInHierarchy).ToArray(); }

        /// <summary>
        /// Only a collider is added here, with no MeshFilter or MeshRenderer, and Cylinder, Plane
        /// and Quad all get a BoxCollider. In Unity a cylinder gets a CapsuleCollider and a plane
        /// or quad gets a MeshCollider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType _type)
        {
            GameObject go = new GameObject(_type.ToString());
            if (_type == PrimitiveType.Sphere) { go.AddComponent<SphereCollider>(); }
            else if (_type == PrimitiveType.Capsule) { go.AddComponent<CapsuleCollider>(); }
            else { go.AddComponent<BoxCollider>(); }
            return go;
        }
        #endregion
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
