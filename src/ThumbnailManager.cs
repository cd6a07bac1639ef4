/*
 * Renders single GameObjects into cached RenderTextures with a camera that stays disabled and
 * draws only on the Render call in TakeSnapshot. One instance serves as a singleton. Thumbnail
 * components reach it through Instance, measure their frame with hudCamera once Initialize has
 * found it, and hand over a prepared object. Textures are keyed by their name, which TakeSnapshot
 * sets to the requested id. Each key is reference-counted: NewSnapshot adds a use for every
 * texture handed out, and RemoveSnapshot takes one away.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This manager allows the application to capture textures from among
/// game objects and save them respecting the provided scripting guidelines
/// </summary>
[RequireComponent(typeof(Camera))]
public class ThumbnailManager : MonoBehaviour
{
    #region FIELDS

    /// <summary>
    /// Largest texture edge in pixels, chosen in TakeSnapshot by system memory: above 1500 MB,
    /// above 750 MB, or anything less.
    /// </summary>
    private static readonly int MAX_TEXURE_SIZE_2000MB = 3000;
    private static readonly int MAX_TEXURE_SIZE_1000MB = 2048;
    private static readonly int MAX_TEXURE_SIZE_512MB = 1024;

    private static ThumbnailManager instance;

    /// <summary>
    /// Unused assets are unloaded after this many NewSnapshot calls; zero or less turns this off.
    /// </summary>
    public int snapshotsBeforeCollectGarbage = 10;
    /// <summary>
    /// Number of end-of-frame waits a Thumbnail makes between PreApplyConfig and the render when
    /// asked to wait.
    /// </summary>
    public int framesToWaitBeforeTakingSnapshot = 3;
    public bool showLog;
    /// <summary>
    /// Flat ambient color used only while the camera renders a snapshot.
    /// </summary>
    public Color ambientColor;

    /// <summary>
    /// Both dictionaries are keyed by texture name, which is the snapshot id, and gain or lose keys
    /// together.
    /// </summary>
    private Dictionary<string, Texture> texturesDict = new Dictionary<string, Texture>();
    private Dictionary<string, int> instancesCount = new Dictionary<string, int>();
    private int snapshots;
    /// <summary>
    /// Reused by every snapshot requested with _useShared, and never destroyed by RemoveSnapshot.
    /// </summary>
    private RenderTexture sharedRt;

    #endregion

    #region GETTERS/SETTERS

    public static ThumbnailManager Instance
    {
        get
        {
            // Falls back to a scene search when the field is empty, such as before Awake has run
            // or after OnDestroy has cleared it.
            if (instance == null)
                instance = FindObjectOfType<ThumbnailManager>();

            return instance;
        }
    }

    public Camera hudCamera { get; private set; }
    public Camera Cam { get; private set; }

    #endregion

    #region METHODS
    protected virtual void Awake()
    {
        // A second manager removes only its own component, so the first one stays the singleton.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;

        Cam = GetComponent<Camera>();
        // The camera is kept off so it only draws on the explicit Render call in TakeSnapshot.
        Cam.enabled = false;

    }

    // --------------------------------------------------------------------- //

    public void Initialize()
    {
        GameObject hudGO = GameObject.FindGameObjectWithTag("HudCamera");
        if (hudGO != null)
        {
            // hudCamera stays null if no object has the tag; Thumbnail uses it only when no frame
            // size is passed.
            hudCamera = hudGO.GetComponent<Canvas>().worldCamera;
        }
    }


    // --------------------------------------------------------------------- //

    void OnDestroy()
    {
        instance = null;
        // Static config refresh listeners are cleared together with the singleton.
        ThumbnailConfig.CleanListeners();
    }

    // --------------------------------------------------------------------- //

    public Texture TakeSnapshot(string _id, GameObject _go, int _width, int _height, bool _useShared)
    {
        // Snapshot is already generated, return texture
        if (texturesDict.ContainsKey(_id))
        {
            // A cached id reuses the stored texture: the new object is not rendered, and the
            // texture gains one more use.
            Destroy(_go);

            Texture t = texturesDict[_id];
            NewSnapshot(t);
            return t;
        }

        // This instruction removes errors in console related to LightProbes
        foreach (var trans in _go.GetComponentsInChildren<Transform>(true))
        {
            var rend = trans.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
            }
        }

        // Hide all childs except the go to render
        _go.transform.MoveToLayer(gameObject.layer);
        // Other children are hidden so only the target is drawn; lights and reflection probes stay
        // active so it is still lit.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child != _go)
                if (child.GetComponent<Light>() == null && child.GetComponent<ReflectionProbe>() == null)
                    child.SetActive(false);
        }

        _go.gameObject.SetActive(true);

        RenderTextureFormat rtFormat = default(RenderTextureFormat);
        rtFormat = Blackboard.androidAlphaRTFormat;

        int c = SystemInfo.systemMemorySize;

        // With 1000 MB of memory the cap is 2048; with 600 MB it is 1024.
        int MAX_TEXURE_SIZE = 0;
        if (c > 1500)
        {
            MAX_TEXURE_SIZE = MAX_TEXURE_SIZE_2000MB;
        }
        else if (c > 750)
        {
            MAX_TEXURE_SIZE = MAX_TEXURE_SIZE_1000MB;
        }
        else
        {
            MAX_TEXURE_SIZE = MAX_TEXURE_SIZE_512MB;
        }

        // Generate snapshot
        float aspect = (float)_height / (float)_width;
        // The clamp keeps the aspect ratio. With a cap of 3000, 4000x2000 becomes 3000x1500. With
        // a cap of 2048, 1000x5000 becomes 410x2048, since 2048 / 5 rounds to 410.
        if (_width > MAX_TEXURE_SIZE)
        {
            _width = MAX_TEXURE_SIZE;
            _height = Mathf.RoundToInt(aspect * MAX_TEXURE_SIZE);
        }
        if (_height > MAX_TEXURE_SIZE)
        {
            _height = MAX_TEXURE_SIZE;
            _width = Mathf.RoundToInt(MAX_TEXURE_SIZE / aspect);
        }

        RenderTexture rt = null;
        if (_useShared)
            rt = sharedRt;

        // An existing shared texture is reused as is, whatever size was requested.
        if (rt == null)
        {
            // A 16-bit depth buffer is created, in the format read from Blackboard.
            rt = new RenderTexture(_width, _height, 16, rtFormat);
            if (_useShared)
                sharedRt = rt;
        }


        Cam.targetTexture = rt;

        // Render with a flat ambient light
        UnityEngine.Rendering.AmbientMode prevMode = RenderSettings.ambientMode;
        // Ambient settings are swapped only for this render and restored right after it, so scene
        // lighting is left as it was.
        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
        Color prevColor = RenderSettings.ambientSkyColor;
        RenderSettings.ambientSkyColor = ambientColor;

        Cam.Render();

        RenderSettings.ambientSkyColor = prevColor;
        RenderSettings.ambientMode = prevMode;

        _go.SetActive(false);
        Destroy(_go);

        // Assign texture and return it        
        Cam.targetTexture.name = _id;

        // The name set just above is the cache key. A new name is registered with a count of one;
        // an existing one gets one more use.
        NewSnapshot(Cam.targetTexture);
        Cam.targetTexture.DiscardContents();
        Cam.targetTexture = null;
        return (texturesDict[_id]);
    }

    // --------------------------------------------------------------------- //
    public void RemoveSnapshot(Texture _texture, bool _force = false)
    {
        if (_texture == null)
            return;

        Cam.targetTexture = null;

        string name = _texture.name;

        // Textures whose name is not in the cache are ignored.
        if (texturesDict.ContainsKey(name))
        {
            // Decrease instance count of this texture
            instancesCount[name]--;

            // A count of 2 drops to 1 and the texture is kept. _force removes the entry even while
            // other users remain.
            if (instancesCount[name] == 0 || _force)
            {
                // THERE IS NO RENDERER USING THIS TEXTURE: DELETE IT
                Log("ID " + name + " removed");

                var rt = (RenderTexture)_texture;
                // The shared texture stays alive for later snapshots; only its cache entries are
                // dropped.
                if (rt != sharedRt)
                    Destroy(texturesDict[name]);

                instancesCount.Remove(name);
                texturesDict.Remove(name);
            }
        }
    }

    // --------------------------------------------------------------------- //
    void NewSnapshot(Texture _texture)
    {
        // If doesn't exits, add texture and instance count
        if (!instancesCount.ContainsKey(_texture.name))
        {
            // ADD NEW TEXTURE
            texturesDict.Add(_texture.name, _texture);
            instancesCount.Add(_texture.name, 1);
            Log("NEW ID " + _texture.name + " instances: " + instancesCount[_texture.name]);
        }
        else // If exists, increase instance count
        {
            // INCREASE TEXTURE COUNT
            instancesCount[_texture.name]++;
            Log("Existing ID " + _texture.name + " instances: " + instancesCount[_texture.name]);
        }
        snapshots++;
        // With the default of 10, the tenth snapshot unloads unused assets and the count starts
        // again from zero.
        if (snapshotsBeforeCollectGarbage > 0 && snapshotsBeforeCollectGarbage <= snapshots)
        {
            snapshots = 0;
            Resources.UnloadUnusedAssets();
        }
    }

    // --------------------------------------------------------------------- //

    private void UnloadPrefab(GameObject _prefab)
    {
        // Unload classes
        var rends = _prefab.GetComponents<Renderer>().ToList();
        rends.AddRange(_prefab.GetComponentsInChildren<Renderer>(true).ToList());
        foreach (Renderer r in rends)
        {
            // Skinned renderers hold their mesh directly, so it is unloaded along with each
            // material and its main texture.
            if (r.GetType() == typeof(SkinnedMeshRenderer))
            {
                Resources.UnloadAsset(((SkinnedMeshRenderer)r).sharedMesh);
            }

            foreach (Material mat in r.sharedMaterials)
            {
                Resources.UnloadAsset(mat.mainTexture);
                Resources.UnloadAsset(mat);
            }
        }

        // Unload animations
        var anims = _prefab.GetComponents<Animator>().ToList();
        anims.AddRange(_prefab.GetComponentsInChildren<Animator>(true).ToList());
        // Each animator's controller asset is unloaded.
        foreach (Animator a in anims)
        {
            Resources.UnloadAsset(a.runtimeAnimatorController);
        }

        // Unload meshfilters
        var meshFilters = _prefab.GetComponents<MeshFilter>().ToList();
        meshFilters.AddRange(_prefab.GetComponentsInChildren<MeshFilter>(true).ToList());
        foreach (MeshFilter mf in meshFilters)
        {
            Resources.UnloadAsset(mf);
        }
    }

    // --------------------------------------------------------------------- //

    private void Log(string _msg)
    {
        // Messages are written only when showLog is set.
        if (showLog)
            Debug.Log(_msg);
    }
    #endregion
}
