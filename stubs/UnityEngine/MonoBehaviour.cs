// Stand-in for Unity's MonoBehaviour: script messages (Awake, OnEnable, Start, Update, ...) are found by reflection and
// called by EngineLoop; Invoke/InvokeRepeating run on the player loop's game time; StartCoroutine/StopCoroutine manage
// coroutines stepped by EngineLoop (see Coroutines.cs).
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_live;
        internal bool m_started;

        public bool useGUILayout { get; set; } = true;

        public static void print(object _message) { Debug.Log(_message); }

        #region Invoke
        public void Invoke(string _methodName, float _time) { EngineLoop.AddInvoke(this, _methodName, _time, -1f); }
        public void InvokeRepeating(string _methodName, float _time, float _repeatRate) { EngineLoop.AddInvoke(this, _methodName, _time, _repeatRate); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string _methodName) { EngineLoop.CancelInvoke(this, _methodName); }
        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
        public bool IsInvoking(string _methodName) { return EngineLoop.IsInvoking(this, _methodName); }
        #endregion

        #region Coroutines
        public Coroutine StartCoroutine(IEnumerator _routine) { return this.StartCoroutineNamed(_routine, null); }
        public Coroutine StartCoroutine(string _methodName) { return this.StartCoroutine(_methodName, null); }
        public Coroutine StartCoroutine(string _methodName, object _value)
        {
            MethodInfo m = EngineLoop.FindMethod(this.GetType(), _methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + _methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? new object[0] : new object[] { _value };
            IEnumerator routine;
            try
            {
                routine = m.Invoke(this, args) as IEnumerator;
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.ReportException(e.InnerException ?? e);
                return null;
            }
            return routine != null ? this.StartCoroutineNamed(routine, _methodName) : null;
        }
        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator _routine) { return this.StartCoroutine(_routine); }

        private Coroutine StartCoroutineNamed(IEnumerator _routine, string _methodName)
        {
            if (_routine == null) { throw new NullReferenceException("routine is null"); }
            if (this.m_destroyed || !this.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + this.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, _routine, _methodName);
            EngineLoop.s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine _routine) { if (_routine != null && _routine.m_owner == this) { _routine.Stop(); } }
        public void StopCoroutine(IEnumerator _routine)
        {
            foreach (Coroutine c in EngineLoop.s_coroutines.Where(c => c.m_owner == this && c.m_root == _routine).ToList()) { c.Stop(); }
        }
        public void StopCoroutine(string _methodName)
        {
            foreach (Coroutine c in EngineLoop.s_coroutines.Where(c => c.m_owner == this && c.m_methodName == _methodName).ToList()) { c.Stop(); }
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.s_coroutines.Where(c => c.m_owner == this).ToList()) { c.Stop(); }
        }
        #endregion
    }
}
