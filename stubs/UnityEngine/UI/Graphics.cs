// Stand-in for Unity UI's graphics (Graphic, MaskableGraphic, Image, RawImage, Text, Shadow, Outline) and Font:
// plain holders of what is set (colour, sprite, text...); nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Font : Object
    {
        public Font() { }
        public Font(string _name) { this.name = _name; }
        public Material material { get; set; }
        public int fontSize { get; set; }
    }
}

namespace UnityEngine.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>
        /// A material with a null shader here, unlike Unity, which hands out the canvas's built-in
        /// default UI material.
        /// </summary>
        public static Material defaultGraphicMaterial { get; } = new Material((Shader)null) { name = "Default UI Material" };

        public virtual Color color { get { return this.m_Color; } set { this.m_Color = value; } }
        public virtual Material material
        {
            get { return this.m_Material != null ? this.m_Material : this.defaultMaterial; }
            set { this.m_Material = value; }
        }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material materialForRendering { get { return this.material; } }
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get { return this.m_RaycastTarget; } set { this.m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return this.transform as RectTransform; } }
        public Canvas canvas { get { return this.GetComponentInParent<Canvas>(); } }

        /// <summary>
        /// These four do nothing here, unlike Unity, which queues the graphic for the next canvas
        /// rebuild of its mesh, material or layout.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }
        /// <summary>
        /// Image does not override this here, so it never resizes; Unity's Image sets its rect to
        /// the sprite's size.
        /// </summary>
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;
        public bool maskable { get { return this.m_Maskable; } set { this.m_Maskable = value; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        public enum OriginVertical { Bottom, Top }

        [SerializeField] private Sprite m_Sprite;
        [NonSerialized] private Sprite m_OverrideSprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_FillCenter = true;
        [SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] private float m_FillAmount = 1f;
        [SerializeField] private bool m_FillClockwise = true;
        [SerializeField] private int m_FillOrigin;

        public Sprite sprite { get { return this.m_Sprite; } set { this.m_Sprite = value; } }
        public Sprite overrideSprite
        {
            get { return this.m_OverrideSprite != null ? this.m_OverrideSprite : this.sprite; }
            set { this.m_OverrideSprite = value; }
        }
        public Type type { get { return this.m_Type; } set { this.m_Type = value; } }
        public bool preserveAspect { get { return this.m_PreserveAspect; } set { this.m_PreserveAspect = value; } }
        public bool fillCenter { get { return this.m_FillCenter; } set { this.m_FillCenter = value; } }
        public FillMethod fillMethod { get { return this.m_FillMethod; } set { this.m_FillMethod = value; } }
        public float fillAmount { get { return this.m_FillAmount; } set { this.m_FillAmount = Mathf.Clamp01(value); } }
        public bool fillClockwise { get { return this.m_FillClockwise; } set { this.m_FillClockwise = value; } }
        public int fillOrigin { get { return this.m_FillOrigin; } set { this.m_FillOrigin = value; } }
        public override Texture mainTexture { get { return this.overrideSprite != null ? this.overrideSprite.texture : null; } }
        /// <summary>
        /// Raw sprite rect size, ignoring the image type and the pixels-per-unit scaling that Unity
        /// applies.
        /// </summary>
        public float preferredWidth { get { return this.overrideSprite != null ? this.overrideSprite.rect.width : 0f; } }
        public float preferredHeight { get { return this.overrideSprite != null ? this.overrideSprite.rect.height : 0f; } }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
        public Texture texture { get { return this.m_Texture; } set { this.m_Texture = value; } }
        public Rect uvRect { get { return this.m_UVRect; } set { this.m_UVRect = value; } }
        public override Texture mainTexture { get { return this.m_Texture; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        [SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text { get { return this.m_Text; } set { this.m_Text = value ?? string.Empty; } }
        public Font font { get { return this.m_Font; } set { this.m_Font = value; } }
        public int fontSize { get { return this.m_FontSize; } set { this.m_FontSize = value; } }
        public FontStyle fontStyle { get { return this.m_FontStyle; } set { this.m_FontStyle = value; } }
        public TextAnchor alignment { get { return this.m_Alignment; } set { this.m_Alignment = value; } }
        public bool supportRichText { get { return this.m_RichText; } set { this.m_RichText = value; } }
        public bool resizeTextForBestFit { get { return this.m_BestFit; } set { this.m_BestFit = value; } }
        public int resizeTextMinSize { get { return this.m_MinSize; } set { this.m_MinSize = value; } }
        public int resizeTextMaxSize { get { return this.m_MaxSize; } set { this.m_MaxSize = value; } }
        public float lineSpacing { get { return this.m_LineSpacing; } set { this.m_LineSpacing = value; } }
        public HorizontalWrapMode horizontalOverflow { get { return this.m_HorizontalOverflow; } set { this.m_HorizontalOverflow = value; } }
        public VerticalWrapMode verticalOverflow { get { return this.m_VerticalOverflow; } set { this.m_VerticalOverflow = value; } }
        /// <summary>
        /// Always null here; Unity returns the texture of the font's material.
        /// </summary>
        public override Texture mainTexture { get { return null; } }

        /// <summary>Laid-out size estimated from the font size: half an em a character, one line a newline.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in this.m_Text.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * this.m_FontSize * 0.5f;
            }
        }
        public float preferredHeight { get { return this.m_Text.Split('\n').Length * this.m_FontSize * this.m_LineSpacing; } }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return this.GetComponent<Graphic>(); } }
    }

    /// <summary>
    /// No mesh is ever modified here, unlike Unity, whose Shadow adds offset copies of the vertices
    /// in the effect colour.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;
        public Color effectColor { get { return this.m_EffectColor; } set { this.m_EffectColor = value; } }
        /// <summary>
        /// Stored unclamped here, unlike Unity, which limits each axis to plus or minus 600.
        /// </summary>
        public Vector2 effectDistance { get { return this.m_EffectDistance; } set { this.m_EffectDistance = value; } }
        public bool useGraphicAlpha { get { return this.m_UseGraphicAlpha; } set { this.m_UseGraphicAlpha = value; } }
    }

    public class Outline : Shadow { }
}

namespace UnityEngine.UI
{
    /// <summary>Stand-in for the UI helper extension the game calls on graphics (not Unity API): Alpha sets the colour's
    /// alpha and keeps its hue.</summary>
    public static class GraphicAlphaExtensions
    {
        public static void Alpha(this Graphic _graphic, float _alpha)
        {
            Color c = _graphic.color;
            c.a = _alpha;
            _graphic.color = c;
        }
    }
}
