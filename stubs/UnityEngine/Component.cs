// Stand-in for Unity's Component and Behaviour: a component belongs to one GameObject and forwards the GameObject queries
// (GetComponent*, tag, SendMessage); Behaviour.enabled drives OnEnable/OnDisable through the engine loop.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        [ThreadStatic] internal static GameObject s_constructingFor;
        internal GameObject m_gameObject;

        public Component()
        {
            this.m_gameObject = s_constructingFor;
        }

        internal override string GetObjectName() { return this.m_gameObject != null ? this.m_gameObject.name : base.GetObjectName(); }
        internal override void SetObjectName(string _name) { if (this.m_gameObject != null) { this.m_gameObject.name = _name; } else { base.SetObjectName(_name); } }

        public GameObject gameObject { get { return this.m_gameObject; } }
        public Transform transform { get { return this.m_gameObject != null ? this.m_gameObject.transform : null; } }
        public string tag { get { return this.m_gameObject.tag; } set { this.m_gameObject.tag = value; } }
        public bool CompareTag(string _tag) { return this.m_gameObject.CompareTag(_tag); }

        public Component GetComponent(Type _type) { return this.m_gameObject.GetComponent(_type); }
        public Component GetComponent(string _type) { return this.m_gameObject.GetComponent(_type); }
        public T GetComponent<T>() { return this.m_gameObject.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T _component) { return this.m_gameObject.TryGetComponent<T>(out _component); }
        public Component[] GetComponents(Type _type) { return this.m_gameObject.GetComponents(_type); }
        public T[] GetComponents<T>() { return this.m_gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> _results) { this.m_gameObject.GetComponents<T>(_results); }
        public Component GetComponentInChildren(Type _type) { return this.m_gameObject.GetComponentInChildren(_type); }
        public Component GetComponentInChildren(Type _type, bool _includeInactive) { return this.m_gameObject.GetComponentInChildren(_type, _includeInactive); }
        public T GetComponentInChildren<T>() { return this.m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool _includeInactive) { return this.m_gameObject.GetComponentInChildren<T>(_includeInactive); }
        public Component[] GetComponentsInChildren(Type _type) { return this.m_gameObject.GetComponentsInChildren(_type); }
        public Component[] GetComponentsInChildren(Type _type, bool _includeInactive) { return this.m_gameObject.GetComponentsInChildren(_type, _includeInactive); }
        public T[] GetComponentsInChildren<T>() { return this.m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive) { return this.m_gameObject.GetComponentsInChildren<T>(_includeInactive); }
        public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _results) { this.m_gameObject.GetComponentsInChildren<T>(_includeInactive, _results); }
        public void GetComponentsInChildren<T>(List<T> _results) { this.m_gameObject.GetComponentsInChildren<T>(false, _results); }
        public Component GetComponentInParent(Type _type) { return this.m_gameObject.GetComponentInParent(_type); }
        public T GetComponentInParent<T>() { return this.m_gameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool _includeInactive) { return this.m_gameObject.GetComponentInParent<T>(_includeInactive); }
        public Component[] GetComponentsInParent(Type _type) { return this.m_gameObject.GetComponentsInParent(_type); }
        public T[] GetComponentsInParent<T>() { return this.m_gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool _includeInactive) { return this.m_gameObject.GetComponentsInParent<T>(_includeInactive); }

        public void SendMessage(string _method) { this.m_gameObject.SendMessage(_method); }
        public void SendMessage(string _method, object _value) { this.m_gameObject.SendMessage(_method, _value); }
        public void SendMessage(string _method, SendMessageOptions _options) { this.m_gameObject.SendMessage(_method, _options); }
        public void SendMessage(string _method, object _value, SendMessageOptions _options) { this.m_gameObject.SendMessage(_method, _value, _options); }
        public void SendMessageUpwards(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver) { this.m_gameObject.SendMessageUpwards(_method, _value, _options); }
        public void BroadcastMessage(string _method, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver) { this.m_gameObject.BroadcastMessage(_method, _value, _options); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return this.m_enabled; }
            set
            {
                if (this.m_enabled == value) { return; }
                this.m_enabled = value;
                EngineLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled { get { return this.m_enabled && this.m_gameObject != null && this.m_gameObject.activeInHierarchy && !this.m_destroyed; } }
    }
}
