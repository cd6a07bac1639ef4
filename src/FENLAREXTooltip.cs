using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tooltip placed beside its target (on the side TOOLTIP_POSITION names), showing the title
/// and description the target's FENLAREXTooltipButton gives.
/// </summary>
public class FENLAREXTooltip : Tooltip
{
    public Text title;
    public Text description;

    public virtual Tooltip Show(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _toolTipPosition, Action _doAnimation)
    {
        this.gameObject.SetActive(true);

        FENLAREXTooltipButton button = _target.GetComponent<FENLAREXTooltipButton>();
        if (button != null)
        {
            this.SetText(this.title, button.GetTitle());
            this.SetText(this.description, button.GetDescription());
        }

        this.PlaceBeside(_target, _offset, _toolTipPosition);

        if (_doAnimation != null)
        {
            _doAnimation();
        }
        return this;
    }

    private void SetText(Text _text, string _value)
    {
        if (_text != null && _value != null)
        {
            _text.text = _value;
            _text.ArabicFix();
        }
    }

    /// <summary>
    /// Puts the tooltip's facing edge on the target's edge of that side, moved by _offset.
    /// </summary>
    private void PlaceBeside(RectTransform _target, Vector2 _offset, ToolTipManager.TOOLTIP_POSITION _position)
    {
        Vector3[] corners = new Vector3[4];
        _target.GetWorldCorners(corners);
        // Corners: 0 bottom-left, 1 top-left, 2 top-right, 3 bottom-right.
        Vector3 min = corners[0];
        Vector3 max = corners[2];
        Vector3 center = (min + max) * 0.5f;

        Vector3 point = center;
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        string side = _position.ToString();
        if (side.EndsWith("Left"))
        {
            point.x = min.x;
            pivot.x = 1f;
        }
        else if (side.EndsWith("Right"))
        {
            point.x = max.x;
            pivot.x = 0f;
        }
        if (side.StartsWith("Top"))
        {
            point.y = max.y;
            pivot.y = 0f;
        }
        else if (side.StartsWith("Bottom"))
        {
            point.y = min.y;
            pivot.y = 1f;
        }

        RectTransform rectTransform = this.transform as RectTransform;
        rectTransform.pivot = pivot;
        rectTransform.position = point + (Vector3)_offset;
    }
}
