/*
 * Keeps a screen-space bubble beside a world anchor every frame, or at a fixed screen point when
 * there is no anchor. Place stores the settings, sets the pivot for the chosen side and positions
 * the bubble at once; LateUpdate repeats the positioning each frame after things have moved.
 */
using UnityEngine;

/// <summary>
/// A speech bubble on screen: its backgroundParent is kept beside a world anchor (or at a fixed
/// screen point), on the side given by DialogPosition, _offset pixels away.
/// </summary>
public class Dialog : MonoBehaviour
{
    public enum DialogPosition
    {
        UP,
        DOWN,
        UPPER_LEFT
    }

    public RectTransform backgroundParent;

    private Transform anchor;
    private Vector3 screenPoint;
    private float offset;
    private DialogPosition position;

    /// <summary>
    /// Follows _anchor (null: stays at _screenPoint).
    /// </summary>
    public void Place(Transform _anchor, Vector3 _screenPoint, float _offset, DialogPosition _position)
    {
        this.anchor = _anchor;
        this.screenPoint = _screenPoint;
        this.offset = _offset;
        this.position = _position;
        if (this.backgroundParent != null)
        {
            this.backgroundParent.pivot = GetPivot(_position);
        }
        // Positions the bubble right away so it does not show at its old spot for one frame.
        this.LateUpdate();
    }

    private void LateUpdate()
    {
        if (this.backgroundParent == null)
        {
            return;
        }
        Vector3 point = this.screenPoint;
        // With no main camera, the stored screen point is used even when an anchor is set.
        if (this.anchor != null && Camera.main != null)
        {
            point = Camera.main.WorldToScreenPoint(this.anchor.position);
        }
        switch (this.position)
        {
            case DialogPosition.UP:
                point.y += this.offset;
                break;
            case DialogPosition.DOWN:
                point.y -= this.offset;
                break;
            // Example: an offset of 20 at screen point (300, 200) puts the pivot at (280, 220).
            case DialogPosition.UPPER_LEFT:
                point.x -= this.offset;
                point.y += this.offset;
                break;
        }
        point.z = 0f;
        this.backgroundParent.position = point;
    }

    /// <summary>
    /// The pivot is the corner that touches the point: bottom centre for UP so the bubble grows
    /// upward, top centre for DOWN, and bottom right for UPPER_LEFT.
    /// </summary>
    private static Vector2 GetPivot(DialogPosition _position)
    {
        switch (_position)
        {
            case DialogPosition.DOWN:
                return new Vector2(0.5f, 1f);
            case DialogPosition.UPPER_LEFT:
                return new Vector2(1f, 0f);
            default:
                return new Vector2(0.5f, 0f);
        }
    }
}
