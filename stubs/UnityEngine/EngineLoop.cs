// Stand-in for Unity's player loop (no such class in Unity; stand-in-only API for the host and the tests).
//
//   EngineLoop.deltaTime          seconds one frame lasts (fixed; default 1/30); Time.* follows it
//   EngineLoop.Step() / Step(n)   runs one frame (n frames): pending Destroy and scene loads, Time advances, Start for
//                                 new scripts, FixedUpdate, mouse messages to colliders (SendMouseEvents), Update, Invoke
//                                 timers, coroutines, LateUpdate, WaitForEndOfFrame coroutines, Destroy, scene loads;
//                                 Input's per-frame states clear
//   EngineLoop.Reset()            destroys every object (as quitting does: OnDisable/OnDestroy run, PlayerPrefs are saved),
//                                 clears time, coroutines, invokes, scenes, the Resources cache, the in-memory PlayerPrefs
//                                 (read again from the file), Input and the time scale (the scene table stays)
//   EngineLoop.Build(action)      runs action with Awake/OnEnable held back, then awakens what it made (as a scene load
//                                 does: serialized references can be filled before Awake); BeginBuild/EndBuild nest
//   EngineLoop.CreatePrefab(name) / AsAsset(func)   GameObjects made as assets (prefabs): no lifecycle, not in any scene,
//                                 not found by Find; Instantiate clones them into the active scene
//   EngineLoop.ApplicationPause(bool) / ApplicationFocus(bool)   sends OnApplicationPause/OnApplicationFocus
//   EngineLoop.Quit()             sends OnApplicationQuit and saves PlayerPrefs (also done at the end of the frame in
//                                 which Application.Quit was called)
//   EngineLoop.throwExceptions    when true, an exception in a script message is rethrown instead of logged
//   EngineLoop.exceptionCount / lastException   the exceptions logged from script messages and coroutines
//   EngineLoop.OnUpdate / OnLateUpdate / OnReset   hooks for other stand-ins (DOTween) run after Update/LateUpdate/Reset
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step advances time by exactly this amount, whereas Unity measures each real frame.
        /// </summary>
        public static float deltaTime = 1f / 30f;
        public static bool throwExceptions;
        public static int exceptionCount;
        public static Exception lastException;
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;
        public static event Action OnReset;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static List<Coroutine> s_endOfFrame = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> s_delayedDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly List<GameObject> s_pendingAwake = new List<GameObject>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static int s_building;
        internal static int s_assetMode;
        private static bool s_quitSent;

        private sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float rate;
        }

        #region Frames
        public static void Step(int _frames)
        {
            for (int i = 0; i < _frames; i++) { Step(); }
        }

        public static void Step()
        {
            ProcessDestroyQueue();
            SceneManager.ProcessPendingLoads();
            Time.Advance(deltaTime);
            try
            {
                RunStarts();
                // FixedUpdate runs exactly once per Step here; Unity may run it zero or several
                // times in one frame.
                ForEachLive("FixedUpdate");
                SendMouseEvents.DoSendMouseEvents();
                ForEachLive("Update");
                Hook(OnUpdate);
                RunInvokes();
                RunCoroutines();
                ForEachLive("LateUpdate");
                Hook(OnLateUpdate);
                List<Coroutine> eof = s_endOfFrame;
                s_endOfFrame = new List<Coroutine>();
                foreach (Coroutine c in eof)
                {
                    if (!c.m_done && c.WaitsForEndOfFrame && Alive(c.m_owner)) { c.ResumeAtEndOfFrame(); }
                }
                ProcessDestroyQueue();
                SceneManager.ProcessPendingLoads();
            }
            finally
            {
                Input.EndFrame();
            }
            if (Application.quitRequested && !s_quitSent) { Quit(); }
            s_coroutines.RemoveAll(c => c.m_done);
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        private static void Hook(Action _hook)
        {
            if (_hook == null) { return; }
            try { _hook(); }
            catch (Exception e) { ReportException(e); }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.m_live && !mb.m_started && !mb.m_destroyed)
                    {
                        mb.m_started = true;
                        any = true;
                        CallMessage(mb, "Start", null);
                    }
                }
            }
        }

        private static void ForEachLive(string _message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_live && mb.m_started && !mb.m_destroyed) { CallMessage(mb, _message, null); }
            }
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(e)) { continue; }
                if (e.owner == null || e.owner.m_destroyed) { s_invokes.Remove(e); continue; }
                if (Time.time < e.time) { continue; }
                if (e.rate > 0f) { e.time += e.rate; } else { s_invokes.Remove(e); }
                if (!CallMessage(e.owner, e.method, null))
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_done) { continue; }
                if (!Alive(c.m_owner)) { c.Stop(); continue; }
                if (c.IsReady()) { c.Advance(); }
            }
        }

        private static bool Alive(MonoBehaviour _mb) { return _mb != null && !_mb.m_destroyed && _mb.gameObject.activeInHierarchy; }

        internal static void AddEndOfFrame(Coroutine _c) { s_endOfFrame.Add(_c); }
        #endregion

        #region Messages
        internal static MethodInfo FindMethod(Type _type, string _name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_methods.TryGetValue(_type, out byName)) { byName = s_methods[_type] = new Dictionary<string, MethodInfo>(); }
            MethodInfo found;
            if (byName.TryGetValue(_name, out found)) { return found; }
            for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == _name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                if (found != null) { break; }
            }
            byName[_name] = found;
            return found;
        }

        /// <summary>Calls a script message if the script has it; returns whether it had it. A returned IEnumerator runs as a coroutine.</summary>
        internal static bool CallMessage(MonoBehaviour _mb, string _name, object _arg)
        {
            MethodInfo m = FindMethod(_mb.GetType(), _name);
            if (m == null) { return false; }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { _arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            object result;
            try
            {
                result = m.Invoke(_mb, args);
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException ?? e);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !_mb.m_destroyed && _mb.gameObject.activeInHierarchy) { _mb.StartCoroutine(routine); }
            return true;
        }

        internal static bool SendMessageTo(MonoBehaviour _mb, string _name, object _value) { return CallMessage(_mb, _name, _value); }

        internal static void ReportException(Exception _e)
        {
            exceptionCount++;
            lastException = _e;
            if (throwExceptions) { throw new Exception("Exception in a script", _e); }
            Debug.LogException(_e);
        }

        private static void Broadcast(string _message, object _arg)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_awoken && !mb.m_destroyed && mb.gameObject.activeInHierarchy) { CallMessage(mb, _message, _arg); }
            }
        }

        public static void ApplicationPause(bool _paused) { Broadcast("OnApplicationPause", _paused); }
        public static void ApplicationFocus(bool _focus) { Broadcast("OnApplicationFocus", _focus); }
        public static void Quit()
        {
            s_quitSent = true;
            Application.quitRequested = true;
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }
        #endregion

        #region Invoke
        internal static void AddInvoke(MonoBehaviour _mb, string _method, float _time, float _rate)
        {
            s_invokes.Add(new InvokeEntry { owner = _mb, method = _method, time = Time.time + _time, rate = _rate });
        }
        internal static void CancelInvoke(MonoBehaviour _mb, string _method) { s_invokes.RemoveAll(e => e.owner == (object)_mb && (_method == null || e.method == _method)); }
        internal static bool IsInvoking(MonoBehaviour _mb, string _method) { return s_invokes.Any(e => e.owner == (object)_mb && (_method == null || e.method == _method)); }
        #endregion

        #region Lifecycle
        internal static void Register(GameObject _go)
        {
            if (!_go.m_isAsset) { s_objects.Add(_go); }
        }

        internal static IEnumerable<GameObject> SceneObjects() { return s_objects.Where(g => !g.m_destroyed).ToList(); }

        internal static int RootIndex(GameObject _go)
        {
            int h = _go.m_sceneHandle;
            return s_objects.Where(g => !g.m_destroyed && g.transform.parent == null && g.m_sceneHandle == h).ToList().IndexOf(_go);
        }

        internal static void ComponentAdded(Component _c)
        {
            MonoBehaviour mb = _c as MonoBehaviour;
            if (mb == null || _c.gameObject.m_isAsset) { return; }
            s_behaviours.Add(mb);
            Refresh(_c);
        }

        /// <summary>Brings a script's messages in line with its state: Awake once its object is active, OnEnable/OnDisable when
        /// "enabled and active in hierarchy" changes; a deactivated object's coroutines stop.</summary>
        internal static void Refresh(Component _c)
        {
            MonoBehaviour mb = _c as MonoBehaviour;
            if (mb == null || mb.m_destroyed) { return; }
            GameObject go = mb.gameObject;
            if (go.m_isAsset) { return; }
            if (s_building > 0) { if (!s_pendingAwake.Contains(go)) { s_pendingAwake.Add(go); } return; }
            if (go.activeInHierarchy && !mb.m_awoken)
            {
                mb.m_awoken = true;
                CallMessage(mb, "Awake", null);
                if (mb.m_destroyed) { return; }
            }
            bool want = mb.m_awoken && mb.m_enabled && go.activeInHierarchy && !go.m_destroyed;
            if (want && !mb.m_live)
            {
                mb.m_live = true;
                CallMessage(mb, "OnEnable", null);
            }
            else if (!want && mb.m_live)
            {
                mb.m_live = false;
                CallMessage(mb, "OnDisable", null);
            }
            if (!go.activeInHierarchy) { mb.StopAllCoroutines(); }
        }

        internal static void RefreshTree(GameObject _go)
        {
            if (_go.m_isAsset) { return; }
            foreach (Component c in _go.m_components.ToArray()) { Refresh(c); }
            foreach (Transform child in _go.transform.m_children.ToArray()) { RefreshTree(child.gameObject); }
        }

        public static void BeginBuild() { s_building++; }
        public static void EndBuild()
        {
            if (--s_building > 0) { return; }
            s_building = 0;
            // This build's objects only: an Instantiate inside one of their Awakes wakes its clone alone, not the rest.
            List<GameObject> pending = new List<GameObject>(s_pendingAwake);
            s_pendingAwake.Clear();
            foreach (GameObject go in pending)
            {
                if (go.m_destroyed) { continue; }
                foreach (Component c in go.m_components.ToArray()) { Refresh(c); }
            }
        }
        public static void Build(Action _build)
        {
            BeginBuild();
            try { _build(); }
            finally { EndBuild(); }
        }

        public static T AsAsset<T>(Func<T> _make)
        {
            s_assetMode++;
            try { return _make(); }
            finally { s_assetMode--; }
        }
        public static GameObject CreatePrefab(string _name) { return AsAsset(() => new GameObject(_name)); }
        #endregion

        #region Destroy
        internal static void QueueDestroy(Object _obj, float _t)
        {
            if (_t > 0f) { s_delayedDestroy.Add(new KeyValuePair<Object, float>(_obj, Time.time + _t)); }
            else if (!s_destroyQueue.Contains(_obj)) { s_destroyQueue.Add(_obj); }
        }

        private static void ProcessDestroyQueue()
        {
            foreach (KeyValuePair<Object, float> p in s_delayedDestroy.ToArray())
            {
                if (Time.time >= p.Value) { s_delayedDestroy.Remove(p); QueueDestroy(p.Key, 0f); }
            }
            while (s_destroyQueue.Count > 0)
            {
                Object o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object _obj)
        {
            if (Object.IsNull(_obj)) { return; }
            if (_obj is GameObject) { DestroyGameObject((GameObject)_obj); return; }
            if (_obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            Component c = _obj as Component;
            if (c != null)
            {
                DestroyComponentInternal(c);
                c.gameObject.RemoveComponent(c);
                return;
            }
            if (_obj is ScriptableObject) { ScriptableObject.CallMessage((ScriptableObject)_obj, "OnDisable"); ScriptableObject.CallMessage((ScriptableObject)_obj, "OnDestroy"); }
            _obj.m_destroyed = true;
        }

        private static void DestroyComponentInternal(Component _c)
        {
            MonoBehaviour mb = _c as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_live) { mb.m_live = false; CallMessage(mb, "OnDisable", null); }
                if (mb.m_awoken) { CallMessage(mb, "OnDestroy", null); }
                mb.StopAllCoroutines();
                CancelInvoke(mb, null);
            }
            _c.m_destroyed = true;
        }

        private static void DestroyGameObject(GameObject _go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(_go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_live) { mb.m_live = false; CallMessage(mb, "OnDisable", null); }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    if (!c.m_destroyed) { DestroyComponentInternal(c); }
                }
                g.m_destroyed = true;
            }
            Transform t = _go.transform;
            if (t.m_parent != null) { t.m_parent.m_children.Remove(t); }
            s_objects.RemoveAll(g => g.m_destroyed);
        }

        private static void Collect(GameObject _go, List<GameObject> _into)
        {
            _into.Add(_go);
            foreach (Transform c in _go.transform.m_children.ToArray()) { Collect(c.gameObject, _into); }
        }
        #endregion

        public static void Reset()
        {
            bool rethrow = throwExceptions;
            throwExceptions = false;
            foreach (GameObject go in s_objects.Where(g => !g.m_destroyed && g.transform.parent == null).ToList())
            {
                try { DestroyNow(go); }
                catch (Exception e) { Debug.LogException(e); }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_endOfFrame.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_delayedDestroy.Clear();
            s_pendingAwake.Clear();
            s_building = 0;
            s_assetMode = 0;
            s_quitSent = false;
            exceptionCount = 0;
            lastException = null;
            Application.quitRequested = false;
            ScriptableObject.s_live.Clear();
            Time.ResetClock();
            Input.ResetAll();
            SceneManager.ResetScenes();
            Resources.ClearCache();
            PlayerPrefs.Save();
            PlayerPrefs.ClearCache();
            Hook(OnReset);
            throwExceptions = rethrow;
        }
    }
}
