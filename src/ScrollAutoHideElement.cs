using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns off the Thumbnail on this element while it is outside its scroll view's viewport, so
/// hidden entries render nothing; it comes back (and loads) when scrolled into view.
/// </summary>
public class ScrollAutoHideElement : MonoBehaviour
{
    private ScrollRect scrollRect;
    private Thumbnail thumbnail;

    private void Update()
    {
        this.ForceRefresh();
    }

    /// <summary>
    /// Works out the visibility now.
    /// </summary>
    public void ForceRefresh()
    {
        if (this.thumbnail == null)
        {
            this.thumbnail = this.GetComponent<Thumbnail>();
        }
        if (this.scrollRect == null)
        {
            this.scrollRect = this.GetComponentInParent<ScrollRect>();
        }
        if (this.thumbnail == null || this.scrollRect == null)
        {
            return;
        }

        RectTransform viewport = this.scrollRect.viewport != null ? this.scrollRect.viewport : this.scrollRect.transform as RectTransform;
        bool visible = Overlaps(viewport, this.transform as RectTransform);
        if (this.thumbnail.enabled != visible)
        {
            this.thumbnail.enabled = visible;
        }
    }

    private static bool Overlaps(RectTransform _a, RectTransform _b)
    {
        Vector3[] a = new Vector3[4];
        Vector3[] b = new Vector3[4];
        _a.GetWorldCorners(a);
        _b.GetWorldCorners(b);
        // Corners: 0 bottom-left, 2 top-right.
        return a[0].x <= b[2].x && b[0].x <= a[2].x && a[0].y <= b[2].y && b[0].y <= a[2].y;
    }
}
