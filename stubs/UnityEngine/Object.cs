// Stand-in for Unity's UnityEngine.Object: names, instance ids, destroyed objects compare equal to null (==, !=, bool),
// Instantiate clones a GameObject hierarchy with its components (serialized fields copied, references inside the clone
// pointing into the clone), Destroy at the end of the frame (or after a delay), DontDestroyOnLoad, FindObject(s)OfType.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int s_nextId;
        private int m_instanceId = ++s_nextId;
        private string m_name = "";
        internal bool m_destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return this.GetObjectName(); }
            set { this.SetObjectName(value); }
        }
        internal virtual string GetObjectName() { return this.m_name; }
        internal virtual void SetObjectName(string _name) { this.m_name = _name ?? ""; }

        public int GetInstanceID() { return this.m_instanceId; }
        internal void RenewInstanceId() { this.m_instanceId = ++s_nextId; }

        internal static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.m_destroyed; }

        public static implicit operator bool(Object _o) { return !IsNull(_o); }
        public static bool operator ==(Object _a, Object _b)
        {
            bool an = IsNull(_a), bn = IsNull(_b);
            if (an || bn) { return an && bn; }
            return ReferenceEquals(_a, _b);
        }
        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
        public override bool Equals(object _other)
        {
            Object o = _other as Object;
            if (o == null && _other != null && !(_other is Object)) { return false; }
            return this == o;
        }
        public override int GetHashCode() { return this.m_instanceId; }
        public override string ToString() { return this.name + " (" + this.GetType().FullName + ")"; }

        #region Destroy
        public static void Destroy(Object _obj) { Destroy(_obj, 0f); }
        public static void Destroy(Object _obj, float _t)
        {
            if (IsNull(_obj)) { return; }
            EngineLoop.QueueDestroy(_obj, _t);
        }
        public static void DestroyImmediate(Object _obj) { EngineLoop.DestroyNow(_obj); }
        /// <summary>
        /// The _allowDestroyingAssets argument is ignored in this stub; Unity refuses to destroy
        /// assets unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object _obj, bool _allowDestroyingAssets) { EngineLoop.DestroyNow(_obj); }
        public static void DestroyObject(Object _obj) { Destroy(_obj); }
        public static void DestroyObject(Object _obj, float _t) { Destroy(_obj, _t); }

        public static void DontDestroyOnLoad(Object _target)
        {
            GameObject go = _target as GameObject;
            if (go == null && _target is Component) { go = ((Component)_target).gameObject; }
            if (go == null) { return; }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_sceneHandle = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }
        #endregion

        #region Find
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type _type) { return FindObjectsOfType(_type).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type _type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) { continue; }
                if (_type.IsInstanceOfType(go)) { found.Add(go); }
                foreach (Component c in go.m_components)
                {
                    if (_type.IsInstanceOfType(c) && !c.m_destroyed) { found.Add(c); }
                }
            }
            if (typeof(ScriptableObject).IsAssignableFrom(_type) || _type == typeof(Object))
            {
                found.AddRange(ScriptableObject.s_live.Where(o => !o.m_destroyed && _type.IsInstanceOfType(o)));
            }
            return found.ToArray();
        }
        #endregion

        #region Instantiate
        public static Object Instantiate(Object _original) { return CloneObject(_original, null, false, null); }
        public static Object Instantiate(Object _original, Transform _parent) { return CloneObject(_original, _parent, false, null); }
        public static Object Instantiate(Object _original, Transform _parent, bool _instantiateInWorldSpace) { return CloneObject(_original, _parent, _instantiateInWorldSpace, null); }
        public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation) { return CloneObject(_original, null, true, new Pose(_position, _rotation)); }
        public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation, Transform _parent) { return CloneObject(_original, _parent, true, new Pose(_position, _rotation)); }
        public static T Instantiate<T>(T _original) where T : Object { return (T)Instantiate((Object)_original); }
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object { return (T)Instantiate((Object)_original, _parent); }
        public static T Instantiate<T>(T _original, Transform _parent, bool _worldPositionStays) where T : Object { return (T)Instantiate((Object)_original, _parent, _worldPositionStays); }
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object { return (T)Instantiate((Object)_original, _position, _rotation); }
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation, Transform _parent) where T : Object { return (T)Instantiate((Object)_original, _position, _rotation, _parent); }

        internal struct Pose
        {
            public Vector3 position;
            public Quaternion rotation;
            public Pose(Vector3 _p, Quaternion _r) { this.position = _p; this.rotation = _r; }
        }

        private static Object CloneObject(Object _original, Transform _parent, bool _worldSpace, Pose? _pose)
        {
            if (IsNull(_original)) { throw new ArgumentException("The Object you want to instantiate is null."); }
            GameObject srcGo = _original as GameObject ?? (_original is Component ? ((Component)_original).gameObject : null);
            if (srcGo == null)
            {
                Object copy;
                if (_original is ScriptableObject)
                {
                    copy = ScriptableObject.CreateInstance(_original.GetType());
                    SerializedFields.CopyFields(_original, copy, new Dictionary<Object, Object>());
                }
                else
                {
                    // Objects that are not GameObjects, components or ScriptableObjects get a
                    // shallow MemberwiseClone here, so any reference-typed fields stay shared with
                    // the original, whereas Unity creates an independent copy of the object's
                    // data.
                    copy = (Object)_original.MemberwiseClone();
                    copy.RenewInstanceId();
                }
                copy.name = _original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            EngineLoop.BeginBuild();
            try
            {
                clone = CloneTree(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        SerializedFields.CopyFields(pair.Key, pair.Value, map);
                    }
                }
                Transform t = clone.transform;
                if (_pose.HasValue)
                {
                    t.SetParent(_parent, false);
                    t.position = _pose.Value.position;
                    t.rotation = _pose.Value.rotation;
                }
                else if (_parent != null)
                {
                    if (_worldSpace)
                    {
                        t.SetParent(_parent, true);
                    }
                    else
                    {
                        t.SetParent(_parent, false);
                    }
                }
            }
            finally
            {
                EngineLoop.EndBuild();
            }
            return _original is GameObject ? (Object)clone : map[_original];
        }

        private static GameObject CloneTree(GameObject _src, Dictionary<Object, Object> _map)
        {
            GameObject go = new GameObject(_src.name);
            go.m_activeSelf = _src.m_activeSelf;
            go.m_tag = _src.m_tag;
            go.m_layer = _src.m_layer;
            _map[_src] = go;
            Transform st = _src.transform;
            if (st is RectTransform && !(go.transform is RectTransform)) { go.ReplaceTransform(typeof(RectTransform)); }
            st.CopyTransformTo(go.transform);
            _map[st] = go.transform;
            foreach (Component c in _src.m_components)
            {
                if (c is Transform || c.m_destroyed) { continue; }
                Component cc = go.AddComponentInternal(c.GetType(), false);
                if (c is Behaviour) { ((Behaviour)cc).m_enabled = ((Behaviour)c).m_enabled; }
                _map[c] = cc;
            }
            foreach (Transform child in st.m_children.ToArray())
            {
                GameObject cgo = CloneTree(child.gameObject, _map);
                cgo.transform.SetParentRaw(go.transform);
            }
            return go;
        }
        #endregion
    }
}
