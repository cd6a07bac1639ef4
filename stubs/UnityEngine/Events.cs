// Stand-in for Unity's UnityEngine.Events: UnityAction delegates (0-4 arguments) and UnityEvent/UnityEvent<T0..T3>; runtime
// listeners are added, removed and invoked in order (a listener's exception is logged and the others still run).
// Persistent (inspector) listeners are not modelled: GetPersistentEventCount is 0. Runtime listeners are not serialized,
// so an Instantiate'd copy starts with none, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 _arg0);
    public delegate void UnityAction<T0, T1>(T0 _arg0, T1 _arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 _arg0, T1 _arg1, T2 _arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3);

    public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> m_listeners = new List<Delegate>();

        private List<Delegate> Listeners { get { return this.m_listeners ?? (this.m_listeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate _d) { if (_d != null) { this.Listeners.Add(_d); } }
        protected void RemoveDelegate(Delegate _d) { this.Listeners.Remove(_d); }
        public void RemoveAllListeners() { this.Listeners.Clear(); }
        public int GetPersistentEventCount() { return 0; }
        public string GetPersistentMethodName(int _index) { throw new ArgumentOutOfRangeException("_index"); }
        /// <summary>
        /// Both arguments are ignored here, while Unity changes the call state of the persistent
        /// listener at that index.
        /// </summary>
        public void SetPersistentListenerState(int _index, UnityEventCallState _state) { }

        protected void InvokeAll(params object[] _args)
        {
            foreach (Delegate d in this.Listeners.ToArray())
            {
                try { d.DynamicInvoke(_args); }
                catch (System.Reflection.TargetInvocationException e) { EngineLoop.ReportException(e.InnerException ?? e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction _call) { this.AddDelegate(_call); }
        public void RemoveListener(UnityAction _call) { this.RemoveDelegate(_call); }
        public void Invoke() { this.InvokeAll(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> _call) { this.AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0> _call) { this.RemoveDelegate(_call); }
        public void Invoke(T0 _arg0) { this.InvokeAll(_arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> _call) { this.AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0, T1> _call) { this.RemoveDelegate(_call); }
        public void Invoke(T0 _arg0, T1 _arg1) { this.InvokeAll(_arg0, _arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> _call) { this.AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0, T1, T2> _call) { this.RemoveDelegate(_call); }
        public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2) { this.InvokeAll(_arg0, _arg1, _arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> _call) { this.AddDelegate(_call); }
        public void RemoveListener(UnityAction<T0, T1, T2, T3> _call) { this.RemoveDelegate(_call); }
        public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3) { this.InvokeAll(_arg0, _arg1, _arg2, _arg3); }
    }
}
