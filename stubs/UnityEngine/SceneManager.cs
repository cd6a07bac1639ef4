// Stand-in for Unity's UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) plus the stand-in-only SceneTable.
// Loading runs at the end of the frame (LoadScene) or in a later frame (LoadSceneAsync, honouring allowSceneActivation):
// a Single load destroys every root object not marked DontDestroyOnLoad and unloads the other scenes; the new scene is
// made the active one (Single) and SceneTable's builder for its name creates its root objects, with Awake/OnEnable held
// back until the builder is done (as Unity deserialises a whole scene first); then sceneLoaded fires.
//   SceneTable.Register(name, builder)   adds a scene (build index = registration order); the host fills the table
//   SceneTable.Clear()                   empties it
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public static class SceneTable
    {
        internal static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();

        public static void Register(string _name, Action _build)
        {
            int i = IndexOf(_name);
            KeyValuePair<string, Action> entry = new KeyValuePair<string, Action>(_name, _build);
            if (i >= 0) { s_scenes[i] = entry; } else { s_scenes.Add(entry); }
        }
        public static void Clear() { s_scenes.Clear(); }
        public static IEnumerable<string> names { get { return s_scenes.Select(p => p.Key); } }
        public static int IndexOf(string _name)
        {
            for (int i = 0; i < s_scenes.Count; i++)
            {
                string n = s_scenes[i].Key;
                if (n == _name || n.EndsWith("/" + _name)) { return i; }
            }
            return -1;
        }
    }

    public struct Scene
    {
        private readonly int m_Handle;
        internal Scene(int _handle) { this.m_Handle = _handle; }
        public int handle { get { return this.m_Handle; } }
        private SceneManager.SceneData Data { get { return SceneManager.Data(this.m_Handle); } }
        public string name { get { SceneManager.SceneData d = this.Data; return d != null ? d.name : null; } }
        /// <summary>
        /// The path is always built from the name under a fixed Assets/Scenes folder in this stub,
        /// unlike Unity, which returns the path the scene was added to the build settings with.
        /// </summary>
        public string path { get { return "Assets/Scenes/" + this.name + ".unity"; } }
        public int buildIndex { get { SceneManager.SceneData d = this.Data; return d != null ? d.buildIndex : -1; } }
        public bool isLoaded { get { SceneManager.SceneData d = this.Data; return d != null && d.loaded; } }
        public bool IsValid() { return this.Data != null; }
        public int rootCount { get { return this.GetRootGameObjects().Length; } }
        /// <summary>
        /// A scene that is not loaded or not valid gives an empty array in this stub, unlike Unity,
        /// which throws an ArgumentException when the scene is not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            int h = this.m_Handle;
            return EngineLoop.SceneObjects().Where(g => g.transform.parent == null && g.m_sceneHandle == h).ToArray();
        }
        public static bool operator ==(Scene _a, Scene _b) { return _a.m_Handle == _b.m_Handle; }
        public static bool operator !=(Scene _a, Scene _b) { return _a.m_Handle != _b.m_Handle; }
        public override bool Equals(object _o) { return _o is Scene && ((Scene)_o).m_Handle == this.m_Handle; }
        public override int GetHashCode() { return this.m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex;
            public bool loaded;
        }

        private sealed class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int frame;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        private static readonly List<SceneData> s_loaded = new List<SceneData>();
        private static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
        private static SceneData s_ddol;
        private static int s_nextHandle = 1;
        private static int s_active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { ResetScenes(); }

        internal static void ResetScenes()
        {
            s_loaded.Clear();
            s_pending.Clear();
            s_ddol = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            SceneData first = new SceneData { handle = s_nextHandle++, name = "Untitled", buildIndex = -1, loaded = true };
            s_loaded.Add(first);
            s_active = first.handle;
        }

        internal static SceneData Data(int _handle)
        {
            if (_handle == DontDestroyOnLoadHandle) { return s_ddol; }
            return s_loaded.FirstOrDefault(s => s.handle == _handle);
        }

        public static int sceneCount { get { return s_loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return SceneTable.s_scenes.Count; } }
        public static Scene GetActiveScene() { return new Scene(s_active); }
        public static bool SetActiveScene(Scene _scene)
        {
            if (!_scene.isLoaded || _scene.handle == DontDestroyOnLoadHandle) { return false; }
            Scene old = GetActiveScene();
            s_active = _scene.handle;
            if (activeSceneChanged != null && old != _scene) { activeSceneChanged(old, _scene); }
            return true;
        }
        public static Scene GetSceneAt(int _index) { return new Scene(s_loaded[_index].handle); }
        public static Scene GetSceneByName(string _name)
        {
            SceneData d = s_loaded.FirstOrDefault(s => s.name == _name);
            return new Scene(d != null ? d.handle : 0);
        }
        public static Scene GetSceneByBuildIndex(int _index)
        {
            SceneData d = s_loaded.FirstOrDefault(s => s.buildIndex == _index);
            return new Scene(d != null ? d.handle : 0);
        }

        #region Loading
        public static void LoadScene(string _name) { LoadScene(_name, LoadSceneMode.Single); }
        public static void LoadScene(int _buildIndex) { LoadScene(_buildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int _buildIndex, LoadSceneMode _mode) { LoadScene(NameOf(_buildIndex), _mode); }
        public static void LoadScene(string _name, LoadSceneMode _mode) { Queue(_name, _mode, null); }

        public static AsyncOperation LoadSceneAsync(string _name) { return LoadSceneAsync(_name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int _buildIndex) { return LoadSceneAsync(NameOf(_buildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int _buildIndex, LoadSceneMode _mode) { return LoadSceneAsync(NameOf(_buildIndex), _mode); }
        public static AsyncOperation LoadSceneAsync(string _name, LoadSceneMode _mode)
        {
            if (SceneTable.IndexOf(_name) < 0) { NotInBuild(_name); return null; }
            AsyncOperation op = new AsyncOperation();
            Queue(_name, _mode, op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string _name) { return UnloadSceneAsync(GetSceneByName(_name)); }
        public static AsyncOperation UnloadSceneAsync(int _buildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(_buildIndex)); }
        /// <summary>
        /// In this stub the scene's root objects are destroyed and the scene is removed at once,
        /// inside this call, and the returned operation is already done; Unity unloads over later
        /// frames and completes the operation then.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene _scene)
        {
            if (!_scene.isLoaded || s_loaded.Count < 2) { return null; }
            Unload(Data(_scene.handle));
            if (s_active == _scene.handle) { s_active = s_loaded[0].handle; }
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }
        [Obsolete] public static bool UnloadScene(string _name) { return UnloadSceneAsync(_name) != null; }

        private static string NameOf(int _buildIndex)
        {
            // An index outside the table becomes "#" followed by the index, which no entry
            // matches, so the load logs the not-in-build message naming that text; Unity instead
            // reports the build index as invalid.
            return _buildIndex >= 0 && _buildIndex < SceneTable.s_scenes.Count ? SceneTable.s_scenes[_buildIndex].Key : "#" + _buildIndex;
        }

        private static void NotInBuild(string _name)
        {
            Debug.LogError("Scene '" + _name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        private static void Queue(string _name, LoadSceneMode _mode, AsyncOperation _op)
        {
            if (SceneTable.IndexOf(_name) < 0) { NotInBuild(_name); return; }
            s_pending.Add(new PendingLoad { name = _name, mode = _mode, op = _op, frame = Time.frameCount });
        }

        /// <summary>Runs the loads that are due: LoadScene at the end of the frame it was asked in; LoadSceneAsync from the next
        /// frame on, once allowSceneActivation is true (progress stays at 0.9 until then).</summary>
        internal static void ProcessPendingLoads()
        {
            while (s_pending.Count > 0)
            {
                PendingLoad p = s_pending[0];
                if (p.op != null)
                {
                    if (Time.frameCount <= p.frame) { return; }
                    if (!p.op.allowSceneActivation) { p.op.progress = 0.9f; return; }
                }
                s_pending.RemoveAt(0);
                Load(p.name, p.mode);
                if (p.op != null) { p.op.SetDone(); }
            }
        }

        private static void Unload(SceneData _scene)
        {
            foreach (GameObject go in new Scene(_scene.handle).GetRootGameObjects()) { EngineLoop.DestroyNow(go); }
            _scene.loaded = false;
            s_loaded.Remove(_scene);
            if (sceneUnloaded != null) { sceneUnloaded(new Scene(_scene.handle)); }
        }

        private static void Load(string _name, LoadSceneMode _mode)
        {
            int index = SceneTable.IndexOf(_name);
            KeyValuePair<string, Action> entry = SceneTable.s_scenes[index];
            Scene old = GetActiveScene();
            if (_mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in s_loaded.ToList()) { Unload(s); }
            }
            SceneData data = new SceneData { handle = s_nextHandle++, name = entry.Key.Substring(entry.Key.LastIndexOf('/') + 1), buildIndex = index, loaded = true };
            s_loaded.Add(data);
            Scene scene = new Scene(data.handle);
            int previousActive = s_active;
            s_active = data.handle;
            try
            {
                EngineLoop.Build(() =>
                {
                    try
                    {
                        if (entry.Value != null) { entry.Value(); }
                    }
                    catch (Exception e)
                    {
                        EngineLoop.ReportException(e);
                    }
                    if (_mode == LoadSceneMode.Additive) { s_active = previousActive; }
                });
            }
            finally
            {
                if (_mode == LoadSceneMode.Additive && Data(previousActive) != null) { s_active = previousActive; }
            }
            if (_mode == LoadSceneMode.Single) { Time.MarkLevelLoad(); }
            if (sceneLoaded != null) { sceneLoaded(scene, _mode); }
            if (_mode == LoadSceneMode.Single && activeSceneChanged != null) { activeSceneChanged(old, scene); }
        }
        #endregion
    }
}
