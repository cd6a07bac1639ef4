using UnityEngine;

/// <summary>
/// Fits a scroll view's content to its active children, so the scroll covers exactly them.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class ScrollFitter : MonoBehaviour
{
    public bool vertical = true;
    public float padding;

    /// <summary>
    /// Sets the content's height (or width) to reach the far edge of its farthest active child.
    /// </summary>
    public void UpdateBounds()
    {
        RectTransform content = this.transform as RectTransform;
        float size = 0f;
        for (int i = 0; i < content.childCount; i++)
        {
            RectTransform child = content.GetChild(i) as RectTransform;
            if (child == null || !child.gameObject.activeSelf)
            {
                continue;
            }
            float edge = this.vertical
                ? -child.anchoredPosition.y + child.rect.height * (1f - child.pivot.y)
                : child.anchoredPosition.x + child.rect.width * (1f - child.pivot.x);
            size = Mathf.Max(size, edge);
        }

        Vector2 sizeDelta = content.sizeDelta;
        if (this.vertical)
        {
            sizeDelta.y = size + this.padding;
        }
        else
        {
            sizeDelta.x = size + this.padding;
        }
        content.sizeDelta = sizeDelta;
    }
}
