using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI area that can be dragged: it keeps the drag's movement of this frame (in pixels) for
/// whoever turns something with it.
/// </summary>
public class DragButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public bool IsDragging { get; private set; }

    private Vector2 pendingDelta;

    public void OnBeginDrag(PointerEventData _eventData)
    {
        this.IsDragging = true;
    }

    public void OnDrag(PointerEventData _eventData)
    {
        this.pendingDelta += _eventData.delta;
    }

    public void OnEndDrag(PointerEventData _eventData)
    {
        this.IsDragging = false;
    }

    /// <summary>
    /// The movement dragged since the last call.
    /// </summary>
    public Vector2 ConsumeDelta()
    {
        Vector2 delta = this.pendingDelta;
        this.pendingDelta = Vector2.zero;
        return delta;
    }
}
