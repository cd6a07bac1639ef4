/*
 * ShowToolTip replaces any shown tooltip with a new instance of the prefab under the canvas (or
 * this object) and records the frame. Update hides it on a left-button press in a later frame.
 */
using UnityEngine;

/// <summary>
/// Shows one tooltip at a time on its canvas, beside the element pressed; the next press anywhere
/// hides it.
/// </summary>
public class ToolTipManager : MonoBehaviour
{
    /// <summary>
    /// These values are passed through to the tooltip's Show; this class does not read them.
    /// </summary>
    public enum TOOLTIP_POSITION
    {
        TopLeft,
        TopRight,
        MiddleLeft,
        MiddleRight,
        BottomLeft,
        BottomRight
    }

    public static ToolTipManager Instance { get; private set; }

    public Canvas canvas;

    private FENLAREXTooltip shownTooltip;
    private int shownFrame;

    private void Awake()
    {
        // Each Awake overwrites Instance, so the last manager to wake wins. OnDestroy clears it
        // only when it is still that one.
        Instance = this;
        if (this.canvas == null)
        {
            this.canvas = this.GetComponentInParent<Canvas>();
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowToolTip(FENLAREXTooltip _prefab, RectTransform _target, Vector2 _offset, TOOLTIP_POSITION _position)
    {
        this.HideToolTip();
        Transform parent = this.canvas != null ? this.canvas.transform : this.transform;
        this.shownTooltip = Instantiate(_prefab, parent);
        this.shownTooltip.Show(_target, _offset, _position, null);
        this.shownFrame = Time.frameCount;
    }

    private void Update()
    {
        // The frame check stops the press that opened the tooltip from closing it in the same
        // frame.
        if (this.shownTooltip != null && Input.GetMouseButtonDown(0) && Time.frameCount != this.shownFrame)
        {
            this.HideToolTip();
        }
    }

    private void HideToolTip()
    {
        if (this.shownTooltip != null)
        {
            Destroy(this.shownTooltip.gameObject);
            this.shownTooltip = null;
        }
    }
}
