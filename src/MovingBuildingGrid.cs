/*
 * Draws an outline and a base plate sized to a building's footprint during placement, coloured by
 * whether the spot is available. Setup scales the per-unit constants by the grid square size once
 * and parks the object. Attach parents the object, places the four lines at the footprint edges,
 * scales them and the bottom, and forces the available colour. SetAvailablePlace recolours only on
 * change unless forced.
 */
using UnityEngine;

public class MovingBuildingGrid : MonoBehaviour
{
    public SpriteRenderer line0;

    public SpriteRenderer line1;

    public SpriteRenderer line2;

    public SpriteRenderer line3;

    public Transform bottom;

    public bool tintBottom;

    /// <summary>
    /// Scaled in place by Setup; for example, gridSquareSize 2 gives 1 and 6.25.
    /// </summary>
    private float DISTANCE_PER_UNIT = 0.5f;
    private float SIZE_PER_UNIT = 3.125f;

    Transform originalTr;
    Color originalColor;

    public Color notAvailableColor = Color.red;

    bool isAvailable = true;

    public void Setup(Transform _transform, float _gridSquareSize)
    {
        // The guard keeps the constants from being scaled a second time.
        if (originalTr != null) return;
		DISTANCE_PER_UNIT *= _gridSquareSize;
		SIZE_PER_UNIT *= _gridSquareSize;

        originalTr = _transform;
        originalColor = Color.green;
        Detach();
    }

    public void Attach(Transform _parent, int _xSize, int _ySize)
    {
        gameObject.SetActive(true);
        transform.parent = _parent;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        // line0 and line3 sit at ±z from ySize but their length comes from xSize; for example,
        // ySize 3 with distance 1 puts them at ±3.
        Vector3 pos = new Vector3(0f, 0f, _ySize * DISTANCE_PER_UNIT);
        line0.transform.localPosition = pos;
        line3.transform.localPosition = -pos;

        pos = new Vector3(_xSize * DISTANCE_PER_UNIT, 0f, 0f);
        line1.transform.localPosition = pos;
        line2.transform.localPosition = -pos;

        float xSize = _xSize * SIZE_PER_UNIT;
        float ySize = _ySize * SIZE_PER_UNIT;

        Vector3 s = new Vector3(xSize, 0.3f, 1f);
        line0.transform.localScale = s;
        line3.transform.localScale = s;
        s = new Vector3(ySize, 0.3f, 1f);
        line1.transform.localScale = s;
        line2.transform.localScale = s;

        bottom.transform.localScale = new Vector3(xSize, ySize, 1f);

        // Forced so that the colours are reapplied even though isAvailable may already be true.
        SetAvailablePlace(true, true);
    }

    public void Detach()
    {
        transform.parent = originalTr;
        gameObject.SetActive(false);
    }

    public void SetAvailablePlace(bool _isAvailable, bool _forced = false)
    {
        // Unchanged availability skips the recolour unless forced.
        if (isAvailable == _isAvailable && _forced == false) return;
        isAvailable = _isAvailable;
        Color c = !isAvailable ? notAvailableColor : originalColor;
        line0.color = c;
        line1.color = c;
        line2.color = c;
        line3.color = c;

        if (tintBottom)
        {
            SpriteRenderer d = bottom.GetComponent<SpriteRenderer>();
            // This local shadows the field; the bottom keeps its own alpha and takes only the RGB
            // of c.
            Color originalColor = d.color;
            float tempA = originalColor.a;
            originalColor = c;
            originalColor.a = tempA;
            d.color = originalColor;
        }
    }

    public void SetOriginalColor(Color _newColor)
    {
        // Takes effect at the next SetAvailablePlace call, not on the current colours.
        originalColor = _newColor;
    }
}
