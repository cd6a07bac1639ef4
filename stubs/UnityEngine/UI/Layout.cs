// Stand-in for Unity UI's layout and canvas parts (Canvas, CanvasGroup, GraphicRaycaster, LayoutElement, ScrollRect):
// plain holders of what is set; no layout pass and no drawing run here.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public bool pixelPerfect { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isRootCanvas { get { return this.transform.parent == null || this.transform.parent.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = this.transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>
        /// Does nothing here; Unity runs all pending layout and graphic rebuilds at once.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects = BlockingObjects.None;
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;
        [SerializeField] private float m_FlexibleWidth = -1f;
        [SerializeField] private float m_FlexibleHeight = -1f;

        public bool ignoreLayout { get { return this.m_IgnoreLayout; } set { this.m_IgnoreLayout = value; } }
        public float minWidth { get { return this.m_MinWidth; } set { this.m_MinWidth = value; } }
        public float minHeight { get { return this.m_MinHeight; } set { this.m_MinHeight = value; } }
        public float preferredWidth { get { return this.m_PreferredWidth; } set { this.m_PreferredWidth = value; } }
        public float preferredHeight { get { return this.m_PreferredHeight; } set { this.m_PreferredHeight = value; } }
        public float flexibleWidth { get { return this.m_FlexibleWidth; } set { this.m_FlexibleWidth = value; } }
        public float flexibleHeight { get { return this.m_FlexibleHeight; } set { this.m_FlexibleHeight = value; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        /// <summary>
        /// Held apart from content, which is never moved here; Unity derives the scroll position
        /// from the content and viewport bounds.
        /// </summary>
        private Vector2 position;

        public RectTransform content { get { return this.m_Content; } set { this.m_Content = value; } }
        public RectTransform viewport { get { return this.m_Viewport; } set { this.m_Viewport = value; } }
        public bool horizontal { get { return this.m_Horizontal; } set { this.m_Horizontal = value; } }
        public bool vertical { get { return this.m_Vertical; } set { this.m_Vertical = value; } }
        public MovementType movementType { get { return this.m_MovementType; } set { this.m_MovementType = value; } }
        public ScrollRectEvent onValueChanged { get { return this.m_OnValueChanged; } set { this.m_OnValueChanged = value; } }
        public Vector2 velocity { get; set; }

        /// <summary>Scroll position, 0..1 on each axis; setting it raises onValueChanged.</summary>
        public Vector2 normalizedPosition
        {
            get { return this.position; }
            set
            {
                Vector2 v = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (v == this.position) return;
                this.position = v;
                // Raised at once on set here, unlike Unity, which raises it from LateUpdate after
                // the content has moved.
                this.m_OnValueChanged.Invoke(v);
            }
        }
        public float horizontalNormalizedPosition { get { return this.position.x; } set { this.normalizedPosition = new Vector2(value, this.position.y); } }
        public float verticalNormalizedPosition { get { return this.position.y; } set { this.normalizedPosition = new Vector2(this.position.x, value); } }

        public void StopMovement() { this.velocity = Vector2.zero; }
    }
}
