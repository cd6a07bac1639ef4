using UnityEngine;

/// <summary>
/// Zoom of the city camera: the mouse wheel or a two-finger pinch moves the camera along its view,
/// between a nearest and a farthest height. Disabled while another view (the spin minigame) uses
/// the camera.
/// </summary>
public class RTSCamera : MonoBehaviour
{
    public float zoomSpeed = 10f;
    public float pinchSpeed = 0.05f;
    public float minHeight = 10f;
    public float maxHeight = 60f;

    private void Update()
    {
        float zoom = Input.mouseScrollDelta.y * this.zoomSpeed;
        if (Input.touchCount == 2)
        {
            Touch first = Input.GetTouch(0);
            Touch second = Input.GetTouch(1);
            float previous = ((first.position - first.deltaPosition) - (second.position - second.deltaPosition)).magnitude;
            float current = (first.position - second.position).magnitude;
            zoom += (current - previous) * this.pinchSpeed;
        }
        if (zoom == 0f)
        {
            return;
        }

        Vector3 position = this.transform.position + this.transform.forward * zoom;
        if (position.y >= this.minHeight && position.y <= this.maxHeight)
        {
            this.transform.position = position;
        }
    }
}
