using UnityEngine;

/// <summary>
/// Turns a shown model around its vertical axis: by dragging its DragButton, or by itself with
/// autoRotation. It turns around its pivot, or around the centre of its renderers.
/// </summary>
public class OrbitalObject : MonoBehaviour
{
    public DragButton Btn;
    public bool autoRotation;
    // Degrees per second when rotating by itself.
    public float autoRotationSpeed = 30f;
    // Degrees per dragged pixel.
    public float dragSpeed = 0.5f;

    private bool aroundCenterOfMass;

    public void ToggleRotateArroundCenterOfMass()
    {
        this.aroundCenterOfMass = !this.aroundCenterOfMass;
    }

    private void Update()
    {
        float angle = 0f;
        if (this.Btn != null)
        {
            angle -= this.Btn.ConsumeDelta().x * this.dragSpeed;
        }
        if (this.autoRotation && (this.Btn == null || !this.Btn.IsDragging))
        {
            angle += this.autoRotationSpeed * Time.deltaTime;
        }
        if (angle != 0f)
        {
            this.transform.RotateAround(this.GetPivot(), Vector3.up, angle);
        }
    }

    private Vector3 GetPivot()
    {
        if (!this.aroundCenterOfMass)
        {
            return this.transform.position;
        }
        Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
        if (renderers.Length == 0)
        {
            return this.transform.position;
        }
        Bounds bounds = renderers[0].bounds;
        for (int i = 1; i < renderers.Length; i++)
        {
            bounds.Encapsulate(renderers[i].bounds);
        }
        return new Vector3(bounds.center.x, this.transform.position.y, bounds.center.z);
    }
}
