// Stand-in for Unity's rendering types (Camera, Renderer family, Material, Shader, Mesh, textures, sprites, lights,
// projector, reflection probe, RenderSettings, QualitySettings, Graphics, Rendering.*): plain holders of what is set,
// nothing is drawn. Camera maths (world/viewport/screen points, rays) follow the camera's transform and projection.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }
    public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, ETC_RGB4 = 34, ETC2_RGBA8 = 47 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }
    public enum LightShadows { None, Hard, Soft }
    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        protected int m_Width;
        protected int m_Height;
        public virtual int width { get { return this.m_Width; } set { this.m_Width = value; } }
        public virtual int height { get { return this.m_Height; } set { this.m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public static int masterTextureLimit { get { return QualitySettings.masterTextureLimit; } set { QualitySettings.masterTextureLimit = value; } }
    }

    /// <summary>A texture holding its pixels in memory (no GPU); LoadImage reads the size of PNG/JPEG data.</summary>
    public class Texture2D : Texture
    {
        private Color[] pixels;
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; } = 1;

        public Texture2D(int _width, int _height) : this(_width, _height, TextureFormat.RGBA32, true) { }
        public Texture2D(int _width, int _height, TextureFormat _format, bool _mipChain)
        {
            this.format = _format;
            this.Reinitialize(_width, _height);
        }
        public Texture2D(int _width, int _height, TextureFormat _format, bool _mipChain, bool _linear) : this(_width, _height, _format, _mipChain) { }

        /// <summary>
        /// Builds a new 4x4 white texture on every read, where Unity gives one shared built-in
        /// texture, so writes to it and reference comparisons behave differently.
        /// </summary>
        public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.white)); return t; } }
        public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels(Fill(16, Color.black)); return t; } }

        private static Color[] Fill(int _n, Color _c) { Color[] a = new Color[_n]; for (int i = 0; i < _n; i++) a[i] = _c; return a; }

        public bool Reinitialize(int _width, int _height)
        {
            this.m_Width = Math.Max(0, _width);
            this.m_Height = Math.Max(0, _height);
            this.pixels = new Color[this.m_Width * this.m_Height];
            return true;
        }
        public bool Resize(int _width, int _height) { return this.Reinitialize(_width, _height); }
        public bool Resize(int _width, int _height, TextureFormat _format, bool _hasMipMap) { this.format = _format; return this.Reinitialize(_width, _height); }

        public Color GetPixel(int _x, int _y)
        {
            if (this.pixels.Length == 0) return Color.clear;
            // Out-of-range coordinates are always clamped here, whatever wrapMode says; Unity
            // clamps or repeats by wrap mode. An empty texture gives clear.
            _x = Mathf.Clamp(_x, 0, this.m_Width - 1);
            _y = Mathf.Clamp(_y, 0, this.m_Height - 1);
            return this.pixels[_y * this.m_Width + _x];
        }
        public void SetPixel(int _x, int _y, Color _color)
        {
            if (_x >= 0 && _y >= 0 && _x < this.m_Width && _y < this.m_Height) this.pixels[_y * this.m_Width + _x] = _color;
        }
        public Color[] GetPixels() { return (Color[])this.pixels.Clone(); }
        public Color[] GetPixels(int _x, int _y, int _blockWidth, int _blockHeight)
        {
            Color[] block = new Color[_blockWidth * _blockHeight];
            for (int j = 0; j < _blockHeight; j++) for (int i = 0; i < _blockWidth; i++) block[j * _blockWidth + i] = this.GetPixel(_x + i, _y + j);
            return block;
        }
        public void SetPixels(Color[] _colors) { this.SetPixels(0, 0, this.m_Width, this.m_Height, _colors); }
        public void SetPixels(int _x, int _y, int _blockWidth, int _blockHeight, Color[] _colors)
        {
            for (int j = 0; j < _blockHeight; j++)
                for (int i = 0; i < _blockWidth; i++)
                    if (j * _blockWidth + i < _colors.Length) this.SetPixel(_x + i, _y + j, _colors[j * _blockWidth + i]);
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(this.pixels, c => (Color32)c); }
        public void SetPixels32(Color32[] _colors) { this.SetPixels(Array.ConvertAll(_colors, c => (Color)c)); }
        /// <summary>
        /// These Apply overloads do nothing: pixels live only in the array, and
        /// _makeNoLongerReadable leaves the texture readable, whereas Unity then drops the CPU
        /// copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool _updateMipmaps) { }
        public void Apply(bool _updateMipmaps, bool _makeNoLongerReadable) { }

        /// <summary>Copies pixels of the active render target; render targets hold no pixels here, so the area becomes clear.</summary>
        public void ReadPixels(Rect _source, int _destX, int _destY)
        {
            for (int j = 0; j < (int)_source.height; j++) for (int i = 0; i < (int)_source.width; i++) this.SetPixel(_destX + i, _destY + j, Color.clear);
        }
        public void ReadPixels(Rect _source, int _destX, int _destY, bool _recalculateMipMaps) { this.ReadPixels(_source, _destX, _destY); }

        /// <summary>Takes the size from the PNG or JPEG header (the image is not decoded); false for other data.</summary>
        public bool LoadImage(byte[] _data) { return this.LoadImage(_data, false); }
        public bool LoadImage(byte[] _data, bool _markNonReadable)
        {
            if (_data == null || _data.Length < 24) return false;
            if (_data[0] == 0x89 && _data[1] == (byte)'P' && _data[2] == (byte)'N' && _data[3] == (byte)'G')
            {
                return this.Reinitialize(BigEndian(_data, 16), BigEndian(_data, 20));
            }
            if (_data[0] == 0xFF && _data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < _data.Length;)
                {
                    if (_data[i] != 0xFF) return false;
                    byte marker = _data[i + 1];
                    int len = (_data[i + 2] << 8) | _data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        return this.Reinitialize((_data[i + 7] << 8) | _data[i + 8], (_data[i + 5] << 8) | _data[i + 6]);
                    }
                    i += 2 + len;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] _b, int _at) { return (_b[_at] << 24) | (_b[_at + 1] << 16) | (_b[_at + 2] << 8) | _b[_at + 3]; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool IsCreatedFlag { get; private set; }

        public RenderTexture(int _width, int _height, int _depth) : this(_width, _height, _depth, RenderTextureFormat.Default) { }
        public RenderTexture(int _width, int _height, int _depth, RenderTextureFormat _format)
        {
            this.m_Width = _width;
            this.m_Height = _height;
            this.depth = _depth;
            this.format = _format;
        }

        public bool Create() { this.IsCreatedFlag = true; return true; }
        public bool IsCreated() { return this.IsCreatedFlag; }
        public void Release() { this.IsCreatedFlag = false; }
        public void DiscardContents() { }
        /// <summary>
        /// Always makes a new texture, where Unity reuses pooled ones; ReleaseTemporary only calls
        /// Release instead of returning it to a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int _width, int _height, int _depth = 0, RenderTextureFormat _format = RenderTextureFormat.Default) { return new RenderTexture(_width, _height, _depth, _format); }
        public static void ReleaseTemporary(RenderTexture _temp) { if (_temp != null) _temp.Release(); }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return this.rect; } }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        /// <summary>
        /// Always centred at the origin whatever the pivot, while Unity offsets a sprite's bounds
        /// from its pivot; a 200 by 100 pixel rect at 100 pixelsPerUnit gives size 2 by 1.
        /// </summary>
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(this.rect.width / this.pixelsPerUnit, this.rect.height / this.pixelsPerUnit, 0f)); } }

        /// <summary>A sprite over an area of the texture; the pivot is given normalized and kept in pixels as in Unity.</summary>
        public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot) { return Create(_texture, _rect, _pivot, 100f); }
        public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixelsPerUnit) { return Create(_texture, _rect, _pivot, _pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D _texture, Rect _rect, Vector2 _pivot, float _pixelsPerUnit, uint _extrude, SpriteMeshType _meshType, Vector4 _border)
        {
            return new Sprite
            {
                name = _texture != null ? _texture.name : string.Empty,
                texture = _texture,
                rect = _rect,
                pivot = new Vector2(_pivot.x * _rect.width, _pivot.y * _rect.height),
                pixelsPerUnit = _pixelsPerUnit,
                border = _border
            };
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly HashSet<string> globalKeywords = new HashSet<string>();
        private static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;
        public bool isSupported { get { return true; } }

        /// <summary>The shader of that name (one object a name).</summary>
        public static Shader Find(string _name)
        {
            // Any non-empty name yields a shader, made on first request, while Unity returns null
            // for a name it has no shader for; only null or empty gives null here.
            if (string.IsNullOrEmpty(_name)) return null;
            Shader s;
            if (!shaders.TryGetValue(_name, out s))
            {
                s = new Shader { name = _name };
                shaders[_name] = s;
            }
            return s;
        }

        /// <summary>A distinct id a property name, the same for the same name.</summary>
        public static int PropertyToID(string _name)
        {
            int id;
            if (!ids.TryGetValue(_name ?? string.Empty, out id))
            {
                id = ids.Count + 1;
                ids[_name ?? string.Empty] = id;
            }
            return id;
        }

        public static void EnableKeyword(string _keyword) { globalKeywords.Add(_keyword); }
        public static void DisableKeyword(string _keyword) { globalKeywords.Remove(_keyword); }
        public static bool IsKeywordEnabled(string _keyword) { return globalKeywords.Contains(_keyword); }
        public static void SetGlobalFloat(string _name, float _value) { globals[PropertyToID(_name)] = _value; }
        public static void SetGlobalColor(string _name, Color _value) { globals[PropertyToID(_name)] = _value; }
        public static void SetGlobalTexture(string _name, Texture _value) { globals[PropertyToID(_name)] = _value; }
        public static void SetGlobalVector(string _name, Vector4 _value) { globals[PropertyToID(_name)] = _value; }
        public static float GetGlobalFloat(string _name) { object v; return globals.TryGetValue(PropertyToID(_name), out v) && v is float ? (float)v : 0f; }
    }

    /// <summary>Holds the values set on it by property (colour, float, texture, vector, keywords).</summary>
    public class Material : Object
    {
        private Dictionary<int, object> props = new Dictionary<int, object>();
        private HashSet<string> keywords = new HashSet<string>();
        private Material owner;

        /// <summary>
        /// Starts with no properties, as the shader adds no defaults, so getters fall back to fixed
        /// values (white, 0, zero, null) until set, unlike Unity, where a material holds its
        /// shader's defaults.
        /// </summary>
        public Material(Shader _shader) { this.shader = _shader; this.owner = this; }
        public Material(Material _source)
        {
            this.owner = this;
            this.name = _source.name;
            this.shader = _source.shader;
            this.CopyPropertiesFromMaterial(_source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords { get { return new List<string>(this.Keywords).ToArray(); } set { this.Keywords.Clear(); foreach (string k in value) this.Keywords.Add(k); } }

        // A copy made by Instantiate shares the tables at first; they are split off on first use.
        private Dictionary<int, object> Props { get { this.Own(); return this.props; } }
        private HashSet<string> Keywords { get { this.Own(); return this.keywords; } }
        private void Own()
        {
            if (this.owner == this) return;
            this.props = new Dictionary<int, object>(this.props);
            this.keywords = new HashSet<string>(this.keywords);
            this.owner = this;
        }

        private T Get<T>(int _id, T _default) { object v; return this.Props.TryGetValue(_id, out v) && v is T ? (T)v : _default; }

        public Color color { get { return this.GetColor("_Color"); } set { this.SetColor("_Color", value); } }
        public Texture mainTexture { get { return this.GetTexture("_MainTex"); } set { this.SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return this.GetTextureScale("_MainTex"); } set { this.SetTextureScale("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return this.GetTextureOffset("_MainTex"); } set { this.SetTextureOffset("_MainTex", value); } }

        /// <summary>
        /// True only for a property set on or copied into this material, whereas Unity answers by
        /// whether the shader declares it.
        /// </summary>
        public bool HasProperty(string _name) { return this.Props.ContainsKey(Shader.PropertyToID(_name)); }
        public bool HasProperty(int _id) { return this.Props.ContainsKey(_id); }
        public void SetColor(string _name, Color _value) { this.Props[Shader.PropertyToID(_name)] = _value; }
        public void SetColor(int _id, Color _value) { this.Props[_id] = _value; }
        public Color GetColor(string _name) { return this.Get(Shader.PropertyToID(_name), Color.white); }
        public Color GetColor(int _id) { return this.Get(_id, Color.white); }
        public void SetFloat(string _name, float _value) { this.Props[Shader.PropertyToID(_name)] = _value; }
        public void SetFloat(int _id, float _value) { this.Props[_id] = _value; }
        public float GetFloat(string _name) { return this.Get(Shader.PropertyToID(_name), 0f); }
        public float GetFloat(int _id) { return this.Get(_id, 0f); }
        public void SetInt(string _name, int _value) { this.SetFloat(_name, _value); }
        public int GetInt(string _name) { return (int)this.GetFloat(_name); }
        public void SetVector(string _name, Vector4 _value) { this.Props[Shader.PropertyToID(_name)] = _value; }
        public Vector4 GetVector(string _name) { return this.Get(Shader.PropertyToID(_name), Vector4.zero); }
        public void SetTexture(string _name, Texture _value) { this.Props[Shader.PropertyToID(_name)] = _value; }
        public void SetTexture(int _id, Texture _value) { this.Props[_id] = _value; }
        public Texture GetTexture(string _name) { return this.Get<Texture>(Shader.PropertyToID(_name), null); }
        public Texture GetTexture(int _id) { return this.Get<Texture>(_id, null); }
        public void SetTextureScale(string _name, Vector2 _value) { this.Props[Shader.PropertyToID(_name + "_ST.scale")] = _value; }
        public Vector2 GetTextureScale(string _name) { return this.Get(Shader.PropertyToID(_name + "_ST.scale"), Vector2.one); }
        public void SetTextureOffset(string _name, Vector2 _value) { this.Props[Shader.PropertyToID(_name + "_ST.offset")] = _value; }
        public Vector2 GetTextureOffset(string _name) { return this.Get(Shader.PropertyToID(_name + "_ST.offset"), Vector2.zero); }
        public void EnableKeyword(string _keyword) { this.Keywords.Add(_keyword); }
        public void DisableKeyword(string _keyword) { this.Keywords.Remove(_keyword); }
        public bool IsKeywordEnabled(string _keyword) { return this.Keywords.Contains(_keyword); }

        public void CopyPropertiesFromMaterial(Material _mat)
        {
            this.props = new Dictionary<int, object>(_mat.Props);
            this.keywords = new HashSet<string>(_mat.Keywords);
            this.owner = this;
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        /// <summary>
        /// Assigning vertices recalculates bounds here; Unity does that when triangles are
        /// assigned, and the triangles setter here neither recalculates bounds nor checks indices
        /// are in range.
        /// </summary>
        public Vector3[] vertices { get { return (Vector3[])this.m_Vertices.Clone(); } set { this.m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); this.RecalculateBounds(); } }
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount { get { return this.m_Vertices.Length; } }
        public Bounds bounds { get; set; }
        public bool isReadable { get; private set; } = true;

        public void Clear() { this.m_Vertices = new Vector3[0]; this.triangles = new int[0]; this.normals = new Vector3[0]; this.uv = new Vector2[0]; this.colors = new Color[0]; this.bounds = new Bounds(); }
        public void SetVertices(List<Vector3> _inVertices) { this.vertices = _inVertices.ToArray(); }
        public void SetTriangles(int[] _triangles, int _submesh) { this.triangles = _triangles; }
        /// <summary>
        /// Leaves normals unchanged, where Unity computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }
        /// <summary>
        /// Only clears isReadable; the arrays stay readable, while Unity frees the CPU-side copy.
        /// </summary>
        public void UploadMeshData(bool _markNoLongerReadable) { if (_markNoLongerReadable) this.isReadable = false; }

        /// <summary>Bounds enclosing the vertices.</summary>
        public void RecalculateBounds()
        {
            if (this.m_Vertices.Length == 0) { this.bounds = new Bounds(); return; }
            Vector3 min = this.m_Vertices[0], max = this.m_Vertices[0];
            foreach (Vector3 v in this.m_Vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            this.bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns and replaces the shared mesh itself; Unity's mesh getter gives this filter its
        /// own copy first.
        /// </summary>
        public Mesh mesh { get { return this.sharedMesh; } set { this.sharedMesh = value; } }
    }

    /// <summary>Holds its materials; .material(s) gives this renderer's own copies, as in Unity.</summary>
    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        [NonSerialized] private bool instanced;
        private bool m_Enabled = true;

        public bool enabled { get { return this.m_Enabled; } set { this.m_Enabled = value; } }
        /// <summary>
        /// Depends only on enabled and the object being active, not on whether any camera sees it
        /// as in Unity.
        /// </summary>
        public bool isVisible { get { return this.m_Enabled && this.gameObject.activeInHierarchy; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial
        {
            get { return this.m_Materials.Length > 0 ? this.m_Materials[0] : null; }
            set { if (this.m_Materials.Length == 0) this.m_Materials = new Material[1]; this.m_Materials[0] = value; this.instanced = false; }
        }
        public Material[] sharedMaterials { get { return (Material[])this.m_Materials.Clone(); } set { this.m_Materials = (Material[])(value ?? new Material[0]).Clone(); this.instanced = false; } }

        public Material material
        {
            get { return this.materials.Length > 0 ? this.m_Materials[0] : null; }
            set { this.sharedMaterial = value; this.instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!this.instanced)
                {
                    for (int i = 0; i < this.m_Materials.Length; i++)
                    {
                        Material m = this.m_Materials[i];
                        if (m != null) this.m_Materials[i] = new Material(m) { name = m.name + " (Instance)" };
                    }
                    this.instanced = true;
                }
                return (Material[])this.m_Materials.Clone();
            }
            set { this.m_Materials = (Material[])(value ?? new Material[0]).Clone(); this.instanced = true; }
        }

        /// <summary>World bounds: the mesh bounds scaled and moved with the transform (a point when there is no mesh).</summary>
        public virtual Bounds bounds
        {
            get
            {
                Mesh mesh = this.LocalMesh();
                Bounds local = mesh != null ? mesh.bounds : new Bounds();
                Vector3 s = this.transform.lossyScale;
                // Only the size is scaled, by the absolute lossy scale, and rotation is ignored,
                // where Unity encloses the rotated box; mesh size (2,1,1) with lossyScale (-3,1,1)
                // gives size (6,1,1).
                return new Bounds(this.transform.TransformPoint(local.center), Vector3.Scale(local.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
            }
        }

        protected virtual Mesh LocalMesh() { MeshFilter f = this.GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        protected override Mesh LocalMesh() { return this.sharedMesh; }
        /// <summary>
        /// Copies the shared mesh's vertices and triangles unchanged, not a pose from the bones as
        /// Unity bakes; with no sharedMesh the target is left untouched.
        /// </summary>
        public void BakeMesh(Mesh _mesh) { if (this.sharedMesh != null) { _mesh.vertices = this.sharedMesh.vertices; _mesh.triangles = this.sharedMesh.triangles; } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public override Bounds bounds
        {
            get
            {
                Bounds b = this.sprite != null ? this.sprite.bounds : new Bounds();
                Vector3 s = this.transform.lossyScale;
                // Centred on the transform position with size times the signed lossy scale, so a
                // negative scale gives negative size; rotation, flipX, flipY and the pivot are not
                // applied.
                return new Bounds(this.transform.position, Vector3.Scale(b.size, s));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public int cullingMask { get; set; } = -1;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; } = 10f;
        public bool orthographic { get; set; }
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
        public float aspectRatio { get; set; } = 1f;
        public int ignoreLayers { get; set; }
    }

    public class ReflectionProbe : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public int resolution { get; set; } = 128;
        public int RenderProbe() { return 0; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public bool useOcclusionCulling { get; set; } = true;
        public DepthTextureMode depthTextureMode { get; set; }
        /// <summary>Frames this camera was asked to render by hand (Render).</summary>
        public int renderCount { get; private set; }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        /// <summary>
        /// Never assigned in this stub, so always null; Unity sets it while a camera renders.
        /// </summary>
        public static Camera current { get; private set; }
        public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.isActiveAndEnabled); } }

        public int pixelWidth { get { return Math.Max(1, (int)((this.targetTexture != null ? this.targetTexture.width : Screen.width) * this.rect.width)); } }
        public int pixelHeight { get { return Math.Max(1, (int)((this.targetTexture != null ? this.targetTexture.height : Screen.height) * this.rect.height)); } }
        /// <summary>
        /// Always width over height; the setter drops the value, while in Unity setting aspect
        /// overrides that ratio.
        /// </summary>
        public float aspect { get { return (float)this.pixelWidth / this.pixelHeight; } set { } }

        public void Render() { this.renderCount++; }

        /// <summary>Half the view's height and width at a distance along the view axis.</summary>
        private Vector2 HalfExtents(float _distance)
        {
            float h = this.orthographic ? this.orthographicSize : Mathf.Tan(this.fieldOfView * 0.5f * Mathf.Deg2Rad) * _distance;
            return new Vector2(h * this.aspect, h);
        }

        public Vector3 WorldToViewportPoint(Vector3 _position)
        {
            Vector3 local = Quaternion.Inverse(this.transform.rotation) * (_position - this.transform.position);
            Vector2 half = this.HalfExtents(local.z);
            if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 _position)
        {
            Vector2 half = this.HalfExtents(_position.z);
            Vector3 local = new Vector3((_position.x - 0.5f) * 2f * half.x, (_position.y - 0.5f) * 2f * half.y, _position.z);
            return this.transform.position + this.transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 _position) { return this.ViewportToScreenPoint(this.WorldToViewportPoint(_position)); }
        public Vector3 ScreenToWorldPoint(Vector3 _position) { return this.ViewportToWorldPoint(this.ScreenToViewportPoint(_position)); }

        public Vector3 ViewportToScreenPoint(Vector3 _position)
        {
            return new Vector3(_position.x * this.pixelWidth + this.rect.x * Screen.width, _position.y * this.pixelHeight + this.rect.y * Screen.height, _position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 _position)
        {
            return new Vector3((_position.x - this.rect.x * Screen.width) / this.pixelWidth, (_position.y - this.rect.y * Screen.height) / this.pixelHeight, _position.z);
        }

        /// <summary>The ray from the near plane through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 _position) { return this.ViewportPointToRay(this.ScreenToViewportPoint(_position)); }

        public Ray ViewportPointToRay(Vector3 _position)
        {
            Vector3 near = this.ViewportToWorldPoint(new Vector3(_position.x, _position.y, this.nearClipPlane));
            Vector3 far = this.ViewportToWorldPoint(new Vector3(_position.x, _position.y, this.nearClipPlane + 1f));
            return new Ray(near, (far - near).normalized);
        }
    }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public static class RenderSettings
    {
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color ambientSkyColor { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.11f, 0.11f, 0.13f, 1f);
        public static Color ambientGroundColor { get; set; } = new Color(0.05f, 0.04f, 0.04f, 1f);
        public static float ambientIntensity { get; set; } = 1f;
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static Material skybox { get; set; }
    }

    /// <summary>Quality levels by name with the current level and the settings the game changes.</summary>
    public static class QualitySettings
    {
        private static int level = 2;
        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int antiAliasing { get; set; }
        public static int masterTextureLimit { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static float shadowDistance { get; set; } = 40f;
        public static int pixelLightCount { get; set; } = 1;
        public static int vSyncCount { get; set; }
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }

        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int _index) { SetQualityLevel(_index, true); }
        /// <summary>
        /// Only the index is stored, clamped to the names (9 with six names gives 5); other
        /// settings keep their values, while Unity applies that level's settings.
        /// _applyExpensiveChanges is ignored.
        /// </summary>
        public static void SetQualityLevel(int _index, bool _applyExpensiveChanges) { level = Mathf.Clamp(_index, 0, names.Length - 1); }
        public static void IncreaseLevel(bool _applyExpensiveChanges = false) { SetQualityLevel(level + 1, _applyExpensiveChanges); }
        public static void DecreaseLevel(bool _applyExpensiveChanges = false) { SetQualityLevel(level - 1, _applyExpensiveChanges); }
    }

    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }

    public static class Graphics
    {
        public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;
        /// <summary>
        /// Both overloads do nothing; no pixels are copied or run through the material.
        /// </summary>
        public static void Blit(Texture _source, RenderTexture _dest) { }
        public static void Blit(Texture _source, RenderTexture _dest, Material _mat) { }
    }
}
