using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI element that shows its tooltip when pressed, through the ToolTipManager. Subclasses
/// give the tooltip its texts or the data it reads.
/// </summary>
public class FENLAREXTooltipButton : MonoBehaviour, IPointerDownHandler
{
    public FENLAREXTooltip tooltip;
    public ToolTipManager.TOOLTIP_POSITION position = ToolTipManager.TOOLTIP_POSITION.MiddleLeft;
    public Vector2 offset;

    public void OnPointerDown(PointerEventData _eventData)
    {
        if (this.tooltip != null && ToolTipManager.Instance != null)
        {
            ToolTipManager.Instance.ShowToolTip(this.tooltip, this.transform as RectTransform, this.offset, this.position);
        }
    }

    /// <summary>
    /// The tooltip's title, or null to leave it as it is.
    /// </summary>
    public virtual string GetTitle()
    {
        return null;
    }

    /// <summary>
    /// The tooltip's description, or null to leave it as it is.
    /// </summary>
    public virtual string GetDescription()
    {
        return null;
    }
}
